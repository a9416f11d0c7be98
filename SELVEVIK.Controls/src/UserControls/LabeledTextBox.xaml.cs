using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELVEVIK.Controls.UserControls
{
	/// <summary>
	/// Interaction logic for LabeledTextBox.xaml
	/// </summary>
	public partial class LabeledTextBox : UserControl
	{
		public LabeledTextBox()
		{
			this.InitializeComponent();
		}

		#region HeaderWidth property

		/// <summary>
		/// Gets the header width value for the specified UI element.
		/// </summary>
		/// <param name="obj">The UI element</param>
		/// <returns>The header width value</returns>
		[AttachedPropertyBrowsableForChildren(IncludeDescendants = true)]
		[AttachedPropertyBrowsableForType(typeof(Panel))]
		public static double GetHeaderWidth(DependencyObject obj)
		{
			return (double)obj.GetValue(HeaderWidthProperty);
		}

		/// <summary>
		/// Sets the header width value to the specified UI element.
		/// </summary>
		/// <param name="obj">The UI element</param>
		/// <param name="value">The value to set</param>
		[AttachedPropertyBrowsableForChildren(IncludeDescendants = true)]
		[AttachedPropertyBrowsableForType(typeof(StackPanel))]
		public static void SetHeaderWidth(DependencyObject obj, double value)
		{
			obj.SetValue(HeaderWidthProperty, value);
		}

		/// <summary>
		/// Attached property giving the header width for all LabeledTextBox children of a panel.
		/// </summary>
		public static readonly DependencyProperty HeaderWidthProperty =
			DependencyProperty.RegisterAttached("HeaderWidth", typeof(double), typeof(LabeledTextBox), new UIPropertyMetadata(double.NaN, OnHeaderWidthChanged));

		/// <summary>
		/// Is called when the HeaderWidthProperty is changed on any UI element.
		/// </summary>
		/// <param name="dependencyObject">The UI element on which HeaderWidthProperty was changed</param>
		/// <param name="e">The event data</param>
		private static void OnHeaderWidthChanged(DependencyObject dependencyObject,
				DependencyPropertyChangedEventArgs e)
		{
			// The callback runs wherever the attached property is set. Only a Panel passes the
			// value on; on other elements it is stored and does nothing else.
			if (!(dependencyObject is Panel))
				return;

			SetWidthHeaderForAllChildren(dependencyObject as Panel, (double)e.NewValue);
		}

		/// <summary>
		/// Sets WidthHeader on every LabeledTextBox child of <paramref name="panel"/>.
		/// </summary>
		/// <param name="panel"></param>
		private static void SetWidthHeaderForAllChildren(Panel panel, double value)
		{
			// A NaN panel value leaves every child's current WidthHeader as it is.
			if (double.IsNaN(value))
				return;

			// Only direct children in the panel's Children collection are updated;
			// LabeledTextBoxes nested deeper are not. Each child gets a local value, which
			// overwrites any WidthHeader set on it before.
			foreach (LabeledTextBox obj in panel.Children.OfType<LabeledTextBox>())
				obj.WidthHeader = value;
		}
		#endregion

		#region TextWidth property

		/// <summary>
		/// Gets the text width value for the specified UI element.
		/// </summary>
		/// <param name="obj">The UI element</param>
		/// <returns>The text width value</returns>
		[AttachedPropertyBrowsableForChildren]
		public static double GetTextWidth(DependencyObject obj)
		{
			return (double)obj.GetValue(TextWidthProperty);
		}

		/// <summary>
		/// Sets the text width value to the specified UI element.
		/// </summary>
		/// <param name="obj">The UI element</param>
		/// <param name="value">The value to set</param>
		[AttachedPropertyBrowsableForChildren]
		public static void SetTextWidth(DependencyObject obj, double value)
		{
			obj.SetValue(TextWidthProperty, value);
		}

		/// <summary>
		/// Attached property giving the text width for all LabeledTextBox children of a panel.
		/// </summary>
		public static readonly DependencyProperty TextWidthProperty =
			DependencyProperty.RegisterAttached("TextWidth", typeof(double), typeof(LabeledTextBox), new UIPropertyMetadata(double.NaN, OnTextWidthChanged));

		/// <summary>
		/// Is called when the TextWidthProperty is changed on any UI element.
		/// </summary>
		/// <param name="dependencyObject">The UI element on which TextWidthProperty was changed</param>
		/// <param name="e">The event data</param>
		private static void OnTextWidthChanged(DependencyObject dependencyObject,
				DependencyPropertyChangedEventArgs e)
		{
			// Same rule as for HeaderWidth: only a Panel passes the value on.
			if (!(dependencyObject is Panel))
				return;

			SetWidthTextForAllChildren(dependencyObject as Panel, (double)e.NewValue);
		}

		/// <summary>
		/// Sets WidthText on every LabeledTextBox child of <paramref name="panel"/>.
		/// </summary>
		/// <param name="panel"></param>
		private static void SetWidthTextForAllChildren(Panel panel, double value)
		{
			// A NaN panel value leaves every child's current WidthText as it is.
			if (double.IsNaN(value))
				return;

			// Direct children only; a WidthText set on a child before is overwritten.
			foreach (LabeledTextBox obj in panel.Children.OfType<LabeledTextBox>())
				obj.WidthText = value;
		}
		#endregion

		#region Text property

		/// <summary>
		/// The <see cref="DependencyProperty" /> that backs the <see cref="Text" /> property.
		/// </summary>
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
			"Text",
			typeof(string),
			typeof(LabeledTextBox),
			new UIPropertyMetadata(string.Empty));

		/// <summary>
		/// Gets/sets the text of the user control.
		/// </summary>
		public string Text
		{
			get { return (string)this.GetValue(LabeledTextBox.TextProperty); }
			set { this.SetValue(LabeledTextBox.TextProperty, value); }
		}
		#endregion

		#region Header property

		/// <summary>
		/// The <see cref="DependencyProperty" /> that backs the <see cref="Header" /> property.
		/// </summary>
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
			"Header",
			typeof(string),
			typeof(LabeledTextBox),
			new UIPropertyMetadata(string.Empty));

		/// <summary>
		/// Gets/sets the header of the user control.
		/// </summary>
		public string Header
		{
			get { return (string)this.GetValue(LabeledTextBox.HeaderProperty); }
			set { this.SetValue(LabeledTextBox.HeaderProperty, value); }
		}
		#endregion

		#region WidthHeader property

		/// <summary>
		/// The <see cref="DependencyProperty" /> that backs the <see cref="WidthHeader" /> property.
		/// </summary>
		public static readonly DependencyProperty WidthHeaderProperty = DependencyProperty.Register(
			"WidthHeader",
			typeof(double),
			typeof(LabeledTextBox),
			new UIPropertyMetadata(70.0));

		/// <summary>
		/// Gets/sets the header width of the user control.
		/// </summary>
		public double WidthHeader
		{
			get { return (double)this.GetValue(LabeledTextBox.WidthHeaderProperty); }
			set { this.SetValue(LabeledTextBox.WidthHeaderProperty, value); }
		}
		#endregion

		#region WidthText property

		/// <summary>
		/// The <see cref="DependencyProperty" /> that backs the <see cref="WidthText" /> property.
		/// </summary>
		public static readonly DependencyProperty WidthTextProperty = DependencyProperty.Register(
			"WidthText",
			typeof(double),
			typeof(LabeledTextBox),
			new UIPropertyMetadata(100.0));

		/// <summary>
		/// Gets/sets the text width of the user control.
		/// </summary>
		public double WidthText
		{
			get { return (double)this.GetValue(LabeledTextBox.WidthTextProperty); }
			set { this.SetValue(LabeledTextBox.WidthTextProperty, value); }
		}
		#endregion

		#region SubText property

		/// <summary>
		/// The <see cref="DependencyProperty" /> that backs the <see cref="SubText" /> property.
		/// </summary>
		public static readonly DependencyProperty SubTextProperty = DependencyProperty.Register(
			"SubText",
			typeof(string),
			typeof(LabeledTextBox),
			new UIPropertyMetadata(""));

		/// <summary>
		/// Gets/sets the sub text of the user control.
		/// </summary>
		public string SubText
		{
			get { return (string)this.GetValue(LabeledTextBox.SubTextProperty); }
			set { this.SetValue(LabeledTextBox.SubTextProperty, value); }
		}
		#endregion

		/// <summary>
		/// Changing an attached width on a panel only reaches the children present at that moment,
		/// so each LabeledTextBox that lands in a panel reapplies the panel's current widths. This
		/// covers children added after the widths were set. It rewrites every LabeledTextBox child
		/// of that panel, not only this one.
		/// </summary>
		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			base.OnVisualParentChanged(oldParent);

			// Parent is null after removal; there is no panel to read widths from.
			if (this.Parent == null)
				return;

			if (!(Parent is Panel))
				return;

			// A panel that never had the attached widths set returns their NaN default here, which
			// leaves the children's own widths as they are.
			SetWidthTextForAllChildren(Parent as Panel, GetTextWidth(Parent));
			SetWidthHeaderForAllChildren(Parent as Panel, GetHeaderWidth(Parent));
		}

		/// <summary>
		/// Text is bound OneWay into the box, so typing never changes Text by itself. Only
		/// releasing Enter commits the box's content. Uncommitted edits are replaced whenever Text
		/// is set from outside.
		/// </summary>
		private void OnTextBoxKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
				Text = textbox.Text;
		}
	}
}
