/*
 * Drives a list view of a library's replacement items: SetLibrary wraps the library's items in a
 * filtered ListCollectionView, and the commands add, duplicate, delete, search and execute items
 * against that view. Derived classes supply the backing list, the filter, new-item creation and
 * the actual add and remove operations through the abstract members. The view layer plugs in
 * behaviour such as entering edit mode, selecting all, starting a search and scrolling, through
 * Action properties that the commands call. Refresh is the common step after any change: it
 * reapplies the filter when no add or edit is pending, then updates the hint and the loaded count.
 */
namespace WordExpander.ViewModels
{
    using System;
    using System.Windows.Data;
    using System.Collections.Generic;
    using System.Windows.Input;
    using System.Linq;
    using WordExpander.Model;
    using WordExpander.Common;
    using System.Text;
    using global::Common.Logging;

    public abstract class LibraryViewModel : BindableObject
    {
        public LibraryViewModel()
        {
            // Each command's second lambda is its can-execute rule. New, delete and duplicate need
            // a writable library. Execute needs exactly one selected item, a non-empty view and a
            // phrase library. Duplicate is also disabled while the selected item is an empty one.
            NewItemCommand = new RelayCommand((o) => NewItem(o), (o) => CurrentLibrary != null && !CurrentLibrary.IsReadOnly);
            ExecuteCommand = new RelayCommand((o) => ExecuteItem(o), (o) => SelectedItemCount == 1 && !LibraryItems.IsEmpty && CurrentLibrary != null && CurrentLibrary.IsPhraseLib);
            DeleteItemCommand = new RelayCommand((o) => DeleteItem(o), (o) => SelectedItemCount > 0 && !LibraryItems.IsEmpty && CurrentLibrary != null && !CurrentLibrary.IsReadOnly);
            DuplicateItemCommand = new RelayCommand((o) => DuplicateItem(o), (o) => SelectedItemCount > 0 && (SelectedReplacementItem == null || !SelectedReplacementItem.IsEmpty()) && CurrentLibrary != null && !CurrentLibrary.IsReadOnly);
            SelectAllItemsCommand = new RelayCommand((o) => SelectAllItemsAction(), (o) => CurrentLibrary != null && SelectAllItemsAction != null);
            StartSearchCommand = new RelayCommand((o) => StartSearchAction(), (o) => StartSearchAction != null);
            // Clearing the search goes through the SearchText setter, so the filter is reapplied
            // before the view is asked to scroll the selection back into view.
            ClearSearchTextCommand = new RelayCommand((o) => { SearchText = String.Empty; if (BringSelectedItemIntoViewAction != null) BringSelectedItemIntoViewAction(); });
        }

        /// <summary>
        /// Hooks for derived classes: the source list wrapped by the view, a callback after a
        /// library is set, the filter predicate and item creation.
        /// </summary>
        protected abstract object GetReplacementsList();
        protected abstract void OnCurrentLibrarySet();
        protected abstract bool LibraryFilter(object item);
        protected abstract IReplacement CreateNewItem();

        protected abstract void RemoveSelectedItems();
        protected abstract void AddRange(IEnumerable<IReplacement> newItems);

        public void SetLibrary(Library library)
        {
            // Assigned before the view is built, so GetReplacementsList and OnCurrentLibrarySet
            // run with the new library already current; a null library means read-only.
            CurrentLibrary = library;

            IsReadOnly = CurrentLibrary == null || CurrentLibrary.IsReadOnly;
            if( library != null)
            {
                LibraryItems = (ListCollectionView)CollectionViewSource.GetDefaultView(GetReplacementsList());
                // needed so that the Enter-key press also generate source updates.
                LibraryItems.NewItemPlaceholderPosition = System.ComponentModel.NewItemPlaceholderPosition.None;
                // GetDefaultView returns the same view for the same source list, so a filter
                // installed on an earlier call is kept rather than assigned again.
                if (LibraryItems.Filter == null)
                {
                    LibraryItems.Filter = LibraryFilter;
                }

                // The count is taken from the library itself, so it ignores the search filter.
                LoadedItemCount = CurrentLibrary.Replacements.Count();
            }
            else
            {
                LibraryItems = null;
                LoadedItemCount = 0;
            }
            HintVisible = LibraryItems == null || LibraryItems.IsEmpty;
            OnCurrentLibrarySet();
        }

