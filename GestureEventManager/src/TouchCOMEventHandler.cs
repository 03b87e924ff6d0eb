using System;
using Intel.TouchLib_Shim;

namespace GestureEventManager
{
    class TouchCOMEventHandler : ITouchCOMEventHandler
    {
        private TouchEngineManager touchEngineManager;

        /// <summary>
        /// Constructor.
        /// Creates an instance of the EventHandler object, that listens to touch processing.
        /// </summary>
        /// <param name="touchEngineManager">Manager that processes the received touch points.</param>
        public TouchCOMEventHandler(TouchEngineManager touchEngineManager)
        {
            this.touchEngineManager = touchEngineManager;
        }

        public void BaselineComputed(bool bReady) { }

        public ProcessTPReturnValue ProcessTouchPoints(TouchPointList tplInput, ref TouchPointList tplRejected)
        {
            // All touch frames pass straight to the manager, which decides what is rejected.
            return touchEngineManager.ProcessTouchPoints(tplInput, ref tplRejected);
        }

        public bool ReceiveGesture(GestureReport report)
        {
             // The manager hands the report to the current touch engine user; true means it was
             // consumed.
             return touchEngineManager.ReceiveGesture(report);
        }

        public void ReceiveNewFrame(bool bRaw, FrameData frame) { }
    }
}
