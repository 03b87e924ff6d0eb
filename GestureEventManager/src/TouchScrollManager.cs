using System;
using System.Windows;
using System.Windows.Input;

namespace GestureEventManager
{
    /// <summary>
    /// We only use the dependency property so we can properly set the bindings for our TouchScrollManager
    /// </summary>
    public class TouchScrollManager : DependencyObject
    {
        // we are attaching our TSM to the viewer so we can access any properties of the viewer
        private TouchScrollViewer touchScrollViewer;
        private Point dragOrigin;
        private Point dragPosition;
        private Vector dragDelta;
        private bool didTap;

        #region Events

        public event Action Touch;
        public event Action<Vector> DragDelta;
        public event Action<Vector> DragEnd;

        #endregion

        #region Properties

        public bool IsDragging { get; private set; }
        public bool HandlesHorizontal { get; set; }
        public bool HandlesVertical { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Hooks preview stylus down, mouse down (including already-handled ones), stylus move,
        /// stylus up and system gestures on the viewer.
        /// </summary>
        public TouchScrollManager(TouchScrollViewer touchScrollViewer)
        {
            this.touchScrollViewer = touchScrollViewer;
            this.didTap = false;

            // how a touch begins
            this.touchScrollViewer.AddHandler(UIElement.PreviewStylusDownEvent, new StylusDownEventHandler(PreviewStylusDown), false);
            // handle everything that isn't a stylus down
            this.touchScrollViewer.AddHandler(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(PreviewMouseDown), true);

            // what happens as the stylus is being dragged
            this.touchScrollViewer.AddHandler(UIElement.StylusMoveEvent, new StylusEventHandler(StylusMove), false);

            // what happens when touch is released
            this.touchScrollViewer.AddHandler(UIElement.StylusUpEvent, new StylusEventHandler(StylusUp), false);

            // what kind of event was Flick or Tap
            this.touchScrollViewer.AddHandler(UIElement.StylusSystemGestureEvent, new StylusSystemGestureEventHandler(StylusSystemGesture), false);
        }

        #endregion

        #region Attachable Property

        /// <summary>
        /// Attached property marking an element as owning a manager, checked before taking stylus
        /// capture from it.
        /// </summary>
        public static readonly DependencyProperty TouchScrollManagerProperty =
            DependencyProperty.RegisterAttached("TouchScrollManager", typeof(TouchScrollManager), typeof(TouchScrollManager), new UIPropertyMetadata(null));

        public static TouchScrollManager GetTouchScrollManager(DependencyObject obj)
        {
            return obj.GetValue(TouchScrollManagerProperty) as TouchScrollManager;
        }

        public static void SetTouchScrollManager(DependencyObject obj, TouchScrollManager value)
        {
            obj.SetValue(TouchScrollManagerProperty, value);
        }

        #endregion

        private void OnTouch()
        {
            if (Touch != null)
            {
                Touch();
            }
        }

        private void OnDragDelta()
        {
            if (DragDelta != null)
            {
                DragDelta(this.dragDelta);
            }
        }

        private void OnDragEnd()
        {
            if (DragEnd != null)
            {
                DragEnd(this.dragDelta);
            }
        }

        /// <summary>
        /// Mouse presses are swallowed unless a tap gesture came just before; that one press is let
        /// through so tapped controls still get clicks.
        /// </summary>
        private void PreviewMouseDown(object source, MouseButtonEventArgs e)
        {
            // This is to prevent a crash when using the touchpad
            if (this.didTap)
            {
                this.didTap = false;
                e.Handled = false;
                return;
            }

            e.Handled = true;
            return;
        }

        private void PreviewStylusDown(object source, StylusEventArgs e)
        {
            // show the scrollbar IMMEDIATELY on stylus press
            this.touchScrollViewer.ShowHideVerticalScrollBar(true);
            // Marking stylus down handled keeps children from taking the press before a drag is
            // decided.
            e.Handled = true;
            OnTouch();
            this.dragOrigin = e.StylusDevice.GetPosition(this.touchScrollViewer);
        }

        private void StylusMove(object sender, StylusEventArgs e)
        {
            if (IsDragging)
            {
                DoDrag();
            }
            else
            {
                this.dragPosition = e.StylusDevice.GetPosition(this.touchScrollViewer);
                // Drag origin minus current point: moving the finger 10 units down gives a Y delta
                // of -10.
                this.dragDelta = Point.Subtract(this.dragOrigin, this.dragPosition);

                // Dragging starts only after the system minimum distance on a handled axis, so
                // small jitters stay taps.
                if ((HandlesHorizontal &&
                    Math.Abs(dragDelta.X) >= SystemParameters.MinimumHorizontalDragDistance)
                    ||
                    (HandlesVertical &&
                    Math.Abs(dragDelta.Y) >= SystemParameters.MinimumVerticalDragDistance))
                {
                    //check to see if another item has captured the mouse already
                    if (Stylus.CurrentStylusDevice.Captured != null)
                    {
                        //Nested elements may also carry a TouchScrollManager; leave their capture alone.
                        if (Stylus.CurrentStylusDevice.Captured is DependencyObject
                            && (Stylus.CurrentStylusDevice.Captured as DependencyObject).GetValue(TouchScrollManagerProperty) as TouchScrollManager != null)
                        {
                            //nothing to do here.  just return
                            return;
                        }

                        //release the capture and steamroll over it.
                        Stylus.CurrentStylusDevice.Captured.ReleaseStylusCapture();
                    }
                    // Capture keeps move and up events coming to the viewer while the finger
                    // leaves it.
                    this.IsDragging = true;
                    this.touchScrollViewer.CaptureStylus();
                }
            }
        }

        private void StylusUp(object source, StylusEventArgs e)
        {
            // hide the scrollbar IMMEDIATELY on stylus release
            this.touchScrollViewer.ShowHideVerticalScrollBar(false);
            if (IsDragging)
            {
                EndDrag();
            }
        }

        private void StylusSystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            if (e.SystemGesture == SystemGesture.Flick)
            {
                // A flick reports the last delta as the drag end, even if no drag started.
                OnDragEnd();
            }
            else if (e.SystemGesture == SystemGesture.Tap)
            {
                this.didTap = true;
            }
        }

        //Called on dragging
        private void DoDrag()
        {
            Point newPosition = Stylus.CurrentStylusDevice.GetPosition(this.touchScrollViewer);

            // Repeated positions are skipped so listeners never see a zero step.
            if (newPosition == this.dragPosition)
            {
                return;
            }

            this.dragDelta = Point.Subtract(this.dragPosition, newPosition);

            this.dragPosition = newPosition;

            // Axes the manager does not handle are zeroed, so only permitted scrolling is
            // reported.
            if (!HandlesHorizontal)
            {
                this.dragDelta.X = 0;
            }

            if (!HandlesVertical)
            {
                this.dragDelta.Y = 0;
            }

            if (dragDelta.Length != 0)
            {
                OnDragDelta();
            }
        }

        private void EndDrag()
        {
            // Cleared before releasing capture so moves raised during release are not treated as
            // drags.
            IsDragging = false;
            this.touchScrollViewer.ReleaseStylusCapture();
            OnDragEnd();
        }
    }
}
