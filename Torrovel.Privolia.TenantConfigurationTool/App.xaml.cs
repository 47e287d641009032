using System.Windows;

namespace Torrovel.Privolia.TenantConfigurationTool
{
	public partial class App : Application
	{
	}
}
