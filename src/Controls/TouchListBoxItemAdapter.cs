/*
 * Makes a TouchListBoxItem react to a single-finger touch down by taking focus and, if that
 * succeeds, telling its owning TouchListBox that this item was selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Timers;
using RALNOLIO.Multitouch;
using RALNOLIO.Multitouch.Controls;
using RALNOLIO.Multitouch.Utility;

namespace RALNOLIO.Multitouch.Controls
{
    internal class TouchListBoxItemAdapter : TouchUIElementAdapter<TouchListBoxItem>
    {
        public TouchListBoxItemAdapter(TouchListBoxItem elementAdapted) : base(elementAdapted)
        {
            MultiTouch.EnableGesture(elementAdapted, new SingleDownGesture(), new GestureHandler(this.OnSingleDown));
        }

        public virtual void OnSingleDown(object o, GestureEventArgs e)
        {
            // Selection is reported only when Focus returns true.
            if (TouchElement.Focus())
            {
                // Finds the ItemsControl that generated this container; nothing happens if it is
                // not a TouchListBox.
                TouchListBox listbox = ItemsControl.ItemsControlFromItemContainer(TouchElement) as TouchListBox;
                if (listbox != null)
                {
                    listbox.NotifyTouchListItemSelected(TouchElement);
                }
            }
        }
    }
}
