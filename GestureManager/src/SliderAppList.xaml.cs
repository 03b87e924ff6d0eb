using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GestureManager
{
	/// <summary>
	/// The shaded layer behind the ring: it covers the screen while the ring is shown.
	/// </summary>
	public partial class SliderAppList : UserControl
	{
		public SliderAppList()
		{
			InitializeComponent();
		}

		public void ScaleSliderList(double ratio)
		{
			SliderCanvas.LayoutTransform = new ScaleTransform(ratio, ratio);
		}

		public void SetOpacity(double opacity)
		{
			Opacity = opacity;
		}

		/// <summary>
		/// Covers the window's area (its size in screen units) and shows the background again.
		/// </summary>
		public void SetPosition(Point location, double left, double top, double width, double height)
		{
			double scale = (SliderCanvas.LayoutTransform as ScaleTransform) != null ? ((ScaleTransform)SliderCanvas.LayoutTransform).ScaleX : 1;
			SliderBackground.Width = width / scale;
			SliderBackground.Height = height / scale;
			SliderBackground.Visibility = Visibility.Visible;
		}

		public void HideSliderBackground()
		{
			SliderBackground.Visibility = Visibility.Hidden;
		}
	}
}
