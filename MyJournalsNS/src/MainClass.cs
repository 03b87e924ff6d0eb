/*
 * Serves as the program's entry point and branches on the first command-line argument. Some
 * arguments perform one action on another window or helper and then exit. Others mark the run for
 * launching the journal UI. A launching run either starts the WPF App, after writing the browser
 * emulation registry value, or, if another instance already holds the singleton lock, restores and
 * foregrounds that instance's window. Web clip saves are handled in-process when no instance is
 * running; otherwise they are forwarded to the running instance as a string message, retrying
 * while its window may not exist yet.
 */
using System;
using Microsoft.Win32;
using MyWindowMessage;
using System.Windows.Interop;
using System.Windows;
using SharedUtilities;
using System.Threading;
using System.Reflection;

namespace MyJournalsNS
{
    class MainClass
    {
        // 安装浏览器对象模型功能
        private const string KEY_FEATURE_BROWSER_EMULATION = @"SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION";

        [STAThread]
        static void RegisterFeatureBrowserEmulation()
        {
            // Opened writable because a value is set below; a missing key is created, and if
            // creation also yields null nothing is written.
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(KEY_FEATURE_BROWSER_EMULATION, true);

            if (rk == null)
                rk = Registry.CurrentUser.CreateSubKey(KEY_FEATURE_BROWSER_EMULATION);

            if (rk != null)
            {
                // The value name is the assembly name plus .exe, which matches the running process
                // only while the executable file keeps the assembly's name.
                string strAppName = Assembly.GetExecutingAssembly().GetName().Name;

                //IE8的值8888  IE9的值9999  IE10的值10001
                //8000:进入IE8标准模式渲染网页
                //FEATURE_BROWSER_EMULATION：HKLM和HKCU同时存在时，读取HKCU
                rk.SetValue(strAppName + ".exe", 8000);
                rk.Close();
            }
        }

        [STAThread]
        static void NotifyFirstInstance(int wParam, string strParam, int dwEvent)
        {
            // 尝试多次,可能现在主界面还没建立,需要等一下
            int iMaxTry = 20;
            // Up to 20 attempts 500 ms apart, so the sender waits about 10 seconds at most for the
            // first instance's window; if it never appears the message is dropped silently.
            for (int i = 0; i < iMaxTry; i++)
            {
                IntPtr hwnd = Win32.FindWindow(null, MyJournalRegistryTheme.WindowTitle);
                if (hwnd != IntPtr.Zero)
                {
                    WindowsMessageClass.SendMessageString(hwnd, wParam, strParam, dwEvent);
                    break;
                }
                Thread.Sleep(500);
            }

        }


        #region 程序的主入口

