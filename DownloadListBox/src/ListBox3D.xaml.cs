/*
 * Shows a horizontal strip of WPF visuals, each drawn on its own flat quad inside a Viewport3D,
 * and scrolls the strip by mouse drag, by a scroll beam, or from code. Quad i sits at x = i and an
 * orthographic camera shows maxViewableCount units of x, so the strip's TranslateTransform3D
 * offset decides which items are visible. The content drag handlers and the roll methods set a
 * target offset, scrollFirstIndex; a per-frame Rendering handler eases the real offset toward it,
 * snaps when close, raises ScrollOverEvent and keeps the beam in step. Dragging the beam instead
 * writes the offset directly while the Rendering handler is detached. In RearrangeMode a press
 * lifts the item under the pointer out of the strip, and release reinserts it at the slot under
 * the pointer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;


namespace DownloadListBox
{
    /// <summary>
    /// Interaction logic for ListBox3D.xaml
    /// </summary>
    public partial class ListBox3D : UserControl
    {
        private Viewport3D listViewport;
        private OrthographicCamera orthoCamera;
        /// <summary>
        /// Parent of the item planes; its translation is the scroll offset, where an OffsetX of -k
        /// puts item k at the left edge.
        /// </summary>
        private ModelVisual3D controlVisualGroup;
        /// <summary>
        /// Built once on first use and frozen, then shared by every item plane, since all planes
        /// have the same shape.
        /// </summary>
        private static MeshGeometry3D sharedMesh;

        /// <summary>
        /// Static arrow brushes: the normal one is white at alpha 52, the highlight one opaque
        /// white.
        /// </summary>
        private static SolidColorBrush normalArrowBrush = new SolidColorBrush(Color.FromArgb(52, 255, 255, 255));
        private static SolidColorBrush highlightArrowBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        /// <summary>
        /// Target scroll offset in item units, normally between -(Count - maxViewableCount) and 0;
        /// the Rendering handler moves the real OffsetX toward it.
        /// </summary>
        private double scrollFirstIndex;
        private double ScrollFirstIndex
        {
            set { scrollFirstIndex = value; }
            get { return scrollFirstIndex; }
        }
        /// <summary>
        /// Overscroll allowed past the first item (headBound) and past the last (tailBound), in
        /// items; 0.5 while a content drag is in progress, 0 otherwise.
        /// </summary>
        private double headBound;
        private double tailBound;
        /// <summary>
        /// Pointer positions from the latest and previous move events, in this control's
        /// coordinates; their difference gives both drag steps and the release fling.
        /// </summary>
        private Point curMouse;
        private Point preMouse;
        /// <summary>
        /// True while a content drag is in progress; makes the Rendering handler follow the target
        /// faster.
        /// </summary>
        private bool dragMode;

        public bool RearrangeMode
        {
            get { return rearrangeMode; }
            set { rearrangeMode = value; }
        }
        private bool rearrangeMode = false;
        /// <summary>
        /// Index the lifted item came from and the slot it is dropped into; -1 when no item is
        /// held.
        /// </summary>
        private int rearrangeOriginIndex = -1;
        private int rearrangeNewIndex = -1;
        /// <summary>
        /// The lifted plane and its visual, held outside the strip while the button is down; the
        /// visual stays detached from the plane until reinsertion.
        /// </summary>
        private Viewport2DVisual3D rearrangeVP;
        private Visual rearrangeVisual;
        /// <summary>
        /// Number of item planes in the strip, not counting an item lifted during rearrangement.
        /// </summary>
        public int Count
        {
            get { return controlVisualGroup.Children.Count; }
        }

        /// <summary>
        /// Raised when a scroll settles or when a drag on the content or on the beam ends.
        /// </summary>
        public delegate void m_ScrollOverHandler();
        public m_ScrollOverHandler ScrollOverEvent;

        /// <summary>
        /// Raised on a left press over the content or the beam, before the control handles the
        /// press.
        /// </summary>
        public delegate void m_LeftBtnDownHandler();
        public m_LeftBtnDownHandler LeftBtnDownEvent;

        /// <summary>
        /// Number of item slots the camera shows at once; also the camera width in world units.
        /// </summary>
        private int maxViewableCount = 5;

        public ListBox3D()
        {
            InitializeComponent();

            listViewport = new Viewport3D();
            listViewport.ClipToBounds = false;

            // Centred at half the visible count with a width equal to it, the camera shows x from
            // 0 to maxViewableCount; with 5 that is x 0 to 5, so items 0 to 4 fill the view at
            // zero offset.
            orthoCamera = new OrthographicCamera(new Point3D((double)maxViewableCount / 2, 0, 1), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), (double)maxViewableCount);
            orthoCamera.Freeze();
            listViewport.Camera = orthoCamera;

            // White ambient light so the diffuse item materials show the hosted visuals without
            // shading.
            AmbientLight ambientLight = new AmbientLight(Color.FromRgb(255, 255, 255));
            Model3DGroup main3Dmodel = new Model3DGroup();
            main3Dmodel.Children.Add(ambientLight);
            main3Dmodel.Freeze();

            ModelVisual3D modelvisual3d = new ModelVisual3D();
            modelvisual3d.Content = main3Dmodel;
            listViewport.Children.Add(modelvisual3d);

            controlVisualGroup = new ModelVisual3D();
            controlVisualGroup.Transform = new TranslateTransform3D();   //modelGroup均匀等距放置在x轴，通过改变控制model的transform实现移动

            listViewport.Children.Add(controlVisualGroup);
            // The viewport itself does not clip, so this wrapping grid clips items scrolled
            // outside the list area.
            Grid g2 = new Grid();
            g2.ClipToBounds = true;
            g2.Children.Add(listViewport);
            Grid.SetRow(g2, 0);
            Grid.SetColumn(g2, 1);
            mainGrid.Children.Add(g2);

            // Attached here, then removed and re-added on Loaded, so the handler stays attached
            // once; Unloaded detaches it.
            CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);

            // Preview event, so the press is seen before hosted controls inside the items handle
            // it.
            PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(ListBox3D_MouseLeftButtonDown);
            // Disables the stylus press-and-hold gesture on this control so a held touch does not
            // trigger it.
            Stylus.SetIsPressAndHoldEnabled(this, false);
            this.Unloaded += new RoutedEventHandler(ListBox3D_Unloaded);
            this.Loaded += new RoutedEventHandler(ListBox3D_Loaded);

            scrollBeam.MouseLeftButtonDown += new MouseButtonEventHandler(scrollBeam_MouseLeftButtonDown);
            scrollBeam.MouseEnter += new MouseEventHandler(scrollBeam_MouseEnter);
            scrollBeam.MouseLeave += new MouseEventHandler(scrollBeam_MouseLeave);

            this.MouseRightButtonDown += new MouseButtonEventHandler(ListBox3D_MouseRightButtonDown);

        }

        private void scrollBeam_MouseLeave(object sender, MouseEventArgs e)
        {
            hoverScrollbar = false;
        }
        private void scrollBeam_MouseEnter(object sender, MouseEventArgs e)
        {
            hoverScrollbar = true;
        }
        private void scrollBeam_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Nothing to scroll when all items fit, so the beam cannot be dragged.
            if (controlVisualGroup.Children.Count <= maxViewableCount)
                return;
            if (LeftBtnDownEvent != null)
                LeftBtnDownEvent();
            // Capture keeps move and release events coming to the beam after the pointer leaves
            // it.
            Mouse.Capture(scrollBeam);
            preST = e.GetPosition(this);
            // Removing before adding keeps each handler attached only once, even if a previous
            // release was never seen.
            scrollBeam.MouseMove -= new MouseEventHandler(scrollBeam_MouseMove);
            scrollBeam.MouseLeftButtonUp -= new MouseButtonEventHandler(scrollBeam_MouseLeftButtonUp);
            scrollBeam.MouseMove += new MouseEventHandler(scrollBeam_MouseMove);
            scrollBeam.MouseLeftButtonUp += new MouseButtonEventHandler(scrollBeam_MouseLeftButtonUp);
            // The Rendering handler is detached so its easing does not fight the offsets this drag
            // writes directly.
            CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
        }

        private Point preST;
        private Point curST;
        /// <summary>
        /// Set while the pointer is over the beam, so the content press handler, which runs first
        /// as a preview handler, ignores presses meant for the beam.
        /// </summary>
        private bool hoverScrollbar = false;
        private void scrollBeam_MouseMove(object sender, MouseEventArgs e)
        {
            curST = e.GetPosition(this);
            // Moves the beam by the pointer's horizontal step since the last event, then clamps it
            // inside the base.
            double newX = (double)scrollBeam.GetValue(Canvas.LeftProperty) + (curST.X - preST.X);
            if (newX < 0)
                newX = 0;
            if (newX + scrollBeam.ActualWidth > scrollBase.ActualWidth)
                newX = scrollBase.ActualWidth - scrollBeam.ActualWidth;
            // Beam travel maps linearly onto offsets: a 300 px base with 10 items gives a 150 px
            // beam, so travel is 150 and overItemCount is 5; newX 75 sets OffsetX to -2.5.
            double s2Width = scrollBase.ActualWidth - scrollBeam.ActualWidth;
            double overItemCount = controlVisualGroup.Children.Count - maxViewableCount;
            scrollBeam.SetValue(Canvas.LeftProperty, newX);
            ((controlVisualGroup.Transform as TranslateTransform3D).OffsetX) = -(newX / s2Width) * overItemCount;
            // The target gets the same value so the Rendering handler, once reattached, does not
            // pull the strip back.
            ScrollFirstIndex = (controlVisualGroup.Transform as TranslateTransform3D).OffsetX;
            preST = curST;
        }
        private void scrollBeam_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ScrollOverEvent != null)
                ScrollOverEvent();
            Mouse.Capture(null);
            scrollBeam.MouseMove -= new MouseEventHandler(scrollBeam_MouseMove);
            scrollBeam.MouseLeftButtonUp -= new MouseButtonEventHandler(scrollBeam_MouseLeftButtonUp);
            // Reattaches the easing loop that was detached at the press.
            CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
            // The target keeps the beam's possibly fractional offset; it is not aligned to a whole
            // item.
            ScrollFirstIndex = (controlVisualGroup.Transform as TranslateTransform3D).OffsetX;
        }
        private void ListBox3D_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Converts the pointer x into a slot index the same way the rearrange drop does, and
            // writes it to the console.
            Point MouseCoord1 = Mouse.GetPosition(listViewport);
            double deltaWidth = MouseCoord1.X / listViewport.ActualWidth * (double)maxViewableCount - ScrollFirstIndex - 0.5;
            Console.WriteLine(((int)Math.Ceiling(deltaWidth)).ToString());
        }

        private void ListBox3D_Unloaded(object sender, RoutedEventArgs e)
        {
            CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
        }

        private void ListBox3D_Loaded(object sender, RoutedEventArgs e)
        {
            // Remove then add, so the handler attached in the constructor is not doubled when
            // Loaded fires.
            CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
            CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
        }

        private void ScrollBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            update_scrollbar_size();
        }

        /// <summary>
        /// Beam width is the visible share of the items: a 300 px base with 10 items and 5 visible
        /// gives 150 px; with 5 or fewer items it fills the base.
        /// </summary>
        private void update_scrollbar_size()
        {
            if (controlVisualGroup.Children.Count <= maxViewableCount)
            {
                scrollBeam.Width = scrollBase.ActualWidth;
                return;
            }
            scrollBeam.Width = scrollBase.ActualWidth * maxViewableCount / controlVisualGroup.Children.Count;
        }
        private void update_scrollbar_position()
        {
            if (controlVisualGroup.Children.Count <= maxViewableCount)
            {
                scrollBeam.SetValue(Canvas.LeftProperty, (double)0);
                return;
            }
            double s2Width = scrollBase.ActualWidth - scrollBeam.ActualWidth;
            double overItemCount = controlVisualGroup.Children.Count - maxViewableCount;
            // Inverse of the beam drag mapping: OffsetX -2.5 with 5 extra items and 150 px of
            // travel puts the beam at 75 px.
            double scrollIndex = -(controlVisualGroup.Transform as TranslateTransform3D).OffsetX;
            double newX = scrollIndex / overItemCount * s2Width;
            // Clamping covers the half-item overscroll allowed during a content drag, which maps
            // outside the base.
            if (newX < 0)
                newX = 0;
            if (newX + scrollBeam.ActualWidth >= scrollBase.ActualWidth)
                newX -= newX + scrollBeam.ActualWidth - scrollBase.ActualWidth;
            scrollBeam.SetValue(Canvas.LeftProperty, newX);
        }
        /// <summary>
        /// Gives a beam size as a fraction: 1 when all items fit, (10 - extra) tenths for 1 to 9
        /// extra items (3 extra gives 0.7), and 0.1 beyond that.
        /// </summary>
        private double calculate_beam_size()
        {
            int overItemCount = controlVisualGroup.Children.Count - maxViewableCount;
            if (overItemCount <= 0)
                return 1;
            double newBeam = 10 - overItemCount;
            if (newBeam >= 1 && newBeam < 10)
            {
                return newBeam * 0.1;
            }
            else
            {
                return 0.1;
            }
        }

        /// <summary>
        /// Wraps a visual in a plane that uses the shared mesh and a visual-host material, so the
        /// visual is drawn on the quad and still receives input; the plane is placed after the
        /// current last item.
        /// </summary>
        private Viewport2DVisual3D create_vpVisual(Visual c)
        {
            Viewport2DVisual3D vp2v3the_plane = new Viewport2DVisual3D();
            vp2v3the_plane.Geometry = create_mesh();
            vp2v3the_plane.Material = create_material();
            Viewport2DVisual3D.SetIsVisualHostMaterial(vp2v3the_plane.Material, true);
            vp2v3the_plane.Material.Freeze();

            int index = controlVisualGroup.Children.Count;
            vp2v3the_plane.Visual = c;
            vp2v3the_plane.Transform = new TranslateTransform3D(index, 0, 0);

            return vp2v3the_plane;
        }

        /// <summary>
        /// The quad is 0.97 wide and 0.35 * 0.97 high, centred on y = 0 and starting at x = 0,
        /// which leaves a 0.03 gap between items spaced one unit apart.
        /// </summary>
        private MeshGeometry3D create_mesh()
        {
            if (sharedMesh != null)
                return sharedMesh;
            sharedMesh = new MeshGeometry3D();
            double height = 0.35;
            double unit = 1;
            double control_indicator = 0.97;
            sharedMesh.Positions.Add(new Point3D(0, unit * height * control_indicator * 0.5, 0));
            sharedMesh.Positions.Add(new Point3D(0, -unit * height * control_indicator * 0.5, 0));
            sharedMesh.Positions.Add(new Point3D(unit * control_indicator, -unit * height * control_indicator * 0.5, 0));
            sharedMesh.Positions.Add(new Point3D(unit * control_indicator, unit * height * control_indicator * 0.5, 0));

            sharedMesh.Normals.Add(new Vector3D(0, 0, 1));
            sharedMesh.Normals.Add(new Vector3D(0, 0, 1));
            sharedMesh.Normals.Add(new Vector3D(0, 0, 1));
            sharedMesh.Normals.Add(new Vector3D(0, 0, 1));
            // Texture y runs downward, so the top vertices map to the top of the hosted visual.
            sharedMesh.TextureCoordinates.Add(new Point(0, 0));
            sharedMesh.TextureCoordinates.Add(new Point(0, 1));
            sharedMesh.TextureCoordinates.Add(new Point(1, 1));
            sharedMesh.TextureCoordinates.Add(new Point(1, 0));

            // Both triangles wind counter-clockwise as seen from the camera on +z, so their front
            // faces point at it.
            sharedMesh.TriangleIndices.Add(0);
            sharedMesh.TriangleIndices.Add(1);
            sharedMesh.TriangleIndices.Add(2);
            sharedMesh.TriangleIndices.Add(0);
            sharedMesh.TriangleIndices.Add(2);
            sharedMesh.TriangleIndices.Add(3);
            Console.WriteLine("mesh created");
            sharedMesh.Freeze();
            return sharedMesh;
        }

        private Material create_material()
        {
            return new DiffuseMaterial();
        }

        /// <summary>
        /// Clamps the target into [-(extra items) - tailBound, headBound]: with 8 items and 5
        /// visible, that is [-3.5, 0.5] during a content drag and [-3, 0] otherwise.
        /// </summary>
        private void validate_scroll_bound()
        {
            double overItemCount = controlVisualGroup.Children.Count - maxViewableCount;  //后方无法多移动的格子数，由于所有格子都一样大，移动距离为overItemCount，也作为tailBound起点
            if (overItemCount < 0)
            {
                overItemCount = 0;
            }
            if (ScrollFirstIndex < -overItemCount - tailBound)
            {
                ScrollFirstIndex = -overItemCount - tailBound;
            }
            if (ScrollFirstIndex > headBound)
            {
                ScrollFirstIndex = headBound;
            }
        }
        /// <summary>
        /// Rounds the target to the nearest whole item so an item edge lines up with the view; a
        /// tie goes to the lower value, so -1.5 becomes -2 while -1.4 becomes -1.
        /// </summary>
        private void align_to_grid()
        {
            double smaller = Math.Floor(ScrollFirstIndex);
            double larger = Math.Ceiling(ScrollFirstIndex);
            if (ScrollFirstIndex - smaller > larger - ScrollFirstIndex)
            {
                ScrollFirstIndex = larger;
            }
            else
            {
                ScrollFirstIndex = smaller;
            }
        }

        #region MouseEvents

        private void ListBox3D_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Empty lists and presses over the beam are ignored; the beam has its own handlers.
            if (controlVisualGroup.Children.Count == 0 || hoverScrollbar)
                return;
            if (LeftBtnDownEvent != null)
                LeftBtnDownEvent();
            if (RearrangeMode)
            {
                // Finds the item plane under the pointer by walking up from the hit visual to the
                // nearest Viewport2DVisual3D.
                Point MouseCoord = Mouse.GetPosition(listViewport);
                HitTestResult result = VisualTreeHelper.HitTest(listViewport, MouseCoord);
                if (result != null)
                {
                    DependencyObject hitObject = result.VisualHit;
                    while (!(hitObject is Viewport2DVisual3D))
                    {
                        hitObject = VisualTreeHelper.GetParent(hitObject);
                    }
                    Viewport2DVisual3D vp2v3 = hitObject as Viewport2DVisual3D;
                    for (int i = 0; i < controlVisualGroup.Children.Count; i++)
                    {
                        if (controlVisualGroup.Children[i] == vp2v3)
                        {
                            Console.WriteLine("Hit at " + i.ToString());
                            rearrangeVP = controlVisualGroup.Children[i] as Viewport2DVisual3D;
                            rearrangeVisual = rearrangeVP.Visual;
                            // The visual is detached from the plane while it is held and the plane
                            // leaves the strip; the remaining items are renumbered to close the
                            // gap.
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
                // Same remove-then-add pattern as the drag handlers; capture on the viewport keeps
                // the release coming here.
                this.MouseMove -= new MouseEventHandler(ListBox3D_RearangeMouseMove);
                this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox3D_RearrangeLeftButtonUp);
                this.MouseLeave -= new MouseEventHandler(ListBox3D_RearrangeMouseLeave);

                this.MouseMove += new MouseEventHandler(ListBox3D_RearangeMouseMove);
                this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(ListBox3D_RearrangeLeftButtonUp);
                this.MouseLeave += new MouseEventHandler(ListBox3D_RearrangeMouseLeave);
                Mouse.Capture(listViewport);
                return;
            }
            // Allows half an item of overscroll at either end while the button is down; release
            // resets both bounds to 0.
            dragMode = true;
            headBound = 0.5;
            tailBound = 0.5;
            // Both points start at the press, so the first move step is measured from it.
            curMouse = e.GetPosition(this);
            preMouse = e.GetPosition(this);
            this.PreviewMouseMove -= new MouseEventHandler(ListBox3D_MouseMove);
            this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox3D_MouseLeftButtonUp);
            this.MouseLeave -= new MouseEventHandler(ListBox3D_MouseLeave);

            this.PreviewMouseMove += new MouseEventHandler(ListBox3D_MouseMove);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(ListBox3D_MouseLeftButtonUp);
            this.MouseLeave += new MouseEventHandler(ListBox3D_MouseLeave);
        }

        private void ListBox3D_MouseMove(object sender, MouseEventArgs e)
        {
            // preMouse is updated before the button check, so a move reported without the button
            // pressed leaves a zero step for the release fling.
            preMouse = curMouse;
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            curMouse = e.GetPosition(this);
            double ratio = curMouse.X - preMouse.X;
            // Converts pixels to item units: a 500 px viewport showing 5 items gives 100 px per
            // item, so a 50 px step moves the target by 0.5.
            ratio = ratio * orthoCamera.Width / listViewport.ActualWidth;
            ScrollFirstIndex += ratio;
            validate_scroll_bound();
        }

        private void ListBox3D_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dragMode = false;
            this.PreviewMouseMove -= new MouseEventHandler(ListBox3D_MouseMove);
            this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox3D_MouseLeftButtonUp);
            this.MouseLeave -= new MouseEventHandler(ListBox3D_MouseLeave);

            // Flings by 15 times the last move step: a last step of 10 px at 100 px per item adds
            // 1.5 items.
            double ratio = curMouse.X - preMouse.X;
            ratio = ratio * orthoCamera.Width / listViewport.ActualWidth * 15;
            // A fling that would carry the target past the head stops exactly at headBound.
            if (ScrollFirstIndex + ratio > headBound && ScrollFirstIndex <= headBound)
            {
                ratio = headBound - ScrollFirstIndex;
            }
            ScrollFirstIndex += ratio;

            // Bounds drop to 0 before clamping and rounding, so any overscroll springs back as the
            // Rendering handler eases to the final target.
            headBound = 0;
            tailBound = 0;
            validate_scroll_bound();
            align_to_grid();
            if (ScrollOverEvent != null)
                this.ScrollOverEvent();
        }

        /// <summary>
        /// Leaving the control ends the drag without a fling and snaps the target back inside the
        /// strict bounds.
        /// </summary>
        private void ListBox3D_MouseLeave(object sender, MouseEventArgs e)
        {
            dragMode = false;
            headBound = 0;
            tailBound = 0;
            this.PreviewMouseMove -= new MouseEventHandler(ListBox3D_MouseMove);
            this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox3D_MouseLeftButtonUp);
            this.MouseLeave -= new MouseEventHandler(ListBox3D_MouseLeave);
            validate_scroll_bound();
            align_to_grid();
        }

        #endregion

        #region rearrange 

        private void ListBox3D_RearangeMouseMove(object sender, MouseEventArgs e)
        {
        }

        private void ListBox3D_RearrangeLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            this.MouseMove -= new MouseEventHandler(ListBox3D_RearangeMouseMove);
            this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox3D_RearrangeLeftButtonUp);
            this.MouseLeave -= new MouseEventHandler(ListBox3D_RearrangeMouseLeave);
            Point MouseCoord = Mouse.GetPosition(listViewport);
            // Maps pointer x to a slot: with a 500 px viewport, 5 visible and target -2, x 130 px
            // gives 1.3 + 2 - 0.5 = 2.8, rounded up to slot 3, the gap nearest the pointer in
            // strip coordinates.
            double deltaWidth = MouseCoord.X / listViewport.ActualWidth * (double)maxViewableCount - ScrollFirstIndex - 0.5;
            rearrangeNewIndex = (int)Math.Ceiling(deltaWidth);
            // Clamped to [0, Count]; Count here excludes the held item, so the top value appends
            // it.
            if (rearrangeNewIndex < 0)
                rearrangeNewIndex = 0;
            if (rearrangeNewIndex > controlVisualGroup.Children.Count)
                rearrangeNewIndex = controlVisualGroup.Children.Count;
            try
            {
                // Restores the visual, inserts the plane at the slot, clears the held state and
                // renumbers every plane.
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
        /// Leaving the control cancels the move and puts the held item back at its original index.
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
        #endregion

        #region play animation

        /// <summary>
        /// Eases the real offset toward the target by a fixed share of the remaining distance each
        /// frame: 80% during a content drag, 10% otherwise. Going from 0 to a target of -2 while
        /// idle, the first frames move -0.2, then -0.18, and so on.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            double percentage = 0;
            if (dragMode)
            {
                percentage = 0.8;
            }
            else
            {
                percentage = 0.1; ;
            }
            double deltaOffset = (scrollFirstIndex - ((controlVisualGroup.Transform as TranslateTransform3D).OffsetX)) * percentage;
            // An exact match skips the frame, so the settle event below fires once per approach.
            if (deltaOffset == 0)
                return;
            // Below 0.0001 the offset snaps to the target; ScrollOverEvent fires here only when no
            // content drag is in progress.
            if (Math.Abs(deltaOffset) < 0.0001)
            {
                ((controlVisualGroup.Transform as TranslateTransform3D).OffsetX) = ScrollFirstIndex;
                if (!dragMode && ScrollOverEvent != null)
                    ScrollOverEvent();
            }
            else
            {
                ((controlVisualGroup.Transform as TranslateTransform3D).OffsetX) += deltaOffset;
            }
            // Keeps the beam in step with the moving offset.
            update_scrollbar_position();
        }

        #endregion

        #region basic operations

        /// <summary>
        /// Keeps the invariant that the plane at position i is translated to x = i, which every
        /// insert or removal needs; it expects each child to be a plane built by create_vpVisual.
        /// </summary>
        private void rearrange_offset()
        {
            for (int i = 0; i < controlVisualGroup.Children.Count; ++i)
            {
                ((controlVisualGroup.Children[i] as Viewport2DVisual3D).Transform as TranslateTransform3D).OffsetX = i;
            }
        }


        /// <summary>
        /// Sets the real offset to -1 and the target to 0, so the strip animates one item to the
        /// right and ends showing the first item.
        /// </summary>
        public void add_at(int index, Visual c)
        {
            Viewport2DVisual3D vp2v3a = create_vpVisual(c);
            controlVisualGroup.Children.Insert(index, vp2v3a);
            rearrange_offset();
            ((controlVisualGroup.Transform as TranslateTransform3D).OffsetX) = -1;
            roll_to_first();
            
            update_scrollbar_size();
        }

        /// <summary>
        /// Out-of-range indexes are ignored. The visual is detached from its plane before the plane
        /// is removed, then the target is clamped and aligned so the shorter strip does not leave
        /// the view past its end.
        /// </summary>
        public void delete_at(int index)
        {
            if (index < 0 || index >= controlVisualGroup.Children.Count)
                return;
            Viewport2DVisual3D vp2v3 = controlVisualGroup.Children[index] as Viewport2DVisual3D;
            vp2v3.Visual = null;
            controlVisualGroup.Children.RemoveAt(index);
            rearrange_offset();
            validate_scroll_bound();
            align_to_grid();
            update_scrollbar_size();
            update_scrollbar_position();
        }
        /// <summary>
        /// Linear search by Equals; returns the first matching position, or -1.
        /// </summary>
        public int SearchItem(Visual c)
        {
            for (int i = 0; i < controlVisualGroup.Children.Count; ++i)
            {
                Viewport2DVisual3D vp2v3 = controlVisualGroup.Children[i] as Viewport2DVisual3D;
                if (vp2v3.Visual.Equals(c))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Puts the item at the left edge, clamped: with 8 items and 5 visible, index 6 gives -6,
        /// clamped to -3, which shows the last five. The Rendering handler animates the move.
        /// </summary>
        public void roll_to_view(int index)
        {
            if (index < 0 || index >= controlVisualGroup.Children.Count)
                return;
            ScrollFirstIndex = -index;
            validate_scroll_bound();
        }
        public void roll_to_first()
        {
            ScrollFirstIndex = 0;
            validate_scroll_bound();
        }
        #endregion

    }
}
