namespace RALNOLIO.Multitouch.Controls
{
    /// <summary>
    /// The left mouse button's actions that ITableWindow forwards to MouseInput.
    /// </summary>
    enum MouseAction
    {
        MouseDown = 0,
        MouseMove = 1,
        MouseUp = 2
    }
}
