// Stand-in for the maker's shared Common library, which no registry serves: the user32 window calls in use.
using System;
using System.Runtime.InteropServices;

namespace Common.Hooks
{
	public static class WindowApi
	{
		[DllImport("user32.dll")]
		public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);
	}
}
