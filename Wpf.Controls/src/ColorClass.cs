/*
 * Produces random colours and defines the event-argument types used with tabs. GetColor draws a
 * hue and a saturation from the shared Random, keeps the lightness fixed, and passes all three
 * through ColorTransform.HSLtoRGB. It then scales each 0–1 channel to a byte. The three EventArgs
 * classes only carry a TabItem or new-tab content, and one of them adds cancellation through
 * CancelEventArgs.
 */
namespace Wpf.Controls
{
    using System;
    using System.Windows.Media;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public static class ColorClass
    {
        public static Color GetColor()
        {
            double R, G, B;
            // Lightness is fixed at 0.3, which is below 0.5, so HSLtoRGB always takes its first
            // branch: temp1 = 0.3 * (1 + sat).
            double lum = 0.3; 
            double hue = random.NextDouble() * 360.0;      
            // Saturation falls in [0.2, 1.0), so no colour comes out fully grey.
            double sat = random.NextDouble() * 0.8 + 0.2;
            ColorTransform.HSLtoRGB(hue, sat, lum, out R, out G, out B);      
            // Each channel is in [0, 1], so 255 * channel fits a byte. The cast truncates it: 0.33
            // gives 84.15, which becomes 84.
            return Color.FromRgb((byte)(255 * R), (byte)(255 * G), (byte)(255 * B));
        }
        /// <summary>
        /// Seeded from the millisecond part of the clock, so the seed is always in 0–999.
        /// </summary>
        public static Random random = new Random(DateTime.Now.Millisecond);
    }

    public static class ColorTransform
    {
        public static void HSLtoRGB(double hue, double saturation, double luminance,
        out double red, out double green, out double blue)
        {
            double temp1;
            if (luminance < 0.5)
                temp1 = luminance * (1.0 + saturation);
            else
                temp1 = luminance + saturation - luminance * saturation;

            // temp1 is the upper channel level and temp2 the lower. For example, lum 0.3 and sat
            // 0.5 give temp1 = 0.45 and temp2 = 0.15.
            double temp2 = 2 * luminance - temp1;

            double h = hue / 360.0;
            double tempR, tempG, tempB;
            // Red and blue read the hue one third of the way ahead of and behind green. With h in
            // [0, 1), the offsets stay within [-1/3, 4/3), so Normalize needs only one wrap.
            tempR = h + 1.0 / 3.0;
            tempG = h;
            tempB = h - 1.0 / 3.0;
            tempR = Normalize(tempR);
            tempG = Normalize(tempG);
            tempB = Normalize(tempB);
            red = ComputeColor(temp1, temp2, tempR);
            green = ComputeColor(temp1, temp2, tempG);
            blue = ComputeColor(temp1, temp2, tempB);
        }

        // Helper function for HSLtoRGB
        private static double ComputeColor(double q, double p, double tc)
        {
            // The result ramps up from p to q, holds at q, ramps down, then holds at p. For
            // example, tc = 0.1, q = 0.45 and p = 0.15 give 0.15 + 0.3 * 6 * 0.1 = 0.33.
            if (tc < 1.0 / 6.0)
                return p + ((q - p) * 6 * tc);
            if (tc < 1.0 / 2.0)
                return q;
            if (tc < 2.0 / 3.0)
                return p + ((q - p) * 6 * (2.0 / 3.0 - tc));
            return p;
        }

        // Normalize temporary variable to 0.0 -> 1.0 range
        private static double Normalize(double tr)
        {
            if (tr < 0.0) return tr + 1.0;
            if (tr > 1.0) return tr - 1.0;
            return tr;
        }
    }

    public class TabItemEventArgs : EventArgs
    {
        public TabItem TabItem { get; private set; }
        public TabItemEventArgs(TabItem item)
        {
            TabItem = item;
        }
    }
    public class NewTabItemEventArgs : EventArgs
    {
        public object Content { get; set; }
    }

    public class TabItemCancelEventArgs : System.ComponentModel.CancelEventArgs
    {
        public TabItem TabItem { get; private set; }
        public TabItemCancelEventArgs(TabItem item)
        {
            TabItem = item;
        }
    }
}
