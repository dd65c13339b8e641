// Stand-in for the maker's shared Common library, which no registry serves: a low-level keyboard hook.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Common.WindowsInput;

namespace Common.Keyboard
{
	public class KeyboardHookEventArgs : EventArgs
	{
		public KeyboardHookEventArgs(VirtualKeyCode key, char character)
		{
			Key = key;
			Character = character;
		}

		public VirtualKeyCode Key { get; private set; }

		/// <summary>
		/// The character the key types in the foreground window's keyboard layout, '\0' for none.
		/// </summary>
		public char Character { get; private set; }

		/// <summary>
		/// Set to true to swallow the key, so that no program receives it.
		/// </summary>
		public bool Handled { get; set; }
	}

	/// <summary>
	/// Raises KeyDown for every key pressed in any program while hooked; keys that programs inject
	/// with SendInput are passed on without it. The callbacks arrive on the thread that called
	/// Hook, which must pump messages.
	/// </summary>
	public sealed class KeyboardHook : IDisposable
	{
		private const int WH_KEYBOARD_LL = 13;
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_SYSKEYDOWN = 0x0104;
		private const uint LLKHF_INJECTED = 0x10;

		[StructLayout(LayoutKind.Sequential)]
		private struct KBDLLHOOKSTRUCT
		{
			public uint vkCode;
			public uint scanCode;
			public uint flags;
			public uint time;
			public IntPtr dwExtraInfo;
		}

		private delegate IntPtr LowLevelKeyboardProc(int code, IntPtr wParam, ref KBDLLHOOKSTRUCT data);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc proc, IntPtr module, uint threadId);

		[DllImport("user32.dll")]
		private static extern bool UnhookWindowsHookEx(IntPtr hook);

		[DllImport("user32.dll")]
		private static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, ref KBDLLHOOKSTRUCT data);

		[DllImport("kernel32.dll")]
		private static extern IntPtr GetModuleHandle(string name);

		[DllImport("user32.dll")]
		private static extern short GetKeyState(int key);

		[DllImport("user32.dll")]
		private static extern IntPtr GetForegroundWindow();

		[DllImport("user32.dll")]
		private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr processId);

		[DllImport("user32.dll")]
		private static extern IntPtr GetKeyboardLayout(uint threadId);

		[DllImport("user32.dll")]
		private static extern int ToUnicodeEx(uint vk, uint scanCode, byte[] keyState, StringBuilder buffer, int size, uint flags, IntPtr layout);

		// Kept in a field so the garbage collector does not take the callback while it is hooked.
		private readonly LowLevelKeyboardProc _proc;
		private IntPtr _hook;

		public event EventHandler<KeyboardHookEventArgs> KeyDown;

		public KeyboardHook()
		{
			_proc = HookCallback;
		}

		public void Hook()
		{
			Unhook();
			_hook = SetWindowsHookEx(WH_KEYBOARD_LL, _proc, GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName), 0);
		}

		public void Unhook()
		{
			if (_hook != IntPtr.Zero)
			{
				UnhookWindowsHookEx(_hook);
				_hook = IntPtr.Zero;
			}
		}

		public void Dispose()
		{
			Unhook();
		}

		private IntPtr HookCallback(int code, IntPtr wParam, ref KBDLLHOOKSTRUCT data)
		{
			int message = wParam.ToInt32();
			if (code >= 0 && (message == WM_KEYDOWN || message == WM_SYSKEYDOWN) && (data.flags & LLKHF_INJECTED) == 0 && KeyDown != null)
			{
				var args = new KeyboardHookEventArgs((VirtualKeyCode)data.vkCode, ToCharacter(data.vkCode, data.scanCode));
				KeyDown(this, args);
				if (args.Handled)
				{
					return new IntPtr(1);
				}
			}

			return CallNextHookEx(_hook, code, wParam, ref data);
		}

		/// <summary>
		/// Translates the key with the state of Shift, Caps Lock, Ctrl and Alt, so that AltGr
		/// characters count too; flag 4 leaves the dead-key state of the keyboard alone.
		/// </summary>
		private static char ToCharacter(uint vkCode, uint scanCode)
		{
			var keyState = new byte[256];
			foreach (var key in new[] { VirtualKeyCode.SHIFT, VirtualKeyCode.CONTROL, VirtualKeyCode.MENU })
			{
				keyState[(int)key] = (byte)(InputSimulator.IsKeyDown(key) ? 0x80 : 0);
			}
			keyState[0x14] = (byte)(GetKeyState(0x14) & 1);

			var buffer = new StringBuilder(4);
			IntPtr layout = GetKeyboardLayout(GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero));
			int count = ToUnicodeEx(vkCode, scanCode, keyState, buffer, buffer.Capacity, 4, layout);
			return count == 1 ? buffer[0] : '\0';
		}
	}
}
