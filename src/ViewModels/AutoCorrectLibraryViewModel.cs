/*
 * Adapts the shared library view model to autocorrect libraries. It filters items by search text,
 * creates, bulk-adds and removes AutoCorrection items, and exposes the library's Autocorrects
 * collection as the list to show. Every override casts CurrentLibrary to AutoCorrectLibrary and
 * dereferences the result, so a library of any other type here ends in a NullReferenceException.
 */
namespace WordExpander.ViewModels
{
    using System.Linq;
    using WordExpander.Common;
    using WordExpander.Model;

    public class AutoCorrectLibraryViewModel : LibraryViewModel
    {
        public AutoCorrectLibraryViewModel()
            : base()
        {
            // Both CanExecute predicates always return false, so controls bound to the shortcut
            // commands stay disabled for autocorrect libraries.
            MakeShortcutCommand = new RelayCommand(o => { }, o => false);
            ClearShortcutCommand = new RelayCommand(o => { }, o => false);
        }

        protected override void OnCurrentLibrarySet()
        {
            
        }

        protected override bool LibraryFilter(object item)
        {
            // An empty search shows every item; once a search is active, items that are not
            // AutoCorrection are hidden.
            if (string.IsNullOrEmpty(LowerSearchText))
            {
                return true;
            }

            AutoCorrection ac = item as AutoCorrection;
            if (ac == null)
            {
                return false;
            }

            return ac.IsMatch(LowerSearchText);
        }

        protected override IReplacement CreateNewItem()
        {
            return new AutoCorrection();
        }
        
        protected override void RemoveSelectedItems()
        {
            // When every item is selected, the whole collection is cleared in one call instead of
            // item by item.
            if (SelectedItemCount == (CurrentLibrary as AutoCorrectLibrary).Autocorrects.Count)
            {
                (CurrentLibrary as AutoCorrectLibrary).Autocorrects.Clear();
                return;
            }

            // The selection is copied to an array first, so the loop is unaffected if removing
            // items changes the selection.
            IReplacement[] toDelete = SelectedLibraryItems.ToArray();
            for (int i = 0; i < toDelete.Length; i++)
            {
                (CurrentLibrary as AutoCorrectLibrary).Autocorrects.Remove(toDelete[i] as AutoCorrection);
            }
        }

        protected override object GetReplacementsList()
        {
            return (CurrentLibrary as AutoCorrectLibrary).Autocorrects;
        }

        /// <summary>
        /// Cast throws InvalidCastException for any item that is not an AutoCorrection.
        /// </summary>
        protected override void AddRange(System.Collections.Generic.IEnumerable<global::WordExpander.Model.IReplacement> newItems)
        {
            (CurrentLibrary as AutoCorrectLibrary).Autocorrects.AddRange(newItems.Cast<AutoCorrection>());
        }
    }
}
