/*
 * Commits whichever edit or new-item addition is currently open on a ListCollectionView.
 */
using System.Windows.Data;

namespace WordExpander.Common
{
	public static class ListCollectionViewExtensions
	{
		public static void CommitAll( this ListCollectionView list )
		{
			if ( list.IsEditingItem ) list.CommitEdit();
			if ( list.IsAddingNew ) list.CommitNew();
		}
	}
}
