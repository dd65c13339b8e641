/*
 * Drives the main window: it chooses and opens the data file at startup, holds the loaded set of
 * libraries, and routes the selected library to the phrase or the autocorrect view model that
 * edits its items. File-dependent state is rebuilt in the handler for the static LibrariesLoaded
 * event, which sets the read-only flag, the sorted view, the selection and the file info. Commands
 * create, delete, reorder, enable, import and export libraries, and most of them are disabled
 * while the file is read-only. The view must assign BeginEditLibrary and EndEditLibrary before any
 * library command runs, because they are invoked without null checks.
 */
namespace WordExpander.ViewModels
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Reflection;
    using global::Common.Logging;
    using WordExpander.Common;
    using WordExpander.Model;
    using System.Windows.Input;
    using Microsoft.Win32;
    using Properties;

    public class MainViewModel: BindableObject
    {
        private Libraries _libraries;
        private IntellisenseViewModel _intellisenseViewModel;

        private readonly PhraseLibraryViewModel _phraseViewModel = new PhraseLibraryViewModel();
        private readonly AutoCorrectLibraryViewModel _autocorrectViewModel = new AutoCorrectLibraryViewModel();
        
        public MainViewModel(IntellisenseViewModel intellisenseViewModel)
        {
            // The event is static, so this subscription is not tied to any particular Libraries
            // instance.
            WordExpander.Model.Libraries.LibrariesLoaded += Libraries_LibrariesLoaded;
            _intellisenseViewModel = intellisenseViewModel;

            this.NewFileCommand = new RelayCommand(NewFile);
            this.OpenFileCommand = new RelayCommand(OpenFile);
            // These predicates read _libraries and IsReadOnly each time CanExecute is queried, so
            // the commands stay disabled until a file is loaded.
            this.SaveFileCommand = new RelayCommand(SaveFile, o => _libraries != null && !this.IsReadOnly);
            this.NewPhraseLibCommand = new RelayCommand(NewPhraseLibrary, o => _libraries != null && !this.IsReadOnly);
            this.NewAutoCorrectLibCommand = new RelayCommand(NewAutoCorrectLibrary, o => _libraries != null && !this.IsReadOnly);
            this.SwitchActiveStateCommand = new RelayCommand(SwitchActiveState, o => _libraries != null && !this.IsReadOnly);
            // && short-circuits, so _libraries is only dereferenced once a library is selected.
            this.DeleteLibCommand = new RelayCommand(DeleteLibrary, o => SelectedLibrary != null  && _libraries.Count > 0 && !this.IsReadOnly);
            this.PrioUpCommand = new RelayCommand(PrioUp, o => SelectedLibrary != null && !this.IsReadOnly);
            this.PrioDownCommand = new RelayCommand(PrioDown, o => SelectedLibrary != null && !this.IsReadOnly);
            
            // Only phrase libraries with at least one replacement can be exported, which matches
            // the PhraseLibrary cast in ExportLibrary.
            this.ExportLibCommand = new RelayCommand(ExportLibrary, o => SelectedLibrary as PhraseLibrary != null && !this.IsReadOnly && SelectedLibrary.Replacements.Count() > 0);
            this.ImportLibCommand = new RelayCommand(ImportLibrary, o => SelectedLibrary != null && !this.IsReadOnly);
            // The three web commands have no CanExecute predicate, so they stay enabled before any
            // file is loaded and while it is read-only.
            this.DownloadLibsCommand = new RelayCommand(o => Process.Start(Resources.URL_WordExpander + "/libraries.htm"));
            this.DonateCommand = new RelayCommand(o => Process.Start(Resources.URL_WordExpander + "/donate.htm"));
            this.WantMoreCommand = new RelayCommand(o => Process.Start(Resources.URL_WordExpander + "/wantmore.htm"));

            // The donate link appears only after the first startup, once DaysToShowDonate days
            // have passed since FirstStartTimeStamp; for example, with 30 days it is shown from
            // day 30 after the timestamp onward.
            if (!Settings.Default.FirstStartup)
            {
                if (Settings.Default.FirstStartTimeStamp.AddDays(Settings.Default.DaysToShowDonate) <= DateTime.Now)
                {
                    DonateVisible = true;    
                }
                else
                {
                    DonateVisible = false;
                }
            }
            else
            {
                DonateVisible = false;
            }

            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            AppVersion = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
        }

        public void Init()
        {
            // At first startup, or when no file has been chosen yet, a fresh data file is created
            // in the local app data folder. Otherwise the remembered file is loaded if it still
            // exists; a missing file only produces a message and leaves nothing loaded.
            if (Settings.Default.FirstStartup || Settings.Default.SelectedDBFile == string.Empty)
            {
                string wizardFile = App.LocalAppDataPath + @"\WordExpanderData.wxp";
                // Passing the path as the parameter makes NewFile skip its save dialog.
                NewFile(wizardFile);
                return;
            }

            if (FileNotPresent(Settings.Default.SelectedDBFile))
            {
                MessageBox.Show(string.Format(Resources.Msg_DBFileDoesNotExist, Settings.Default.SelectedDBFile, App.LocalAppDataPath), Resources.Header_Startup, MessageBoxButton.OK);
                return;
            }

            InitDatabase(Settings.Default.SelectedDBFile);
        }

        private bool FileNotPresent(string file)
        {
            FileInfo fileInfo = new FileInfo(file);
            return !fileInfo.Exists;
        }

        /// <summary>
        /// Returns false instead of throwing, so callers can decide whether to close the backstage.
        /// The failure is logged and reported together with the file name.
        /// </summary>
        private bool InitDatabase(string fileName)
        {
            try
            {
                _libraries = WordExpander.Model.Libraries.Load(fileName);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Write(ex, TraceEventType.Information);
                MessageBox.Show(string.Format(Resources.Msg_ErrorFileHasWrongFormat, fileName), Resources.Header_Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }

        /// <summary>
        /// Rebuilds all file-dependent state from a freshly loaded set of libraries: the read-only
        /// flag, the intellisense source, the recently-used entry, and a view sorted by Priority
        /// ascending, so priority 1 is listed first.
        /// </summary>
        void Libraries_LibrariesLoaded(Libraries libs)
        {
            _libraries = libs;
            this.IsReadOnly = _libraries.IsReadOnly;
            _intellisenseViewModel.SetLibraries(_libraries);
            RecentlyUsed.UseNow(_libraries.FileName);

            Libraries = (ListCollectionView)CollectionViewSource.GetDefaultView(_libraries);
            Libraries.SortDescriptions.Add(new SortDescription("Priority", ListSortDirection.Ascending));
            // An empty file gets a default phrase library. Passing true skips BeginEditLibrary,
            // but CreateLibrary still calls EndEditLibrary, so the view's delegates must already
            // be set when a file loads.
            if (_libraries.Count == 0)
            {
                CreateLibrary<PhraseLibrary>("Phrases", true);
            }

            // This selects the first item of the underlying list, which is not necessarily the
            // lowest-priority item shown first in the sorted view.
            SelectedLibrary = (_libraries.Count == 0) ? null : _libraries[0];

            FileInfo info = new FileInfo(_libraries.FileName);
            LoadedDatafile = info.Name;
            LoadedDataFileFullName = info.FullName;
            // The two counts are computed and have no setter, so their change notifications are
            // raised here by name.
            BackstageOpen = false;
            RaisePropertyChanged("LoadedLibrariesCount");
            RaisePropertyChanged("ActiveLibrariesCount");
        }

        /// <summary>
        /// Routes the selection to one of two long-lived view models. Any library that is not a
        /// PhraseLibrary goes to the autocorrect one, which casts it to AutoCorrectLibrary. The
        /// same instances are reused, and SetLibrary re-points them on each selection.
        /// </summary>
        private void SetCurrentLibraryViewModel(Library value)
        {
            if (value != null)
            {
                if (value is PhraseLibrary)
                {
                    CurrentLibrary = _phraseViewModel;
                }
                else
                {
                    CurrentLibrary = _autocorrectViewModel;
                }

                CurrentLibrary.SetLibrary(value);
            }
            else
            {
                CurrentLibrary = null;
            }
        }

        /// <summary>
        /// Supplied by the view. CreateLibrary, PrioUp, PrioDown, DeleteLibrary and ImportLibrary
        /// call these without null checks.
        /// </summary>
        public Action BeginEditLibrary { get; set; }
        public Action EndEditLibrary { get; set; }

        public bool DonateVisible
        {
            get { return this.Get(() => this.DonateVisible); }
            set { this.Set(() => this.DonateVisible, value); }
        }

        public bool BackstageOpen
        {
            get { return this.Get(() => this.BackstageOpen); }
            set { this.Set(() => this.BackstageOpen, value); }
        }

        public Library SelectedLibrary
        {
            get { return this.Get(() => this.SelectedLibrary); }
            set 
            { 
                // The value is stored before the item view model is switched, so CurrentLibrary
                // follows every selection change, including null.
                this.Set(() => this.SelectedLibrary, value);
                this.SetCurrentLibraryViewModel(value);
            }
        }

        public LibraryViewModel CurrentLibrary
        {
            get { return this.Get(() => this.CurrentLibrary); }
            set
            { 
                this.Set(() => this.CurrentLibrary, value);
                // NoLibrarySelected mirrors CurrentLibrary being null, for bindings that need a
                // plain bool.
                this.NoLibrarySelected = value == null;
            }
        }

        public bool NoLibrarySelected
        {
            get { return this.Get(() => this.NoLibrarySelected); }
            set { this.Set(() => this.NoLibrarySelected, value); }
        }

        public string LoadedDatafile
        {
            get { return this.Get(() => this.LoadedDatafile, string.Empty); }
            set { this.Set(() => this.LoadedDatafile, value); }
        }

        public string LoadedDataFileFullName
        {
            get { return this.Get(() => this.LoadedDataFileFullName, string.Empty); }
            set { this.Set(() => this.LoadedDataFileFullName, value); }
        }

        /// <summary>
        /// Computed from _libraries on each read and 0 before any file loads. Code that changes the
        /// list or an IsEnabled flag raises these counts by name.
        /// </summary>
        public int LoadedLibrariesCount
        {
            get 
            {
                if (_libraries != null)
                {
                    return _libraries.Count();
                }
                return 0;
            }
        }

        public int ActiveLibrariesCount
        {
            get
            {
                if (_libraries != null)
                {
                    return _libraries.Count(l => l.IsEnabled);
                }
                return 0;
            }
        }

        /// <summary>
        /// Sorted collection view over _libraries, used to add new libraries and refreshed after
        /// priority changes. It is replaced on each load.
        /// </summary>
        public ListCollectionView Libraries
        {
            get { return this.Get(() => this.Libraries); }
            private set { this.Set(() => this.Libraries, value); }
        }

        public bool IsReadOnly
        {
            get { return this.Get(() => this.IsReadOnly); }
            private set
            {
                // Setting this also updates ReadOnlyText to "(read-only)" or to an empty string.
                this.Set(() => this.IsReadOnly, value);

                if (this.IsReadOnly)
                {
                    this.ReadOnlyText = "(read-only)";
                }
                else
                {
                    this.ReadOnlyText = string.Empty;
                }
            }
        }

        public string ReadOnlyText
        {
            get { return this.Get(() => this.ReadOnlyText); }
            private set { this.Set(() => this.ReadOnlyText, value); }
        }

        public string AppVersion
        {
            get { return this.Get(() => this.AppVersion); }
            private set { this.Set(() => this.AppVersion, value); }
        }

        public ICommand NewFileCommand { get; private set; }
        public ICommand OpenFileCommand { get; private set; }
        public ICommand SaveFileCommand { get; private set; }
        public ICommand NewPhraseLibCommand { get; private set; }
        public ICommand NewAutoCorrectLibCommand { get; private set; }
        public ICommand SwitchActiveStateCommand { get; private set; }
        public ICommand DeleteLibCommand { get; private set; }
        public ICommand PrioUpCommand { get; private set; }
        public ICommand PrioDownCommand { get; private set; }
        public ICommand ImportLibCommand { get; private set; }
        public ICommand ExportLibCommand { get; private set; }
        public ICommand DownloadLibsCommand { get; private set; }
        public ICommand DonateCommand { get; private set; }
        public ICommand WantMoreCommand { get; private set; }

        /// <summary>
        /// Creates an empty data file and loads it. With a null parameter, the user picks the path
        /// in a save dialog and cancelling does nothing; any other parameter is used as the path
        /// through ToString. Save errors are logged and reported. If InitDatabase fails, it shows
        /// its own message, and BackstageOpen is still set to false.
        /// </summary>
        private void NewFile(object parameter)
        {
            string fullName = string.Empty;
            if (parameter == null)
            {
                SaveFileDialog dlgNewFile = new SaveFileDialog();
                dlgNewFile.FileName = "WordExpanderData.wxp";
                dlgNewFile.DefaultExt = ".wxp";
                dlgNewFile.Filter = @"WordExpander Datafile (.wxp)|*.wxp";
                dlgNewFile.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                bool? result = dlgNewFile.ShowDialog();
                // ShowDialog returns a nullable bool; both null and false count as cancel.
                if (result == null || result == false)
                {
                    return;
                }
                else
                {
                    fullName = dlgNewFile.FileName;
                }
            }
            else
            {
                fullName = parameter.ToString();
            }

            try
            {
                Libraries libs = new Libraries();
                libs.Save(fullName);
                InitDatabase(fullName);
                BackstageOpen = false;
            }
            catch (Exception ex)
            {
                Logger.Write(ex, TraceEventType.Information);
                MessageBox.Show(string.Format(Resources.Msg_ErrorCreateNewFile, fullName), Resources.Header_Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void OpenFile(object parameter)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.FileName = "";
            openFileDlg.DefaultExt = ".wxp";
            openFileDlg.Filter = "WordExpander Datafile (.wxp)|*.wxp";
            // The dialog starts in the remembered file's folder with its name preselected, or on
            // the Desktop when none is remembered. The backstage closes only when the chosen file
            // loads.
            if (Settings.Default.SelectedDBFile == string.Empty)
            {
                openFileDlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            else
            {
                FileInfo info = new FileInfo(Settings.Default.SelectedDBFile);
                openFileDlg.InitialDirectory = info.DirectoryName;
                openFileDlg.FileName = info.Name;
            }

            bool? result = openFileDlg.ShowDialog();
            if (result != null && result == true)
            {
                bool libLoaded = InitDatabase(openFileDlg.FileName);
                if (libLoaded)
                {
                    BackstageOpen = false;
                }
            }
        }

        private void SaveFile(object parameter)
        {
            // Save handles its own exceptions, so the using block always ends normally.
            using (new WaitCursor(true))
            {
                Save();
            }
        }

        private void NewPhraseLibrary(object parameter)
        {
            CreateLibrary<PhraseLibrary>("Phrases");
        }

        private void NewAutoCorrectLibrary(object parameter)
        {
            CreateLibrary<AutoCorrectLibrary>("Autocorrections");
        }

        /// <summary>
        /// Ends any edit in progress, then gives the new enabled library Priority Count + 1: with
        /// priorities 1 to 3 it gets 4 and sorts last. AddNewItem and CommitNew add it through the
        /// view into the underlying list. It is then selected, given the template name and, unless
        /// exitEditMode is true, put into edit mode.
        /// </summary>
        private void CreateLibrary<T>(string nameTemplate, bool exitEditMode = false) where T : Library,new()
        {
            EndEditLibrary();
            var lib = new T { IsEnabled = true, Priority = _libraries.Count + 1 };
            Libraries.AddNewItem(lib);
            Libraries.CommitNew();
            SelectedLibrary = lib;
            SelectedLibrary.Name = nameTemplate;
            if (!exitEditMode)
            {
                BeginEditLibrary();
            }

            // Adding a library changes both computed counts.
            RaisePropertyChanged("LoadedLibrariesCount");
            RaisePropertyChanged("ActiveLibrariesCount");
        }

        /// <summary>
        /// Refresh re-sorts the view after the priority change, because changing Priority does not
        /// move the item in a ListCollectionView by itself.
        /// </summary>
        private void PrioUp(object parameter)
        {
            EndEditLibrary();
            _libraries.PriorityUp(SelectedLibrary);
            Libraries.Refresh();
        }

        private void PrioDown(object parameter)
        {
            EndEditLibrary();
            _libraries.PriorityDown(SelectedLibrary);
            Libraries.Refresh();
        }

        private void DeleteLibrary(object parameter)
        {
            // Confirmation is asked only while the ConfirmLibraryDelete setting is on.
            if (Settings.Default.ConfirmLibraryDelete)
            {
                MessageBoxResult result = MessageBox.Show(string.Format(Resources.Msg_DeleteLibrary, SelectedLibrary.Name), Resources.Header_Question, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            EndEditLibrary();
            _libraries.Remove(SelectedLibrary);
            Libraries.Refresh();
            // After removal, the last library of the underlying list is selected, or null when
            // none remain.
            if (_libraries.Count > 0)
            {
                SelectedLibrary = _libraries[_libraries.Count - 1];
            }
            else
            {
                SelectedLibrary = null;
            }

            RaisePropertyChanged("LoadedLibrariesCount");
            RaisePropertyChanged("ActiveLibrariesCount");
        }

        private void SwitchActiveState(object parameter)
        {
            if (SelectedLibrary != null)
            {
                SelectedLibrary.IsEnabled = !SelectedLibrary.IsEnabled;
                RaisePropertyChanged("ActiveLibrariesCount");
            }
        }

        /// <summary>
        /// Reached only for phrase libraries, as the command's predicate requires a PhraseLibrary.
        /// The suggested name is the library name plus .csv, and any error is logged and reported
        /// with a generic message.
        /// </summary>
        private void ExportLibrary(object parameter)
        {
            SaveFileDialog saveFileDlg = new SaveFileDialog();
            saveFileDlg.FileName = SelectedLibrary.Name + ".csv";
            saveFileDlg.DefaultExt = ".csv";
            saveFileDlg.Filter = "Comma Seperated Values|*.csv";
            saveFileDlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;

            bool? result = saveFileDlg.ShowDialog();
            if (result != null && result == true)
            {
                try
                {
                    using (new WaitCursor(true))
                    {
                        (SelectedLibrary as PhraseLibrary).Export(saveFileDlg.FileName);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write(ex, TraceEventType.Information);
                    MessageBox.Show(Resources.Msg_ErrorExportFailed, Resources.Header_Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private void ImportLibrary(object parameter)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.FileName = "";
            openFileDlg.Filter = "All Supported Files|*.csv;*.txt|Comma Seperated Values|*.csv|PlainText (List of Phrases)|*.txt";
            openFileDlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;

            // The value returned by Import is shown as the imported count.
            bool? result = openFileDlg.ShowDialog();
            if (result != null && result == true)
            {
                try
                {
                    int count = 0;
                    using (new WaitCursor(true))
                    {
                        count = SelectedLibrary.Import(openFileDlg.FileName);
                        // A library without a name takes the imported file's name without its
                        // extension, so words.txt names it words; otherwise EndEditLibrary is
                        // called.
                        if (SelectedLibrary.Name == string.Empty)
                        {
                            FileInfo info = new FileInfo(openFileDlg.FileName);
                            SelectedLibrary.Name = Path.GetFileNameWithoutExtension(info.Name);
                        }
                        else
                        {
                            this.EndEditLibrary();
                        }

                        // CurrentLibrary can be null, so it is refreshed only while a library view
                        // model is active.
                        if (this.CurrentLibrary != null)
                        {
                            this.CurrentLibrary.Refresh();
                        }
                    }

                    MessageBox.Show(string.Format(Resources.Msg_XItemsImported, count), Resources.Header_ImportFinished, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                catch (Exception ex)
                {
                    // Any exception in the import block is reported as an unknown file format.
                    Logger.Write(ex, TraceEventType.Information);
                    MessageBox.Show(Resources.Msg_WrongImportFormat, Resources.Header_UnknownFileFormat, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Pending grid edits are committed before writing, otherwise they would be missing from
        /// the file. The file is saved back to the path it was loaded from. Errors are logged and,
        /// unless the file was loaded read-only, shown.
        /// </summary>
        internal void Save()
        {
            try
            {
                if (CurrentLibrary != null)
                {
                    CurrentLibrary.CommitChanges();
                }

                // _libraries is null before any file loads; in that case nothing is written.
                if (_libraries != null)
                {
                    _libraries.Save(_libraries.FileName);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(ex, TraceEventType.Information);
                if (!IsReadOnly)
                {
                    MessageBox.Show(ex.Message, Resources.Header_Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Toggles IsEnabled for any library passed in, not only the selected one. Because no
        /// CanExecute guards this path, it checks IsReadOnly itself and ignores a null library.
        /// </summary>
        internal void SwitchStateOfLibrary(Library lib)
        {
            if (IsReadOnly)
            {
                return;
            }

            if (lib != null)
            {
                lib.IsEnabled = !lib.IsEnabled;
                RaisePropertyChanged("ActiveLibrariesCount");
            }
        }
    }
}
