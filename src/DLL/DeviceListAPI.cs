/*
 * Binds the device-list functions of the same native library and wraps one list handle.
 * DeviceListCreate returns a uint list handle, which every other list call takes as its first
 * argument. Entries are addressed either by a serial string or by an integer index, and they carry
 * a uint device handle. An instance stores its list handle in DeviceListHandle through
 * DeviceListInterface, and its private methods forward that handle together with their arguments,
 * returning the native result unchanged.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace NorriTia.DLL
{
    /// <summary>
    /// Static members are the raw native calls; instance members act only on the list handle stored
    /// in DeviceListHandle.
    /// </summary>
    internal class DeviceListAPI
    {
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint DeviceListCreate();
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceListClose(uint handle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceListFind(uint handle, [MarshalAs(UnmanagedType.LPStr)] string _serial);
        /// <summary>
        /// Insert and Set both pair a serial with a device handle, and each returns the native int
        /// status unchanged.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceListInsert(uint handle, [MarshalAs(UnmanagedType.LPStr)] string _serial, uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceListSet(uint handle, [MarshalAs(UnmanagedType.LPStr)] string _serial, uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceListSetByIndex(uint handle, int index, uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceListGet(uint handle, [MarshalAs(UnmanagedType.LPStr)] string _serial);
        /// <summary>
        /// A lookup by index returns the stored device handle as uint, whereas DeviceListGet, which
        /// looks up by serial, returns int.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint DeviceListGetByIndex(uint handle, int index);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceListDelete(uint handle, [MarshalAs(UnmanagedType.LPStr)] string _serial);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceListDeleteByIndex(uint handle, int index);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceListLength(uint handle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceListClear(uint handle);
        /// <summary>
        /// The native side writes at most size ANSI characters into _text, so the builder must
        /// already have that much capacity; the Dump wrapper below arranges this.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceListDump(uint handle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder _text, int size);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceListDumpLog(uint handle);

        // variables
        #region private variables
        uint DeviceListHandle = 0;
        #endregion

        // interface
        #region private basic functions
        void DeviceListInterface(uint handle)
        {
            // Until this runs the stored handle is 0, and every wrapper below passes that 0 to the
            // native side.
            DeviceListHandle = handle;
        }
        #endregion

        #region private functions
        int Find(string _serial)
        {
            return DeviceListFind(DeviceListHandle, _serial);
        }

        /// <summary>
        /// Overload resolution picks the serial form for a string argument and the index form for
        /// an int argument.
        /// </summary>
        int Delete(string _serial)
        {
            return DeviceListDelete(DeviceListHandle, _serial);
        }

        int Delete(int index)
        {
            return DeviceListDeleteByIndex(DeviceListHandle, index);
        }

        int Length()
        {
            return DeviceListLength(DeviceListHandle);
        }

        void Clear()
        {
            DeviceListClear(DeviceListHandle);
        }

        /// <summary>
        /// The buffer is grown to size first, so the native side can write that many characters.
        /// </summary>
        int Dump(StringBuilder _text, int size)
        {
            // EnsureCapacity only grows the builder and never shrinks it. For example, with size
            // 4096 and a current capacity of 16, the capacity becomes at least 4096; if the
            // capacity is already larger, nothing changes.
            _text.EnsureCapacity(size);
            // The native int result is passed back as is, with no check made here.
            return DeviceListDump(DeviceListHandle, _text, size);
        }

        void DumpLog()
        {
            DeviceListDumpLog(DeviceListHandle);
        }

        #endregion
    }
}
