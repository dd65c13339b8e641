using System.Windows;
using WordExpander.ViewModels;

namespace WordExpander.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationDialog.xaml
    /// </summary>
    public partial class ConfigurationDialog
    {
        public ConfigurationDialog()
        {
            InitializeComponent();
            DataContext = new ConfigurationViewModel();
        }

        /// <summary>
        /// OK and Cancel both only close the window. Neither one sets DialogResult.
        /// </summary>
        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
