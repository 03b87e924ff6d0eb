/*
 * Turns three UI elements into a push button: whole takes the mouse input, normal is the resting
 * visual and press is an overlay that stays visible while the left button is held over whole.
 * Left-button-down shows press, optionally captures the mouse and subscribes a move handler that
 * hides press whenever the pointer leaves the hit-tested area of whole. Left-button-up releases
 * capture, drops the move handler, resets both visuals and raises Click and Click2 only if press
 * was still visible, so a release after dragging off the button does nothing. With
 * doNothingIfMoved set, any pointer movement between down and up also suppresses both events.
 * Dispose only clears the subscribers.
 */
using System;

namespace SharedUtilities
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    // 一般按鈕元件
    public class CommonButtonHelper : IDisposable
    {
        /// <summary>
        /// Parameterless callback, raised after a press and release that both happen over whole.
        /// </summary>
        public delegate void ClickEvent();

        public event ClickEvent Click;

        /// <summary>
        /// Variant that also receives the sender and the mouse-up arguments of the releasing click.
        /// </summary>
        public delegate void ClickEvent2(object sender, MouseButtonEventArgs e);

        public event ClickEvent2 Click2;

        UIElement whole;
        UIElement normal;
        UIElement press;

        /// <summary>
        /// Default true: capturing lets moves and the release outside whole still reach these
        /// handlers, so press can be hidden when the pointer leaves.
        /// </summary>
        bool captureMouse = true;
        /// <summary>
        /// Copied into e.Handled of every handled event, so by default parent elements do not also
        /// react to the routed mouse events.
        /// </summary>
        bool handled = true;
        bool doNothingIfMoved;
        /// <summary>
        /// Set by OnMouseMove as soon as the position differs from mouseDownPosition at all, so
        /// even a sub-pixel jitter counts as moved.
        /// </summary>
        bool isMoved;
        Point mouseDownPosition;

        public CommonButtonHelper(UIElement whole, UIElement normal, UIElement press)
        {
            this.Init(whole, normal, press);
        }

        /// <summary>
        /// Init runs first and the flags are overwritten afterwards; this order is harmless because
        /// the handlers read the flags only when events fire.
        /// </summary>
        public CommonButtonHelper(UIElement whole, UIElement normal, UIElement press, bool captureMouse, bool handled, bool doNothingIfMoved)
        {
            this.Init(whole, normal, press);
            this.captureMouse = captureMouse;
            this.handled = handled;
            this.doNothingIfMoved = doNothingIfMoved;
        }

        /// <summary>
        /// whole must be non-null here, and normal and press must be non-null before the first
        /// click, or the handlers throw NullReferenceException.
        /// </summary>
        void Init(UIElement whole, UIElement normal, UIElement press)
        {
            this.whole = whole;
            this.normal = normal;
            this.press = press;
            this.whole.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
            this.whole.MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseLeftButtonUp);
        }

        void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.normal.Visibility = System.Windows.Visibility.Visible;
                this.press.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.normal.Visibility = System.Windows.Visibility.Visible;
                this.press.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Subscribed only between button-down and button-up. The point is taken relative to whole,
        /// so HitTest returns null once the pointer is off every visual of whole; for example,
        /// dragging off the button hides press, and releasing there then raises no click. Without
        /// capture, moves outside whole are not delivered, so press stays as it was last set.
        /// </summary>
        void OnMouseMove(object sender, MouseEventArgs e)
        {
            Point pos = e.GetPosition(this.whole);
            HitTestResult hitResult = VisualTreeHelper.HitTest(this.whole, pos);
            if (pos.X != this.mouseDownPosition.X || pos.Y != this.mouseDownPosition.Y)
            {
                this.isMoved = true;
            }
            if (hitResult != null)
            {
                this.normal.Visibility = System.Windows.Visibility.Visible;
                this.press.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.normal.Visibility = System.Windows.Visibility.Visible;
                this.press.Visibility = System.Windows.Visibility.Hidden;
            }
            e.Handled = this.handled;
        }

        /// <summary>
        /// press.IsVisible must be read before press is hidden on the next lines, or isPress would
        /// always be false. IsVisible is also false when press or an ancestor is not rendered.
        /// </summary>
        void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.whole.ReleaseMouseCapture();
            this.whole.MouseMove -= OnMouseMove;
            Boolean isPress = this.press.IsVisible;
            this.normal.Visibility = System.Windows.Visibility.Visible;
            this.press.Visibility = System.Windows.Visibility.Hidden;
            // Equivalent to !doNothingIfMoved || !isMoved: a move cancels the click only when
            // doNothingIfMoved is set.
            if (!this.doNothingIfMoved || (this.doNothingIfMoved && !this.isMoved))
            {
                if (this.Click != null)
                {
                    if (isPress)
                    {
                        this.Click();
                    }
                }
                if (this.Click2 != null)
                {
                    if (isPress)
                    {
                        this.Click2(sender, e);
                    }
                }
            }
            e.Handled = this.handled;
        }

        /// <summary>
        /// isMoved and mouseDownPosition are reset on every press so each click is judged on its
        /// own movement. The move handler is removed before it is added so that two downs without
        /// an up in between never subscribe it twice.
        /// </summary>
        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.isMoved = false;
            this.mouseDownPosition = e.GetPosition(this.whole);
            this.normal.Visibility = System.Windows.Visibility.Visible;
            this.press.Visibility = System.Windows.Visibility.Visible;
            if (this.captureMouse)
            {
                this.whole.CaptureMouse();
            }
            this.whole.MouseMove -= OnMouseMove;
            this.whole.MouseMove += new MouseEventHandler(OnMouseMove);
            e.Handled = this.handled;
        }

        void CommonButtonMouseDown(UIElement whole, UIElement pressed, MouseEventHandler mouseMoveDelegator, MouseButtonEventArgs e)
        {
            pressed.Visibility = Visibility.Visible;
            whole.CaptureMouse();
            whole.MouseMove -= mouseMoveDelegator;
            whole.MouseMove += mouseMoveDelegator;
        }

        bool CommonButtonMouseUp(UIElement whole, UIElement pressed, MouseEventHandler mouseMoveDelegator, MouseButtonEventArgs e)
        {
            whole.ReleaseMouseCapture();
            whole.MouseMove -= mouseMoveDelegator;
            Boolean isPress = (pressed.Visibility == System.Windows.Visibility.Visible);
            pressed.Visibility = Visibility.Hidden;
            return isPress;
        }

        void CommonButtonMouseMove(UIElement whole, UIElement pressed, MouseEventArgs e)
        {
            Point pos = e.GetPosition(whole);
            HitTestResult hitResult = VisualTreeHelper.HitTest(whole, pos);
            if (hitResult != null)
            {
                pressed.Visibility = Visibility.Visible;
            }
            else
            {
                pressed.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Only the public events are cleared; the handlers attached to whole in Init stay
        /// attached.
        /// </summary>
        public void Dispose()
        {
            this.Click = null;
            this.Click2 = null;
        }
    }
}
