/*
 * Code-behind for editing a phrase's text: menu items insert date, time and cursor tokens at the
 * caret, and another menu item opens a web page.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using WordExpander.Properties;

namespace WordExpander.Views
{
    /// <summary>
    /// Interaction logic for PhraseDetailView.xaml
    /// </summary>
    public partial class PhraseDetailView : UserControl
    {
        public PhraseDetailView()
        {
            InitializeComponent();
        }

        void menuDate_Click(object sender, RoutedEventArgs e)
        {
            InsertOnCurrentPosition("{#date#}");
        }

        void menuTime_Click(object sender, RoutedEventArgs e)
        {
            InsertOnCurrentPosition("{#time#}");
        }

        void menuCursor_Click(object sender, RoutedEventArgs e)
        {
            InsertOnCurrentPosition("{#cursor#}");
        }

        void InsertOnCurrentPosition(string input)
        {
            // The new caret position is computed before Text is reassigned and applied afterwards.
            // For example, caret 3 plus the 8 characters of {#date#} leaves the caret at 11, just
            // past the token.
            var newCaretIndex = txtPhrase.CaretIndex + input.Length;
            txtPhrase.Text = txtPhrase.Text.Insert(txtPhrase.CaretIndex, input);
            txtPhrase.CaretIndex = newCaretIndex;
        }

        private void menuWantMore_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(Properties.Resources.URL_WordExpander + "/wantmore.htm");
        }
    }
}
