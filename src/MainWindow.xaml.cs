/*
 * Runs the main ribbon window of a tray-resident app. OnInitialized builds a hidden intellisense
 * window and a MainViewModel that share one IntellisenseViewModel; Loaded then hides the window
 * and creates the tray icon one second later. An ordinary close only minimizes and cancels, while
 * RealShutdown sets _realShutdown so OnClosing saves preferences and the view model and closes the
 * helper windows. The library column's width and collapsed state are kept in Settings.Default and
 * restored in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using WordExpander.Common;
using System.Windows.Interop;
using Common.Logging;
using Common.WindowsInput;
using Microsoft.Win32;
using WordExpander.ViewModels;
using WordExpander.Keyboard;
using Fluent;
using WordExpander.Model;
using System.Windows.Threading;
using WordExpander.Views;
using System.ComponentModel;
using WordExpander.Properties;

namespace WordExpander
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : RibbonWindow
	{
		/// <summary>
		/// Stays null until the timer started in MainWindow_Loaded fires, so code that can run
		/// earlier has to check it.
		/// </summary>
		SystemTrayController _systemTray;
		IntellisenseWindow _intellisenseView;
		/// <summary>
		/// Set only by RealShutdown; it decides whether OnClosing really closes and whether
		/// minimizing saves.
		/// </summary>
		bool _realShutdown;
		WindowPreferences _preferences;
		System.Timers.Timer _timer;
		/// <summary>
		/// static class ctor
		/// </summary>
		static MainWindow()
		{
			CanExecuteRoutedEventHandler canExecuteHandler = new CanExecuteRoutedEventHandler(OnCanExecuteRoutedEventHandler);

			// Registering on the DataGrid type in the static constructor attaches the handler once
			// for every DataGrid in the process, and class handlers run before instance handlers.
			EventManager.RegisterClassHandler(typeof(DataGrid), CommandManager.CanExecuteEvent, canExecuteHandler);
		}

		static void OnCanExecuteRoutedEventHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			RoutedCommand routedCommand = e.Command as RoutedCommand;
			if ((routedCommand != null) && routedCommand.Name == DataGrid.DeleteCommand.Name)
			{
				// If this is a routed command named "Delete" then always keep it disabled.
				e.CanExecute = false;
				// Marking it handled stops the query from reaching handlers that could enable the
				// command again.
				e.Handled = true;
			}
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="MainWindow"/> class.
		/// </summary>
		public MainWindow()
		{
			this.InitializeComponent();
			this.Loaded += MainWindow_Loaded;
			_preferences = new WindowPreferences(this);
			// Preferences are applied here in the constructor, before the window loads.
			_preferences.Apply();

			// A stored width of -1 or less means none has been recorded yet. In that case the
			// column keeps its XAML width, and that width is copied into settings so collapsing
			// and expanding later have a value to restore.
			if (Settings.Default.WindowLeftPinWidth > -1)
			{
				LibraryListColumn.Width = new GridLength(Settings.Default.WindowLeftPinWidth);
				SetLibraryCollapse(Settings.Default.WindowLeftPinCollapsed);
			}
			else
			{
				Settings.Default.WindowLeftPinWidth = LibraryListColumn.Width.Value;
			}
		}
		/// <summary>
		/// Handles the Loaded event of the MainWindow control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			this._preferences.WriteDebugStatus();
			// Starts hidden: withVisibility true collapses the window instead of minimizing it. No
			// balloon can appear, because the tray icon does not exist yet.
			MinimizeWindow(false, true);
			this._preferences.WriteDebugStatus();

			// create the system tray icon after some time, so the application can be 
			// completely loaded before
			this._timer = new System.Timers.Timer(1000);
			this._timer.AutoReset = false;
			this._timer.Elapsed += _timer_Elapsed;
			this._timer.Start();
		}

		void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Elapsed runs on a thread-pool thread, so the tray icon and its balloon are created
			// through the window's Dispatcher. Invoke waits until that work has finished.
			Dispatcher.Invoke(new Action(() =>
			  {
				  this._systemTray = new SystemTrayController(this);
				  this._systemTray.Icon.ShowBalloonTip(4, Properties.Resources.Notify_AppActiveHere, Properties.Resources.Notify_ClickHereToRestore, System.Windows.Forms.ToolTipIcon.Info);
			  }));

			// The timer ticks only once (AutoReset is off), so the tray icon is created once.
			this._timer.Stop();
			this._timer.Dispose();
		}

		/// <summary>
		/// Returns null until InitMainViewModel sets the DataContext during OnInitialized.
		/// </summary>
		public MainViewModel ViewModel
		{
			get { return this.DataContext as MainViewModel; }
		}
		/// <summary>
		/// Raises the <see cref="Control.Initialized"/> event. This method is invoked whenever <see cref="Control.IsInitialized"/> is set to true internally.
		/// </summary>
		/// <param name="e">The <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			// The intellisense window and the main view model get this same instance.
			IntellisenseViewModel viewModelIntellisense = new IntellisenseViewModel();
			CreateIntellisenseWindow(viewModelIntellisense);

			InitMainViewModel(viewModelIntellisense);

			InitSystemTray();
		}

		private void InitSystemTray()
		{
		}

		private void InitMainViewModel(IntellisenseViewModel intellisenseViewModel)
		{
			// The ViewModel property reads DataContext, so it must be assigned before the
			// delegates below are attached.
			DataContext = new MainViewModel(intellisenseViewModel);

			ViewModel.EndEditLibrary = () =>
			{
				try
				{
					// Commits the pending row edit. Any exception is logged at information level
					// and not rethrown.
					LibraryGrid.CommitEdit(DataGridEditingUnit.Row, true);
				}
				catch (Exception ex)
				{
					Logger.Write(ex, TraceEventType.Information);
				}
			};

			ViewModel.BeginEditLibrary = () =>
			 {
				 try
				 {
					 // make sure the correct line is selected
					 LibraryGrid.SelectedIndex = ViewModel.Libraries.CurrentPosition;
					 // Selection first follows Libraries.CurrentPosition, and UpdateLayout then
					 // refreshes the layout before the selected row is scrolled to and looked up.
					 // The cell at index 1 is focused and Ctrl+A is simulated to select its text
					 // before BeginEdit starts editing.
					 LibraryGrid.UpdateLayout();
					 // make sure the library is visible
					 LibraryGrid.ScrollIntoView(LibraryGrid.SelectedItem == null ? ViewModel.SelectedLibrary : LibraryGrid.SelectedItem);
					 // get the first cell of the library
					 var selectedRow = LibraryGrid.GetSelectedRow();
					 if (selectedRow != null)
					 {
						 DataGridCell cell = LibraryGrid.GetCell(selectedRow, 1);
						 if (cell != null)
						 {
							 cell.Focus();

							 // select all text
							 InputSimulator.SimulateModifiedKeyStroke(VirtualKeyCode.CONTROL, VirtualKeyCode.VK_A);
						 }
					 }

					 LibraryGrid.BeginEdit();
				 }
				 catch (Exception ex)
				 {
					 Logger.Write(ex, TraceEventType.Information);
				 }

			 };

			// Init runs last, after both edit delegates are in place.
			ViewModel.Init();
		}

		private void CreateIntellisenseWindow(IntellisenseViewModel intellisenseViewModel)
		{
			_intellisenseView = new IntellisenseWindow(intellisenseViewModel);
			// Showing and then hiding the window forces its window handle to exist.
			// PresentationSource.FromVisual returns null for a window that was never shown.
			_intellisenseView.Show();
			_intellisenseView.Hide();
			var source = PresentationSource.FromVisual(_intellisenseView) as HwndSource;
			// The intellisense window's handle is passed to ApplicationFocusHandler for
			// focus-change notifications.
			ApplicationFocusHandler.SubscribeToFocusChange(source.Handle);
		}

		private void Window_StateChanged(object sender, EventArgs e)
		{
			// During a real shutdown, OnClosing calls MinimizeWindow(false, false), which lands
			// here as Minimized. The _realShutdown check skips this save, since OnClosing saves
			// right after.
			switch (WindowState)
			{
				case WindowState.Minimized:
					ShowInTaskbar = false;

					if (!this._realShutdown)
					{
						ViewModel.Save();
					}

					break;
				default:
					// Any non-minimized state closes the backstage and brings the taskbar button
					// back.
					ViewModel.BackstageOpen = false;
					ShowInTaskbar = true;
					break;
			}
		}

		internal void RealShutdown()
		{
			this._realShutdown = true;

			// Close leads into OnClosing, which now takes the real-shutdown branch.
			this.Close();
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (this._realShutdown)
			{
				try
				{
					// Preferences are saved before MinimizeWindow changes the window state.
					this._preferences.Save();
					MinimizeWindow(false, false);

					ViewModel.Save();

					this._intellisenseView.Close();
					this._systemTray.Dispose();
					Logger.Write("Terminated", TraceEventType.Information);
				}
				catch (Exception ex)
				{
					Logger.Write(ex, TraceEventType.Information);
				}
			}
			else
			{
				// Any other close, such as the title-bar button, minimizes with a balloon tip and
				// cancels the close. The minimize also triggers a save through
				// Window_StateChanged.
				MinimizeWindow(true, false);
				e.Cancel = true;
			}
			// The base handler runs in both branches; when e.Cancel is true the window stays open.
			base.OnClosing(e);
		}

		/// <summary>
		/// Minimize of the Window using the Icon in the system tray
		/// </summary>
		/// <param name="withNotify"></param>
		/// <param name="withVisibility"></param>
		private void MinimizeWindow(bool withNotify = true, bool withVisibility = true)
		{
			Trace.WriteLine("MINIMIZE");

			// The balloon needs both withNotify and an existing tray icon. Calls in this file:
			// Loaded uses (false, true), which collapses silently; a normal close uses (true,
			// false), which minimizes with a balloon; a real shutdown uses (false, false).
			if (this._systemTray != null)
			{
				if (withNotify)
				{
					this._systemTray.Icon.ShowBalloonTip(4, Properties.Resources.Notify_AppActiveHere, Properties.Resources.Notify_ClickHereToRestore, System.Windows.Forms.ToolTipIcon.Info);
				}
			}

			if (withVisibility)
			{
				Visibility = Visibility.Collapsed;
			}
			else
			{
				// Setting Minimized raises Window_StateChanged, which may save the view model.
				// Collapsing does not change WindowState.
				this.WindowState = WindowState.Minimized;
			}
				
			ShowInTaskbar = false;
		}

		internal void ShowWindow()
		{
			try
			{
				this._preferences.WriteDebugStatus();
				// Undoes both ways of hiding: Show and Visible cover a collapse, Normal covers a
				// minimize. Normal also raises Window_StateChanged. DoEvents pumps pending
				// messages between steps.
				Show();
				System.Windows.Forms.Application.DoEvents();
				Visibility = Visibility.Visible;
				this.WindowState = WindowState.Normal;
				ShowInTaskbar = true;
				ViewModel.BackstageOpen = false;
				System.Windows.Forms.Application.DoEvents();
			
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
			}
			finally
			{
				// Debug status is written before and after, even if an exception was traced.
				this._preferences.WriteDebugStatus();
			}
		}



		#region Library

		private void LeftPin_Click(object sender, MouseButtonEventArgs e)
		{
			ChangeLibraryCollapse();
		}

		private void SetLibraryCollapse(bool collapse)
		{
			if (!collapse)
			{
				// Expanding restores the width stored in settings. Collapsing stores the current
				// width first, then shrinks the column to 20, so the next expand returns to the
				// width it had.
				LibraryListColumn.Width = new GridLength(Settings.Default.WindowLeftPinWidth);
				LibNameLabel.Visibility = Visibility.Collapsed;
				this.LeftPin.Margin = new Thickness(0, 9, 8, 0);
				LibraryGrid.Visibility = Visibility.Visible;
				headerBorder.Visibility = Visibility.Visible;
			}
			else
			{
				Settings.Default.WindowLeftPinWidth = LibraryListColumn.Width.Value;
				LibNameLabel.Visibility = Visibility.Visible;

				LibraryListColumn.Width = new GridLength(20);
				this.LeftPin.Margin = new Thickness(0, 9, 0, 0);
				LibraryGrid.Visibility = Visibility.Collapsed;
				headerBorder.Visibility = Visibility.Hidden;
			}
		}

		private void ChangeLibraryCollapse()
		{
			// The toggled value is stored before it is applied, so the collapsed state persists.
			Settings.Default.WindowLeftPinCollapsed = !Settings.Default.WindowLeftPinCollapsed;

			SetLibraryCollapse(Settings.Default.WindowLeftPinCollapsed);
		}

		private void GridSplitter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ChangeLibraryCollapse();
		}

		private void GridSplitter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{
			var width = this.LibraryListColumn.Width;
			// At 25 or less the pane takes on the collapsed look but keeps its width, and no width
			// is stored. For example, dragging from 200 down to 22 leaves the last width above 25
			// seen during the drag as the one to restore.
			if (width.Value <= 25)
			{
				this.LeftPin.Margin = new Thickness(0, 9, 0, 0);
				this.LibNameLabel.Visibility = Visibility.Visible;
				this.LibraryGrid.Visibility = Visibility.Collapsed;
				Settings.Default.WindowLeftPinCollapsed = true;
				this.headerBorder.Visibility = Visibility.Hidden;
			}
			else
			{
				Settings.Default.WindowLeftPinWidth = this.LibraryListColumn.Width.Value;
				this.LibNameLabel.Visibility = Visibility.Collapsed;
				this.LeftPin.Margin = new Thickness(0, 9, 8, 0);
				this.LibraryGrid.Visibility = Visibility.Visible;
				Settings.Default.WindowLeftPinCollapsed = false;
				this.headerBorder.Visibility = Visibility.Visible;
			}

		}
		#endregion

		#region MouseEvents

		private void btnOptions_Click(object sender, RoutedEventArgs e)
		{
			ConfigurationDialog dialog = new ConfigurationDialog();
			dialog.ShowDialog();
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			RealShutdown();
		}

		private void ContentPresenter_GotFocus(object sender, RoutedEventArgs e)
		{
			// Focus inside the content presenter selects ribbon tab 1, and focus in the grid
			// selects tab 0. The checks avoid re-setting the same index.
			if (MainRibbon.SelectedTabIndex !=1)
				MainRibbon.SelectedTabIndex = 1;
		}

		private void Grid_GotFocus(object sender, RoutedEventArgs e)
		{
			if (MainRibbon.SelectedTabIndex != 0)
				MainRibbon.SelectedTabIndex = 0;
		}

		private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// The command runs only when it reports it can execute.
			if (this.ViewModel.OpenFileCommand.CanExecute(null))
			{
				this.ViewModel.OpenFileCommand.Execute(null);
			}
		}


		private void LibraryGrid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			LibraryGrid.Focus();
		}

		private void LibraryGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
		{
			// EditingEventArgs is null when editing starts from code, such as the BeginEdit call
			// in BeginEditLibrary, so that path is never cancelled.
			if (e.EditingEventArgs == null)
				return;

			// Clicks on an image in a row cancel editing, so Image_MouseDown can switch the
			// library's state instead.
			if (e.EditingEventArgs.OriginalSource is Image)
			{
				e.Cancel = true;
			}
		}

		private void MenuRename_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.BeginEditLibrary();
		}

		private void Image_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// The clicked element's Tag holds the Library of its row.
			Library library = (sender as FrameworkElement).Tag as Library;
			this.ViewModel.SwitchStateOfLibrary(library);

		}
		#endregion

		#region ContextMenu
		private void DataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// A right-click on the empty scroll area suppresses the menu. Otherwise the fourth
			// item's check mark is synced to the selected library's IsEnabled.
			if (e.OriginalSource is ScrollViewer)
			{
				e.Handled = true;
			}
			if (ViewModel.SelectedLibrary != null)
				(this.LibraryContextMenu.Items[3] as System.Windows.Controls.MenuItem).IsChecked = ViewModel.SelectedLibrary.IsEnabled;
		}
		#endregion
	}
}
