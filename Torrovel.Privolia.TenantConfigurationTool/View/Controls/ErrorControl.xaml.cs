/*
 * Builds the user control from its XAML markup when an instance is constructed.
 */
using System.Windows.Controls;

namespace Torrovel.Privolia.TenantConfigurationTool.View.Controls
{
	/// <summary>
	/// ErrorControl.xaml logic
	/// </summary>
	public partial class ErrorControl : UserControl
	{
		public ErrorControl()
		{
			this.InitializeComponent();
		}
	}
}
