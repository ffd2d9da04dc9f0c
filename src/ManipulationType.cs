namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// What GroupManipulationProcessor made of a frame: nothing, a one-point move, or a two-point
    /// move, scale and rotate.
    /// </summary>
    public enum ManipulationType
    {
        OPERATION_NONE,
        OPERATION_SINGLE,
        OPERATION_DUAL
    }
}
