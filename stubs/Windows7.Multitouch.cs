// Stand-in for the Windows 7 multitouch .NET interop library (Windows7.Multitouch.dll with its
// Handler, Manipulation and WPF parts), which no package registry serves. It holds only the
// members ListBoxControl3D's ListBox3D_H calls: the digitizer query, the WPF stylus switch, the Point
// conversion and a manipulation processor that hands on to the framework's
// System.Windows.Input.Manipulations.ManipulationProcessor2D.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Input.Manipulations;

namespace Windows7.Multitouch
{
    /// <summary>
    /// What the digitizer reports through GetSystemMetrics(SM_DIGITIZER).
    /// </summary>
    public class DigitizerCapabilities
    {
        private const int SM_DIGITIZER = 94;
        private const int NID_MULTI_INPUT = 0x40;
        private const int NID_READY = 0x80;

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);

        private readonly int status;

        internal DigitizerCapabilities()
        {
            try
            {
                status = GetSystemMetrics(SM_DIGITIZER);
            }
            catch (Exception)
            {
                // No user32 (not Windows): no digitizer.
                status = 0;
            }
        }

        /// <summary>
        /// True when a digitizer taking several contacts at once is ready.
        /// </summary>
        public bool IsMultiTouchReady
        {
            get { return (status & (NID_READY | NID_MULTI_INPUT)) == (NID_READY | NID_MULTI_INPUT); }
        }
    }
}

namespace Windows7.Multitouch.Handler
{
    public static class Handler
    {
        public static DigitizerCapabilities DigitizerCapabilities
        {
            get { return new DigitizerCapabilities(); }
        }
    }
}

namespace Windows7.Multitouch.WPF
{
    public static class Factory
    {
        /// <summary>
        /// Lets touch contacts on the window arrive as plain stylus down/move/up events: the flick
        /// and press-and-hold gestures, which would swallow a moving or held contact, are turned
        /// off. The window must exist.
        /// </summary>
        public static void EnableStylusEvents(Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }
            Stylus.SetIsFlicksEnabled(window, false);
            Stylus.SetIsPressAndHoldEnabled(window, false);
        }

        public static PointF ToDrawingPointF(this System.Windows.Point point)
        {
            return new PointF((float)point.X, (float)point.Y);
        }
    }
}

namespace Windows7.Multitouch.Manipulation
{
    [Flags]
    public enum ProcessorManipulations
    {
        All = Manipulations2D.All
    }

    public class ManipulationDeltaEventArgs : EventArgs
    {
        public ManipulationDeltaEventArgs(SizeF translationDelta)
        {
            TranslationDelta = translationDelta;
        }

        /// <summary>
        /// The move of the contacts' centre since the last delta.
        /// </summary>
        public SizeF TranslationDelta { get; private set; }
    }

    /// <summary>
    /// Keeps the contacts that are down and hands each change to ManipulationProcessor2D, whose
    /// deltas come back as ManipulationDelta.
    /// </summary>
    public class ManipulationProcessor
    {
        private readonly ManipulationProcessor2D processor;
        private readonly Dictionary<uint, PointF> contacts = new Dictionary<uint, PointF>();
        private readonly Stopwatch clock = Stopwatch.StartNew();

        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;

        public ManipulationProcessor(ProcessorManipulations supportedManipulations)
        {
            processor = new ManipulationProcessor2D((Manipulations2D)supportedManipulations);
            processor.Delta += new EventHandler<Manipulation2DDeltaEventArgs>(processor_Delta);
        }

        /// <summary>
        /// Radius of the pivot for one-contact rotation.
        /// </summary>
        public float PivotRadius
        {
            set
            {
                ManipulationPivot2D pivot = new ManipulationPivot2D();
                pivot.Radius = value;
                processor.Pivot = pivot;
            }
        }

        public void ProcessDown(uint manipulatorId, PointF location)
        {
            contacts[manipulatorId] = location;
            Process();
        }

        public void ProcessMove(uint manipulatorId, PointF location)
        {
            if (!contacts.ContainsKey(manipulatorId))
            {
                return;
            }
            contacts[manipulatorId] = location;
            Process();
        }

        public void ProcessUp(uint manipulatorId, PointF location)
        {
            if (!contacts.ContainsKey(manipulatorId))
            {
                return;
            }
            // The last move up to the lift point counts before the contact goes.
            contacts[manipulatorId] = location;
            Process();
            contacts.Remove(manipulatorId);
            Process();
        }

        private void Process()
        {
            List<Manipulator2D> manipulators = new List<Manipulator2D>(contacts.Count);
            foreach (KeyValuePair<uint, PointF> contact in contacts)
            {
                manipulators.Add(new Manipulator2D((int)contact.Key, contact.Value.X, contact.Value.Y));
            }
            processor.ProcessManipulators(clock.Elapsed.Ticks, manipulators);
        }

        private void processor_Delta(object sender, Manipulation2DDeltaEventArgs e)
        {
            if (ManipulationDelta != null)
            {
                ManipulationDelta(this, new ManipulationDeltaEventArgs(new SizeF(e.Delta.TranslationX, e.Delta.TranslationY)));
            }
        }
    }
}
