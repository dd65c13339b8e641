/*
 * Code-behind for a phrase grid with a collapsible detail column beside it. Grid selection changes
 * push the selected count and items into the view model. When the DataContext becomes a
 * PhraseLibraryViewModel, the view installs callbacks so the view model can select all rows, focus
 * search, start editing a row and scroll to the selection. The detail column's width and collapsed
 * state live in application settings. The pin, a splitter double-click and a splitter drag all
 * update those settings, and the constructor restores them.
 */
using System.Linq;
using WordExpander.Common;

namespace WordExpander.Views
{
  public partial class PhraseLibraryView : System.Windows.Controls.UserControl
  {
    /// <summary>
    /// Null whenever the DataContext is not a PhraseLibraryViewModel.
    /// </summary>
    protected WordExpander.ViewModels.PhraseLibraryViewModel ViewModel => this.DataContext as WordExpander.ViewModels.PhraseLibraryViewModel;

    internal void SelectAllPhrases()
    {
      this.grdPhrases.SelectAll();
    }

    private void grdPhrases_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Clicks on a TextBlock are ignored. Any other click, while a selected row exists and is not
      // being edited, moves keyboard focus to the grid itself.
      if (!(e.OriginalSource is System.Windows.Controls.TextBlock))
      {
        var selectedRow = this.grdPhrases.GetSelectedRow();
        if (selectedRow != null && !selectedRow.IsEditing)
          this.grdPhrases.Focus();
      }
    }

    private void DataGrid_SelectionChanged(
      object sender,
      System.Windows.Controls.SelectionChangedEventArgs e)
    {
      if (this.ViewModel == null)
        return;
      // The count is updated before the check below, so it stays current even when the item list
      // is not.
      this.ViewModel.SelectedItemCount = this.grdPhrases.SelectedItems.Count;
      // A single selected item that is not an IReplacement leaves SelectedLibraryItems as it was.
      if (this.grdPhrases.SelectedItems.Count == 1 && !(this.grdPhrases.SelectedItems[0] is WordExpander.Model.IReplacement))
        return;
      this.ViewModel.SelectedLibraryItems = this.grdPhrases.SelectedItems.Cast<WordExpander.Model.IReplacement>().ToList<WordExpander.Model.IReplacement>();
    }

    private void grdPhrases_RowEditEnding(
      object sender,
      System.Windows.Controls.DataGridRowEditEndingEventArgs e)
    {
      // Pairs with grdPhrases_BeginningEdit: the header switches to EditingRowHeader when an edit
      // starts and back to NormalRowHeader when it ends.
      e.Row.HeaderTemplate = this.FindResource("NormalRowHeader") as System.Windows.DataTemplate;
    }

    private void grdPhrases_BeginningEdit(
      object sender,
      System.Windows.Controls.DataGridBeginningEditEventArgs e)
    {
      e.Row.HeaderTemplate = this.FindResource("EditingRowHeader") as System.Windows.DataTemplate;
    }

    private void grdPhrases_MouseDoubleClick(
      object sender,
      System.Windows.Input.MouseButtonEventArgs e)
    {
      // Only a double-click whose original source is the ScrollViewer itself, not content inside a
      // row, creates a new item.
      if (!(e.OriginalSource is System.Windows.Controls.ScrollViewer))
        return;
      if (this.ViewModel.NewItemCommand.CanExecute(null))
        this.ViewModel.NewItemCommand.Execute(null);
      e.Handled = true;
    }

