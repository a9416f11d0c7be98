// Stands in for Telerik UI for WPF's controls (Telerik.Windows.Controls): the members 003 uses, on plain WPF controls.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.DragDrop;

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs(RoutedEvent routedEvent = null, object source = null) : base(routedEvent, source) { }
    }
}

namespace Telerik.Windows.Controls.TransitionControl
{
    public abstract class TransitionProvider { }
}

namespace Telerik.Windows.Controls.TransitionEffects
{
    public class SlideAndZoomTransition : TransitionControl.TransitionProvider
    {
        public FlowDirection SlideDirection { get; set; }
    }

    public class FadeTransition : TransitionControl.TransitionProvider { }
}

namespace Telerik.Windows.Controls.TabControl
{
    public class ItemReorderedEventArgs : RadRoutedEventArgs
    {
        public ItemReorderedEventArgs(object source, int newIndex) : base(null, source) { this.NewIndex = newIndex; }

        public int NewIndex { get; private set; }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Shows its content; the stand-in switches content without an animated transition.
    /// </summary>
    public class RadTransitionControl : ContentControl
    {
        public static readonly DependencyProperty TransitionProperty = DependencyProperty.Register("Transition", typeof(TransitionControl.TransitionProvider), typeof(RadTransitionControl));

        public TransitionControl.TransitionProvider Transition { get { return (TransitionControl.TransitionProvider)GetValue(TransitionProperty); } set { SetValue(TransitionProperty, value); } }
    }

    /// <summary>
    /// Covers its content with BusyContent and a progress bar while IsBusy (template in Themes/Generic.xaml).
    /// </summary>
    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(RadBusyIndicator));
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(RadBusyIndicator));
        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register("BusyContent", typeof(object), typeof(RadBusyIndicator));

        static RadBusyIndicator() { DefaultStyleKeyProperty.OverrideMetadata(typeof(RadBusyIndicator), new FrameworkPropertyMetadata(typeof(RadBusyIndicator))); }

        public bool IsBusy { get { return (bool)GetValue(IsBusyProperty); } set { SetValue(IsBusyProperty, value); } }
        public bool IsIndeterminate { get { return (bool)GetValue(IsIndeterminateProperty); } set { SetValue(IsIndeterminateProperty, value); } }
        public object BusyContent { get { return GetValue(BusyContentProperty); } set { SetValue(BusyContentProperty, value); } }
    }

    public class RadComboBox : ComboBox { }

    public class RadComboBoxItem : ComboBoxItem { }

    /// <summary>
    /// A number box (template in Themes/Generic.xaml); Value is kept at or below Maximum.
    /// </summary>
    public class RadNumericUpDown : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double?), typeof(RadNumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, (d, v) => (double?)v > ((RadNumericUpDown)d).Maximum ? (object)((RadNumericUpDown)d).Maximum : v));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RadNumericUpDown),
            new PropertyMetadata(100.0, (d, e) => d.CoerceValue(ValueProperty)));

        static RadNumericUpDown() { DefaultStyleKeyProperty.OverrideMetadata(typeof(RadNumericUpDown), new FrameworkPropertyMetadata(typeof(RadNumericUpDown))); }

        public double? Value { get { return (double?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
    }

    public class SelectionChangeEventArgs : RadRoutedEventArgs { }

    /// <summary>
    /// A read-only grid with columns generated from the items: a WPF DataGrid inside.
    /// </summary>
    public class RadGridView : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(RadGridView));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(RadGridView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// Any mode but Single becomes the inner DataGrid's Extended mode, so Multiple selects as
        /// Extended does here, not by the plain click toggling of Telerik's Multiple mode.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(RadGridView),
            new PropertyMetadata(SelectionMode.Extended, (d, e) => ((RadGridView)d).grid.SelectionMode = (SelectionMode)e.NewValue == SelectionMode.Single ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(RadGridView));
        /// <summary>
        /// ShowGroupPanel is only stored here and no group panel is shown, whereas Telerik's grid
        /// shows one above the rows while the property is true, which is its default.
        /// </summary>
        public static readonly DependencyProperty ShowGroupPanelProperty = DependencyProperty.Register("ShowGroupPanel", typeof(bool), typeof(RadGridView), new PropertyMetadata(true));

        private readonly DataGrid grid = new DataGrid { AutoGenerateColumns = true };

        public RadGridView()
        {
            this.grid.SetBinding(DataGrid.ItemsSourceProperty, new Binding("ItemsSource") { Source = this });
            this.grid.SetBinding(DataGrid.SelectedItemProperty, new Binding("SelectedItem") { Source = this, Mode = BindingMode.TwoWay });
            this.grid.SetBinding(DataGrid.IsReadOnlyProperty, new Binding("IsReadOnly") { Source = this });
            // The arguments carry no added or removed items, unlike Telerik's
            // SelectionChangeEventArgs, which lists both.
            this.grid.SelectionChanged += (s, e) => this.SelectionChanged?.Invoke(this, new SelectionChangeEventArgs());
            this.Content = this.grid;
        }

        public event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public SelectionMode SelectionMode { get { return (SelectionMode)GetValue(SelectionModeProperty); } set { SetValue(SelectionModeProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public bool ShowGroupPanel { get { return (bool)GetValue(ShowGroupPanelProperty); } set { SetValue(ShowGroupPanelProperty, value); } }

        /// <summary>The selected rows' items (the inner grid's own list).</summary>
        public IList SelectedItems { get { return this.grid.SelectedItems; } }
    }

    /// <summary>
    /// A tab control whose tabs the user reorders by dragging a tab onto another; raises ItemReordered
    /// with the dragged tab as OriginalSource and the target tab's index as NewIndex.
    /// </summary>
    public class RadTabControl : System.Windows.Controls.TabControl
    {
        /// <summary>
        /// Drag reordering is always on here, whereas Telerik's RadTabControl reorders only when
        /// AllowDragReorder is set, and that property is false by default.
        /// </summary>
        public RadTabControl()
        {
            DragDropManager.AddDragInitializeHandler(this, (s, e) =>
            {
                var tab = Mouse.DirectlyOver is DependencyObject over ? this.ContainerFromElement(over) as TabItem : null;
                e.Data = tab;
                e.AllowedEffects = DragDropEffects.Move;
            });
            DragDropManager.AddDropHandler(this, (s, e) =>
            {
                var tab = DragDropPayloadManager.GetDataFromObject(e.Data, typeof(TabItem)) as TabItem;
                var target = e.OriginalSource is DependencyObject over ? this.ContainerFromElement(over) as TabItem : null;
                if (tab == null || target == null || tab == target) return;
                e.Handled = true;
                // Only the event is raised and the tab stays where it was, whereas Telerik's
                // control has already moved the item when ItemReordered fires.
                this.ItemReordered?.Invoke(this, new TabControl.ItemReorderedEventArgs(tab, this.ItemContainerGenerator.IndexFromContainer(target)));
            });
        }

        public event EventHandler<TabControl.ItemReorderedEventArgs> ItemReordered;
    }

    /// <summary>
    /// Localized strings for Telerik controls; the stand-in holds no strings of its own.
    /// </summary>
    public class LocalizationManager
    {
        public virtual string GetStringOverride(string key) { return null; }
    }

    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public DelegateCommand(Action<object> execute) : this(execute, null) { }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) { return this.canExecute == null || this.canExecute(parameter); }

        public void Execute(object parameter) { this.execute(parameter); }

        public void InvalidateCanExecute() { this.CanExecuteChanged?.Invoke(this, EventArgs.Empty); }
    }
}
