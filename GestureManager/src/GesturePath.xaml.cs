using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GestureManager
{
	/// <summary>
	/// Draws the path of the gesture being made, from the screen points the engine reports.
	/// </summary>
	public partial class GesturePath : UserControl
	{
		private PathFigure figure;

		public GesturePath()
		{
			InitializeComponent();
			Reset();
		}

		public void Reset()
		{
			figure = null;
			Path.Data = new PathGeometry();
		}

		public void AddPoint(Point location)
		{
			Point pt;
			try
			{
				pt = PointFromScreen(location);
			}
			catch (System.InvalidOperationException)
			{
				// Not on screen yet: nothing to draw on.
				return;
			}
			if (figure == null)
			{
				figure = new PathFigure();
				figure.StartPoint = pt;
				((PathGeometry)Path.Data).Figures.Add(figure);
			}
			else
			{
				figure.Segments.Add(new LineSegment(pt, true));
			}
		}
	}
}
