/*
 * A horizontally scrolling list control that hosts WPF visuals on flat 3D quads inside a
 * Viewport3D. Items sit one per column in a single row, or two per column in two rows, and an
 * orthographic camera exactly maxViewableCount units wide views them. Scrolling moves one shared
 * TranslateTransform3D: mouse, stylus, thumb, page and HID handlers write the target
 * ScrollFirstIndex, and the per-frame CompositionTarget_Rendering handler eases the transform's
 * OffsetX toward it and updates the scrollbar thumb and arrows. A drag allows half an item of
 * overscroll, then on release flings by the last step and snaps to a whole column. If a window
 * titled TRAY_NAME exists, a press registers with it by window message, and its HIDMOUSE_XY
 * messages then drive the drag through a hook on the host window; rearrange mode instead lifts the
 * pressed item out and reinserts it where the button is released.
 */
namespace ListBoxControl3D
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using System.Windows.Shapes;
    using Windows7.Multitouch;
    using Windows7.Multitouch.Handler;
    using Windows7.Multitouch.Manipulation;
    using Windows7.Multitouch.WPF;
    using PrireTro;
    
    public partial class ListBox3D_H : UserControl
    {
        /// <summary>
        /// Window message ids used with the tray window; of these, this code sends HIDMOUSE_REG and
        /// HIDMOUSE_UNREG and handles HIDMOUSE_XY, which has the same value as HIDMOUSE_FIRST_MOVE.
        /// </summary>
        private const uint WM_USER = 0x400;
        private const uint WM_CLOSE = 0x10;
        private const uint HIDMOUSE_XY = 0x784;
        private const uint HIDMOUSE_REG = 0x78E;
        private const uint HIDMOUSE_UNREG = 0x798;
        private const uint HIDMOUSE_FIRST_MOVE = 0x784;
        private const uint HIDMOUSE_FIRST_DOWN = 0x785;
        private const uint HIDMOUSE_FIRST_UP = 0x786;
        private const uint HIDMOUSE_SECOND_MOVE = 0x787;
        private const uint HIDMOUSE_SECOND_DOWN = 0x788;
        private const uint HIDMOUSE_SECOND_UP = 0x789;
        private const uint HIDREG_DEBUG = 0x7A2;
        private const uint HIDUNREG_DEBUG = 0x7A3;

        /// <summary>
        /// Overscroll, in item widths, that validate_scroll_bound allows past either end while a
        /// drag is in progress; a release resets both bounds to 0.
        /// </summary>
        private const double HALF_ITEM_BOUND = 0.5;
        /// <summary>
        /// Fraction of the remaining gap to the target that CompositionTarget_Rendering moves
        /// OffsetX per frame: 1.0 jumps there in one frame, while 0.3 eases, so a gap of 1.0
        /// shrinks to 0.7, then 0.49.
        /// </summary>
        private const double ANIM_DRAGMODE = 1.0;
        private const double ANIM_SNAPMODE = 0.3;
        private const double ANIM_ADDMODE = 1.0;
        
        /// <summary>
        /// With a null class name FindWindow matches top-level windows by title only and returns
        /// IntPtr.Zero when none matches; it serves as the presence test for the tray window.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Queues the message without waiting; the Win32 result is nonzero when the message was
        /// posted.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr PostMessage(IntPtr hWnd, uint msg, IntPtr wparam, IntPtr lparam);
        
        /// <summary>
        /// Blocks until the target window has processed the message and returns its reply, which
        /// RegHID counts as success when nonzero.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern Int32 SendMessage(IntPtr hwnd, Int32 wMsg, Int32 wParam, IntPtr lParam);
        
        /// <summary>
        /// Attaches a named value to a window handle; DisableTouchStylus uses it on the window
        /// hosting an element.
        /// </summary>
        [DllImport("user32")]
        public static extern bool SetProp(IntPtr hWnd, string lpString, IntPtr hData);
        
        private Viewport3D listViewport;
        private OrthographicCamera orthoCamera;
        private ModelVisual3D controlVisualGroup;
        /// <summary>
        /// One quad shared by every instance: the first create_mesh call builds and freezes it, and
        /// later calls return the same object.
        /// </summary>
        private static MeshGeometry3D sharedMesh;
        /// <summary>
        /// Target scroll offset in item widths: 0 puts the first column at the left edge, and -n
        /// puts column n there. Input handlers write it and the rendering handler moves the
        /// transform's OffsetX toward it; the property only reads and writes this field.
        /// </summary>
        private double scrollFirstIndex;
        private double ScrollFirstIndex
        {
            get
            {
                return scrollFirstIndex;
            }

            set
            {
                scrollFirstIndex = value;
            }
        }
        
        /// <summary>
        /// When true, a left press lifts the item under the cursor out of the list instead of
        /// starting a scroll drag.
        /// </summary>
        private bool rearrangeMode;
        public bool RearrangeMode
        {
            get
            {
                return rearrangeMode;
            }

            set
            {
                rearrangeMode = value;
            }
        }

        /// <summary>
        /// Extra room past the first position (headBound) and the last position (tailBound) that
        /// validate_scroll_bound allows.
        /// </summary>
        private double headBound;
        private double tailBound;
        /// <summary>
        /// Last two pointer X positions; their difference is the latest step, which a drag adds to
        /// the target and a release uses as fling speed.
        /// </summary>
        private Point curMouse;
        private Point preMouse;
        /// <summary>
        /// dragMode and AddMode select the easing factor in CompositionTarget_Rendering. AddMode is
        /// set by add and add_at and cleared only by the next press, so until then the list jumps
        /// to its target instead of easing.
        /// </summary>
        private bool dragMode;
        private bool AddMode;
        
        /// <summary>
        /// While an item is lifted in rearrange mode these hold its viewport, its detached visual
        /// and its old index, all restored on drop or leave; the indexes are -1 when nothing is
        /// lifted.
        /// </summary>
        private int rearrangeOriginIndex = -1;
        private int rearrangeNewIndex = -1;
        private Viewport2DVisual3D rearrangeVP;
        private Visual rearrangeVisual;

        /// <summary>
        /// Number of columns visible at once; it is also the camera width, so each column is one
        /// world unit wide.
        /// </summary>
        private int maxViewableCount = 4;
        /// <summary>
        /// Quad height as a fraction of its width.
        /// </summary>
        private double ratio = 0.85;
        private double pWidth = 1.0;
        private double size = 1.0;
        /// <summary>
        /// Single-row layout when true. The two-row layout places item i in column i / 2, so n
        /// items need n / 2 + n % 2 columns, e.g. 7 items give 3 + 1 = 4.
        /// </summary>
        private bool b1Column = true;
        
        /// <summary>
        /// Set while the pointer is over the thumb, so the control's own press handler leaves that
        /// press to the thumb.
        /// </summary>
        private bool hoverScrollbar;
        /// <summary>
        /// Pointer positions relative to the control, kept between thumb-drag moves.
        /// </summary>
        private Point preST, curST;
        private static SolidColorBrush normalArrowBrush = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
        private static SolidColorBrush highlightArrowBrush = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
        
        /// <summary>
        /// Called with the scroll position as a rate of the full range, nextLocation / max for the
        /// thumb, so 0 at the start and 1 at the end; it is a plain delegate field and is invoked
        /// only when non-null.
        /// </summary>
        public delegate void m_ScrollOffSetHandler(Double ScrollBarOffsetRate);
        public m_ScrollOffSetHandler ScrollOffSetEvent;
        
        /// <summary>
        /// Title of the tray window that is searched for, trailing space included, and the program
        /// SetUseHID starts when that window is missing.
        /// </summary>
        private string TRAY_NAME = "THIDTRAY ";
        private string HID_EXE_NAME = "THIDTray.exe";
        public bool bCanShowScrollBar = true;

        /// <summary>
        /// m_bHookHID is true while a drag is registered with the tray window; m_bHookMouseMove
        /// tracks whether ListBox3D_MouseMove is attached, so HID_Move detaches it only once.
        /// </summary>
        private bool m_bHookHID = false;
        private bool m_bHookMouseMove = false;
        /// <summary>
        /// bFirstDataIn is set once the first HID sample has seeded curMouse, so the first step of
        /// an HID drag is zero rather than a jump from an old position; m_bDontMove, when true,
        /// makes HID moves and manipulation deltas be ignored and stops a press from registering
        /// with the tray.
        /// </summary>
        public bool bFirstDataIn = false;
        public bool m_bDontMove = false;
        /// <summary>
        /// True while the thumb is pressed; the drag handlers then invert the pointer step and
        /// scale it by hidden items per visible column.
        /// </summary>
        private bool m_bScrollBeamMouseDown = false;
        private Point pHIDPoint;
        
        /// <summary>
        /// Read once per process; TouchInited is static too, so once one instance has installed the
        /// touch handlers, later instances skip InitStylus setup.
        /// </summary>
        private static bool IsMultitouchEnabled = Handler.DigitizerCapabilities.IsMultiTouchReady;
        private static bool TouchInited = false;
        /// <summary>
        /// Windows7.Multitouch processor fed by the stylus handlers; its ManipulationDelta events
        /// scroll the list.
        /// </summary>
        private ManipulationProcessor manipulationProcessor;
        /// <summary>
        /// bIsTouchDoing is set by StylusDown so that a mouse press arriving during a touch drag is
        /// ignored; bDisableStylusMove blocks manipulation scrolling during thumb drags.
        /// </summary>
        private bool bIsTouchDoing = false;
        private bool bDisableStylusMove = false;
        
        /// <summary>
        /// Builds the 3D scene in code: bIs2Column picks the two-row layout and iMaxItem the
        /// visible column count. Unlike the parameterless constructor it also hooks Loaded, which
        /// starts the tray program and touch support.
        /// </summary>
        public ListBox3D_H(bool bIs2Column, int iMaxItem)
        {
            this.InitializeComponent();
            b1Column = !bIs2Column;
            maxViewableCount = iMaxItem;
            listViewport = new Viewport3D();
            listViewport.ClipToBounds = false;
            
            if(b1Column)
            {
                // An orthographic camera of width maxViewableCount centred at maxViewableCount / 2
                // shows x from 0 to maxViewableCount, e.g. 0 to 4 for four columns, so column 0
                // starts at the left edge.
                orthoCamera = new OrthographicCamera(new Point3D(maxViewableCount / 2.0, 0, 1), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), maxViewableCount);
            }
            else
            {
                // The two-row camera is centred at y = -0.4, midway between the rows at y 0 and y
                // -0.8.
                orthoCamera = new OrthographicCamera(new Point3D(maxViewableCount / 2.0, -0.4, 1), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), maxViewableCount);
            }
            
            // The camera never changes after this, so it is frozen; scrolling moves
            // controlVisualGroup instead.
            orthoCamera.Freeze();
            listViewport.Camera = orthoCamera;

            // Only the white ambient light is added to the scene, so the diffuse item materials
            // show their visuals at full colour.
            var ambientLight = new AmbientLight(Color.FromRgb(255, 255, 255));
            var spotLight = new SpotLight(Color.FromRgb(200, 200, 200), new Point3D(maxViewableCount / 2, 0, 10), new Vector3D(0, 0, -1), 44, 37);
            Model3DGroup lightModelGroup = new Model3DGroup();
            lightModelGroup.Children.Add(ambientLight);
            lightModelGroup.Freeze();
            ModelVisual3D lightVisual = new ModelVisual3D();
            lightVisual.Content = lightModelGroup;
            listViewport.Children.Add(lightVisual);
            // Every item is a child of this group, so one TranslateTransform3D on it scrolls them
            // all; the rest of the code casts this transform back to TranslateTransform3D.
            controlVisualGroup = new ModelVisual3D();
            controlVisualGroup.Transform = new TranslateTransform3D();
            listViewport.Children.Add(controlVisualGroup);

            // This local grid hides the XAML-named mainGrid field; it clips the unclipped viewport
            // and goes into row 0, column 1 of that field's grid.
            Grid mainGrid = new Grid();
            mainGrid.ClipToBounds = true;
            mainGrid.Children.Add(listViewport);
            Grid.SetRow(mainGrid, 0);
            Grid.SetColumn(mainGrid, 1);
            this.mainGrid.Children.Add(mainGrid);
 
            // Rendering is a static event: the handler runs every frame until it is removed, which
            // ListBox3D_Unloaded and the thumb drag do.
            CompositionTarget.Rendering += new EventHandler(this.CompositionTarget_Rendering);

            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ListBox3D_MouseLeftButtonDown);

            // Press-and-hold would otherwise turn a long touch into a right-click gesture instead
            // of a drag.
            Stylus.SetIsPressAndHoldEnabled(this, false);
            this.Unloaded += new RoutedEventHandler(ListBox3D_Unloaded);
            this.Loaded += new RoutedEventHandler(ListBox3D_H_Loaded);
            
            Arrow_L.Fill = normalArrowBrush;
            Arrow_R.Fill = normalArrowBrush;

            // A preview event on the thumb, so the thumb sees the press; the control's own preview
            // handler runs first and returns early because MouseEnter has already set
            // hoverScrollbar.
            scrollBeam.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(scrollBeam_MouseLeftButtonDown);
            scrollBeam.MouseEnter += new MouseEventHandler(scrollBeam_MouseEnter);
            scrollBeam.MouseLeave += new MouseEventHandler(scrollBeam_MouseLeave);
            MouseRightButtonDown += new MouseButtonEventHandler(ListBox3D_MouseRightButtonDown);
        }

        // Helper disable stylus events
        public void DisableTouchStylus(UIElement u)
        {
            // Turns off WPF's stylus gestures and feedback for u, then sets the named tablet
            // property on the handle of the window hosting u.
            Stylus.SetIsFlicksEnabled(u, false);
            Stylus.SetIsPressAndHoldEnabled(u, false);
            Stylus.SetIsTapFeedbackEnabled(u, false);
            Stylus.SetIsTouchFeedbackEnabled(u, false);
            SetProp(GetHandleFromWPFElement(u as FrameworkElement), "MicrosoftTabletPenServiceProperty", new IntPtr(0x1000000));
        }

        // Get the Windows handle for a WPF element (PrireTro's extension holds the one copy)
        public static IntPtr GetHandleFromWPFElement(FrameworkElement inElement)
        {
            // Forwards to the extension method of the same name from PrireTro.
            return inElement.GetHandleFromWPFElement();
        }

        /// <summary>
        /// Both steps need the control in a live window: SetUseHID hooks that window's message
        /// loop, and InitStylus enables stylus events on the main window.
        /// </summary>
        private void ListBox3D_H_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetUseHID();
            this.InitStylus();
        }

        /// <summary>
        /// Gives a single row with four visible columns. It does not hook Loaded, so the tray
        /// program, its message hook and touch support are not set up.
        /// </summary>
        public ListBox3D_H()
        {
            this.InitializeComponent();
            listViewport = new Viewport3D();
            listViewport.ClipToBounds = false;
            orthoCamera = new OrthographicCamera(new Point3D(maxViewableCount / 2.0, 0, 1), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), maxViewableCount);
            orthoCamera.Freeze();
            listViewport.Camera = orthoCamera;

            var ambientLight = new AmbientLight(Color.FromRgb(255, 255, 255));
            var spotLight = new SpotLight(Color.FromRgb(200, 200, 200), new Point3D(maxViewableCount / 2, 0, 10), new Vector3D(0, 0, -1), 44, 37);
            Model3DGroup lightModelGroup = new Model3DGroup();
            lightModelGroup.Children.Add(ambientLight);
            lightModelGroup.Freeze();
            ModelVisual3D lightVisual = new ModelVisual3D();
            lightVisual.Content = lightModelGroup;
            listViewport.Children.Add(lightVisual);
            controlVisualGroup = new ModelVisual3D();
            controlVisualGroup.Transform = new TranslateTransform3D();
            listViewport.Children.Add(controlVisualGroup);

            Grid mainGrid = new Grid();
            mainGrid.ClipToBounds = true;
            mainGrid.Children.Add(listViewport);
            Grid.SetRow(mainGrid, 0);
            Grid.SetColumn(mainGrid, 1);
            this.mainGrid.Children.Add(mainGrid);
 
            CompositionTarget.Rendering += new EventHandler(this.CompositionTarget_Rendering);

            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ListBox3D_MouseLeftButtonDown);

            Stylus.SetIsPressAndHoldEnabled(this, false);
            this.Unloaded += new RoutedEventHandler(ListBox3D_Unloaded);
            
            Arrow_L.Fill = normalArrowBrush;
            Arrow_R.Fill = normalArrowBrush;

            scrollBeam.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(scrollBeam_MouseLeftButtonDown);
            scrollBeam.MouseEnter += new MouseEventHandler(scrollBeam_MouseEnter);
            scrollBeam.MouseLeave += new MouseEventHandler(scrollBeam_MouseLeave);
            MouseRightButtonDown += new MouseButtonEventHandler(ListBox3D_MouseRightButtonDown);
        }
        
        /// <summary>
        /// Reading returns the shown offset. Setting writes OffsetX and the target together, so the
        /// rendering handler has nothing to animate; it also ends drag mode and moves the thumb to
        /// match.
        /// </summary>
        public double LastLocation
        {
            get
            {
                return ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX;
            }
            set
            { 
                ScrollFirstIndex = ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX = value;
                dragMode = false;
                update_scrollbar_position();
            }
        }

        /// <summary>
        /// Steps the thumb right by 0.8 of a quarter of its free travel and moves the list to the
        /// matching offset at once. For a 400 track and a 160 thumb, free travel is 240 and the
        /// step 48; a thumb at 96 gives rate 0.4, and with 10 items and 4 visible OffsetX becomes
        /// -0.4 * 6 = -2.4.
        /// </summary>
        public void SetCameraLocationRight()
        {
            double targetLeft = ((scrollBase.ActualWidth - scrollBeam.ActualWidth) / 4.0)*0.8;
            double nextLocation = ((double)scrollBeam.GetValue(Canvas.LeftProperty)) + targetLeft;
            // Keeps the thumb inside the track.
            if (nextLocation < 0)
            {
                nextLocation = 0;
            }
            if (nextLocation + scrollBeam.ActualWidth > scrollBase.ActualWidth)
            {
                nextLocation = scrollBase.ActualWidth - scrollBeam.ActualWidth;
            }

            // max is zero when the thumb fills the track, and there is then nothing to scroll.
            double max = scrollBase.ActualWidth - scrollBeam.ActualWidth;
            if (max <= 0)
            {
                return;
            }
            // maxCalc is the number of columns that can scroll out of view, so -maxCalc is the
            // most negative offset.
            double maxCalc;
            if(b1Column)
            {
                maxCalc = (controlVisualGroup.Children.Count) - maxViewableCount;
            }
            else
            {
                maxCalc = (controlVisualGroup.Children.Count/2 + controlVisualGroup.Children.Count%2) - maxViewableCount;
            }
            scrollBeam.SetValue(Canvas.LeftProperty, nextLocation);
            
            if(ScrollOffSetEvent != null)
            {
                ScrollOffSetEvent(nextLocation / max);
            }
            
            ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX = -(nextLocation / max) * maxCalc;
            // The target copies OffsetX, so the rendering handler sees no gap and leaves the new
            // offset as set.
            ScrollFirstIndex = ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX;
            preST = curST;

            if (ScrollFirstIndex > 0)
            {
                Arrow_L.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_L.Fill = normalArrowBrush;
            }
            if ((controlVisualGroup.Children.Count) - ScrollFirstIndex > maxViewableCount)
            {
                Arrow_R.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_R.Fill = normalArrowBrush;
            }
        }
        
        /// <summary>
        /// Mirror of SetCameraLocationRight: steps the thumb left by the same amount.
        /// </summary>
        public void SetCameraLocationLeft()
        {
            double targetLeft = ((scrollBase.ActualWidth - scrollBeam.ActualWidth) / 4.0) * 0.8;
            double nextLocation = ((double)scrollBeam.GetValue(Canvas.LeftProperty)) + -targetLeft;
            if(nextLocation < 0)
            {
                nextLocation = 0;
            }
            if(nextLocation + scrollBeam.ActualWidth > scrollBase.ActualWidth)
            {
                nextLocation = scrollBase.ActualWidth - scrollBeam.ActualWidth;
            }

            double max = scrollBase.ActualWidth - scrollBeam.ActualWidth;
            if (max <= 0)
            {
                return;
            }
            double maxCalc;
            if (b1Column)
            {
                maxCalc = (controlVisualGroup.Children.Count) - maxViewableCount;
            }
            else
            {
                maxCalc = ((controlVisualGroup.Children.Count / 2) + controlVisualGroup.Children.Count % 2) - maxViewableCount;
            }
            scrollBeam.SetValue(Canvas.LeftProperty, nextLocation);
            
            if (ScrollOffSetEvent != null)
            {
                ScrollOffSetEvent(nextLocation / max);
            }
            
            ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX = -(nextLocation / max) * maxCalc;
            ScrollFirstIndex = ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX;
            preST = curST;

            if (ScrollFirstIndex > 0)
            {
                Arrow_L.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_L.Fill = normalArrowBrush;
            }
            if ((controlVisualGroup.Children.Count) - ScrollFirstIndex > maxViewableCount)
            {
                Arrow_R.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_R.Fill = normalArrowBrush;
            }
        }
        
        /// <summary>
        /// Moves the target up to maxViewableCount columns right, stopping one short of the column
        /// count. With 10 items and 4 visible in one row, from 0 the loop stops at -4; from -6 it
        /// runs to -9, which validate_scroll_bound clamps to -6. OffsetX takes the unclamped value,
        /// so the view jumps there and the rendering handler eases it back.
        /// </summary>
        public void GoRightPage()
        {
            if(b1Column)
            {
                double nextValue = ScrollFirstIndex;
                while (Math.Abs(nextValue) + 1 < controlVisualGroup.Children.Count && Math.Abs(Math.Abs(nextValue) - Math.Abs(ScrollFirstIndex)) < maxViewableCount)
                {
                    nextValue--;
                }
                ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX = ScrollFirstIndex = nextValue;
                        
            }
            else
            {
                double nextValue2 = ScrollFirstIndex;
                // The two-row loop counts columns, n / 2 + n % 2, instead of items.
                int lowestIndex2 = (controlVisualGroup.Children.Count/2 + controlVisualGroup.Children.Count%2);
                while (Math.Abs(nextValue2) + 1 < lowestIndex2 && Math.Abs(Math.Abs(nextValue2) - Math.Abs(ScrollFirstIndex)) < maxViewableCount)
                {
                    nextValue2--;
                }
                ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX = ScrollFirstIndex = nextValue2;
            }

            double max = scrollBase.ActualWidth - scrollBeam.ActualWidth;

            double maxCalc = 0;
            if(b1Column)
            {
                maxCalc = (controlVisualGroup.Children.Count) - maxViewableCount;
            }
            else
            {
                maxCalc = (controlVisualGroup.Children.Count/2 + controlVisualGroup.Children.Count%2) - maxViewableCount;
            }
            
            // The reported rate uses the offset before validate_scroll_bound and align_to_grid
            // adjust it.
            if (ScrollOffSetEvent != null)
            {
                ScrollOffSetEvent(-ScrollFirstIndex / maxCalc);
            }
            validate_scroll_bound();
            align_to_grid();
        }
        
        /// <summary>
        /// Moves the target up to maxViewableCount columns left, never past 0. With 4 visible, from
        /// -6 it stops at -2, and from -2 it stops at 0 because |0| - 1 fails the loop test.
        /// </summary>
        public void GoLeftPage()
        {
            if(b1Column)
            {
                double nextValue = ScrollFirstIndex;
                while (Math.Abs(nextValue) - 1 >= 0 && Math.Abs(Math.Abs(nextValue) - Math.Abs(ScrollFirstIndex)) < maxViewableCount)
                {
                    nextValue++;
                }
                ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX = ScrollFirstIndex = nextValue;
            }
            else
            {
                double nextValue2 = ScrollFirstIndex;
                while (Math.Abs(nextValue2) - 1 >= 0 && Math.Abs(Math.Abs(nextValue2) - Math.Abs(ScrollFirstIndex)) < maxViewableCount)
                {
                    nextValue2++;
                }
                ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX = ScrollFirstIndex = nextValue2;
            }

            double max = scrollBase.ActualWidth - scrollBeam.ActualWidth;

            double maxCalc = 0;
            if (b1Column)
            {
                maxCalc = (controlVisualGroup.Children.Count) - maxViewableCount;
            }
            else
            {
                maxCalc = (controlVisualGroup.Children.Count / 2 + controlVisualGroup.Children.Count % 2) - maxViewableCount;
            }
            
            if (ScrollOffSetEvent != null)
            {
                ScrollOffSetEvent(-ScrollFirstIndex / maxCalc);
            }
            validate_scroll_bound();
            align_to_grid();
        }
        
        private void scrollBeam_MouseLeave(object sender, MouseEventArgs e)
        {
            hoverScrollbar = false;
            // Leaving the thumb also re-enables stylus manipulation scrolling.
            bDisableStylusMove = false;
        }

        private void scrollBeam_MouseEnter(object sender, MouseEventArgs e)
        {
            hoverScrollbar = true;
        }

        /// <summary>
        /// Starts a thumb drag when there are more items than maxViewableCount. The move and up
        /// handlers are removed before being added, so repeated presses never attach them twice.
        /// The rendering handler is detached so it cannot pull OffsetX back toward the old target
        /// while the drag writes OffsetX directly.
        /// </summary>
        private void scrollBeam_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_bScrollBeamMouseDown = true;
            if (controlVisualGroup.Children.Count <= maxViewableCount)
            {
                return;
            }
            Btn_Beam.IsEnabled = true;
            // Capture keeps move and up events on the thumb after the pointer leaves it.
            Mouse.Capture(scrollBeam);
            preST = e.GetPosition(this);
            scrollBeam.MouseMove -= new MouseEventHandler(scrollBeam_MouseMove);
            scrollBeam.MouseLeftButtonUp -= new MouseButtonEventHandler(scrollBeam_MouseLeftButtonUp);
            scrollBeam.MouseMove += new MouseEventHandler(scrollBeam_MouseMove);
            scrollBeam.MouseLeftButtonUp += new MouseButtonEventHandler(scrollBeam_MouseLeftButtonUp);
            CompositionTarget.Rendering -= new EventHandler(this.CompositionTarget_Rendering);
            bDisableStylusMove = true;
        }

        /// <summary>
        /// Moves the thumb by the pointer step, clamped to the track, and maps the thumb position
        /// straight to the offset: the rate nextLocation / max times the scrollable columns,
        /// negated. A thumb at 120 of 240 free travel with 6 scrollable columns gives OffsetX -3.
        /// </summary>
        private void scrollBeam_MouseMove(object sender, MouseEventArgs e)
        {
            curST = e.GetPosition(this);
            double nextLocation = ((double)scrollBeam.GetValue(Canvas.LeftProperty)) + (curST.X - preST.X);
            if (nextLocation < 0)
            {
                nextLocation = 0;
            }
            if (nextLocation + scrollBeam.ActualWidth > scrollBase.ActualWidth)
            {
                nextLocation = scrollBase.ActualWidth - scrollBeam.ActualWidth;
            }

            double max = scrollBase.ActualWidth - scrollBeam.ActualWidth;
            
            double maxCalc = 0;
            if (b1Column)
            {
                maxCalc = (controlVisualGroup.Children.Count) - maxViewableCount;
            }
            else
            {
                maxCalc = ((controlVisualGroup.Children.Count / 2) + controlVisualGroup.Children.Count % 2) - maxViewableCount;
            }
            
            scrollBeam.SetValue(Canvas.LeftProperty, nextLocation);
            if (ScrollOffSetEvent != null)
            {
                ScrollOffSetEvent(nextLocation / max);
            }
            ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX = -(nextLocation / max) * maxCalc;
            ScrollFirstIndex = ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX;
            preST = curST;

            if (ScrollFirstIndex > 0)
            {
                Arrow_L.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_L.Fill = normalArrowBrush;
            }
            if ((controlVisualGroup.Children.Count) - ScrollFirstIndex > maxViewableCount)
            {
                Arrow_R.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_R.Fill = normalArrowBrush;
            }
        }

        /// <summary>
        /// Ends the thumb drag and reattaches the rendering handler. The target is set to the
        /// current offset, so the restarted handler has no gap to animate and the list stays where
        /// the thumb left it.
        /// </summary>
        private void scrollBeam_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Btn_Beam.IsEnabled = false;
            Mouse.Capture(null);
            scrollBeam.MouseMove -= new MouseEventHandler(scrollBeam_MouseMove);
            scrollBeam.MouseLeftButtonUp -= new MouseButtonEventHandler(scrollBeam_MouseLeftButtonUp);
            CompositionTarget.Rendering += new EventHandler(this.CompositionTarget_Rendering);
            ScrollFirstIndex = ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX;
            bDisableStylusMove = false;
            m_bScrollBeamMouseDown = false;
        }

        private void ListBox3D_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point curMouse = Mouse.GetPosition(listViewport);
            double last_mousePos = curMouse.X / listViewport.ActualWidth * maxViewableCount - this.ScrollFirstIndex - 0.5;
            double selected_index = Math.Ceiling(last_mousePos);
        }

        /// <summary>
        /// Detaches the per-frame handler, which the static Rendering event would otherwise keep
        /// calling. It also swaps the first-load handler for ListBox3D_Reloaded, so a later load
        /// restarts rendering without repeating tray and touch setup; remove-then-add keeps one
        /// copy of each handler.
        /// </summary>
        private void ListBox3D_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(ListBox3D_H_Loaded);
            CompositionTarget.Rendering -= new EventHandler(this.CompositionTarget_Rendering);
            this.Loaded -= new RoutedEventHandler(ListBox3D_Reloaded);
            this.Loaded += new RoutedEventHandler(ListBox3D_Reloaded);
        }

        private void ListBox3D_Reloaded(object sender, RoutedEventArgs e)
        {
            CompositionTarget.Rendering -= new EventHandler(this.CompositionTarget_Rendering);
            CompositionTarget.Rendering += new EventHandler(this.CompositionTarget_Rendering);
        }
        
        private void ScrollBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The thumb width depends on the track width, so it is recomputed whenever the track
            // resizes.
            update_scrollbar_size();
        }

        /// <summary>
        /// Sets the thumb width to the track width times visible columns over total columns, e.g.
        /// 400 * 4 / 10 = 160; when all columns fit, the thumb fills the track. scrollBeam1 is
        /// widened to the whole track.
        /// </summary>
        private void update_scrollbar_size()
        {
            if(b1Column)
            {
                if (controlVisualGroup.Children.Count <= maxViewableCount)
                {
                    scrollBeam.Width = scrollBase.ActualWidth;
                    return;
                }
                this.scrollBeam1.Width = scrollBase.ActualWidth;
                scrollBeam.Width = scrollBase.ActualWidth * ((double)maxViewableCount / (double)controlVisualGroup.Children.Count);
            }
            else
            {
                if(((controlVisualGroup.Children.Count/2) + (controlVisualGroup.Children.Count%2)) <= maxViewableCount)
                {
                    scrollBeam.Width = scrollBase.ActualWidth;
                    return;
                }
                this.scrollBeam1.Width = scrollBase.ActualWidth;
                double calculated = controlVisualGroup.Children.Count/2 + controlVisualGroup.Children.Count%2;
                scrollBeam.Width = scrollBase.ActualWidth * ((double)maxViewableCount / calculated);
            }
        }

        /// <summary>
        /// Places the thumb from the shown offset, the inverse of the thumb-drag mapping: OffsetX
        /// -3 with 6 scrollable columns and 240 of free travel gives 120. It also reports the rate
        /// and hides the track when nothing can scroll; showing it again is left to
        /// DisableScrollBar.
        /// </summary>
        private void update_scrollbar_position()
        {
            if (controlVisualGroup.Children.Count <= maxViewableCount)
            {
                scrollBeam.SetValue(Canvas.LeftProperty, 0.0);
                return;
            }
            double max = scrollBase.ActualWidth - scrollBeam.ActualWidth;
            double maxCalc = 0;
            if(b1Column)
            {
                maxCalc = (controlVisualGroup.Children.Count) - maxViewableCount;
            }
            else
            {
                maxCalc = ((controlVisualGroup.Children.Count/2) + (controlVisualGroup.Children.Count%2)) - maxViewableCount;
            }
            
            double lastX =  -((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX;
            double nextLocation = lastX/maxCalc * max;
            if (nextLocation < 0)
            {
                nextLocation = 0;
            }
            // During overscroll past the end the computed position would run beyond the track, so
            // it is set to end flush with the track.
            if (nextLocation + scrollBeam.ActualWidth >= scrollBase.ActualWidth)
            {
                nextLocation -= nextLocation + scrollBeam.ActualWidth- scrollBase.ActualWidth;
            }

            scrollBeam.SetValue(Canvas.LeftProperty, nextLocation);

            // This local hides the ratio field. The reported rate is lastX / maxCalc; when maxCalc
            // is 0 the raw offset is reported instead.
            double ratio = 0;
            if (lastX != 0 && maxCalc != 0)
            {
                ratio = lastX / maxCalc;
            }

            if(ScrollOffSetEvent != null)
            {
                if(maxCalc == 0)
                {
                    ScrollOffSetEvent(lastX);
                }
                else
                {
                    ScrollOffSetEvent(ratio);
                }
            }

            if (b1Column)
            {
                if (controlVisualGroup.Children.Count <= maxViewableCount)
                {
                    scrollBase.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                if (controlVisualGroup.Children.Count % 2 + controlVisualGroup.Children.Count / 2 <= maxViewableCount)
                {
                    scrollBase.Visibility = Visibility.Hidden;
                }
            }
        }
        

        private double calculate_beam_size()
        {
            int calWidth = controlVisualGroup.Children.Count - maxViewableCount;
            if (calWidth <= 0)
            {
                return 1.0;
            }
            
            double width = 10.0 - calWidth;
            if (width >= 1 && width < 10)
            {
                return width * 0.1;
            }
            return 0.1;
        }
       
        /// <summary>
        /// Wraps c in a Viewport2DVisual3D on the shared quad, first placed at the next free x,
        /// which is the current child count; callers then run rearrange_offset to set the final
        /// positions.
        /// </summary>
        private Viewport2DVisual3D create_vpVisual(Visual c)
        {
            Viewport2DVisual3D vp = new Viewport2DVisual3D();
            vp.Geometry = create_mesh();
            vp.Material = create_material();
            Material desiredMatertial = vp.Material;
            // The material must be marked as the visual host before it is frozen, because a frozen
            // material can no longer change; the host flag makes WPF draw c onto the quad and
            // route input to it.
            Viewport2DVisual3D.SetIsVisualHostMaterial(desiredMatertial, true);
            desiredMatertial.Freeze();
            int offset = controlVisualGroup.Children.Count;
            vp.Visual = c;
            vp.Transform = new TranslateTransform3D(offset, 0, 0);
            return vp;
        }
        
        /// <summary>
        /// Builds the quad once: one unit wide from x 0 to 1 and 0.85 high, centred on y 0 (0.425
        /// up and down), facing +z toward the camera. Texture point (0, 0), the visual's top-left,
        /// maps to the top-left corner. Triangles 0-1-2 and 0-2-3 wind counter-clockwise as seen
        /// from the camera, so they are front faces.
        /// </summary>
        private MeshGeometry3D create_mesh()
        {
            if(sharedMesh != null) return sharedMesh;
            sharedMesh = new MeshGeometry3D();
            sharedMesh.Positions.Add(new Point3D(0, pWidth * ratio *size * 0.5, 0));
            sharedMesh.Positions.Add(new Point3D(0, -pWidth * ratio *size * 0.5, 0));
            sharedMesh.Positions.Add(new Point3D(pWidth *size, -pWidth * ratio *size * 0.5, 0));
            sharedMesh.Positions.Add(new Point3D(pWidth *size, pWidth * ratio *size * 0.5, 0));

            sharedMesh.Normals.Add(new Vector3D(0, 0, 1));
            sharedMesh.Normals.Add(new Vector3D(0, 0, 1));
            sharedMesh.Normals.Add(new Vector3D(0, 0, 1));
            sharedMesh.Normals.Add(new Vector3D(0, 0, 1));

            sharedMesh.TextureCoordinates.Add(new Point(0, 0));
            sharedMesh.TextureCoordinates.Add(new Point(0, 1));
            sharedMesh.TextureCoordinates.Add(new Point(1, 1));
            sharedMesh.TextureCoordinates.Add(new Point(1, 0));

            sharedMesh.TriangleIndices.Add(0);
            sharedMesh.TriangleIndices.Add(1);
            sharedMesh.TriangleIndices.Add(2);

            sharedMesh.TriangleIndices.Add(0);
            sharedMesh.TriangleIndices.Add(2);
            sharedMesh.TriangleIndices.Add(3);

            sharedMesh.Freeze();
            return sharedMesh;
        }
        
        private Material create_material()
        {
            return new DiffuseMaterial();
        }
        
        /// <summary>
        /// Clamps the target to [-max - tailBound, headBound], where max is the number of columns
        /// that can scroll out, never below 0. With 10 items and 4 visible in one row this is [-6,
        /// 0] at rest and [-6.5, 0.5] during a drag.
        /// </summary>
        private void validate_scroll_bound()
        {
            double max;
            if(b1Column)
            {
                max = controlVisualGroup.Children.Count - maxViewableCount;
            }
            else
            {
                double lastValue = (controlVisualGroup.Children.Count / 2) + (controlVisualGroup.Children.Count % 2);
                max = lastValue - maxViewableCount;
            }

            if(max <0)
            {
                max = 0;
            }
            
            if (ScrollFirstIndex < - max - tailBound)
            {
                ScrollFirstIndex = - max - tailBound;
            }
            if (ScrollFirstIndex > headBound)
            {
                ScrollFirstIndex = headBound;
            }
        }

        /// <summary>
        /// Rounds the target to the nearest whole column; a tie goes to the floor, so -2.5 becomes
        /// -3.
        /// </summary>
        private void align_to_grid()
        {
            double floor = Math.Floor(ScrollFirstIndex);
            double ceiling = Math.Ceiling(ScrollFirstIndex);
            if (ScrollFirstIndex - floor > ceiling - ScrollFirstIndex)
            {
                ScrollFirstIndex = ceiling;
            }
            else
            {
                ScrollFirstIndex = floor;
            }
        }

        /// <summary>
        /// Press handler for the list area; it ignores presses when the list is empty, over the
        /// thumb or during a touch drag. In rearrange mode it lifts the hit item. Otherwise it
        /// starts a scroll drag with half an item of overscroll, and registers with the tray window
        /// when the control is visible, fully opaque, under the mouse and allowed to move.
        /// </summary>
        private void ListBox3D_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (controlVisualGroup.Children.Count == 0 || hoverScrollbar || bIsTouchDoing)
            {
                return;
            }

            if (RearrangeMode)
            {
                Point curMouse = Mouse.GetPosition(listViewport);
                HitTestResult hitResult = VisualTreeHelper.HitTest(listViewport, curMouse);

                if (hitResult != null)
                {
                    DependencyObject hit = hitResult.VisualHit;
                    // Walks up from the hit visual until it reaches the item viewport that hosts
                    // it.
                    while (!(hit is Viewport2DVisual3D))
                    {
                        hit = VisualTreeHelper.GetParent(hit);
                    }

                    Viewport2DVisual3D hitVisual = hit as Viewport2DVisual3D;
                    for (int i = 0; i < controlVisualGroup.Children.Count; i++)
                    {
                        if (controlVisualGroup.Children[i] == hitVisual)
                        {
                            Console.WriteLine("Hit at " + i);
                            rearrangeVP = controlVisualGroup.Children[i] as Viewport2DVisual3D;
                            rearrangeVisual = rearrangeVP.Visual;
                            // While lifted, the visual is detached from its viewport and is put
                            // back on drop or leave; rearrange_offset closes the gap among the
                            // remaining items.
                            rearrangeVP.Visual = null;
                            rearrangeOriginIndex = i;
                            controlVisualGroup.Children.RemoveAt(i);
                            rearrange_offset();
                            break;
                        }
                    }
                }
                else
                {
                    return;
                }

                // Removing each handler before adding it keeps a single subscription when presses
                // repeat.
                this.MouseMove -= new MouseEventHandler(ListBox3D_RearangeMouseMove);
                this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox3D_RearrangeLeftButtonUp);
                this.MouseLeave -= new MouseEventHandler(ListBox3D_RearrangeMouseLeave);
                this.MouseMove += new MouseEventHandler(ListBox3D_RearangeMouseMove);
                this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(ListBox3D_RearrangeLeftButtonUp);
                this.MouseLeave += new MouseEventHandler(ListBox3D_RearrangeMouseLeave);
                Mouse.Capture(listViewport);

                return;
            }

            dragMode = true;
            AddMode = false;
            headBound = HALF_ITEM_BOUND;
            tailBound = HALF_ITEM_BOUND;
            curMouse = e.GetPosition(this);
            preMouse = e.GetPosition(this);
            this.PreviewMouseMove -= new MouseEventHandler(ListBox3D_MouseMove);
            this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox3D_MouseLeftButtonUp);
            this.MouseLeave -= new MouseEventHandler(ListBox3D_MouseLeave);

            if (this.Visibility == System.Windows.Visibility.Visible && this.Opacity == 1 && !m_bDontMove && IsMouseOver)
            {
                m_bHookHID = RegHID(true);
            }
            else
            {
                m_bHookHID = false;
            }
            // Without a tray window no HID drag is assumed, even if registration reported success.
            if (FindWindow(null, TRAY_NAME) == IntPtr.Zero)
            {
                m_bHookHID = false;
            }
            pHIDPoint.X = Application.Current.MainWindow.PointToScreen(Mouse.GetPosition(Application.Current.MainWindow)).X;
            this.PreviewMouseMove += new MouseEventHandler(ListBox3D_MouseMove);
            m_bHookMouseMove = true;
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(ListBox3D_MouseLeftButtonUp);
            this.MouseLeave += new MouseEventHandler(ListBox3D_MouseLeave);
        }

        /// <summary>
        /// Adds each pointer step, converted from pixels to world units, to the target. A 50 px
        /// step in an 800 px viewport showing 4 columns moves 50 * 4 / 800 = 0.25 column.
        /// </summary>
        private void ListBox3D_MouseMove(object sender, MouseEventArgs e)
        {
            preMouse = curMouse;
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            curMouse = e.GetPosition(this);

            double moveDelta = curMouse.X - preMouse.X;
            if (m_bScrollBeamMouseDown)
            {
                // During a thumb press the step is inverted and scaled by hidden over visible
                // items, so moving right scrolls toward later items: with 10 items and 4 visible,
                // 1 px becomes -1.5 px.
                moveDelta = -moveDelta * (controlVisualGroup.Children.Count - maxViewableCount) / maxViewableCount;
            }
            moveDelta = moveDelta * orthoCamera.Width / listViewport.ActualWidth;
            ScrollFirstIndex += moveDelta;
            validate_scroll_bound();
        }

        /// <summary>
        /// Ends the drag and flings. The last pointer step, in world units, is multiplied by 50 for
        /// an HID drag or by 30 otherwise and added to the target, which is then clamped with no
        /// overscroll and snapped. A final 10 px step with 800 px for 4 columns gives 10 * 4 / 800
        /// * 30 = 1.5 columns.
        /// </summary>
        private void ListBox3D_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RegHID(false);
            dragMode = false;
            this.PreviewMouseMove -= new MouseEventHandler(ListBox3D_MouseMove);
            m_bHookMouseMove = false;
            this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox3D_MouseLeftButtonUp);
            this.MouseLeave -= new MouseEventHandler(ListBox3D_MouseLeave);

            double moveDelta = curMouse.X - preMouse.X;
            if (m_bScrollBeamMouseDown)
            {
                m_bScrollBeamMouseDown = false;
                moveDelta = -moveDelta;
            }

            if (m_bHookHID)
            {
                moveDelta = moveDelta * orthoCamera.Width / listViewport.ActualWidth * 50;
            }
            else
            {
                moveDelta = moveDelta * orthoCamera.Width / listViewport.ActualWidth * 30;
            }

            // A fling that would cross the head bound from inside stops exactly at the bound; the
            // bounds then drop to 0, and validate_scroll_bound clamps the rest.
            if (ScrollFirstIndex + moveDelta > headBound && ScrollFirstIndex <= headBound)
            {
                moveDelta = headBound - ScrollFirstIndex;
            }
            ScrollFirstIndex += moveDelta;
            headBound = 0.0;
            tailBound = 0.0;
            validate_scroll_bound();
            align_to_grid();
        }

        /// <summary>
        /// Leaving the control ends a drag without a fling and snaps the target to a whole column
        /// inside the range.
        /// </summary>
        private void ListBox3D_MouseLeave(object sender, MouseEventArgs e)
        {
            dragMode = false;
            bIsTouchDoing = false;
            headBound = 0.0;
            tailBound = 0.0;
            this.PreviewMouseMove -= new MouseEventHandler(ListBox3D_MouseMove);
            m_bHookMouseMove = false;
            this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox3D_MouseLeftButtonUp);
            this.MouseLeave -= new MouseEventHandler(ListBox3D_MouseLeave);
            validate_scroll_bound();
            align_to_grid();
        }

        private void ListBox3D_RearangeMouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Drops the lifted item at the slot boundary nearest the pointer. The view x in columns (x
        /// / width * maxViewableCount) minus the target gives a content x; subtracting 0.5 and
        /// rounding up gives the index. At 800 px wide, 4 visible and target -2, a pointer at 350
        /// px gives 1.75 + 2 - 0.5 = 3.25, so index 4.
        /// </summary>
        private void ListBox3D_RearrangeLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            this.MouseMove -= new MouseEventHandler(ListBox3D_RearangeMouseMove);
            this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox3D_RearrangeLeftButtonUp);
            this.MouseLeave -= new MouseEventHandler(ListBox3D_RearrangeMouseLeave);

            Point curMouse = Mouse.GetPosition(listViewport);
            double last_mousePos = curMouse.X / listViewport.ActualWidth * maxViewableCount - this.ScrollFirstIndex - 0.5;
            rearrangeNewIndex = (int) Math.Ceiling(last_mousePos);

            // Insert allows an index equal to Count, so a drop past the end appends. A negative
            // index is moved to 0, so a drop before the start puts the item first.
            if (rearrangeNewIndex < 0)
            {
                rearrangeNewIndex = 0;
            }
            if (rearrangeNewIndex > controlVisualGroup.Children.Count)
            {
                rearrangeNewIndex = controlVisualGroup.Children.Count;
            }

            try
            {
                rearrangeVP.Visual = rearrangeVisual;
                controlVisualGroup.Children.Insert(rearrangeNewIndex, rearrangeVP);
                rearrangeVP = null;
                rearrangeVisual = null;
                rearrangeOriginIndex = -1;
                rearrangeNewIndex = -1;
                rearrange_offset();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Leaving the control cancels the move and puts the lifted item back at its original
        /// index.
        /// </summary>
        private void ListBox3D_RearrangeMouseLeave(object sender, MouseEventArgs e)
        {
            this.MouseMove -= new MouseEventHandler(ListBox3D_RearangeMouseMove);
            this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox3D_RearrangeLeftButtonUp);
            this.MouseLeave -= new MouseEventHandler(ListBox3D_RearrangeMouseLeave);

            try
            {
                rearrangeVP.Visual = rearrangeVisual;
                controlVisualGroup.Children.Insert(rearrangeOriginIndex, rearrangeVP);
                rearrangeVP = null;
                rearrangeVisual = null;
                rearrangeOriginIndex = -1;
                rearrange_offset();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs each frame and moves OffsetX by the factor times the gap to the target; a step
        /// below 0.0001 closes the gap exactly, so the animation ends. In snap mode a gap of -2
        /// moves -0.6 this frame. It then repositions the thumb and recolours the arrows: the left
        /// one when scrolled past the first column, the right one when columns remain beyond the
        /// view.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            double delta = 0.0;
            if (dragMode)
            {
                delta = ANIM_DRAGMODE;
            }
            else if (!AddMode && !dragMode)
            {
                delta = ANIM_SNAPMODE;
            }
            else if (AddMode)
            {
                delta = ANIM_ADDMODE;
            }

            double animDelta = (scrollFirstIndex - ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX) * delta;
            if (animDelta == 0)
            {
                return;
            }

            if (Math.Abs(animDelta) < 0.0001)
            {
                ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX = ScrollFirstIndex;
            }
            else
            {
                ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX += animDelta;
            }
            update_scrollbar_position();
            
            if (ScrollFirstIndex < 0)
            {
                Arrow_L.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_L.Fill = normalArrowBrush;
            }

            if (controlVisualGroup.Children.Count - maxViewableCount > -ScrollFirstIndex)
            {
                Arrow_R.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_R.Fill = normalArrowBrush;
            }
        }

        /// <summary>
        /// Gives each item its slot from its index: x = i in one row; in two rows x = i / 2 and y =
        /// -(i % 2) * 0.8, so item 5 sits in column 2 of the lower row. Called after every
        /// insertion or removal.
        /// </summary>
        private void rearrange_offset()
        {
            for (int i = 0; i < controlVisualGroup.Children.Count; i++)
            {
                if(b1Column)
                {
                    ((TranslateTransform3D)((Viewport2DVisual3D)controlVisualGroup.Children[i]).Transform).OffsetX = (double)i;
                }
                else
                {
                    ((TranslateTransform3D)((Viewport2DVisual3D)controlVisualGroup.Children[i]).Transform).OffsetX = (double)(i/2);
                    ((TranslateTransform3D)((Viewport2DVisual3D)controlVisualGroup.Children[i]).Transform).OffsetY = -(i % 2)*0.8;
                }
            }
        }
        
        /// <summary>
        /// Index of the last item, or 0 when the list is empty, the same value as for a one-item
        /// list.
        /// </summary>
        public int iLastIndex
        {
            get
            {
                if (controlVisualGroup.Children.Count > 0)
                {
                    return controlVisualGroup.Children.Count - 1;
                }
                return 0;
            }
        }
        
        /// <summary>
        /// True for the two-row layout, where item i sits in row i % 2, column i / 2.
        /// </summary>
        public bool bIs2Column
        {
            get
            {
                return !b1Column;
            }
        }
        
        public int Count
        {
            get
            {
                return controlVisualGroup.Children.Count;
            }
        }
        
        /// <summary>
        /// Removes items one at a time from the front through delete_at, so each visual is detached
        /// from its viewport and the layout and thumb update after every removal.
        /// </summary>
        public void Clear()
        {
            while (controlVisualGroup.Children.Count > 0)
            {
                this.delete_at(0);
            }
        }
        
        /// <summary>
        /// Returns the index of the item whose viewport hosts inElement, or 0 when none does, so a
        /// miss reads like the first item; IndexOf returns -1 instead.
        /// </summary>
        public int indexOf(System.Windows.UIElement inElement)
        { 
            int index = 0;
            for (int i = 0; i < controlVisualGroup.Children.Count; i++)
            {
                Viewport2DVisual3D _3DElement = (Viewport2DVisual3D)controlVisualGroup.Children[i];
                if (_3DElement.Visual == inElement)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }
        
        /// <summary>
        /// Moves the item hosting DropFrom to the index that the item hosting DropTo held, then
        /// restores the scroll position saved at the start. Removal shifts later items down first,
        /// so moving from index 1 to a target at 4 puts the item at 4, after the target item, while
        /// moving backward puts it before the target.
        /// </summary>
        public void RemoveAndAdd(Visual DropTo, Visual DropFrom)
        { 
           int DropTo_Number= -1; 
           double t_dropto =  this.LastLocation;
           Viewport2DVisual3D t_3DElement = null;
            for (int i = 0; i < controlVisualGroup.Children.Count; i++)
            {
                Viewport2DVisual3D _3DElement = (Viewport2DVisual3D)controlVisualGroup.Children[i];
                if (_3DElement.Visual == DropTo)
                {
                    DropTo_Number = i;
                }
                if (_3DElement.Visual == DropFrom)
                {
                    t_3DElement=_3DElement;
                }
            }

            // Nothing changes unless both visuals are found.
            if(t_3DElement!=null && DropTo_Number>-1 && DropTo_Number<controlVisualGroup.Children.Count)
            {
                List<Visual3D> list = new List<Visual3D>();
                controlVisualGroup.Children.Remove(t_3DElement);
                controlVisualGroup.Children.Insert(DropTo_Number, t_3DElement);

                for (int i = 0; i < controlVisualGroup.Children.Count; i++)
                {
                    Visual3D _3DElement = controlVisualGroup.Children[i];
                    list.Add(_3DElement);
                }

                // The children are cleared and reinserted in the same order; after each insertion
                // the layout, the offset and the thumb width are redone as in add.
                controlVisualGroup.Children.Clear();
                for (int i = 0; i < list.Count; i++)
                {
                    controlVisualGroup.Children.Insert(i, list[i]);

                    rearrange_offset();
                    ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX = -1.0;
                    roll_to_first();
                    update_scrollbar_size();
                }

                // Restores the scroll position saved before the move, replacing the reset done by
                // roll_to_first.
                this.LastLocation = t_dropto;               
             
            }
        
        }

        /// <summary>
        /// Setting false shows the track only when bCanShowScrollBar allows it and more columns
        /// exist than fit. Setting true hides it only when bCanShowScrollBar is false; short lists
        /// are hidden by update_scrollbar_position instead.
        /// </summary>
        public bool DisableScrollBar
        {
            set
            {
                if (!value)
                {
                    if (!b1Column)
                    {
                        if (bCanShowScrollBar && ((controlVisualGroup.Children.Count % 2 + controlVisualGroup.Children.Count / 2) > maxViewableCount))
                        {
                            scrollBase.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        if (bCanShowScrollBar && controlVisualGroup.Children.Count > maxViewableCount)
                        {
                            scrollBase.Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    if (!bCanShowScrollBar)
                    {
                        scrollBase.Visibility = Visibility.Hidden;
                    }
                }
            }
        }
        
        public bool bHadItem
        {
            get
            {
                if (controlVisualGroup != null)
                {
                    if (controlVisualGroup.Children.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        
        /// <summary>
        /// Inserts c at index and lays the items out again. OffsetX is put at -1 and the target at
        /// 0, and with AddMode set the next frame moves the view straight to the first column, so
        /// every insertion returns the list to the start.
        /// </summary>
        public void add_at(int index, Visual c)
        { 
            this.AddMode = true;
            Viewport2DVisual3D vp = create_vpVisual(c);
            controlVisualGroup.Children.Insert(index,vp);
            rearrange_offset();
            ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX = -1.0;
            roll_to_first();
            update_scrollbar_size();
            if (b1Column)
            {
                // Passes true when all columns fit and false otherwise, so a list that has just
                // grown past the visible count shows its track.
                this.DisableScrollBar = (controlVisualGroup.Children.Count <= maxViewableCount);
            }
            else
            {
                this.DisableScrollBar = ((controlVisualGroup.Children.Count % 2) + (controlVisualGroup.Children.Count / 2)) <= maxViewableCount;
            }
        }
        
        /// <summary>
        /// Returns the hosted visual, or null when the child at index is not a viewport; index must
        /// lie within 0..Count-1 for the collection indexer.
        /// </summary>
        public object GetItem(int index)
        {
            Viewport2DVisual3D vp3D = controlVisualGroup.Children[index] as Viewport2DVisual3D;
            if (vp3D != null)
            {
                return vp3D.Visual;
            }
            return null;
        }
        
        public int IndexOf(Visual c)
        {
            for (int i = 0; i < controlVisualGroup.Children.Count; i++)
            {
                Viewport2DVisual3D vp = controlVisualGroup.Children[i] as Viewport2DVisual3D;
                if (vp != null && vp.Visual == c)
                {
                    return i;
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Same steps as add_at, appending at the end.
        /// </summary>
        public void add(Visual c)
        {   
            this.AddMode = true;
            Viewport2DVisual3D vp = create_vpVisual(c);
            controlVisualGroup.Children.Add(vp);
            rearrange_offset();
            ((TranslateTransform3D)this.controlVisualGroup.Transform).OffsetX = -1.0;
            roll_to_first();
            update_scrollbar_size();
            if (b1Column)
            {
                this.DisableScrollBar = (controlVisualGroup.Children.Count <= maxViewableCount);
            }
            else
            {
                this.DisableScrollBar = ((controlVisualGroup.Children.Count % 2) + (controlVisualGroup.Children.Count / 2)) <= maxViewableCount;
            }
        }

        /// <summary>
        /// Recomputes the layout, clamps and snaps the target, resizes and places the thumb, and
        /// recolours the arrows; callers can use it after a size or content change made outside the
        /// add and delete methods.
        /// </summary>
        public void SetCameraProperties()
        {
            rearrange_offset();
            validate_scroll_bound();
            align_to_grid();
            update_scrollbar_size();
            update_scrollbar_position();

            if (ScrollFirstIndex < 0)
            {
                Arrow_L.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_L.Fill = normalArrowBrush;
            }

            if (controlVisualGroup.Children.Count - maxViewableCount > -ScrollFirstIndex)
            {
                Arrow_R.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_R.Fill = normalArrowBrush;
            }
        }

        /// <summary>
        /// Ignores an index outside 0..Count-1. The visual is detached from its viewport before
        /// removal, so it can be given a new parent; the target is then clamped to the shorter
        /// range and snapped. With 7 items, 4 visible and target -3, deleting one leaves range [-2,
        /// 0], so the target becomes -2.
        /// </summary>
        public void delete_at(int index)
        {
            if (index < 0 || index >= controlVisualGroup.Children.Count)
            {
                return;
            }
            Viewport2DVisual3D vp = (Viewport2DVisual3D)controlVisualGroup.Children[index];
            vp.Visual = null;
            controlVisualGroup.Children.RemoveAt(index);
            rearrange_offset();

            validate_scroll_bound();
            align_to_grid();
            update_scrollbar_size();
            update_scrollbar_position();

            if (ScrollFirstIndex < 0)
            {
                Arrow_L.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_L.Fill = normalArrowBrush;
            }

            if (controlVisualGroup.Children.Count - maxViewableCount > -ScrollFirstIndex)
            {
                Arrow_R.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_R.Fill = normalArrowBrush;
            }
        }

        /// <summary>
        /// Puts column index at the left edge as far as the range allows: with 10 items and 4
        /// visible, index 8 gives -8, clamped to -6, so item 8 shows in the third slot. The
        /// rendering handler animates the move.
        /// </summary>
        public void roll_to_view(int index)
        {
            if (index < 0 || index >= controlVisualGroup.Children.Count)
            {
                return;
            }
            ScrollFirstIndex = -index;
            validate_scroll_bound();
        }

        /// <summary>
        /// Sets the target to the first column; the rendering handler animates the move.
        /// </summary>
        public void roll_to_first()
        {
            ScrollFirstIndex = 0;
            validate_scroll_bound();
        }

        /// <summary>
        /// Enables stylus events on the main window and, on a multitouch digitizer, creates a
        /// manipulation processor fed by this control's stylus down, move and up events. A failure
        /// leaves TouchInited false, so a later instance can try again.
        /// </summary>
        private void InitStylus()
        {
            if (TouchInited == false)
            {
                try
                {
                    Factory.EnableStylusEvents(Application.Current.MainWindow);
                    if (IsMultitouchEnabled && (manipulationProcessor == null))
                    {
                        this.manipulationProcessor = new ManipulationProcessor(ProcessorManipulations.All);
                        
                        // Enable stylus events again after processor created
                        Factory.EnableStylusEvents(Application.Current.MainWindow);

                        // A touch is ignored while the tray window exists; otherwise it starts a
                        // drag like a mouse press and passes the contact to the processor.
                        this.StylusDown += (s, g) => {
                            if (FindWindow(null, TRAY_NAME) != IntPtr.Zero)
                            {
                                bIsTouchDoing = false;
                                return;
                            }
                            bIsTouchDoing = true;
                            dragMode = true;
                            AddMode = false;
                            headBound = HALF_ITEM_BOUND;
                            tailBound = HALF_ITEM_BOUND;
                            curMouse = Mouse.GetPosition(this);
                            preMouse = Mouse.GetPosition(this);
                            this.MouseLeave -= new MouseEventHandler(ListBox3D_MouseLeave);
                            this.MouseLeave += new MouseEventHandler(ListBox3D_MouseLeave);
                            manipulationProcessor.ProcessDown((uint)g.StylusDevice.Id, g.GetPosition(this).ToDrawingPointF());
                        };

                        // On lift the drag ends and, unless an HID drag is registered, the same
                        // fling as a mouse release is applied, using the last step held in
                        // curMouse and preMouse.
                        this.StylusUp += (s, g) => {
                            this.MouseLeave -= new MouseEventHandler(ListBox3D_MouseLeave);
                            bIsTouchDoing = false;
                            dragMode = false;
                            if (!m_bHookHID)
                            {
                                double moveDelta = curMouse.X - preMouse.X;

                                moveDelta = moveDelta * orthoCamera.Width / listViewport.ActualWidth * 30;

                                if (ScrollFirstIndex + moveDelta > headBound && ScrollFirstIndex <= headBound)
                                {
                                    moveDelta = headBound - ScrollFirstIndex;
                                }
                                ScrollFirstIndex += moveDelta;
                                headBound = 0.0;
                                tailBound = 0.0;
                                validate_scroll_bound();
                                align_to_grid();
                            }
                            manipulationProcessor.ProcessUp((uint)g.StylusDevice.Id, g.GetPosition(this).ToDrawingPointF());
                        
                        };

                        this.StylusMove += (s, g) => {
                            manipulationProcessor.ProcessMove((uint)g.StylusDevice.Id, g.GetPosition(this).ToDrawingPointF());
                        };

                        // Hook up event to processor
                        manipulationProcessor.ManipulationDelta += new EventHandler<Windows7.Multitouch.Manipulation.ManipulationDeltaEventArgs>(this.ProcessManipulationDelta);
                        manipulationProcessor.PivotRadius = 2;

                        TouchInited = true;
                    }
                }
                catch
                {
                    TouchInited = false;
                }

            }
        }
        

        /// <summary>
        /// Scrolls by the processor's horizontal translation, converted from pixels to world units
        /// as for mouse moves. It does nothing during a thumb drag, a registered HID drag, or while
        /// m_bDontMove is set; first, m_bHookHID is cleared if the tray window has gone.
        /// </summary>
        private void ProcessManipulationDelta(object sender, Windows7.Multitouch.Manipulation.ManipulationDeltaEventArgs e)
        {
            if (FindWindow(null, TRAY_NAME) == IntPtr.Zero)
            {
                m_bHookHID = false;
            }
            if (bDisableStylusMove || m_bHookHID || m_bDontMove)
            {
                return;
            }
            double width = Convert.ToDouble(e.TranslationDelta.Width);
            width = width * orthoCamera.Width / listViewport.ActualWidth;
            ScrollFirstIndex += width;
            validate_scroll_bound();
        }

        #region Use Default Implementation
        /// <summary>
        /// Drives the drag from the coordinates in a tray message. The first message detaches the
        /// mouse move handler so mouse moves and HID samples do not both move the list; each step
        /// is then handled as in ListBox3D_MouseMove.
        /// </summary>
        private void HID_Move(uint iX, uint iY)
        {
            if (m_bHookMouseMove)
            {
                this.PreviewMouseMove -= new MouseEventHandler(ListBox3D_MouseMove);
                m_bHookMouseMove = false;
            }
            if (m_bDontMove || !this.IsMouseOver)
            {
                return;
            }

            if (!bFirstDataIn)
            {
                curMouse.X = (double)iX;
                curMouse.Y = (double)iY;
                bFirstDataIn = true;
            }
            preMouse = curMouse;
            curMouse.X = (double)iX;
            curMouse.Y = (double)iY;
            double moveDelta = curMouse.X - preMouse.X;
            if (m_bScrollBeamMouseDown)
            {
                moveDelta = -moveDelta * (controlVisualGroup.Children.Count - maxViewableCount) / maxViewableCount;
            }
            moveDelta = moveDelta * orthoCamera.Width / listViewport.ActualWidth;
            ScrollFirstIndex += moveDelta;
            validate_scroll_bound();
        }

        /// <summary>
        /// Hook on the host window's message loop, added by SetUseHID; for HIDMOUSE_XY it passes
        /// wParam and lParam to HID_Move as x and y. It never sets handled and returns zero, so
        /// every message still reaches the window.
        /// </summary>
        public virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            //匹配传递来的消息类型
                uint msgType = (uint)msg;
                if (msgType == HIDMOUSE_XY)
                {
                    this.HID_Move((UInt32)wParam.ToInt32(), (UInt32)lParam.ToInt32());
                }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Looks for HID_EXE_NAME in the folder above the one holding this assembly and starts it
        /// when the file exists and no window titled TRAY_NAME does; failures there are ignored. It
        /// then hooks WndProc into the window hosting the control, which is found only once the
        /// control is loaded.
        /// </summary>
        private void SetUseHID()
        {
            string path;
            string tmpName;
            ProcessStartInfo pInfo;
            try
            {
                path = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
                tmpName = System.IO.Path.GetDirectoryName(path);
                // Cuts the path after its last backslash, leaving the parent folder with a
                // trailing separator: a module in A\B\ gives A\ and then A\THIDTray.exe.
                tmpName = tmpName.Remove(tmpName.LastIndexOf("\\")+1);
                tmpName += HID_EXE_NAME;
                if (File.Exists(tmpName))//判断调用程序是否已经运行
                {
                    if (FindWindow(null, TRAY_NAME) == IntPtr.Zero)
                    {
                        if (FindWindow(null, TRAY_NAME) == IntPtr.Zero)
                        { 
                            pInfo = new ProcessStartInfo();
                            pInfo.FileName = tmpName;
                            Process.Start(pInfo);
                        }
                    }
                }
            }
            catch
            { }
            HwndSource hs = PresentationSource.FromVisual(this) as HwndSource;
            if (hs != null)
            {
                hs.AddHook(new HwndSourceHook(this.WndProc));
            }
        }
        
        /// <summary>
        /// HID注册
        /// 注册时将直接移动鼠标
        /// </summary>
        /// <param name="bReg">注册、反注册</param>
        /// <returns>是否成功</returns>
        private bool RegHID(bool bReg)
        {
            // Both directions find the tray window and the main window by title and send the main
            // window's handle in wParam. Registering waits for the tray's reply through
            // SendMessage, while unregistering only posts. The result is true when the reply or
            // post result is nonzero, and false when either window is missing.
            int iRes = 0;
            if (bReg)
            {
                IntPtr MainWnd = FindWindow(null, TRAY_NAME);
                IntPtr ClientWindow = FindWindow(null, Application.Current.MainWindow.Title);
                if (ClientWindow != IntPtr.Zero && MainWnd != IntPtr.Zero)
                {
                    iRes = SendMessage(MainWnd, (int)HIDMOUSE_REG, ClientWindow.ToInt32(), IntPtr.Zero);
                }
            }
            else
            {
                IntPtr MainWnd = FindWindow(null, TRAY_NAME);
                IntPtr ClientWindow = FindWindow(null, Application.Current.MainWindow.Title);
                if (ClientWindow != IntPtr.Zero && MainWnd != IntPtr.Zero)
                {
                    iRes = (int)PostMessage(MainWnd, HIDMOUSE_UNREG, ClientWindow, IntPtr.Zero);
                }
            }
            if (iRes == 0)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
