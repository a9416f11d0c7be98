/*
 * Defines a list box that scrolls newly added items into view.
 */
using System.Collections.Specialized;
using System.Windows.Controls;

namespace SELVEVIK.Controls.CustomControls
{
    public class ScrollingListBox : ListBox
    {
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // Only additions scroll the list; removals, moves and resets do not.
            if (NotifyCollectionChangedAction.Add == e.Action)
            {
                var count = e.NewItems.Count;

                if (count > 0)
                {
                    // The last item of the batch is scrolled to.
                    this.ScrollIntoView(e.NewItems[count - 1]);
                }
            }

            base.OnItemsChanged(e);
        }
    }
}
