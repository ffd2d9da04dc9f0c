namespace RALNOLIO.Multitouch.Controls
{
    /// <summary>
    /// A control that follows the touches over it; NullGesture keeps both flags in step.
    /// </summary>
    public interface ITouchElement
    {
        bool IsTouchOver { get; set; }
        bool IsTouchPressed { get; set; }
    }
}
