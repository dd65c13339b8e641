// Stand-in for the maker's shared Common library, which no registry serves: keyboard input through user32's SendInput.
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Common.WindowsInput
{
	public static class InputSimulator
	{
		private const uint INPUT_KEYBOARD = 1;
		private const uint KEYEVENTF_KEYUP = 0x0002;
		private const uint KEYEVENTF_UNICODE = 0x0004;

		[StructLayout(LayoutKind.Sequential)]
		private struct KEYBDINPUT
		{
			public ushort wVk;
			public ushort wScan;
			public uint dwFlags;
			public uint time;
			public IntPtr dwExtraInfo;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct MOUSEINPUT
		{
			public int dx;
			public int dy;
			public uint mouseData;
			public uint dwFlags;
			public uint time;
			public IntPtr dwExtraInfo;
		}

		// The union of INPUT is as large as MOUSEINPUT, its largest member.
		[StructLayout(LayoutKind.Explicit)]
		private struct InputUnion
		{
			[FieldOffset(0)] public KEYBDINPUT ki;
			[FieldOffset(0)] public MOUSEINPUT mi;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct INPUT
		{
			public uint type;
			public InputUnion u;
		}

		[DllImport("user32.dll", SetLastError = true)]
		private static extern uint SendInput(uint count, INPUT[] inputs, int size);

		[DllImport("user32.dll")]
		private static extern short GetAsyncKeyState(int key);

		public static bool IsKeyDown(VirtualKeyCode key)
		{
			return (GetAsyncKeyState((int)key) & 0x8000) != 0;
		}

		public static void SimulateKeyUp(VirtualKeyCode key)
		{
			Send(Key(key, KEYEVENTF_KEYUP));
		}

		public static void SimulateKeyPress(VirtualKeyCode key)
		{
			Send(Key(key, 0), Key(key, KEYEVENTF_KEYUP));
		}

		public static void SimulateModifiedKeyStroke(VirtualKeyCode modifier, VirtualKeyCode key)
		{
			Send(Key(modifier, 0), Key(key, 0), Key(key, KEYEVENTF_KEYUP), Key(modifier, KEYEVENTF_KEYUP));
		}

		/// <summary>
		/// Types the text as Unicode characters; a line break is sent as the Enter key.
		/// </summary>
		public static void SimulateTextEntry(string text)
		{
			var inputs = text.Replace("\r\n", "\n").SelectMany(c => c == '\n'
				? new[] { Key(VirtualKeyCode.RETURN, 0), Key(VirtualKeyCode.RETURN, KEYEVENTF_KEYUP) }
				: new[] { Unicode(c, KEYEVENTF_UNICODE), Unicode(c, KEYEVENTF_UNICODE | KEYEVENTF_KEYUP) });
			Send(inputs.ToArray());
		}

		private static INPUT Key(VirtualKeyCode key, uint flags)
		{
			return new INPUT { type = INPUT_KEYBOARD, u = new InputUnion { ki = new KEYBDINPUT { wVk = (ushort)key, dwFlags = flags } } };
		}

		private static INPUT Unicode(char c, uint flags)
		{
			return new INPUT { type = INPUT_KEYBOARD, u = new InputUnion { ki = new KEYBDINPUT { wScan = c, dwFlags = flags } } };
		}

		private static void Send(params INPUT[] inputs)
		{
			SendInput((uint)inputs.Length, inputs, Marshal.SizeOf(typeof(INPUT)));
		}
	}
}
