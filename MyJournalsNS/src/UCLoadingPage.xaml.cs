/*
 * Animates a loading indicator by cycling the opacity of each Image in StickGroup on a 50 ms
 * timer, marshalling every change onto the UI thread. StartTurning resets the state and starts the
 * timer. StopTurning only raises a flag; the timer stops itself once that flag is set and at least
 * 500 ms have passed since the start. Dispose stops the timer and unhooks its handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Timers;//动画第一个循环结束需要花费一定时间，必须使用此Timer，而不采用ParallelTimeline中的
using System.Threading;
using System.Windows.Threading;
using System.Diagnostics;
using SharedUtilities;
using System.Windows.Media.Effects;

namespace MyJournalsNS
{
    public partial class UCLoadingPage : UserControl,IDisposable
    {
        bool bLeastTimeout = false; //至少500毫秒的计时
        bool bStopTurning = false;//停止翻转(外部控制)
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the handler
        /// goes through Dispatcher.Invoke to touch controls.
        /// </summary>
        System.Timers.Timer _TimerForTurning = new System.Timers.Timer(50);
        System.Diagnostics.Stopwatch StopWatch = new System.Diagnostics.Stopwatch();
        public UCLoadingPage()
        {
            InitializeComponent();
            _TimerForTurning.Elapsed += new ElapsedEventHandler(_TimerForTurning_Elapsed);
        }

        public void StartTurning(string snapshotPath)
        {
            DoubleAnimation anim = new DoubleAnimation();
            anim.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 100));
            anim.From = 0;
            anim.To = 1;

            _TimerForTurning.Start();
            bLeastTimeout = bStopTurning = false;
            StopWatch.Reset();
            StopWatch.Start();
        }

        public void StopTurning()
        {
            bStopTurning = true;
        }

        void AnimationHide()
        {
            DoubleAnimation anim = new DoubleAnimation();
            anim.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 100));
            anim.From = 1;
            anim.To = 0;
        }

     
        void _TimerForTurning_Elapsed(object sender, ElapsedEventArgs e)
        {
            // 确保至少500毫秒
            if (!bLeastTimeout)
            {
                // The stopwatch is stopped only long enough to read Elapsed and is then restarted,
                // so its count keeps growing across ticks until 500 ms is reached.
                this.StopWatch.Stop();
                TimeSpan ts = this.StopWatch.Elapsed;
                if (ts.TotalMilliseconds >= 500)//这行使得动画至少500毫秒
                    bLeastTimeout = true;
                this.StopWatch.Start();
            }

            if (bStopTurning && bLeastTimeout)
            {
                ThreadStart tsnew = delegate { AnimationHide(); };
                // Invoke blocks this timer thread until the UI thread runs the delegate at
                // ApplicationIdle priority.
                this.Dispatcher.Invoke(tsnew, DispatcherPriority.ApplicationIdle, null);
                _TimerForTurning.Stop();

                bLeastTimeout = bStopTurning = false;
            }

            ThreadStart tsnew1 = delegate    //在UI线程中更新透明度，实现连续的渐隐渐现
            {
                //设置每个小圆的透明度
                for (int i = 0; i < StickGroup.Children.Count; i++)
                {

                    Image item = StickGroup.Children[i] as Image;
                    if (item != null)
                    {
                        // Each image steps 1, 0.9, 0.85 and so on, down by 0.05. Sixteen
                        // decrements take 0.9 to about 0.1, and the 0.09 to 0.11 window absorbs
                        // floating-point drift before the jump back to 1. One full cycle is
                        // therefore 18 ticks, about 900 ms.
                        if (item.Opacity <= 0.11 && item.Opacity >= 0.09)
                            item.Opacity = 1;
                        else if (item.Opacity == 1)
                            item.Opacity = 0.9;
                        else
                            item.Opacity = item.Opacity - 0.05; ;
                    }
                }
            };
            this.Dispatcher.Invoke(tsnew1, DispatcherPriority.ApplicationIdle, null);
        }

        public void Dispose()
        {
            _TimerForTurning.Stop();
            // Removal works with a new delegate instance because delegates compare equal by target
            // and method.
            _TimerForTurning.Elapsed -= new ElapsedEventHandler(_TimerForTurning_Elapsed);
        }
    }
}
