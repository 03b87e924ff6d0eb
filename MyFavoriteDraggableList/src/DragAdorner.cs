using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MyFavoriteDraggableList
{
    /// <summary>
    /// Draws a copy of the dragged tile on the owner's adorner layer, centred on the point given
    /// by LeftOffset and TopOffset, while a drag is under way.
    /// </summary>
    public class DragAdorner : Adorner
    {
        private UIElement _child;
        private double _xCenter;
        private double _yCenter;
        private double _leftOffset;
        private double _topOffset;

        /// <summary>
        /// The copy is the tile's size times scale, at the given opacity. With useVisualBrush it
        /// shows the tile's picture; otherwise it is a plain grey box. The tile stays in place.
        /// </summary>
        public DragAdorner(UIElement owner, UIElement adorned, bool useVisualBrush, double opacity, double scale)
            : base(owner)
        {
            // The tile's drawn content, which on a Canvas-based tile may lie outside its layout
            // size.
            Rect bounds = VisualTreeHelper.GetDescendantBounds(adorned);
            if (bounds.IsEmpty)
            {
                bounds = new Rect(adorned.RenderSize);
            }

            Rectangle r = new Rectangle();
            r.Width = bounds.Width * scale;
            r.Height = bounds.Height * scale;
            if (useVisualBrush)
            {
                r.Fill = new VisualBrush(adorned);
            }
            else
            {
                r.Fill = Brushes.Gray;
            }
            r.Opacity = opacity;
            r.IsHitTestVisible = false;
            _child = r;
            _xCenter = bounds.Width * scale / 2;
            _yCenter = bounds.Height * scale / 2;
            IsHitTestVisible = false;
            AddVisualChild(_child);
        }

        /// <summary>
        /// The pointer's position in the owner; the copy is centred on it.
        /// </summary>
        public double LeftOffset
        {
            set
            {
                _leftOffset = value;
                UpdatePosition();
            }
        }

        public double TopOffset
        {
            set
            {
                _topOffset = value;
                UpdatePosition();
            }
        }

        private void UpdatePosition()
        {
            AdornerLayer adornerLayer = this.Parent as AdornerLayer;
            if (adornerLayer != null)
            {
                adornerLayer.Update(AdornedElement);
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _child.Arrange(new Rect(_child.DesiredSize));
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(_leftOffset - _xCenter, _topOffset - _yCenter));
            return result;
        }
    }
}
