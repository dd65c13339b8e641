namespace WordExpander.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using WordExpander.Common;
    using WordExpander.Model;

    /// <summary>
    /// View model for phrase libraries, with the phrase detail of the selected phrase.
    /// </summary>
    public class PhraseLibraryViewModel : LibraryViewModel
    {
        public PhraseLibraryViewModel()
            : base()
        {
            MakeShortcutCommand = new RelayCommand(o =>
                {
                    foreach (var phrase in SelectedPhrases) phrase.Shortcut = phrase.Phrase.GetShortcut();
                },
                o => CanEditSelection());
            ClearShortcutCommand = new RelayCommand(o =>
                {
                    foreach (var phrase in SelectedPhrases) phrase.Shortcut = string.Empty;
                },
                o => CanEditSelection());

            PhraseDetail = new PhraseDetailViewModel(DeleteItemCommand, ExecuteCommand);
            // The detail follows the selected phrase, whichever of the two selection properties
            // set it.
            PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "SelectedLibraryItem")
                    {
                        PhraseDetail.SetPhrase(SelectedLibraryItem as PhraseReplacement);
                    }
                };
        }

        public PhraseDetailViewModel PhraseDetail
        {
            get { return Get(() => PhraseDetail); }
            private set { Set(() => PhraseDetail, value); }
        }

        private IEnumerable<PhraseReplacement> SelectedPhrases
        {
            get { return SelectedLibraryItems.OfType<PhraseReplacement>(); }
        }

        private bool CanEditSelection()
        {
            return SelectedItemCount > 0 && SelectedLibraryItems != null && !IsReadOnly;
        }

        protected override void OnCurrentLibrarySet()
        {
            PhraseDetail.IsReadOnly = IsReadOnly;
        }

        /// <summary>
        /// An empty search shows every item. Otherwise a phrase stays when its description,
        /// shortcut or phrase contains the search text, compared lower-cased.
        /// </summary>
        protected override bool LibraryFilter(object item)
        {
            if (string.IsNullOrEmpty(LowerSearchText))
            {
                return true;
            }

            PhraseReplacement phrase = item as PhraseReplacement;
            if (phrase == null)
            {
                return false;
            }

            return phrase.Description.ToLower().Contains(LowerSearchText)
                || phrase.Shortcut.ToLower().Contains(LowerSearchText)
                || phrase.Phrase.ToLower().Contains(LowerSearchText);
        }

        protected override IReplacement CreateNewItem()
        {
            return new PhraseReplacement();
        }

        protected override void RemoveSelectedItems()
        {
            // When every entry is selected, the list is cleared in one call instead of removing
            // items one by one.
            if (SelectedItemCount == (CurrentLibrary as PhraseLibrary).Phrases.Count)
            {
                (CurrentLibrary as PhraseLibrary).Phrases.Clear();
                return;
            }

            IReplacement[] toDelete = SelectedLibraryItems.ToArray();
            for (int i = 0; i < toDelete.Length; i++)
            {
                (CurrentLibrary as PhraseLibrary).Phrases.Remove(toDelete[i] as PhraseReplacement);
            }
        }

        protected override object GetReplacementsList()
        {
            return (CurrentLibrary as PhraseLibrary).Phrases;
        }

        protected override void AddRange(IEnumerable<IReplacement> newItems)
        {
            (CurrentLibrary as PhraseLibrary).Phrases.AddRange(newItems.Cast<PhraseReplacement>());
        }
    }
}
