// Stand-in for the Fluent ribbon control library, which no registry serves, built on WPF's own controls.
using System.Windows;

namespace Fluent
{
	public class RibbonWindow : Window
	{
	}
}
