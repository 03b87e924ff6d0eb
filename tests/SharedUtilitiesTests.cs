/*
 * Checks two shared helpers: the UI culture lookup, which turns Hong Kong Chinese into the neutral
 * zh-Hant culture but keeps zh-CN as it is, and the copy-data message helpers, where a string
 * packed with its source reads back unchanged together with its event number.
 */
using System;
using System.Globalization;
using System.Threading;
using MyWindowMessage;
using SharedUtilities;
using Xunit;

namespace FrontEnd.Tests
{
    public class MUISettingTests
    {
        [Fact]
        public void TraditionalChineseRegionsShareZhHant()
        {
            // CurrentUICulture belongs to the thread, so it is saved here and restored in finally;
            // otherwise the change would carry into later tests on the same thread.
            CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-HK");
                Assert.Equal("zh-Hant", MUISetting.GetUICulture().Name);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
                Assert.Equal("zh-CN", MUISetting.GetUICulture().Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }
    }

    public class WindowsMessageTests
    {
        [Fact]
        public void CopyDataMessageCarriesStringAndEvent()
        {
            IntPtr lParam = WindowsMessageClass.PackCopyData("http://example.com/--;;;;;--C:\\thumbs\\1.png", WindowsMessageClass.WindowsMessageFromWhere.MyFileName);
            try
            {
                WindowsMessageClass.myWindoswMessage message = WindowsMessageClass.ConvertMsgToString(lParam);
                Assert.Equal("http://example.com/--;;;;;--C:\\thumbs\\1.png", message.sMessage);
                Assert.Equal(1025, message.dwEvent);
            }
            finally
            {
                // This sits in finally so the packed lParam reaches FreeCopyData even when an
                // assertion throws.
                WindowsMessageClass.FreeCopyData(lParam);
            }
        }
    }
}
