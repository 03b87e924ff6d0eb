/*
 * Shows a vertical list of WPF controls as flat, one-unit-tall quads in a Viewport3D, each control
 * hosted live on a Viewport2DVisual3D and stacked at y = -index under one shared translation,
 * controlVisualGroup.Transform. Scrolling keeps a target row, ScrollFirstIndex, which mouse drags,
 * flings, add/delete and the roll_to_* calls set and clamp. A per-frame
 * CompositionTarget.Rendering handler eases the group's OffsetY toward that target, then syncs the
 * scrollbar thumb and the two arrow brushes. Dragging the thumb instead writes OffsetY directly,
 * with the frame handler detached until release, when the target takes the reached offset.
 * ScrollOffSetEvent reports the scroll position as a fraction of the scrollable range.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;

namespace ListBoxControl3D
{
    public partial class ListBox3D_V : System.Windows.Controls.UserControl
    {
        private Viewport3D listViewport;
        private OrthographicCamera orthoCamera;
        /// <summary>
        /// Holds one Viewport2DVisual3D per item. Its TranslateTransform3D OffsetY is the current
        /// scroll position in rows, and the methods here cast Transform to TranslateTransform3D, so
        /// it must stay that type.
        /// </summary>
        public ModelVisual3D controlVisualGroup;

        /// <summary>
        /// Static, so every instance and every item share the one frozen quad that create_mesh
        /// builds on first use.
        /// </summary>
        private static MeshGeometry3D sharedMesh;

        /// <summary>
        /// Target scroll position in rows, that is, the row the view eases toward. The frame
        /// handler moves OffsetY toward it. It can hold fractions during a drag until align_to_grid
        /// rounds it.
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
        /// Rows visible at once. It sets the camera width and the scroll range, Count -
        /// maxViewableCount.
        /// </summary>
        private int maxViewableCount = 4;
        /// <summary>
        /// Rows the target may pass beyond the first (head) or last (tail) scroll position. They
        /// are 1 during a content drag, which allows overscroll, and 0 otherwise;
        /// validate_scroll_bound enforces them.
        /// </summary>
        private double headBound;
        private double tailBound;
        /// <summary>
        /// pWidth * ratio is about 1, so each quad is one world unit tall, matching the one-unit
        /// spacing that rearrange_offset gives the rows. pWidth * size is the quad width.
        /// </summary>
        double ratio = 0.07d;
        double pWidth = 14.285714285714285;
        private double size = 1d;

        /// <summary>
        /// Last two pointer positions of a content drag. Their difference at release is the fling
        /// delta.
        /// </summary>
        private Point curMouse = new Point(0, 0), preMouse = new Point(0, 0);
        /// <summary>
        /// Chooses the easing rate in CompositionTarget_Rendering: fast while dragging, slow
        /// otherwise.
        /// </summary>
        private bool dragMode = false;

        public delegate void m_ScrollOffSetHandler(double ScrollBarOffsetRate);
        /// <summary>
        /// Public delegate field, invoked with the scroll fraction (offset / range). When it is
        /// null, no call is made.
        /// </summary>
        public m_ScrollOffSetHandler ScrollOffSetEvent;

        /// <summary>
        /// Pointer positions for a scrollbar-thumb drag, in this control's coordinates.
        /// </summary>
        private Point preST = new Point(0, 0), curST = new Point(0, 0);
        /// <summary>
        /// Set while the pointer is over the thumb, so that ListBox3D_MouseLeftButtonDown does not
        /// start a content drag. That handler sits on this control's preview event, which tunnels
        /// here before the thumb's own handler runs.
        /// </summary>
        private bool hoverScrollbar = false;

        /// <summary>
        /// Shared by all instances and applied to Arrow_L and Arrow_R. The highlight brush marks
        /// that more rows lie in that direction.
        /// </summary>
        private static SolidColorBrush normalArrowBrush = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
        private static SolidColorBrush highlightArrowBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

        /// <summary>
        /// Builds the 3D scene with the default of four visible rows. The other constructor repeats
        /// the same steps with a given count.
        /// </summary>
        public ListBox3D_V()
        {
            InitializeComponent();
            listViewport = new Viewport3D();

            // The quad is wider than the camera view. With clipping off it draws past the
            // viewport's sides, and the enclosing grid does the clipping instead.
            listViewport.ClipToBounds = false;
            listViewport.HorizontalAlignment = HorizontalAlignment.Center;

            // Looks down -z from the middle of the quad width, at y = -(rows/2) + 0.5, so rows
            // centred at 0, -1, -2, ... fill the view. For 4 rows the centre is y = -1.5, covering
            // 0.5 down to -3.5. The width is maxViewableCount world units, and because SizeChanged
            // makes the viewport square, the height is the same.
            orthoCamera = new OrthographicCamera(new Point3D(pWidth * 0.5, -maxViewableCount / 2d + 0.5, 1), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), maxViewableCount);
            orthoCamera.Freeze();
            this.listViewport.Camera = orthoCamera;

            // Only the full-white ambient light is added to the scene, so the diffuse material
            // shows the hosted controls in their own colours.
            AmbientLight al = new AmbientLight(System.Windows.Media.Color.FromRgb(255, 255, 255));
            SpotLight ll = new SpotLight(System.Windows.Media.Color.FromRgb(200, 200, 200), new Point3D(maxViewableCount / 2, 0, 10), new Vector3D(0, 0, -1), 44, 37d);
            Model3DGroup model3dgroup = new Model3DGroup();
            model3dgroup.Children.Add(al);
            model3dgroup.Freeze();
            ModelVisual3D m = new ModelVisual3D();
            m.Content = model3dgroup;
            listViewport.Children.Add(m);

            controlVisualGroup = new ModelVisual3D();
            // Not frozen, because scrolling changes its OffsetY every frame.
            controlVisualGroup.Transform = new TranslateTransform3D();
            listViewport.Children.Add(controlVisualGroup);

            // A clipping grid placed in row 1 of mainGrid. ListBox3D_SizeChanged sizes the
            // viewport from that row's height.
            Grid mygrid = new Grid();
            mygrid.ClipToBounds = true;
            mygrid.Children.Add(listViewport);
            Grid.SetRow(mygrid, 1);
            Grid.SetColumn(mygrid, 0);
            mainGrid.Children.Add(mygrid);

            
            // Drives the easing each frame. It is detached while the thumb is dragged and while
            // the control is unloaded.
            CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);

            // A preview (tunnelling) event, so a drag starts even when the hosted control would
            // handle the press.
            this.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(ListBox3D_MouseLeftButtonDown);

            // Turns off the stylus/touch press-and-hold gesture, so a held touch becomes a drag
            // instead of a right-click.
            Stylus.SetIsPressAndHoldEnabled(this, false);

            
            this.Unloaded += new RoutedEventHandler(ListBox3D_Unloaded);

            Arrow_L.Fill = normalArrowBrush;
            Arrow_R.Fill = normalArrowBrush;

            this.SizeChanged += new SizeChangedEventHandler(ListBox3D_SizeChanged);

            scrollBeam.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(scrollBeam_MouseLeftButtonDown);

            scrollBeam.MouseEnter += new System.Windows.Input.MouseEventHandler(scrollBeam_MouseEnter);
            scrollBeam.MouseLeave += new System.Windows.Input.MouseEventHandler(scrollBeam_MouseLeave);
        }

        /// <summary>
        /// Same setup as the default constructor, but maxViewableCount is set first because the
        /// camera position and width depend on it.
        /// </summary>
        public ListBox3D_V(int iMaxViewCount)
        {
            InitializeComponent();
            maxViewableCount = iMaxViewCount;
            listViewport = new Viewport3D();

            listViewport.ClipToBounds = false;
            listViewport.HorizontalAlignment = HorizontalAlignment.Center;
            orthoCamera = new OrthographicCamera(new Point3D(pWidth * 0.5, -maxViewableCount / 2d + 0.5, 1), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), maxViewableCount);
            orthoCamera.Freeze();
            this.listViewport.Camera = orthoCamera;

            AmbientLight al = new AmbientLight(System.Windows.Media.Color.FromRgb(255, 255, 255));
            SpotLight ll = new SpotLight(System.Windows.Media.Color.FromRgb(200, 200, 200), new Point3D(maxViewableCount / 2, 0, 10), new Vector3D(0, 0, -1), 44, 37d);
            Model3DGroup model3dgroup = new Model3DGroup();
            model3dgroup.Children.Add(al);
            model3dgroup.Freeze();
            ModelVisual3D m = new ModelVisual3D();
            m.Content = model3dgroup;
            listViewport.Children.Add(m);

            controlVisualGroup = new ModelVisual3D();
            controlVisualGroup.Transform = new TranslateTransform3D();
            listViewport.Children.Add(controlVisualGroup);

            Grid mygrid = new Grid();
            mygrid.ClipToBounds = true;
            mygrid.Children.Add(listViewport);
            Grid.SetRow(mygrid, 1);
            Grid.SetColumn(mygrid, 0);
            mainGrid.Children.Add(mygrid);

            CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);

            this.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(ListBox3D_MouseLeftButtonDown);
            Stylus.SetIsPressAndHoldEnabled(this, false);
            this.Unloaded += new RoutedEventHandler(ListBox3D_Unloaded);

            Arrow_L.Fill = normalArrowBrush;
            Arrow_R.Fill = normalArrowBrush;

            this.SizeChanged += new SizeChangedEventHandler(ListBox3D_SizeChanged);

            scrollBeam.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(scrollBeam_MouseLeftButtonDown);
            scrollBeam.MouseEnter += new System.Windows.Input.MouseEventHandler(scrollBeam_MouseEnter);
            scrollBeam.MouseLeave += new System.Windows.Input.MouseEventHandler(scrollBeam_MouseLeave);
        }

        void scrollBeam_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            hoverScrollbar = true;
        }

        void scrollBeam_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            hoverScrollbar = false;
        }

        void scrollBeam_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Nothing to scroll when all rows fit. In that case the thumb fills the base, and the
            // travel l1 used in scrollBeam_MouseMove would be zero.
            if (controlVisualGroup.Children.Count <= maxViewableCount)
            {
                return;
            }
            // Capture keeps MouseMove and the release coming to the thumb after the pointer leaves
            // it.
            System.Windows.Input.Mouse.Capture(scrollBeam);

            preST = e.GetPosition(this);

            // Removing before adding keeps exactly one subscription if a press arrives without a
            // matching release. Removing an absent handler does nothing.
            scrollBeam.MouseMove -= new System.Windows.Input.MouseEventHandler(scrollBeam_MouseMove);
            scrollBeam.PreviewMouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(scrollBeam_MouseLeftButtonUp);

            scrollBeam.MouseMove += new System.Windows.Input.MouseEventHandler(scrollBeam_MouseMove);
            scrollBeam.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(scrollBeam_MouseLeftButtonUp);

            // Detached so that easing toward ScrollFirstIndex does not pull OffsetY back while the
            // thumb writes it directly.
            CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
        }

        void scrollBeam_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {

            curST = e.GetPosition(this);

            // The new thumb top is the old top plus the pointer delta, clamped to 0..(base height
            // - thumb height).
            double value = Convert.ToDouble(scrollBeam.GetValue(Canvas.TopProperty));
            value += (curST.Y - preST.Y);
            if (value < 0)
            {
                value = 0;
            }
            if (value + scrollBeam.ActualHeight > scrollBase.ActualHeight)
            {
                value = scrollBase.ActualHeight - scrollBeam.ActualHeight;
            }

            // l1 is the thumb's travel in pixels and l2 the scroll range in rows. Example: base
            // 200, thumb 80, 10 rows with 4 visible gives l1 = 120 and l2 = 6, so a top of 60
            // gives fraction 0.5 and OffsetY 3.
            double l1 = scrollBase.ActualHeight - scrollBeam.ActualHeight;
            double l2 = controlVisualGroup.Children.Count - maxViewableCount;

            if (ScrollOffSetEvent != null)
            {
                ScrollOffSetEvent(value / l1);
            }
            scrollBeam.SetValue(Canvas.TopProperty, value);
            (controlVisualGroup.Transform as TranslateTransform3D).OffsetY = (value / l1) * l2;

            // Each move applies only the delta since the previous one.
            preST = curST;

        }

        /// <summary>
        /// Reads or writes the group translation directly. While the frame handler is attached, a
        /// written OffsetY is eased back toward ScrollFirstIndex over the next frames.
        /// </summary>
        public Point LastLocation
        {
            get
            {
                return new Point((controlVisualGroup.Transform as TranslateTransform3D).OffsetX, (controlVisualGroup.Transform as TranslateTransform3D).OffsetY);
            }
            set
            {
                (controlVisualGroup.Transform as TranslateTransform3D).OffsetX = value.X;
                (controlVisualGroup.Transform as TranslateTransform3D).OffsetY = value.Y;
            }
        }

        void scrollBeam_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Input.Mouse.Capture(null);
            scrollBeam.MouseMove -= new System.Windows.Input.MouseEventHandler(scrollBeam_MouseMove);
            scrollBeam.PreviewMouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(scrollBeam_MouseLeftButtonUp);

            CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);

            // The target takes the reached offset, so easing resumes without a jump. It is not
            // rounded to a whole row here.
            ScrollFirstIndex = (controlVisualGroup.Transform as TranslateTransform3D).OffsetY;
        }

        void ListBox3D_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Sets the width to row 1's height, making the viewport square, so the camera view is
            // maxViewableCount units high as well as wide.
            listViewport.Width = mainGrid.RowDefinitions[1].ActualHeight;
        }

        void ListBox3D_Unloaded(object sender, RoutedEventArgs e)
        {
            // CompositionTarget.Rendering is static and holds this control. Detaching on unload
            // stops the per-frame work and that reference; a later Loaded attaches it again.
            CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
            // Removed and then added, so repeated unloads leave a single Loaded handler.
            this.Loaded -= new RoutedEventHandler(ListBox3D_Reloaded);
            this.Loaded += new RoutedEventHandler(ListBox3D_Reloaded);
        }

        void ListBox3D_Reloaded(object sender, RoutedEventArgs e)
        {
            // Removing and then adding keeps one Rendering subscription however often Loaded
            // fires.
            CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
            CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
        }

        void ScrollBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The thumb size depends on the base height, so it is recomputed on resize.
            update_scrollbar_size();
        }

        void update_scrollbar_size()
        {
            // The scrollbar is hidden when every row fits. Otherwise the thumb height is the base
            // height times visible/total rows; for example, base 200 with 4 of 10 rows gives 80.
            if (controlVisualGroup.Children.Count <= maxViewableCount)
            {
                scrollBase.Visibility = Visibility.Hidden;
            }
            else
            {
                scrollBase.Visibility = Visibility.Visible;
            }
            if (controlVisualGroup.Children.Count <= maxViewableCount)
            {
                scrollBeam.Height = scrollBase.ActualHeight;
            }
            else
            {
                scrollBeam.Height = scrollBase.ActualHeight * ((double)maxViewableCount / (double)controlVisualGroup.Children.Count);
            }
        }

        /// <summary>
        /// Places the thumb from the current OffsetY, the inverse of scrollBeam_MouseMove: top =
        /// OffsetY / range * thumb travel. Example: travel 120, range 6 and OffsetY 3 give a top of
        /// 60.
        /// </summary>
        void update_scrollbar_position()
        {
            if (controlVisualGroup.Children.Count <= maxViewableCount)
            {
                scrollBeam.SetValue(Canvas.TopProperty, 0.0);
            }
            else
            {
                double l1 = scrollBase.ActualHeight - scrollBeam.ActualHeight;
                double l2 = controlVisualGroup.Children.Count - maxViewableCount;
                double c = (controlVisualGroup.Transform as TranslateTransform3D).OffsetY;
                double value = (c / l2) * l1;
                // OffsetY leaves 0..range during overscroll and during the entry animation of add,
                // so the top is clamped into the base.
                if (value < 0)
                {
                    value = 0;
                }
                if (value + scrollBeam.ActualHeight >= scrollBase.ActualHeight)
                {
                    // Pulls the top back so the thumb's bottom sits on the base's bottom.
                    value -= (value + scrollBeam.ActualHeight) - scrollBase.ActualHeight;
                }
                scrollBeam.SetValue(Canvas.TopProperty, value);

                if (ScrollOffSetEvent != null)
                {
                    // The reported fraction is c / l2 taken from the offset itself, without the
                    // clamping applied to value, so it lies outside 0..1 while overscrolled.
                    ScrollOffSetEvent(c / l2);
                }
            }
        }

        double calculate_beam_size()
        {
            int overflow = controlVisualGroup.Children.Count - maxViewableCount;

            if (overflow <= 0)
            {
                return 1;
            }
            else
            {
                double s = 10.0f - overflow;
                if (s >= 1 && s < 10)
                {
                    return s * 0.1;
                }
                else
                {
                    return 0.1;
                }
            }
        }

        /// <summary>
        /// Wraps a control in a quad. The control is drawn onto the material and stays interactive.
        /// </summary>
        Viewport2DVisual3D create_vpVisual(Control c)
        {
            Viewport2DVisual3D vpVisual = new Viewport2DVisual3D();
            vpVisual.Geometry = create_mesh();
            vpVisual.Material = create_material();

            // Marks the material as the surface the 2D visual is drawn on. Freezing comes after
            // this, because a frozen material cannot take the attached property.
            Viewport2DVisual3D.SetIsVisualHostMaterial(vpVisual.Material, true);
            vpVisual.Material.Freeze();

            // Places the quad on the row below the current last one, since Count is read before
            // the quad is added. add_at's rearrange_offset renumbers all rows anyway.
            double card_index = -this.controlVisualGroup.Children.Count;
            vpVisual.Visual = c;

            // Left unfrozen because rearrange_offset rewrites its OffsetY.
            vpVisual.Transform = new TranslateTransform3D(0, card_index, 0);

            return vpVisual;
        }

        /// <summary>
        /// Built once and frozen, so the single instance can back every quad.
        /// </summary>
        MeshGeometry3D create_mesh()
        {
            if (sharedMesh != null)
            {
                return sharedMesh;
            }
            sharedMesh = new MeshGeometry3D();

            // Corners in order top-left, bottom-left, bottom-right, top-right of a quad spanning x
            // 0 to pWidth*size and y ± half its height, about 14.29 by 1 units.
            sharedMesh.Positions.Add(new Point3D(0, pWidth * ratio * size * 0.5, 0));
            sharedMesh.Positions.Add(new Point3D(0, -pWidth * ratio * size * 0.5, 0));

            sharedMesh.Positions.Add(new Point3D(pWidth * size, -pWidth * ratio * size * 0.5, 0f));
            sharedMesh.Positions.Add(new Point3D(pWidth * size, pWidth * ratio * size * 0.5, 0));

            sharedMesh.Normals.Add(new System.Windows.Media.Media3D.Vector3D(0, 0, 1));
            sharedMesh.Normals.Add(new System.Windows.Media.Media3D.Vector3D(0, 0, 1));
            sharedMesh.Normals.Add(new System.Windows.Media.Media3D.Vector3D(0, 0, 1));
            sharedMesh.Normals.Add(new System.Windows.Media.Media3D.Vector3D(0, 0, 1));

            // Texture coordinates follow the same corner order with v growing downward. The hosted
            // control therefore appears upright, stretched over the whole quad.
            sharedMesh.TextureCoordinates.Add(new System.Windows.Point(0.0, 0.0));

            sharedMesh.TextureCoordinates.Add(new System.Windows.Point(0.0, 1.0));

            sharedMesh.TextureCoordinates.Add(new System.Windows.Point(1.0, 1.0));

            sharedMesh.TextureCoordinates.Add(new System.Windows.Point(1.0, 0.0));

            // Both triangles wind counter-clockwise as seen from +z, the side the camera faces, so
            // the quad's front is the visible side.
            sharedMesh.TriangleIndices.Add(0); sharedMesh.TriangleIndices.Add(1); sharedMesh.TriangleIndices.Add(2);
            sharedMesh.TriangleIndices.Add(0); sharedMesh.TriangleIndices.Add(2); sharedMesh.TriangleIndices.Add(3);

            Console.WriteLine("mesh created");
            sharedMesh.Freeze();

            return sharedMesh;
        }

        Material create_material()
        {
            // No brush is set. The hosted visual supplies the surface once the material is marked
            // as its host.
            return new DiffuseMaterial();
        }

        /// <summary>
        /// Clamps the target to -headBound..range + tailBound, where range = Count -
        /// maxViewableCount and is never below 0. Example: 10 rows with 4 visible give range 6, so
        /// the limits are -1..7 while dragging and 0..6 after release. With 3 rows the range is 0,
        /// so the target ends at 0.
        /// </summary>
        void validate_scroll_bound()
        {
            double bound_range;
            double p = this.ScrollFirstIndex;
            Console.WriteLine(p.ToString());
            bound_range = controlVisualGroup.Children.Count - maxViewableCount;
            if (bound_range < 0)
                bound_range = 0;

            if (this.ScrollFirstIndex > bound_range + tailBound)
                this.ScrollFirstIndex = bound_range + tailBound;
            if (this.ScrollFirstIndex < -headBound)
                this.ScrollFirstIndex = -headBound;
            Console.WriteLine(ScrollFirstIndex.ToString());
        }

        /// <summary>
        /// Rounds the target to the nearest whole row. An exact half rounds down: 2.5 gives 2 and
        /// 2.6 gives 3.
        /// </summary>
        void align_to_grid()
        {
            double s1, s2;
            s1 = Math.Floor(this.ScrollFirstIndex);
            s2 = Math.Ceiling(this.ScrollFirstIndex);
            if (ScrollFirstIndex - s1 > s2 - ScrollFirstIndex)
                this.ScrollFirstIndex = s2;
            else
                this.ScrollFirstIndex = s1;
        }

        void ListBox3D_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // No drag starts when the list is empty or when the press is on the thumb.
            if (controlVisualGroup.Children.Count == 0 || hoverScrollbar)
            {
                return;
            }
            dragMode = true;

            // Allows one row of overscroll at each end during the drag.
            headBound = 1;
            tailBound = 1;
            this.curMouse = e.GetPosition(this);
            this.preMouse = e.GetPosition(this);

            // Removed and then added, so a repeated press leaves one subscription of each handler.
            // No capture is taken, so leaving the control ends the drag through
            // ListBox3D_MouseLeave.
            this.PreviewMouseMove -= new MouseEventHandler(ListBox3D_MouseMove);
            this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox3D_MouseLeftButtonUp);
            this.MouseLeave -= new MouseEventHandler(ListBox3D_MouseLeave);

            this.PreviewMouseMove += new MouseEventHandler(ListBox3D_MouseMove);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(ListBox3D_MouseLeftButtonUp);
            this.MouseLeave += new MouseEventHandler(ListBox3D_MouseLeave);
        }
        void ListBox3D_MouseMove(object sender, MouseEventArgs e)
        {
            // preMouse is updated before the button check, so the delta at release covers only the
            // last move.
            preMouse = curMouse;
            if (e.LeftButton != MouseButtonState.Pressed) return;
            curMouse = e.GetPosition(this);
            // Upward pointer motion (Y decreasing) raises the target and reveals later rows.
            // Pixels become rows through camera width / viewport width: 400 px with 4 rows gives
            // 0.01 rows per pixel, so 50 px is 0.5 rows.
            double move = -(curMouse.Y - preMouse.Y);
            move = move * orthoCamera.Width / this.listViewport.ActualWidth;
            ScrollFirstIndex += move;
            validate_scroll_bound();
        }

        void ListBox3D_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.dragMode = false;
            this.PreviewMouseMove -= new MouseEventHandler(ListBox3D_MouseMove);
            this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox3D_MouseLeftButtonUp);
            this.MouseLeave -= new MouseEventHandler(ListBox3D_MouseLeave);

            double move = -(curMouse.Y - preMouse.Y);
            // The fling is the last move's delta times 15; for example, 0.2 rows becomes 3 rows.
            move = move * orthoCamera.Width / this.listViewport.ActualWidth * 15;
            // headBound is still the drag value here. A fling that would carry the index from at
            // or above the head limit -headBound to below it stops at -headBound.
            if (this.ScrollFirstIndex + move < -headBound && this.ScrollFirstIndex >= -headBound)
            {
                move = -headBound - ScrollFirstIndex;
            }

            ScrollFirstIndex += move;
            // The overscroll allowance is dropped, so the clamp below brings the target back into
            // 0..range and the rounding lands it on a whole row.
            headBound = 0;
            tailBound = 0;
            validate_scroll_bound();
            align_to_grid();
        }

        void ListBox3D_MouseLeave(object sender, MouseEventArgs e)
        {
            // Ends the drag like a release but without a fling. The target is clamped to the real
            // range and rounded.
            this.dragMode = false;

            this.headBound = 0;
            this.tailBound = 0;

            this.PreviewMouseMove -= new MouseEventHandler(ListBox3D_MouseMove);
            this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox3D_MouseLeftButtonUp);
            this.MouseLeave -= new MouseEventHandler(ListBox3D_MouseLeave);

            validate_scroll_bound();
            align_to_grid();
        }

        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // Exponential easing: each frame moves the offset by rate times the remaining gap.
            // Example with rate 0.1, target 3 and offset 0: the offset goes to 0.3, then 0.57,
            // approaching 3.
            double rate = 0;
            if (dragMode)
            {
                rate = 0.8d;
            }
            else
            {
                rate = 0.1d;
            }
            double distance = (scrollFirstIndex - (controlVisualGroup.Transform as TranslateTransform3D).OffsetY) * rate;
            // Exactly settled, so the thumb and arrow updates are skipped.
            if (distance == 0)
            {
                return;
            }

            // Snaps to the target once the step is tiny, so the easing ends instead of shrinking
            // without end.
            if (Math.Abs(distance) < 0.0001)
            {
                (controlVisualGroup.Transform as TranslateTransform3D).OffsetY = this.ScrollFirstIndex;
            }
            else
            {
                (controlVisualGroup.Transform as TranslateTransform3D).OffsetY += distance;
            }

            update_scrollbar_position();

            // The left arrow is highlighted when rows lie above the target, and the right arrow
            // when more than maxViewableCount rows remain from it. Example: 10 rows, 4 visible and
            // target 6 give 10 - 6 = 4, which is not above 4, so the right arrow stays normal.
            if (ScrollFirstIndex > 0)
            {
                Arrow_L.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_L.Fill = normalArrowBrush;
            }

            if (controlVisualGroup.Children.Count - ScrollFirstIndex > maxViewableCount)
            {
                Arrow_R.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_R.Fill = normalArrowBrush;
            }
        }

        /// <summary>
        /// Restores contiguous rows after an insert or removal, placing row i at y = -i. Each child
        /// must be a Viewport2DVisual3D with a TranslateTransform3D, as create_vpVisual builds
        /// them.
        /// </summary>
        void rearrange_offset()
        {
            for (int i = 0; i < controlVisualGroup.Children.Count; i++)
            {
                ((controlVisualGroup.Children[i] as Viewport2DVisual3D).Transform as TranslateTransform3D).OffsetY = -i;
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
        /// Removes from the front one row at a time. Each delete_at re-clamps the target and
        /// refreshes the scrollbar and arrows.
        /// </summary>
        public void Clear()
        {
            while (controlVisualGroup.Children.Count > 0)
            {
                this.delete_at(0);
            }
        }

        public bool DisableScrollBar
        {
            // Sets visibility only. update_scrollbar_size sets it again from the row count on the
            // next add, delete or resize.
            set
            {
                if (value == false)
                {
                    this.scrollBase.Visibility = Visibility.Visible;
                }
                else
                {
                    this.scrollBase.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Returns 0 for both an empty list and a one-row list, so Count is needed to tell them
        /// apart.
        /// </summary>
        public int iLastIndex
        {
            get
            {
                if (controlVisualGroup.Children.Count > 0)
                {
                    return controlVisualGroup.Children.Count - 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// index must lie in 0..Count, as the collection's Insert requires.
        /// </summary>
        public void add_at(int index, Control c)
        {
            Viewport2DVisual3D vpVisual = create_vpVisual(c);
            this.controlVisualGroup.Children.Insert(index, vpVisual);
            rearrange_offset();

            (controlVisualGroup.Transform as TranslateTransform3D).OffsetY = 1;

            // The offset is set to 1 and the target to 0, so the view starts one row down and
            // eases back to the first row. Any earlier scroll position is lost.
            this.roll_to_first();

            // The thumb size changes with the row count.
            update_scrollbar_size();
        }

        /// <summary>
        /// Appends at the end. Otherwise it takes the same steps as add_at, including the return to
        /// the first row.
        /// </summary>
        public void add(Control c)
        {
            Viewport2DVisual3D vpVisual = create_vpVisual(c);
            this.controlVisualGroup.Children.Add(vpVisual);
            rearrange_offset();

            (controlVisualGroup.Transform as TranslateTransform3D).OffsetY = 1;

            this.roll_to_first();

            update_scrollbar_size();
        }

        public void delete_at(int index)
        {
            // Out-of-range indices are ignored.
            if (index < 0 || index >= controlVisualGroup.Children.Count)
            {
                return;
            }
            Viewport2DVisual3D vpVisual = (controlVisualGroup.Children[index] as Viewport2DVisual3D);
            // Detaches the control from the quad before removal, so the quad no longer holds it.
            vpVisual.Visual = null;
            this.controlVisualGroup.Children.RemoveAt(index);
            rearrange_offset();

            // The range shrinks by one, so the target is clamped and rounded again. Example: 10
            // rows, 4 visible, target 6 and one row removed give range 5 and target 5.
            this.validate_scroll_bound();
            this.align_to_grid();

            // The scrollbar and arrows are refreshed here because the frame handler returns early
            // when the offset already equals the target.
            update_scrollbar_size();
            update_scrollbar_position();

            if (ScrollFirstIndex > 0)
            {
                Arrow_L.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_L.Fill = normalArrowBrush;
            }

            if (controlVisualGroup.Children.Count - ScrollFirstIndex > maxViewableCount)
            {
                Arrow_R.Fill = highlightArrowBrush;
            }
            else
            {
                Arrow_R.Fill = normalArrowBrush;
            }
        }

        /// <summary>
        /// Sets the target so the given row comes first, then clamps it. Near the end the list
        /// stops at the last full page; for example, row 8 of 10 with 4 visible gives 6.
        /// Out-of-range indices are ignored.
        /// </summary>
        public void roll_to_view(int index)
        {
            if (index < 0 || index >= this.controlVisualGroup.Children.Count)
            {
                return;
            }

            ScrollFirstIndex = index;
            validate_scroll_bound();
        }

        public void roll_to_first()
        {
            // Scrolls back to the first row. The offset eases there over later frames.
            this.ScrollFirstIndex = 0;
            this.validate_scroll_bound();
        }
    }
}
