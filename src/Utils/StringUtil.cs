using System;
using System.Runtime.InteropServices;

namespace NorriTia.Utils
{
    class StringUtil
    {
        /// <summary>
        /// Reads a native ANSI string; a zero pointer gives null.
        /// </summary>
        public static string GetStringFromIntPtr(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return null;
            }
            return Marshal.PtrToStringAnsi(ptr);
        }

        public static bool IsNullOrEmpty(string str)
        {
            return string.IsNullOrEmpty(str);
        }

        public static bool EqualsIgnoreCase(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
