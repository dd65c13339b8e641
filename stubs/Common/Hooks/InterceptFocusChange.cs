// Stand-in for the maker's shared Common library, which no registry serves: a foreground-window WinEvent hook.
using System;
using System.Runtime.InteropServices;

namespace Common.Hooks
{
	public delegate void AppFocusChangedEventHandler(IntPtr hwnd);

	/// <summary>
	/// Raises AppFocusChanged with the new foreground window while hooked. The callbacks arrive on
	/// the thread that called Hook, which must pump messages.
	/// </summary>
	public class InterceptFocusChange
	{
		private const uint EVENT_SYSTEM_FOREGROUND = 3;
		private const uint WINEVENT_OUTOFCONTEXT = 0;

		private delegate void WinEventProc(IntPtr hook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint thread, uint time);

		[DllImport("user32.dll")]
		private static extern IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr module, WinEventProc proc, uint processId, uint threadId, uint flags);

		[DllImport("user32.dll")]
		private static extern bool UnhookWinEvent(IntPtr hook);

		// Kept in a field so the garbage collector does not take the callback while it is hooked.
		private readonly WinEventProc _proc;
		private IntPtr _hook;

		public event AppFocusChangedEventHandler AppFocusChanged;

		public InterceptFocusChange()
		{
			_proc = OnWinEvent;
		}

		public void Hook()
		{
			Unhook();
			_hook = SetWinEventHook(EVENT_SYSTEM_FOREGROUND, EVENT_SYSTEM_FOREGROUND, IntPtr.Zero, _proc, 0, 0, WINEVENT_OUTOFCONTEXT);
		}

		public void Unhook()
		{
			if (_hook != IntPtr.Zero)
			{
				UnhookWinEvent(_hook);
				_hook = IntPtr.Zero;
			}
		}

		private void OnWinEvent(IntPtr hook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint thread, uint time)
		{
			if (AppFocusChanged != null) AppFocusChanged(hwnd);
		}
	}
}
