/*
 * An InkCanvas whose selection is edited through routed commands. Move commands nudge the
 * selection by 10 units and MoveFocus commands nudge it by 1 unit. Cut, Copy and Paste are wired
 * up, and selected items are lifted above the others through ZIndex. Every move handler goes
 * through MovePosition, which builds selection-moving event args by reflection and passes them to
 * OnSelectionMoving. Copy and Paste are forwarded to the parent element, so that element decides
 * whether they can run and what they do.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELVEVIK.Controls.UserControls
{
	public class RouteEditCommandsInkCanvas : InkCanvas
	{
		/// <summary>
		/// Only OnCutCanExecute reads this; when it is false, Cut is reported as unavailable even
		/// when there is a selection.
		/// </summary>
		public bool AllowRoutingCommands
		{
			get
			{
				return (bool) this.GetValue(AllowRoutingCommandsProperty);
			}

			set
			{
				this.SetValue(AllowRoutingCommandsProperty, value);
			}
		}

		/// <summary>
		/// The default is true.
		/// </summary>
		public static readonly DependencyProperty AllowRoutingCommandsProperty =
			DependencyProperty.Register("AllowRoutingCommands", typeof(bool), typeof(RouteEditCommandsInkCanvas), 
			new UIPropertyMetadata(true));

		/// <summary>
		/// Each binding handles its command when it is routed to this canvas. By default WPF ties
		/// the Move commands to the arrow keys and the MoveFocus commands to Ctrl plus an arrow
		/// key.
		/// </summary>
		public RouteEditCommandsInkCanvas()
			: base()
		{
			this.CommandBindings.Add(new CommandBinding(
				ApplicationCommands.Cut,
				OnCutExecuted,
				OnCutCanExecute));
			this.CommandBindings.Add(new CommandBinding(
				ComponentCommands.MoveDown,
				OnMoveDownBigStepExecuted));
			this.CommandBindings.Add(new CommandBinding(
				ComponentCommands.MoveUp,
				OnMoveUpBigStepExecuted));
			this.CommandBindings.Add(new CommandBinding(
				ComponentCommands.MoveLeft,
				OnMoveLeftBigStepExecuted));
			this.CommandBindings.Add(new CommandBinding(
				ComponentCommands.MoveRight,
				OnMoveRightBigStepExecuted));
			this.CommandBindings.Add(new CommandBinding(
				ComponentCommands.MoveFocusBack,
				OnMoveLeftSmallStepExecuted));
			this.CommandBindings.Add(new CommandBinding(
				ComponentCommands.MoveFocusDown,
				OnMoveDownSmallStepExecuted));
			this.CommandBindings.Add(new CommandBinding(
				ComponentCommands.MoveFocusUp,
				OnMoveUpSmallStepExecuted));
			this.CommandBindings.Add(new CommandBinding(
				ComponentCommands.MoveFocusForward,
				OnMoveRightSmallStepExecuted));
			this.CommandBindings.Add(new CommandBinding(
				ApplicationCommands.Copy,
				OnCopyExecuted,
				OnCopyCanExecute));
			this.CommandBindings.Add(new CommandBinding(
				ApplicationCommands.Paste,
				OnPasteExecuted,
				OnPasteCanExecute));
		}

		/// <summary>
		/// Keeps selected items drawn on top. Items in the current selection lose 10000 from their
		/// ZIndex and incoming items gain 10000, so an item at 3 shows at 10003 while selected and
		/// returns to 3 afterwards. GetSelectedElements is read before the base call, so it still
		/// holds the old selection.
		/// </summary>
		protected override void OnSelectionChanging(InkCanvasSelectionChangingEventArgs e)
		{
			var selected = this.GetSelectedElements();
			
			foreach (var item in selected)
			{
				var zIndex = Panel.GetZIndex(item);
				// Only values of 10000 and above are lowered, so an item never raised is not pushed
				// below its original index.
				if (zIndex >= 10000)
				{
					Panel.SetZIndex(item, zIndex - 10000);
				}
			}

			var selectedElements = e.GetSelectedElements();
			var selecting = selectedElements.ToList();
			foreach (var item in selecting)
			{
				var zIndex = Panel.GetZIndex(item);
				Panel.SetZIndex(item, zIndex + 10000);
			}
			selecting.AddRange(selected);

			// With either Ctrl key held, the new selection becomes the incoming items plus the old
			// ones, so a click adds to the selection instead of replacing it.
			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				e.SetSelectedElements(selecting);
			}

			base.OnSelectionChanging(e);
		}

		/// <summary>
		/// Each move handler marks the command handled so it stops routing to ancestors once the
		/// selection has been nudged.
		/// </summary>
		void OnMoveDownBigStepExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			this.MovePosition(0, 10);
			e.Handled = true;
		}

		void OnMoveUpBigStepExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			this.MovePosition(0, -10);
			e.Handled = true;
		}

		void OnMoveLeftBigStepExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			this.MovePosition(-10, 0);
			e.Handled = true;
		}

		void OnMoveRightBigStepExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			this.MovePosition(10, 0);
			e.Handled = true;
		}

		void OnMoveRightSmallStepExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			this.MovePosition(1, 0);
			e.Handled = true;
		}

		void OnMoveUpSmallStepExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			this.MovePosition(0, -1);
			e.Handled = true;
		}

		void OnMoveDownSmallStepExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			this.MovePosition(0, 1);
			e.Handled = true;
		}

		void OnMoveLeftSmallStepExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			this.MovePosition(-1, 0);
			e.Handled = true;
		}

		/// <summary>
		/// Offsets the current selection bounds by (x, y) and keeps the size, so bounds at (20, 30)
		/// with x = -10 become (10, 30). When nothing is selected the bounds are Rect.Empty and
		/// nothing happens.
		/// </summary>
		private void MovePosition(int x, int y)
		{
			var selectionBounds = this.GetSelectionBounds();

			if (Rect.Empty == selectionBounds)
			{
				return;
			}

			var toPosition = new Rect(selectionBounds.X + x, selectionBounds.Y + y,
				selectionBounds.Width, selectionBounds.Height);

			// The InkCanvasSelectionEditingEventArgs constructor that takes two Rects is
			// non-public, so it is looked up and invoked here to get args carrying the old and new
			// bounds.
			var constructor = typeof(InkCanvasSelectionEditingEventArgs).GetConstructor(
				BindingFlags.NonPublic | BindingFlags.Instance, null,
				new[] { typeof(Rect), typeof(Rect) }, null);

			var e = constructor.Invoke(new object[] { selectionBounds, toPosition }) as InkCanvasSelectionEditingEventArgs;

			if (e != null)
			{
				this.OnSelectionMoving(e);
			}
		}

		private void OnCutCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Cut is available only when at least one element is selected and AllowRoutingCommands
			// is true.
			e.CanExecute = this.GetSelectedElements().Count > 0 && AllowRoutingCommands;
			e.Handled = true;
		}

		private void OnCutExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// The filter tests the command parameter, not the element. With a null or false
			// parameter, each selected element gets Copy executed with parameter true and itself
			// as target. With a true parameter, nothing is copied.
			foreach (var selectedElement in this.GetSelectedElements()
				.Where(selectedElement => e.Parameter == null || !(bool)e.Parameter))
			{
				ApplicationCommands.Copy.Execute(true, selectedElement);
			}
		}

		private void OnPasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Copy and Paste are delegated to the parent element; if Parent is not an
			// IInputElement, the target passed is null.
			e.CanExecute = ApplicationCommands.Paste.CanExecute(e.Parameter, this.Parent as IInputElement);
		}

		private void OnPasteExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationCommands.Paste.Execute(e.Parameter, this.Parent as IInputElement);
		}

		private void OnCopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ApplicationCommands.Copy.CanExecute(e.Parameter, this.Parent as IInputElement);
		}

		private void OnCopyExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationCommands.Copy.Execute(e.Parameter, this.Parent as IInputElement);
		}
	}
}
