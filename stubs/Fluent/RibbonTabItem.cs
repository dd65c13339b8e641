// Stand-in for the Fluent ribbon control library, which no registry serves, built on WPF's own controls.
using System.Windows.Controls;
using System.Windows.Markup;

namespace Fluent
{
	/// <summary>
	/// A ribbon tab: its groups stand side by side.
	/// </summary>
	[ContentProperty("Groups")]
	public class RibbonTabItem : TabItem
	{
		private readonly StackPanel _panel = new StackPanel { Orientation = Orientation.Horizontal };

		public RibbonTabItem()
		{
			Content = _panel;
		}

		public UIElementCollection Groups
		{
			get { return _panel.Children; }
		}
	}

	/// <summary>
	/// A titled group of ribbon buttons, side by side.
	/// </summary>
	[ContentProperty("Items")]
	public class RibbonGroupBox : GroupBox
	{
		private readonly StackPanel _panel = new StackPanel { Orientation = Orientation.Horizontal };

		public RibbonGroupBox()
		{
			Content = _panel;
		}

		public UIElementCollection Items
		{
			get { return _panel.Children; }
		}
	}

	/// <summary>
	/// A button whose Header is its content.
	/// </summary>
	public class Button : System.Windows.Controls.Button
	{
		public object Header
		{
			get { return Content; }
			set { Content = value; }
		}
	}
}
