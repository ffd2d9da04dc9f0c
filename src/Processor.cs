namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// 所有手勢分析器的父類。
    /// </summary>
    public abstract class Processor
    {
        /// <summary>
        /// 所屬的手勢對象。
        /// </summary>
        protected BaseGesture Gesture;

        /// <summary>
        /// 構造方法。初始化該分析器所屬手勢。
        /// </summary>
        /// <param name="ges">該分析器的所屬手勢。</param>
        public Processor(BaseGesture ges)
        {
            // Subclasses reach the touch manager through this field; DSRProcessor reads
            // Gesture.Manager on every process call.
            Gesture = ges;
        }
        /// <summary>
        /// 當前數據幀未改變時的初始化方法。初始化一些運行數值。
        /// </summary>
        public virtual void Init()
        {
        }
    }
}
