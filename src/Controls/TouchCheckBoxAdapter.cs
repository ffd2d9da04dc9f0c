/*
 * Makes a gesture click on a TouchCheckBox toggle its check state before the base class's
 * OnGestureClick runs.
 */
using System.Windows;
using System.Windows.Input;
using RALNOLIO.Multitouch.Controls.Primitives;
using RALNOLIO.Multitouch.Utility;

namespace RALNOLIO.Multitouch.Controls
{
    internal class TouchCheckBoxAdapter : TouchButtonBaseAdapter<TouchCheckBox>
    {
        public TouchCheckBoxAdapter(TouchCheckBox element)
            : base(element)
        {
        }

        protected override void OnGestureClick(object sender, GestureEventArgs e)
        {
            this.OnTouchToggle(e);
            base.OnGestureClick(sender, e);
        }

        protected virtual void OnTouchToggle(GestureEventArgs args)
        {
            TouchCheckBox element = this.TouchElement;
            // Cycle: true becomes null when three-state, else false; null becomes false and false
            // becomes true, since HasValue is true only for false.
            if (element.IsChecked == true)
            {
                element.IsChecked = element.IsThreeState ? (bool?)null : (bool?)false;
            }
            else
            {
                element.IsChecked = element.IsChecked.HasValue;
            }
        }
    }

}
