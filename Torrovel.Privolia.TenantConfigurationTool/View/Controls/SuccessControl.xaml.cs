/*
 * Code-behind for a user control that loads its XAML layout and hides itself when its close-button
 * click handler runs.
 */
using System.Windows;
using System.Windows.Controls;

namespace Torrovel.Privolia.TenantConfigurationTool.View.Controls
{
    /// <summary>
    /// Interaction logic for SuccessControl.xaml
    /// </summary>
    public partial class SuccessControl : UserControl
    {
        public SuccessControl()
        {
            InitializeComponent();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Collapsed rather than Hidden, so the control also gives up its layout space.
            Visibility= Visibility.Collapsed;
        }
    }
}
