/*
 * Action codes 0, 1 and 2 for down, move and up, the same values as the constants in RawBlob.
 */
namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 触点动作
    /// </summary>
    enum TouchAction
    {
        TouchDown = 0,
        TouchMove = 1,
        TouchUp = 2
    }
}
