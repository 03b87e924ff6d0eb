using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Path = System.Windows.Shapes.Path;
using Microsoft.Win32;

namespace GestureManager
{
	/// <summary>
	/// One app button on the ring, made from an AppList registry entry (InstallPath, ExeFile,
	/// RunParameter, and the name to show). A button made with the parameterless constructor holds
	/// an empty place and launches nothing.
	/// </summary>
	public class LaunchButtonStackPanel : StackPanel
	{
		private string exeFile;
		private string runParameter = "";
		private int buttonNumber;
		private Path ringSector;
		private Image iconImage = new Image();
		private TextBlock descriptionText = new TextBlock();

		public Grid DescriptionGrid = new Grid();

		public LaunchButtonStackPanel()
		{
			IsHitTestVisible = false;
			iconImage.Width = 48 * GestureEventManager.TouchEngineManager.Instance.myDPIRatio;
			iconImage.Height = iconImage.Width;
			descriptionText.Foreground = Brushes.White;
			descriptionText.TextAlignment = TextAlignment.Center;
			DescriptionGrid.Children.Add(descriptionText);
			Children.Add(iconImage);
			Children.Add(DescriptionGrid);
		}

		/// <summary>
		/// Returns null when the entry has no InstallPath or ExeFile.
		/// </summary>
		public static LaunchButtonStackPanel MakeLaunchButtonStackPanel(RegistryKey appKey)
		{
			if (appKey == null)
				return null;
			object installPath = appKey.GetValue("InstallPath");
			object exe = appKey.GetValue("ExeFile");
			if (installPath == null || exe == null)
				return null;

			LaunchButtonStackPanel button = new LaunchButtonStackPanel();
			button.exeFile = installPath.ToString();
			if (!button.exeFile.EndsWith(@"\"))
				button.exeFile += @"\";
			button.exeFile += exe.ToString();
			object runParameter = appKey.GetValue("RunParameter");
			if (runParameter != null)
				button.runParameter = runParameter.ToString();

			// The name is the entry's AppName value, else its key name; either may be a
			// "library,id" string resource.
			object name = appKey.GetValue("AppName");
			string sName = name != null ? name.ToString() : appKey.Name.Substring(appKey.Name.LastIndexOf('\\') + 1);
			if (sName.Contains(","))
				sName = App.GetLaunchRingAppName(sName);
			button.descriptionText.Text = sName;

			try
			{
				using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(button.exeFile))
				{
					button.iconImage.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
				}
			}
			catch
			{
				// No icon for a missing file: the name alone shows.
			}
			return button;
		}

		public void SetButtonNumberAndRingSectorControls(int number, Path sector)
		{
			buttonNumber = number;
			ringSector = sector;
		}

		public void LaunchButton_Selected()
		{
			Opacity = 0.6;
			if (ringSector != null)
				ringSector.Visibility = Visibility.Visible;
		}

		public void LaunchButton_Deselected()
		{
			Opacity = 1.0;
			if (ringSector != null)
				ringSector.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Starts the app and hides the ring; an empty place does nothing.
		/// </summary>
		public void LaunchButton_Execute()
		{
			if (exeFile == null)
				return;
			if (!File.Exists(exeFile))
			{
				MessageBox.Show("File is not exist");
				return;
			}
			ProcessStartInfo startInfo = new ProcessStartInfo(exeFile, runParameter);
			startInfo.UseShellExecute = false;
			Process.Start(startInfo).Close();
			TrayController.Instance.Hide(true);
		}
	}
}
