using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrireTro;

namespace WPF_WebBrowserProject
{
    /// <summary>
    /// Turns the window's toolbar buttons and URL box into browser commands. Every HostHelper
    /// listens to DoBtnEvent and acts only when its area is the current one.
    /// </summary>
    public class BtnClass
    {
        public delegate void BtnDelegate(WBCMD.WBCMDenum inBtnEnum, RoutedEventArgs e);
        public event BtnDelegate DoBtnEvent;

        /// <summary>
        /// True from the first key typed in the URL box until it loses focus or Enter goes, so the
        /// page's own address changes don't overwrite what the user types.
        /// </summary>
        public bool bIsUserKeying = false;

        private TextBox m_txtWebURL;

        public BtnClass(WPF_WebBrowser inWindow)
        {
            m_txtWebURL = inWindow.txtWebControl.txtWebURL;

            Wire(inWindow.Btn_Prev, WBCMD.WBCMDenum.CMD_Browser_Back);
            Wire(inWindow.Btn_Next, WBCMD.WBCMDenum.CMD_Browser_Forward);
            Wire(inWindow.Btn_Home, WBCMD.WBCMDenum.CMD_Browser_HOME);
            Wire(inWindow.Btn_AddFav, WBCMD.WBCMDenum.CMD_Browser_AddFavorite);
            Wire(inWindow.Btn_Favorite, WBCMD.WBCMDenum.CMD_Browser_Fav);
            Wire(inWindow.Btn_Clip, WBCMD.WBCMDenum.CMD_Browser_AddClip);
            Wire(inWindow.Btn_ShowClip, WBCMD.WBCMDenum.CMD_Browser_AddMap);
            Wire(inWindow.Btn_Minimize, WBCMD.WBCMDenum.CMD_Browser_Min);
            Wire(inWindow.Btn_Close, WBCMD.WBCMDenum.CMD_Browser_Close);
            Wire(inWindow.Btn_Clip_SR, WBCMD.WBCMDenum.CMD_Browser_AddClip);
            Wire(inWindow.Btn_Helpe_SR, WBCMD.WBCMDenum.CMD_Browser_Help);
            Wire(inWindow.Btn_DualScreen_SR, WBCMD.WBCMDenum.CMD_Browser_Move);
            Wire(inWindow.Btn_Minimize_SR, WBCMD.WBCMDenum.CMD_Browser_Min);
            Wire(inWindow.Btn_Close_SR, WBCMD.WBCMDenum.CMD_Browser_Close);

            Wire(inWindow.txtWebControl.Btn_Go, WBCMD.WBCMDenum.CMD_Browser_Go);
            Wire(inWindow.txtWebControl.Btn_Refresh, WBCMD.WBCMDenum.CMD_Browser_Refresh);
            Wire(inWindow.txtWebControl.Btn_Stop, WBCMD.WBCMDenum.CMD_Browser_Stop);

            m_txtWebURL.PreviewKeyDown += new KeyEventHandler(txtWebURL_PreviewKeyDown);
            m_txtWebURL.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(txtWebURL_LostKeyboardFocus);
        }

        public string BW_URL
        {
            get { return m_txtWebURL.Text; }
            set { m_txtWebURL.Text = value; }
        }

        private void Wire(Button inButton, WBCMD.WBCMDenum inCMD)
        {
            inButton.Click += (sender, e) => SendBtnEvent(inCMD, e);
        }

        private void SendBtnEvent(WBCMD.WBCMDenum inCMD, RoutedEventArgs e)
        {
            if (inCMD == WBCMD.WBCMDenum.CMD_Browser_Go)
                bIsUserKeying = false;

            if (DoBtnEvent != null)
                DoBtnEvent(inCMD, e);
        }

        void txtWebURL_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter goes through the HostHelpers' own KeyDown handler.
            bIsUserKeying = (e.Key != Key.Return);
        }

        void txtWebURL_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            bIsUserKeying = false;
            SendBtnEvent(WBCMD.WBCMDenum.CMD_Browser_TxtURL_Leave, e);
        }
    }
}
