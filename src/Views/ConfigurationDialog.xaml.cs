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
        /// OK and Cancel both close the window, after their commands have saved or reloaded the
        /// settings. Neither one sets DialogResult.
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
