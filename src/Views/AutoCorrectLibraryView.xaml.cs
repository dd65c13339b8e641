/*
 * Code-behind linking the autocorrect DataGrid to its view model in both directions. When the
 * DataContext becomes an AutoCorrectLibraryViewModel, the view gives it delegates to select all
 * rows, focus the search box, start editing the current item and scroll the selection into view.
 * Grid events go the other way: they push the selection count and the selected IReplacement items
 * back. A double-click on empty grid space runs NewItemCommand. The row header switches to an
 * editing template while a row is edited.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WordExpander.Common;
using WordExpander.Model;
using WordExpander.ViewModels;

namespace WordExpander.Views
{
    /// <summary>
    /// Interaction logic for AutoCorrectLibrary.xaml
    /// </summary>
    public partial class AutoCorrectLibraryView
    {
        public AutoCorrectLibraryView()
        {
            InitializeComponent();
            DataContextChanged += AutoCorrectLibraryView_DataContextChanged;
        }

        private void AutoCorrectLibraryView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only an AutoCorrectLibraryViewModel receives these callbacks; any other DataContext
            // makes ViewModel null, and nothing is wired.
            if (ViewModel != null)
            {
                ViewModel.SelectAllItemsAction = () => SelectAllPhrases();
                ViewModel.StartSearchAction = () => txtSearch.Focus();
                ViewModel.EnterEditMode = () =>
                    {
                        // When the grid selection lags the collection view's current position, the
                        // open cell edit is ended first. The selection then moves, and
                        // UpdateLayout runs so the newly selected row exists before GetSelectedRow
                        // looks for it.
                        if (grdAutocorrects.SelectedIndex != ViewModel.LibraryItems.CurrentPosition)
                        {
                            grdAutocorrects.EndCellEditing();
                            grdAutocorrects.SelectedIndex = ViewModel.LibraryItems.CurrentPosition;
                            grdAutocorrects.UpdateLayout();
                        }
                        grdAutocorrects.ScrollIntoView(grdAutocorrects.SelectedItem);
                        var selectedRow = grdAutocorrects.GetSelectedRow();
                        if (selectedRow != null)
                        {
                            // Focusing the first column's cell makes the BeginEdit below start
                            // there; a cell already editing is left alone.
                            var cell = grdAutocorrects.GetCell(selectedRow, 0);
                            if (cell != null && !cell.IsEditing)
                            {
                                cell.Focus();
                            }
                        }
                        
                        grdAutocorrects.BeginEdit();
                    };
                ViewModel.BringSelectedItemIntoViewAction = () =>
                    {
                        // Any exception from scrolling is caught and ignored, so the view model's
                        // call returns normally.
                        try
                        {
                            if (grdAutocorrects.SelectedItem != null)
                                grdAutocorrects.ScrollIntoView(grdAutocorrects.SelectedItem);
                        }
                        catch (System.Exception)
                        {
                        }
                    };
            }
        }

        internal void SelectAllPhrases()
        {
            grdAutocorrects.SelectAll();
        }

        protected AutoCorrectLibraryViewModel ViewModel
        {
            get { return DataContext as AutoCorrectLibraryViewModel; }
        }

        private void grdAutocorrects_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Acts only when the double-click lands on the grid's own scroll viewer rather than on
            // a row or cell.
            if (e.OriginalSource is ScrollViewer)
            {
                if (ViewModel.NewItemCommand.CanExecute(null)) ViewModel.NewItemCommand.Execute(null);
                e.Handled = true;
            }
        }

        private void grdAutocorrects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel == null) return;

            // The count is stored even when the list update below is skipped.
            ViewModel.SelectedItemCount = grdAutocorrects.SelectedItems.Count;
            // A single selected item that is not an IReplacement leaves the previous
            // SelectedLibraryItems in place.
            if (grdAutocorrects.SelectedItems.Count == 1 && !(grdAutocorrects.SelectedItems[0] is IReplacement)) return;
            ViewModel.SelectedLibraryItems = grdAutocorrects.SelectedItems.Cast<IReplacement>().ToList();
        }

        private void grdAutocorrects_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on text blocks pass through; other clicks move focus to the grid unless the
            // selected row is being edited.
            if (e.OriginalSource is TextBlock) return;

            var selectedRow = grdAutocorrects.GetSelectedRow();
            if (selectedRow != null && !selectedRow.IsEditing)
            {
                grdAutocorrects.Focus();
            }
        }

        private void grdAutocorrects_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // Removing the header template restores the default row header that BeginningEdit
            // replaced.
            e.Row.HeaderTemplate = null;
        }

        private void grdAutocorrects_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Row.HeaderTemplate = FindResource("EditingRowHeader") as DataTemplate;
        }
    }
}
