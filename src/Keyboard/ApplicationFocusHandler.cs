/*
 * Tracks which window holds the foreground through a focus hook and remembers the last window that
 * belongs to another process, so that focus can be handed back to it. SubscribeToFocusChange
 * creates the hook once and hooks it again on every call. The handler drops events for one ignored
 * window and events that arrive while a Show method runs. Otherwise it updates
 * ThisApplicationFocused and raises FocusChanged. Both Show methods set a shared flag around
 * SetForegroundWindow and clear it in finally.
 */
using System;
using System.Diagnostics;
using Common.Hooks;

namespace WordExpander.Keyboard
{
	public static class ApplicationFocusHandler
	{
		public static event EventHandler FocusChanged;

		public static bool ThisApplicationFocused;

		private static IntPtr _ignoredWindowHandle;
		/// <summary>
		/// Stays zero until a window from another process gains focus; while it is zero,
		/// ShowPreviouslyFocusedApp does nothing.
		/// </summary>
		private static IntPtr _focusedAppBeforeThisApplication = IntPtr.Zero;
		private static bool _ignoreFocusChange = false;

		private static InterceptFocusChange _focusHook;

		public static void SubscribeToFocusChange(IntPtr wndToIgnore)
		{
			_ignoredWindowHandle = wndToIgnore;

			// The handler is attached only when the hook is first created, so repeated
			// subscriptions do not attach it twice.
			if (_focusHook == null)
			{
				_focusHook = new InterceptFocusChange();
				_focusHook.AppFocusChanged += _focusHook_AppFocusChanged;
			}

			_focusHook.Hook();
		}

		public static void Unsubscribe()
		{
			if (_focusHook != null)
			{
				_focusHook.Unhook();
			}
		}

		public static void ShowPreviouslyFocusedApp()
		{
			_ignoreFocusChange = true;
			try
			{
				if (_focusedAppBeforeThisApplication != IntPtr.Zero)
				{
					WindowApi.SetForegroundWindow(_focusedAppBeforeThisApplication);
				}
			}
			finally
			{
				_ignoreFocusChange = false;
			}
		}

		public static void ShowThisApplication()
		{
			_ignoreFocusChange = true;
			try
			{
				WindowApi.SetForegroundWindow(Process.GetCurrentProcess().MainWindowHandle);
			}
			finally
			{
				_ignoreFocusChange = false;
			}
		}

		private static void _focusHook_AppFocusChanged(IntPtr focusedHWnd)
		{
			// A skipped event leaves ThisApplicationFocused and the remembered window unchanged
			// and raises no event.
			if (focusedHWnd == _ignoredWindowHandle || _ignoreFocusChange) 
			{				
				return;
			}

			ThisApplicationFocused = IsWindowThisApplication(focusedHWnd);

			// Windows of this process are never stored here, so the field keeps pointing at the
			// last foreign window.
			if (!ThisApplicationFocused)
			{
				_focusedAppBeforeThisApplication = focusedHWnd;
			}

			FocusChanged(_focusHook, EventArgs.Empty);
		}

		/// <summary>
		/// Compares the id of the process that owns the window with the current process id.
		/// </summary>
		private static bool IsWindowThisApplication(IntPtr focusedHWnd)
		{
			uint wndPID;
			WindowApi.GetWindowThreadProcessId(focusedHWnd, out wndPID);
			if (Process.GetCurrentProcess().Id == wndPID)
				return true;
			return false;
		}
	}
}
