using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ListBoxControl3D;

namespace WPF_WebBrowserProject
{
    /// <summary>
    /// A strip of the suggestions window under the URL box: tiles on a one-row ListBox3D_H. Each
    /// kind of strip fills it with its own tiles and raises its own static events.
    /// </summary>
    public abstract class AutoCompleteStripControl : UserControl
    {
        public ListBox3D_H pictureSlider;
        public int iMaxItemCount = PrireTro.HostHelper.iMaxItemCount;
        private Grid gridLayout = new Grid();
        protected Point m_pMouseStartPoint = new Point();

        protected AutoCompleteStripControl()
        {
            pictureSlider = new ListBox3D_H(false, iMaxItemCount);
            gridLayout.Children.Add(pictureSlider);
            this.Content = gridLayout;
            // The strip's height in the suggestions window, as its fade rectangles: a Viewport3D has none of its own.
            this.Height = 150;
            pictureSlider.ScrollOffSetEvent += new ListBox3D_H.m_ScrollOffSetHandler(target);
            pictureSlider.bCanShowScrollBar = true;
            pictureSlider.DisableScrollBar = false;
        }

        public bool bHadItem()
        {
            return pictureSlider.Count > 0;
        }

        public void SetCameraLocationLeft()
        {
            pictureSlider.SetCameraLocationLeft();
        }

        public void SetCameraLocationRight()
        {
            pictureSlider.SetCameraLocationRight();
        }

        /// <summary>
        /// As in the favourites and history lists, the value is not read: the width follows the
        /// screen.
        /// </summary>
        public bool bChangeToPortrait
        {
            set
            {
                if (SystemParameters.PrimaryScreenWidth < SystemParameters.PrimaryScreenHeight)
                {
                    this.Width = 1080;
                    gridLayout.Width = 1010;
                }
                else
                {
                    this.Width = 1920;
                    gridLayout.Width = 1850;
                }
            }
        }

        protected abstract void target(double offsetRate);

        protected abstract void SetFadeOutLeftAndRights();

        protected void gadget_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_pMouseStartPoint = e.GetPosition(this);
        }
    }
}
