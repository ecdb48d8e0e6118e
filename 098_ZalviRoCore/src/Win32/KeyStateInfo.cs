/*
 * Wraps the user32 key-state short for one key in a small value object.
 */
using System;
using ZalviRo.Core.Win32;

namespace ZalviRo.Core.Win32
{
	public class KeyStateInfo
	{
		public static KeyStateInfo GetKeyState(System.Windows.Forms.Keys key)
		{
			// BitConverter emits machine byte order, low byte first on little-endian Windows, so
			// state[0] holds the low byte and state[1] the high byte.
			byte[] state = BitConverter.GetBytes(Kernel.GetKeyState((int)key));
			bool isPressed = ((state[0] & 1) != 0);
			bool isToggled = (state[1] > 0);
			return new KeyStateInfo(key, isToggled, isPressed);
		}

		public System.Windows.Forms.Keys Key { get; private set; }
		public bool IsPressed { get; private set; }
		public bool IsToggled { get; private set; }

		public KeyStateInfo(System.Windows.Forms.Keys key, bool ispressed, bool istoggled)
		{
			this.Key = key;
			this.IsPressed = ispressed;
			this.IsToggled = istoggled;
		}

		/// <summary>
		/// Each read returns a new instance for Keys.None.
		/// </summary>
		public static KeyStateInfo Default
		{
			get { return new KeyStateInfo(System.Windows.Forms.Keys.None, false, false); }
		}

	}
}
