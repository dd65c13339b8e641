// Stand-in for the Fluent ribbon control library, which no registry serves, built on WPF's own controls.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fluent
{
	/// <summary>
	/// A tab control whose first tab, "File", holds the Menu (the backstage); the ribbon tabs
	/// follow it, so SelectedTabIndex counts from the first ribbon tab.
	/// </summary>
	public class Ribbon : TabControl
	{
		private readonly TabItem _menuTab = new TabItem { Header = "File" };

		public UIElement Menu
		{
			get { return _menuTab.Content as UIElement; }
			set
			{
				_menuTab.Content = value;
				if (!Items.Contains(_menuTab)) Items.Insert(0, _menuTab);
			}
		}

		public int SelectedTabIndex
		{
			get { return SelectedIndex - 1; }
			set { SelectedIndex = value + 1; }
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			SelectedTabIndex = 0;
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);
			var backstage = Menu as Backstage;
			if (backstage != null) backstage.IsOpen = _menuTab.IsSelected;
		}
	}

	/// <summary>
	/// The content of the ribbon's File tab; IsOpen follows that tab's selection both ways.
	/// </summary>
	public class Backstage : ContentControl
	{
		public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(Backstage),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

		public bool IsOpen
		{
			get { return (bool)GetValue(IsOpenProperty); }
			set { SetValue(IsOpenProperty, value); }
		}

		private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tab = ((Backstage)d).Parent as TabItem;
			var ribbon = tab == null ? null : ItemsControl.ItemsControlFromItemContainer(tab) as Ribbon;
			if (ribbon == null) return;
			if ((bool)e.NewValue) ribbon.SelectedIndex = 0;
			else if (ribbon.SelectedIndex == 0) ribbon.SelectedTabIndex = 0;
		}
	}

	/// <summary>
	/// The backstage's vertical strip: buttons stand in it as they are, a BackstageTabItem shows its
	/// content beside the strip while it is selected.
	/// </summary>
	public class BackstageTabControl : TabControl
	{
		public BackstageTabControl()
		{
			TabStripPlacement = Dock.Left;
		}

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is UIElement;
		}
	}

	public class BackstageTabItem : TabItem
	{
	}
}