    private void Pin_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      this.ChangeLibraryCollapse();
    }

    /// <summary>
    /// When collapsing, the current width is saved before the column shrinks to 20. Expanding later
    /// reads it back: for example, 300 is saved, the column becomes 20, and expanding restores 300.
    /// </summary>
    private void SetLibraryCollapse(bool collapse)
    {
      if (!collapse)
      {
        this.PhraseDetailColumn.Width = new System.Windows.GridLength(WordExpander.Properties.Settings.Default.WindowRightPinWidth);
        this.NameLabel.Visibility = System.Windows.Visibility.Collapsed;
        this.Pin.Margin = new System.Windows.Thickness(8.0, 9.0, 0.0, 0.0);
        this.PhraseDetails.Visibility = System.Windows.Visibility.Visible;
        return;
      }
      WordExpander.Properties.Settings.Default.WindowRightPinWidth = this.PhraseDetailColumn.Width.Value;
      this.NameLabel.Visibility = System.Windows.Visibility.Visible;
      this.PhraseDetailColumn.Width = new System.Windows.GridLength(20.0);
      this.Pin.Margin = new System.Windows.Thickness(4.0, 9.0, 0.0, 0.0);
      this.PhraseDetails.Visibility = System.Windows.Visibility.Collapsed;
    }

    private void ChangeLibraryCollapse()
    {
      // The persisted flag is flipped first and then applied, so the setting and the layout agree.
      WordExpander.Properties.Settings.Default.WindowRightPinCollapsed = !WordExpander.Properties.Settings.Default.WindowRightPinCollapsed;
      this.SetLibraryCollapse(WordExpander.Properties.Settings.Default.WindowRightPinCollapsed);
    }

    private void Splitter_MouseDoubleClick(
      object sender,
      System.Windows.Input.MouseButtonEventArgs e)
    {
      this.ChangeLibraryCollapse();
    }

    private void Splitter_DragDelta(
      object sender,
      System.Windows.Controls.Primitives.DragDeltaEventArgs e)
    {
      // A column dragged to 25 or narrower counts as collapsed. Its width is not saved, so the
      // last wider width remains for restoring. Wider drags save the width on every drag step.
      if (this.PhraseDetailColumn.Width.Value <= 25.0)
      {
        this.Pin.Margin = new System.Windows.Thickness(4.0, 9.0, 0.0, 0.0);
        this.NameLabel.Visibility = System.Windows.Visibility.Visible;
        this.PhraseDetails.Visibility = System.Windows.Visibility.Collapsed;
        WordExpander.Properties.Settings.Default.WindowRightPinCollapsed = true;
        return;
      }
      WordExpander.Properties.Settings.Default.WindowRightPinWidth = this.PhraseDetailColumn.Width.Value;
      this.NameLabel.Visibility = System.Windows.Visibility.Collapsed;
      this.Pin.Margin = new System.Windows.Thickness(8.0, 9.0, 0.0, 0.0);
      this.PhraseDetails.Visibility = System.Windows.Visibility.Visible;
      WordExpander.Properties.Settings.Default.WindowRightPinCollapsed = false;
    }

    public PhraseLibraryView()
    {
      this.InitializeComponent();
      this.DataContextChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.PhraseLibraryView_DataContextChanged);
      // A saved width of -1 or less means nothing has been stored yet. In that case the width
      // declared in XAML becomes the first saved value.
      if (WordExpander.Properties.Settings.Default.WindowRightPinWidth > -1.0)
      {
        this.PhraseDetailColumn.Width = new System.Windows.GridLength(WordExpander.Properties.Settings.Default.WindowRightPinWidth);
        this.SetLibraryCollapse(WordExpander.Properties.Settings.Default.WindowRightPinCollapsed);
      }
      else
        WordExpander.Properties.Settings.Default.WindowRightPinWidth = this.PhraseDetailColumn.Width.Value;
    }

    private void PhraseLibraryView_DataContextChanged(
      object sender,
      System.Windows.DependencyPropertyChangedEventArgs e)
    {
      if (this.ViewModel == null)
        return;
      // These callbacks capture this view and are reassigned on each DataContext change to a
      // PhraseLibraryViewModel.
      this.ViewModel.SelectAllItemsAction = () => this.SelectAllPhrases();
      this.ViewModel.StartSearchAction = () => this.txtSearch.Focus();
      this.ViewModel.EnterEditMode = () =>
      {
        // When the grid's selection differs from the collection view's CurrentPosition, the grid
        // is moved to that position. UpdateLayout runs so the newly selected row can be found by
        // the lookup below.
        if (this.grdPhrases.SelectedIndex != this.ViewModel.LibraryItems.CurrentPosition)
        {
          this.grdPhrases.EndCellEditing("NormalRowHeader");
          this.grdPhrases.SelectedIndex = this.ViewModel.LibraryItems.CurrentPosition;
          this.grdPhrases.UpdateLayout();
        }
        this.grdPhrases.ScrollIntoView(this.grdPhrases.SelectedItem);
        var selectedRow = this.grdPhrases.GetSelectedRow();
        if (selectedRow != null)
        {
          var cell = this.grdPhrases.GetCell(selectedRow, 0);
          if (cell != null && !cell.IsEditing)
            cell.Focus();
          // The header is set here directly, matching what grdPhrases_BeginningEdit sets.
          selectedRow.HeaderTemplate = this.FindResource("EditingRowHeader") as System.Windows.DataTemplate;
        }
        this.grdPhrases.BeginEdit();
      };
      this.ViewModel.BringSelectedItemIntoViewAction = () =>
      {
        // A null selection is skipped, and any exception thrown while scrolling is discarded.
        try
        {
          if (this.grdPhrases.SelectedItem == null)
            return;
          this.grdPhrases.ScrollIntoView(this.grdPhrases.SelectedItem);
        }
        catch
        {
        }
      };
    }
  }
}
