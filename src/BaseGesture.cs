using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace RALNOLIO.Multitouch
{
	public delegate void TouchInvokeHandler(TouchEventArgs e);

	/// <summary>
	/// basic gesture class
	/// </summary>
	public abstract class BaseGesture : IGestureBase
	{
		protected const long INVALIDFRAME = -10000;
		protected const double INVALIDPOSITION = -10000;

		public RoutedEvent GestureEvent { get; internal set; }

        // manager
        public TouchManager Manager { get; internal set; }

        // object this gesture is attached to
        public IInputElement Obj
        {
            get
            {
                // Without a manager there is no target, even if a local object is set; otherwise
                // the manager's object is used when none is set here.
                if (Manager != null)
                {
                    if (_obj != null)
                        return _obj;
                    else
                        return Manager.Obj;
                }
                else
                    return null;
            }
        }
		private IInputElement _obj;

		// should gesture operate on events, that have been already handled
		internal virtual bool IsHandledEventsToo { get { return isHandledEventsToo; } set { isHandledEventsToo = value; } }
		private bool isHandledEventsToo;

		/// <summary>
		/// True while the gesture is attached and may act; a manipulator clears it once its
		/// inertia has run out and sets it again when a new manipulation starts.
		/// </summary>
		public bool IsActive { get; protected set; }

		public BaseGesture() : base()
		{
			GestureEvent = null;
			_obj = null;
			isHandledEventsToo = false;
			IsActive = true;
		}

		~BaseGesture()
		{
		}

		internal virtual void Init(TouchManager manager)
		{
			Manager = manager;
		}

		internal void InvokeTouchHandler(TouchInvokeHandler genericHandler, TouchEventArgs e)
		{
			// Run the handler for unhandled events; handled ones pass only when IsHandledEventsToo
			// is set, which defaults to false.
			if (!e.Handled || (e.Handled && IsHandledEventsToo))
				genericHandler(e);
		}


		/// <summary>
		/// Raises args on the gesture's element, where TouchManager.AddGesture added the handler.
		/// </summary>
		protected void RaiseGestureEvent(BaseGestureEventArgs args)
		{
			Obj.RaiseEvent(args);
		}

		/// <summary>
		/// Gives args a snapshot of the manager's blobs as they are now.
		/// </summary>
		protected void AppendTouchBlobInfor(BaseGestureEventArgs args)
		{
			List<BlobInfo> blobs = new List<BlobInfo>();
			foreach (BlobInfo blob in Manager.Blobs)
			{
				blobs.Add(blob.Clone());
			}
			args.BlobInfoList = blobs;
		}

		public virtual void TouchDownHandler(TouchEventArgs e) { }
		public virtual void TouchMoveHandler(TouchEventArgs e) { }
		public virtual void TouchUpHandler(TouchEventArgs e) { }

        internal virtual bool IsOnFrameEnabled() { return true; }
		protected internal virtual void OnFrame(long frameID) { }
        /// <summary>
        /// Clearing Manager also makes Obj return null from here on.
        /// </summary>
        protected internal virtual void Dispose() { Manager = null; }
}
}