        public string SearchText 
        {
            get { return Get(() => SearchText, string.Empty);  } 
            set
            {
                // The lower-cased copy is stored before Refresh reapplies the filter, so filtering
                // sees the new text.
                LowerSearchText = value.ToLower();
                Set(() => SearchText, value);
                Refresh();
            }
        }

        /// <summary>
        /// Lower-cased form of SearchText, set only by the SearchText setter.
        /// </summary>
        protected string LowerSearchText
        {
            get;
            set;
        }

        public bool IsReadOnly
        {
            get { return Get(() => IsReadOnly); }
            private set { Set(() => IsReadOnly, value); }
        }

        public Library CurrentLibrary
        {
            get { return Get(() => CurrentLibrary); }
            private set { Set(() => CurrentLibrary, value); }
        }

        // We cannot use the ICollectionView interface here. It is missing the NewItemPlaceholderPosition property.
        public ListCollectionView LibraryItems
        {
            get { return Get(() => LibraryItems); }
            set { Set(() => LibraryItems, value); }
        }

        public object SelectedLibraryItem
        {
            get { return Get(() => SelectedLibraryItem) as IReplacement; }
            set
            {
                // Values that are not replacements, such as null, are stored as null, and the hint
                // is shown if the view has nothing to display.
                Set(() => SelectedLibraryItem, value as IReplacement);
                if (value is IReplacement == false)
                {
                    if (LibraryItems == null || LibraryItems.IsEmpty)
                    {
                        HintVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Shares its storage with SelectedLibraryItem, offering the same selection with the
        /// replacement type.
        /// </summary>
        public IReplacement SelectedReplacementItem
        {
            get { return Get(() => SelectedLibraryItem) as IReplacement; }
            set { Set(() => SelectedLibraryItem, value); }
        }

        #region Multi Selection

        public IEnumerable<IReplacement> SelectedLibraryItems
        {
            get { return Get(() => SelectedLibraryItems); }
            set { Set(() => SelectedLibraryItems, value); }
        }
        #endregion

        #region Item count
        public string LibraryName
        {
            get { return Get(() => LibraryName); }
            set { Set(() => LibraryName, value); }
        }

        public int LoadedItemCount
        {
            get { return Get(() => LoadedItemCount, 0); }
            set { Set(() => LoadedItemCount, value); }
        }

        /// <summary>
        /// Drives the can-execute rules above, for example Execute only when this is exactly 1.
        /// </summary>
        public int SelectedItemCount
        {
            get { return Get(() => SelectedItemCount, 0); }
            set { Set(() => SelectedItemCount, value); }
        }
        #endregion

        #region Hint visibility
        public bool HintVisible
        {
            get { return Get(() => HintVisible); }
            set
            {
                Set(() => HintVisible, value);
                // The text changes only when the hint is shown. An empty view with search text,
                // for example "abc" matching nothing, gives the no-items message. Every other
                // case, including having no view at all, gives the double-click prompt.
                if (value)
                {
                    if (LibraryItems != null)
                    {
                        if (LibraryItems.IsEmpty && SearchText != String.Empty)
                        {
                            HintText = Properties.Resources.Label_NoItemsFound;
                        }
                        else
                        {
                            HintText = Properties.Resources.Label_DoubleClickAddNew;
                        }
                    }
                    else
                    {
                        HintText = Properties.Resources.Label_DoubleClickAddNew;
                    }
                }
            }
        }

        public string HintText
        {
            get { return Get(() => HintText); }
            set { Set(() => HintText, value); }
        }
        #endregion

        #region NewItemCommand
        public ICommand NewItemCommand
        {
            get;
            protected set;
        }

        /// <summary>
        /// Called without a null check by NewItem, so the view must assign it before the new-item
        /// command runs.
        /// </summary>
        public Action EnterEditMode
        {
            get;
            set;
        }

        public Action CommitEditMode
        {
            get;
            set;
        }

        private void NewItem(object parameter)
        {
            // If the item being added or edited is still empty, the user is sent back to edit it
            // instead of getting another item. Otherwise the pending add or edit is committed
            // first.
            if( LibraryItems.IsAddingNew || LibraryItems.IsEditingItem)
            {
                if( SelectedReplacementItem != null && SelectedReplacementItem.IsEmpty() )
                {
                    EnterEditMode();
                    return;
                }
                LibraryItems.CommitAll();
            }
            // An existing empty replacement is reused and put into edit mode, so a second blank
            // item is not created while one exists.
            var emptyItem = CurrentLibrary.Replacements.FirstOrDefault(r => r.IsEmpty());
            if( emptyItem != null )
            {
                LibraryItems.MoveCurrentTo(emptyItem);
                LibraryItems.EditItem(emptyItem);
                this.SelectedReplacementItem = emptyItem;
            }
            else
            {
                object newItem = LibraryItems.AddNew();
                // Refresh skips reapplying the filter while the add is pending, so the new item
                // stays visible; only the hint and count update.
                Refresh();
                this.SelectedReplacementItem = newItem as IReplacement;
            }

            EnterEditMode();
        }
        #endregion

        #region ExecuteCommand
        public ICommand ExecuteCommand
        {
            get;
            private set;
        }

        private void ExecuteItem(object parameter)
        {
            // remember starting state
            var appActive = Properties.Settings.Default.DetectionActive;
            // Focus moves to the previously focused application before the phrase is executed and
            // returns to this window afterwards.
            WordExpander.Keyboard.ApplicationFocusHandler.ShowPreviouslyFocusedApp();

            // execute
            try
            {
                Properties.Settings.Default.DetectionActive = false;

                var item = this.SelectedReplacementItem as PhraseReplacement;
                PhraseReplacement.ExecutePhrase(item.Phrase);
            }
            catch (Exception ex)
            {
                // Failures while executing are logged and not rethrown, so the command never
                // propagates an exception to the UI.
                Logger.Write(ex, System.Diagnostics.TraceEventType.Information);
            }
            finally 
            {
                // reset app state
                Properties.Settings.Default.DetectionActive = appActive;
                WordExpander.Keyboard.ApplicationFocusHandler.ShowThisApplication();
            }
        }
        #endregion

        #region MakeShortcutCommand
        public ICommand MakeShortcutCommand
        {
            get;
            protected set;
        }
        #endregion

        #region ClearShortcutCommand
        public ICommand ClearShortcutCommand
        {
            get;
            protected set;
        }
        #endregion

        #region DeleteItemCommand
        public ICommand DeleteItemCommand
        {
            get;
            private set;
        }

        private void DeleteItem(object parameter)
        {
            if (SelectedLibraryItems == null)
            {
                return;
            }

            // Pending edits are committed before removal. DeferRefresh holds view updates until
            // all selected items are removed; the explicit Refresh after it then updates the hint
            // and count.
            if (ReallyDeleteItems())
            {
                LibraryItems.CommitAll();
                using (new WaitCursor(true))
                {
                    using (LibraryItems.DeferRefresh())
                    using (new StopWatch("RemoveSelectedItems"))
                    {
                        RemoveSelectedItems();
                    }
                    Refresh();
                }
                // Once the view has been refreshed, the first remaining item becomes current; with
                // none left, the current position is left alone.
                if (LibraryItems.Count > 0)
                {
                    LibraryItems.MoveCurrentToFirst();
                }
            }
        }

        private bool ReallyDeleteItems()
        {
            // When confirmation is switched off in settings, deletion goes ahead without asking.
            if (!Properties.Settings.Default.ConfirmPhraseDelete)
            {
                return true;
            }
            var question = new StringBuilder(Properties.Resources.Msg_DeleteItems);
            // Selecting every item in the view replaces the message with the clear-all question,
            // for example 5 of 5 selected. Otherwise a selection above 20000, such as 25000 of
            // 30000, adds the slow-operation warning. The clear-all question never carries that
            // warning.
            if (SelectedItemCount == LibraryItems.Count)
            {
                question.Clear();
                question.AppendLine(Properties.Resources.Msg_ClearAllPhrases);
            }
            else if (SelectedItemCount > 20000)
            {
                question.AppendLine();
                question.AppendLine(Properties.Resources.Msg_OperationTakesTime);
            }

            var result = System.Windows.MessageBox.Show(question.ToString(), Properties.Resources.Header_Question, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
            return result == System.Windows.MessageBoxResult.Yes;
        }
        #endregion

        #region DuplicateItemCommand
        public ICommand DuplicateItemCommand
        {
            get;
            private set;
        }

        private void DuplicateItem(object parameter)
        {
            if (!ReallyDuplicateItems())
            {
                return;
            }

            using (new WaitCursor(true))
            {
                LibraryItems.CommitAll();
                IEnumerable<IReplacement> newItems = DuplicateSelection();
                this.AddRange(newItems);
                Refresh();
            }
        }

        private bool ReallyDuplicateItems()
        {
            // Selections under 100 are duplicated without asking, so 99 proceeds directly. 150
            // asks with the count, and 25000 also adds the slow-operation warning.
            if (SelectedItemCount < 100)
            {
                return true;
            }
            var question = new StringBuilder(String.Format(Properties.Resources.Msg_ReallyDuplicate, SelectedItemCount));
            if (SelectedItemCount > 20000)
            {
                question.AppendLine();
                question.AppendLine(Properties.Resources.Msg_OperationTakesTime);
            }
            var result = System.Windows.MessageBox.Show(question.ToString(), Properties.Resources.Header_Question, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
            // Only an explicit No cancels the duplication.
            if( result == System.Windows.MessageBoxResult.No)
            {
                return false;
            }
            return true;
        }

        private IEnumerable<IReplacement> DuplicateSelection()
        {
            var newItems = new List<IReplacement>();
            foreach (var item in this.SelectedLibraryItems)
            {
                // Each copy starts as a fresh item from the derived class and receives the
                // selected item's content through CopyTo; the copies are then added in one
                // AddRange call.
                var newItem = this.CreateNewItem();
                item.CopyTo(newItem);

                newItems.Add(newItem);
            }
            return newItems;
        }
        #endregion

        #region SelectAllItemsCommand
        public ICommand SelectAllItemsCommand
        {
            get;
            private set;
        }

        public Action SelectAllItemsAction
        {
            get;
            set;
        }
        #endregion

        #region ClearSearchCommand
        public ICommand ClearSearchTextCommand
        {
            get;
            private set;
        }
        #endregion

        #region StartSearchCommand
        public ICommand StartSearchCommand
        {
            get;
            private set;
        }

        public Action StartSearchAction
        {
            get;
            set;
        }
        #endregion

        #region BringSelectedItemIntoViewCommand

        public Action BringSelectedItemIntoViewAction
        {
            get;
            set;
        }
        #endregion

        internal void Refresh()
        {
            try
            {
                if (LibraryItems != null)
                {
                    using (new StopWatch("LibraryItems.Refresh"))
                    {
                        // ListCollectionView does not allow Refresh during an AddNew or EditItem
                        // transaction, so the filter is reapplied only when neither is pending.
                        // The hint is still updated.
                        if (LibraryItems.IsAddingNew == false && LibraryItems.IsEditingItem == false)
                        {
                            LibraryItems.Refresh();
                        }
                        HintVisible = LibraryItems.IsEmpty;
                    }
                }

                if (CurrentLibrary != null)
                {
                    LoadedItemCount = CurrentLibrary.Replacements.Count();
                }
            }
            catch (Exception ex)
            {
                // Refresh failures are logged and swallowed, so callers such as the SearchText
                // setter never see them.
                Logger.Write(ex, System.Diagnostics.TraceEventType.Information);
            }
        }

        /// <summary>
        /// Lets other code end any pending add or edit on the view, for example before saving.
        /// </summary>
        internal void CommitChanges()
        {
            LibraryItems.CommitAll();
        }
    }
}
