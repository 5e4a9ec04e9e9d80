using System;
using System.Runtime.InteropServices;

namespace Peldevio.ApplicationBlocks.Interop
{
	/// <summary>
	/// Win32 SCROLLINFO, as GetScrollInfo fills it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SCROLLINFO
	{
		public uint cbSize;
		public uint fMask;
		public int nMin;
		public int nMax;
		public uint nPage;
		public int nPos;
		public int nTrackPos;
	}

	/// <summary>
	/// Scroll bar masks and requests.
	/// </summary>
	public enum ScrollBarCommands
	{
		SIF_RANGE = 0x1,
		SIF_POS = 0x4,
		SB_THUMBTRACK = 5
	}

	/// <summary>
	/// Window messages and the virtual keys read with them.
	/// </summary>
	public enum WindowsMessages
	{
		VK_UP = 0x26,
		VK_DOWN = 0x28,
		WM_KEYDOWN = 0x100,
		WM_HSCROLL = 0x114,
		WM_VSCROLL = 0x115
	}

	/// <summary>
	/// The user32 calls the controls make.
	/// </summary>
	public sealed class Win32API
	{
		private Win32API()
		{
		}

		[DllImport("user32.dll")]
		public static extern bool GetScrollInfo(IntPtr hWnd, int bar, ref SCROLLINFO scrollInfo);

		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
	}
}
