/*
 * Forwards each native message of the main window to a new MsgCallbackHandler tied to the stored
 * home page, with the message arguments cast to unsigned.
 */
using System;
using NorriTia.View;
using System.Windows;
using System.Windows.Interop;

namespace NorriTia.Adb
{
    /**
     * 监听USB插拔消息
     * 
     */
    public class WndProcHandler
    {
        public PageHome pageHome;
        public WndProcHandler(PageHome ph)
        {
            pageHome = ph;
        }

        public void RegisterWndProc(MainWindow wnd)
        {
            if (PresentationSource.FromVisual(wnd) is HwndSource source)
            {
                source.AddHook(WndProc);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            new MsgCallbackHandler(pageHome).DeviceManagerMessage(hwnd, (uint)msg, (uint)wParam, (uint)lParam);
            // Leaves handled false, so the window still processes each message normally.
            return IntPtr.Zero;
        }

    }
}
