/*
 * Declares the user32 SendMessageTimeout import together with broadcast and setting-change
 * constants, so a string message can reach every top-level window without waiting indefinitely.
 */
using System;
using System.Runtime.InteropServices;

namespace NorriTia.Utils
{
    internal static class NativeMethods
    {
        public const Int32 HWND_BROADCAST = 0xFFFF;
        public const Int32 WM_SETTINGCHANGE = 0x001A;

        public const UInt32 SMTO_NORMAL = 0x0000;

        /// <summary>
        /// SetLastError lets callers read the Win32 error code through Marshal.GetLastWin32Error
        /// when the call fails.
        /// </summary>
        [DllImport(@"user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SendMessageTimeout(IntPtr hWnd, Int32 Msg, IntPtr wParam, string lParam, UInt32 fuFlags, UInt32 uTimeout, out IntPtr lpdwResult);
    }
}
