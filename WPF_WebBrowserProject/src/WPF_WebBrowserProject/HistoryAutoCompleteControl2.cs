using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using DraggableListGadgetControl;
using PrireTro;

namespace WPF_WebBrowserProject
{
    /// <summary>
    /// The recent-pages strip in search form: the visited pages whose address or title holds the
    /// typed text, as HistoryGadget tiles on a ListBox3D_H. Its events are static, like the
    /// history list's LaunchWebBrowser.
    /// </summary>
    public class HistoryAutoCompleteControl2 : AutoCompleteStripControl
    {
        public delegate void SetFadeOutLeftAndRightDelegate(bool SetFadeOutLeftAndRight);
        public static event SetFadeOutLeftAndRightDelegate SetFadeOutLeftAndRight;
        public delegate void SetScrollBarPositionDelegate(double ScrollBarPosition);
        public static event SetScrollBarPositionDelegate SetScrollBarPosition;
        public static event MyHistoryDraggableListControl.LaunchWebBrowserDelegate LaunchWebBrowser;

        /// <summary>
        /// Matching ignores case; the newest pages come first. An empty text leaves the strip
        /// empty.
        /// </summary>
        public void SearchHistory(string sText)
        {
            pictureSlider.Clear();
            if (string.IsNullOrEmpty(sText))
            {
                SetFadeOutLeftAndRights();
                return;
            }

            string sKey = sText.ToLower();
            List<CWebBrowserTag> history = MyHistoryDraggableListControl.m_HistoryInfoXMLForBrowserList;
            for (int i = history.Count - 1; i >= 0; i--)
            {
                CWebBrowserTag tag = history[i];
                if (tag == null || string.IsNullOrEmpty(tag._URL))
                    continue;
                string sTitle = tag.sWebTitle == null ? "" : tag.sWebTitle;
                if (!tag._URL.ToLower().Contains(sKey) && !sTitle.ToLower().Contains(sKey))
                    continue;

                HistoryGadget gadget = new HistoryGadget(tag._TabID, sTitle, tag.sImageURL, tag._URL);
                gadget.bResetTitleLocation = true;
                gadget.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(gadget_PreviewMouseLeftButtonDown);
                gadget.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(gadget_PreviewMouseLeftButtonUp);
                pictureSlider.add(gadget);
            }
            SetFadeOutLeftAndRights();
        }

        protected override void target(double offsetRate)
        {
            if (SetScrollBarPosition != null)
                SetScrollBarPosition(offsetRate);
        }

        protected override void SetFadeOutLeftAndRights()
        {
            if (SetFadeOutLeftAndRight != null)
                SetFadeOutLeftAndRight(pictureSlider.Count > iMaxItemCount);
        }

        /// <summary>
        /// A click is a release at the press position on the tile's picture.
        /// </summary>
        void gadget_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HistoryGadget gadget = sender as HistoryGadget;
            if (gadget != null && gadget.IsMyWebImageMouseDown && m_pMouseStartPoint == e.GetPosition(this))
            {
                gadget.IsMyWebImageMouseDown = false;
                if (LaunchWebBrowser != null)
                    LaunchWebBrowser(gadget.m_HistoryURL);
            }
        }
    }
}