        /// <summary>
        /// 程序的主入口
        /// </summary>
        [STAThread]
        static void Main()
        {
            bool launch = false;// 以常规方式启动
            // GetCommandLineArgs puts the program path at index 0, so Length 1 means no arguments
            // and oCommandLines[1] is the first real argument.
            string[] oCommandLines = Environment.GetCommandLineArgs();
            try
            {
                // An unrecognized first argument, or a known one with the wrong argument count,
                // leaves launch false so the process exits without doing anything.
                if (oCommandLines.Length > 1) //Windows Install
                {
                    if (oCommandLines[1] == "EditMode")
                    {
                        if (oCommandLines.Length == 2)
                        {
                            launch = true;
                            InitParameter.editMode = true;
                        }
                    }
                    else if (oCommandLines[1] == "ShowHelpFile")
                    {
                        if (oCommandLines.Length == 2)
                        {
                            HelpFile.Show();
                        }
                    }
                    else if (oCommandLines[1] == "HideKeyboard") // 隐藏键盘
                    {
                        if (oCommandLines.Length == 2)
                        {
                            Keyboard.Hide();
                        }
                    }
                    else if (oCommandLines[1] == "MaxIE") // 由多触压感浏览器的键盘退出按钮启动,参考KeyboardMessage.RaisePropertyChanged
                    {
                        if (oCommandLines.Length == 3)
                        {
                            // The handle arrives as decimal text; a non-numeric value makes
                            // Convert.ToInt32 throw, which the outer catch logs.
                            IntPtr hwnd = (IntPtr)Convert.ToInt32(oCommandLines[2]);
                            if (hwnd != IntPtr.Zero)
                            {
                                Win32.ShowWindow(hwnd, Win32.SHOW_WINDOW.SW_MAXIMIZE);
                            }
                        }
                    }
                    else if (oCommandLines[1] == "RestoreIE") // 前台启动时,唤醒IE程序
                    {
                        if (oCommandLines.Length == 3)
                        {
                            IntPtr hwnd = (IntPtr)Convert.ToInt32(oCommandLines[2]);
                            Win32.ShowWindow(hwnd, Win32.SHOW_WINDOW.SW_RESTORE);
                        }
                    }
                    else if (oCommandLines[1] == "SaveWebClip") // 参考HotkeyMessage.cs, 由浏览器启动
                    {
                        if (oCommandLines.Length == 4)
                        {
                            if (SingleInstance.CheckSingleton()) // 自身未启动,则马上加载数据并处理
                            {
                                string TechText = MUISetting.GetMUIString(null, "MyJournalsNS", "MyJournal", "TechText");
                                string SportsText = MUISetting.GetMUIString(null, "MyJournalsNS", "MyJournal", "SportsText");
                                string EnterText = MUISetting.GetMUIString(null, "MyJournalsNS", "MyJournal", "EnterText");
                                string PoliticsText = MUISetting.GetMUIString(null, "MyJournalsNS", "MyJournal", "PoliticsText");
                                string BusinessText = MUISetting.GetMUIString(null, "MyJournalsNS", "MyJournal", "BusinessText");
                                // The localized titles are passed to Load in this fixed order:
                                // Tech, Sports, Enter, Politics, Business.
                                string[] tabTitles = new string[] { TechText, SportsText, EnterText, PoliticsText, BusinessText };
                                MyJournalManager2.Load(tabTitles);
                                MyJournalManager2.SaveNewClip(oCommandLines[2]);
                            }
                            else // 自身已被启动,则把消息传给它处理
                            {
                                int dwEvent = Convert.ToInt32(oCommandLines[3]); // 存储时间
                                // The time value travels as wParam, the clip argument as the
                                // string payload, and saveWebClip as the event kind.
                                NotifyFirstInstance(dwEvent, oCommandLines[2], (int)MyJournalMessage.saveWebClip);
                            }
                        }
                    }
                    else if (oCommandLines[1] == "DoWebClip")
                    {
                        if (oCommandLines.Length == 2)
                        {
                            DoWebClipHelper.DoWebClip(true);
                        }
                    }
                    else if (oCommandLines[1] == "ShowMyJournal") //Windows Install for .Net Client to launch
                    {
                        // Unlike the other branches, any extra arguments after ShowMyJournal are
                        // not checked.
                        launch = true;
                    }
                }
                else if (oCommandLines.Length == 1) // 前台手工启动
                {
                    launch = true;
                }

                if (launch)
                {
                    if (SingleInstance.CheckSingletonLock()) // 自身未启动
                    {
                        // The emulation value is written before the App object is created, so it
                        // is in place before any window of this process is built.
                        RegisterFeatureBrowserEmulation();
                        App app = new App();
                        app.InitializeComponent();
                        app.Run();
                    }
                    else // 自身已启动,则激活它
                    {
                        // Reached when the singleton lock is held elsewhere: the running instance
                        // is found by its window title, restored and brought to the foreground,
                        // and this process then ends.
                        IntPtr hWnd = Win32.FindWindow(null, MyJournalRegistryTheme.WindowTitle);
                        Win32.ShowWindow(hWnd, Win32.SHOW_WINDOW.SW_RESTORE);
                        Win32.SetForegroundWindow(hWnd);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any branch, including bad handle or time arguments, end up here,
                // and the process exits normally after logging them.
                DebugLog.WriteLineFile(ex.ToString());
            }
        }
        #endregion
    }
}
