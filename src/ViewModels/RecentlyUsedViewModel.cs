using System;
using System.Linq.Expressions;
using System.Windows.Data;
using WordExpander.Common;
using System.Collections.Generic;
using System.IO;
using WordExpander.Model;
using WordExpander.Properties;
using System.Windows;
using System.ComponentModel;
using System.Configuration;
namespace WordExpander.ViewModels
{
	public class RecentlyUsedItem : BindableObject
	{
		public RecentlyUsedItem(string file)
		{
			this.FullName = file;

			var fi = new FileInfo(file);
			this.FileName = fi.Name;
			this.FilePath = fi.DirectoryName;
		}

		public string FullName
		{
			get { return Get(() => FullName); }
			set { Set(() => FullName, value);}
		}

		public string FileName
		{
			get { return Get(() => FileName); }
			set { Set(() => FileName, value); }
		}

		public string FilePath
		{
			get { return Get(() => FilePath); }
			set { Set(() => FilePath, value); }
		}
	}

    public class RecentlyUsedViewModel : BindableObject
    {
        public RecentlyUsedViewModel()
        {
            RecentlyUsed.ListUpdated += new EventHandler(RecentlyUsed_ListUpdated);

			ReloadList();

			Settings.Default.SettingsSaving += new SettingsSavingEventHandler(Default_SettingsSaving);

            OpenRecentlyUsedCommand = new RelayCommand(o =>
				{
					if(SelectedItem != null)
					{
						try
						{
							string path = SelectedItem.FullName;

							Libraries.Load(path);
							RecentlyUsed.UseNow(path);
						}
						catch(FileNotFoundException)
						{
							MessageBox.Show(string.Format(Resources.Msg_RecentlyUsedFileNotFound, SelectedItem.FullName), Resources.Header_FileNotFound, MessageBoxButton.OK, MessageBoxImage.Warning);
							RecentlyUsed.Remove(SelectedItem.FullName);
							ReloadList();
						}
					}
				}
				,
				o => SelectedItem != null
            );

			ClearListCommand = new RelayCommand(o =>
				{
					Settings.Default.RecentFiles.Clear();
					ReloadList();
				},
				
				o => RecentlyUsedItems != null && !RecentlyUsedItems.IsEmpty
			);

			DeleteSelectedCommand = new RelayCommand(o =>
				{
					RecentlyUsed.Remove(SelectedItem.FullName);
					ReloadList();
				}
				,
				o => SelectedItem != null
			);
        }

		void RecentlyUsed_ListUpdated(object sender, EventArgs e)
		{
			ReloadList();
		}

		void Default_SettingsSaving(object sender, CancelEventArgs e)
		{
			ReloadList();
		}

        private void ReloadList()
        {
			var list = new List<RecentlyUsedItem>();

			if(Settings.Default.RecentFiles != null)
				foreach(string file in Settings.Default.RecentFiles)
					list.Add(new RecentlyUsedItem(file));

			RecentlyUsedItems = CollectionViewSource.GetDefaultView(list);
        }

		public System.ComponentModel.ICollectionView RecentlyUsedItems
        {
            get { return Get(() => RecentlyUsedItems); }
            set { Set(() => RecentlyUsedItems, value); }
        }

		public RecentlyUsedItem SelectedItem
        {
            get { return Get(() => SelectedItem); }
            set { Set(() => SelectedItem, value); }

        }

        public System.Windows.Input.ICommand OpenRecentlyUsedCommand { get; private set; }
		public System.Windows.Input.ICommand ClearListCommand { get; private set; }
		public System.Windows.Input.ICommand DeleteSelectedCommand { get; private set; }

    }
}
