using Torrovel.Privolia.TenantConfigurationTool.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Application = System.Windows.Application;

namespace Torrovel.Privolia.TenantConfigurationTool.View
{
	/// <summary>
	/// Interaktionslogik für MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();
			// Clearing first stops a second MainWindow from adding both style dictionaries again.
			Application.Current.Resources.MergedDictionaries.Clear();
			Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri("View\\ModernUIStyle.xaml", System.UriKind.RelativeOrAbsolute) });
			Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri("View\\AboutWindowStyle.xaml", System.UriKind.RelativeOrAbsolute) });
			DataContext = new ViewModel.ViewModel();
			var viewModel = (ViewModel.ViewModel)DataContext;
			// A tenant chosen by the view model (search) is selected in the tree as well, which
			// then fills the tenant fields through TreeView_SelectedItemChanged.
			viewModel.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == nameof(viewModel.SelectedTreeViewItem)
					&& tvTenants.ItemContainerGenerator.ContainerFromItem(viewModel.SelectedTreeViewItem) is TreeViewItem item)
				{
					item.IsSelected = true;
				}
			};
		}

		/// <summary>
		/// TreeView.SelectedItem cannot be bound, so the selection is handed to the view model here.
		/// </summary>
		private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			var viewModel = (ViewModel.ViewModel)DataContext;
			viewModel.SelectedTreeViewItem = e.NewValue;
			viewModel.SelectedTreeViewItemChangedCommand.Execute(null);
		}

		#region Menu

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				// DragMove only works while the left button is held, so other buttons are ignored
				// here.
				DragMove();
			}
		}

		private void MenuItemBeenden_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void MenuItemAbout_Click(object sender, RoutedEventArgs e)
		{
			AboutWindow window = new AboutWindow() { Owner = this };
			// Modal, with this window as owner, so CenterOwner places the About window over it.
			window.ShowDialog();
		}

		#endregion Menu
	}
}
