using System;

namespace NorriTia.Utils
{
    class EnvironmentHelper
    {
        /// <summary>
        /// Sets the variable for this process and the user, then tells the other windows.
        /// </summary>
        public static void SetEnvironmentVariable(string name, string value)
        {
            Environment.SetEnvironmentVariable(name, value, EnvironmentVariableTarget.Process);
            Environment.SetEnvironmentVariable(name, value, EnvironmentVariableTarget.User);
            NativeMethods.SendMessageTimeout((IntPtr)NativeMethods.HWND_BROADCAST, NativeMethods.WM_SETTINGCHANGE,
                IntPtr.Zero, "Environment", NativeMethods.SMTO_NORMAL, 1000, out IntPtr result);
        }
    }
}
