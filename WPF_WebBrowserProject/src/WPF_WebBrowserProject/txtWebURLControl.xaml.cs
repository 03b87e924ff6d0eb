/*
 * Hosts a text element beside the Btn_Go button and, when ReSize is called, narrows the text
 * element so both fill the control's width.
 */
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Xml.XPath;

namespace WPF_WebBrowserProject
{
    public partial class txtWebURLControl : UserControl
    {

        public txtWebURLControl()
        {
            this.InitializeComponent();
            return;
        }

        /// <summary>
        /// 重新設定網址輸入區的大小
        /// </summary>
        public void ReSize() {
            // ActualWidth is zero before layout, and an unset Width is NaN, which yields NaN
            // (auto); e.g. 400 - 60 = 340.
            gTxtTarget.Width = this.Width - Btn_Go.ActualWidth;
            return;
        }

    }
}
