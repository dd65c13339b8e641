namespace WordExpander.Common
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    public static class DataGridExtensions
    {
        /// <summary>
        /// Assume the given DataGrid has its items source properly set and is 
        /// already present in the visual tree.  This method forces all columns 
        /// to be auto-sized to fit their content, taking into account both the 
        /// header and cell content.
        /// </summary>
        public static void AutoResizeColumnWidths(this DataGrid dataGrid)
        {
            // Reset all column widths to 0
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                // Starting from zero lets columns shrink; a column already wider than its content
                // would otherwise stay that wide.
                column.Width = 0;
            }

            // Allow for layout updates so the next step will work
            dataGrid.UpdateLayout();

            // Set all the column widths to "Auto"
            // For this to work the grid must be present in the visual tree
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                column.Width = DataGridLength.Auto;
            }

            // This must happen before the next step, otherwise the
            // DataGridColumn's Width property won't reflect the actual width
            dataGrid.UpdateLayout();

            // Fix the grid width to the sum of the visible column widths
            double totalWidth = 2; // Hack for preventing column resize errors after AutoFit
            // Hidden columns are left out. For example, visible columns of 120 and 80 give a grid
            // width of 202.
            foreach (DataGridColumn column in dataGrid.Columns.Where(c => c.Visibility == Visibility.Visible))
            {
                totalWidth += column.ActualWidth;
            }

            // The grid now has a fixed Width and no longer stretches with its container.
            dataGrid.Width = totalWidth;
        }

        /// <summary>
        /// Depth-first search for a visual child of type T.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
          // Returns the first match in depth-first order, or null if there is none. The parent
          // itself is not tested.
          T child = default(T);

          int count = VisualTreeHelper.GetChildrenCount(parent);
          for (int i = 0; i < count; i++)
          {
            Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
            child = v as T;
            if (child == null)
            {
              child = GetVisualChild<T>(v);
            }

            if (child != null)
            {
              break;
            }
          }

          return child;
        }

        /// <summary>
        /// Get the selected DataGridRow.
        /// </summary>
        public static DataGridRow GetSelectedRow(this DataGrid grid)
        {
            object currentItem = grid.SelectedItem;
            // Returns null when nothing is selected or the selected row has no generated
            // container.
            return (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(currentItem);
        }

        /// <summary>
        /// Get the DataGridRow at the given index.
        /// </summary>
        public static DataGridRow GetRow(this DataGrid grid, int index)
        {
            // The index must be within grid.Items, because the retry indexes Items directly.
            DataGridRow row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                // May be virtualized, bring into view and try again.
                grid.UpdateLayout();
                grid.ScrollIntoView(grid.Items[index]);
                row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            }

            return row;
        }

        /// <summary>
        /// Get a datagrid cell with a specific row and column index
        /// </summary>
        /// <param name="grid">The datagrid</param>
        /// <param name="row">The row</param>
        /// <param name="column">The column index</param>
        /// <returns>The cell</returns>
        public static DataGridCell GetCell(this DataGrid grid, DataGridRow row, int column)
        {
            if (row != null)
            {
                DataGridCellsPresenter presenter = DataGridExtensions.GetVisualChild<DataGridCellsPresenter>(row);
                if (presenter == null)
                {
                    // May be virtualized, bring into view and try again.
                   grid.ScrollIntoView(row, grid.Columns[column]);
                   presenter = DataGridExtensions.GetVisualChild<DataGridCellsPresenter>(row);
                }

                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                return cell;
            }
            return null;
        }

        /// <summary>
        /// Get a datagrid cell with a specific row index and column index
        /// </summary>
        /// <param name="grid">The datagrid</param>
        /// <param name="row">The row index</param>
        /// <param name="column">The column index</param>
        /// <returns>The cell</returns>
        public static DataGridCell GetCell(this System.Windows.Controls.DataGrid grid, int row, int column)
        {
            DataGridRow rowContainer = grid.GetRow(row);
            return grid.GetCell(rowContainer, column);
        }

        /// <summary>
        /// Ends editing only in the selected row. An empty template name clears the row header
        /// template; otherwise the name is looked up as a resource key, and FindResource throws if
        /// the key is not found.
        /// </summary>
        public static void EndCellEditing(this DataGrid grid, string rowHeaderTemplate = "")
        {
            DataGridRow currentRow = grid.GetSelectedRow();
            if (currentRow != null)
            {
                if (rowHeaderTemplate == "")
                {
                    currentRow.HeaderTemplate = null;
                }
                else
                {
                    currentRow.HeaderTemplate = grid.FindResource(rowHeaderTemplate) as DataTemplate;
                }

                for (int i = 0; i < grid.Columns.Count; i++)
                {
                    DataGridCell cell = grid.GetCell(currentRow, i);
                    if ((cell != null) && cell.IsEditing)
                    {
                        cell.IsEditing = false;
                    }
                }
            }
        }
    }
}
