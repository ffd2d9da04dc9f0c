/*
 * Handler signatures for routed touch and gesture events, one for each argument class, so each
 * registration in TouchEvent can name the delegate that matches its args. ZeroParamHandler takes
 * no arguments.
 */
namespace RALNOLIO.Multitouch
{
    public delegate void TouchHandler(object sender, TouchEventArgs e);

    public delegate void GestureHandler(object sender, GestureEventArgs e);

    public delegate void DragHandler(object sender, DragMoveEventArgs e);

    public delegate void FlickHandler(object sender, FlickEventArgs e);

    public delegate void RotateHandler(object sender, RotateEventArgs e);

    public delegate void ZoomHandler(object sender, ZoomEventArgs e);

    public delegate void ManipulateHandler(object sender, ManipulateEventArgs e);

    public delegate void ZeroParamHandler();
}
