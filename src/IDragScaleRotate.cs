using System.Windows;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// The velocities of one drag, scale and rotate frame, as the smoothers read and write them.
    /// </summary>
    public interface IDragScaleRotate
    {
        Vector translateVelocity { get; set; }
        double scaleVelocity { get; set; }
        double angleVelocity { get; set; }
    }
}
