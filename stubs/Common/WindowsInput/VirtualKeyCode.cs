// Stand-in for the maker's shared Common library, which no registry serves: the Windows virtual-key codes in use.
namespace Common.WindowsInput
{
	public enum VirtualKeyCode
	{
		BACK = 0x08,
		TAB = 0x09,
		RETURN = 0x0D,
		SHIFT = 0x10,
		CONTROL = 0x11,
		MENU = 0x12,
		ESCAPE = 0x1B,
		SPACE = 0x20,
		END = 0x23,
		HOME = 0x24,
		LEFT = 0x25,
		UP = 0x26,
		RIGHT = 0x27,
		DOWN = 0x28,
		VK_A = 0x41,
		F1 = 0x70,
		F2 = 0x71,
		F3 = 0x72,
		F4 = 0x73,
		F5 = 0x74,
		F6 = 0x75,
		F7 = 0x76,
		F8 = 0x77,
		F9 = 0x78,
		F10 = 0x79,
		F11 = 0x7A,
		F12 = 0x7B,
		LSHIFT = 0xA0,
		RSHIFT = 0xA1
	}
}
