namespace RALNOLIO.Multitouch.Controls
{
    /// <summary>
    /// Marks an element drawn from the live touches.
    /// </summary>
    public interface ITouchable
    {
    }
}
