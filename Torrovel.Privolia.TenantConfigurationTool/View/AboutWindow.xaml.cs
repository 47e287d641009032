/*
 * Shows the program's version in an about window that the user can drag with the left mouse
 * button.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Torrovel.Privolia.TenantConfigurationTool.View
{
	/// <summary>
	/// Interaktionslogik für AboutWindow.xaml
	/// </summary>
	public partial class AboutWindow : Window
	{
		private string version = "Version: ";
		public AboutWindow()
		{
			InitializeComponent();
			// GetVersion appends to the field that the label then reads, so it must run first;
			// calling it twice would add the number twice.
			this.GetVersion();
			this.lblVersion.Content = this.version;
		}

		private void GetVersion()
		{
			this.version += Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				this.DragMove();
			}
		}
	}
}
