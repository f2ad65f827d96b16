/*
 * Binds the entry points of the native DeviceManagerDll.dll, loaded from the relative path dll/
 * with the Cdecl calling convention, and wraps one native device handle. DeviceCreate registers a
 * callback with a context pointer and returns a uint handle, and every other import takes a uint
 * handle as its first argument. An instance keeps its handle in DeviceHandle, set by Create or
 * SetHandle, and its private Is* queries pass that stored value straight to the native calls. Text
 * comes back in one of two ways: the native side fills a caller-sized StringBuilder, or it returns
 * a raw IntPtr that is left for the caller to read.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NorriTia.DLL
{
    /// <summary>
    /// Static members are the raw native calls and need no instance; instance members act only on
    /// the single handle held in DeviceHandle.
    /// </summary>
    internal class DeviceAPI
    {
        /// <summary>
        /// The callback is marshalled as a function pointer, and the marshaller does not keep the
        /// delegate alive once this call returns, so managed code must hold a reference to it for
        /// as long as the native side may invoke it. The IntPtr is handed over unchanged with it.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint DeviceCreate([MarshalAs(UnmanagedType.FunctionPtr)] DeviceManagerAPI.DeviceManagerCallback callback, IntPtr callback_DeviceManagerHandle);
        /// <summary>
        /// This class never calls DeviceClose, so closing the native handle is left to the code
        /// that holds it.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceClose(uint DeviceHandle);
        /// <summary>
        /// Both strings go out as ANSI C strings, and the int result is returned without
        /// interpretation.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DevicePackageInstall(uint DeviceHandle, [MarshalAs(UnmanagedType.LPStr)] string _path, [MarshalAs(UnmanagedType.LPStr)] string _opt);
        /// <summary>
        /// The native side writes the property text as ANSI into _value, and size is the room it
        /// may use. The StringBuilder's capacity should therefore be at least size, as
        /// DeviceListAPI.Dump ensures for its own buffer.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceGetProperty(uint DeviceHandle, [MarshalAs(UnmanagedType.LPStr)] string _name, [MarshalAs(UnmanagedType.LPStr)] StringBuilder _value, int size);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceGetError(uint DeviceHandle);
        /// <summary>
        /// This follows the same buffer-and-size pattern as DeviceGetProperty but returns nothing,
        /// so no status reaches the caller.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceDump(uint DeviceHandle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder _text, int size);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceSetADBPath(uint DeviceHandle, [MarshalAs(UnmanagedType.LPStr)] string _path);
        /// <summary>
        /// The timeout is set as an int but read back as a UInt64, so callers converting between
        /// the two must handle the change of width and sign themselves.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceSetADBTimeout(uint DeviceHandle, int timeout);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern string DeviceGetADBPath(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 DeviceGetADBTimeout(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint DeviceGetConnectionType(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint DeviceGetFlags(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint DeviceGetVid(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint DeviceGetPid(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint DeviceGetADBStatus(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint DeviceGetIpAddress(uint DeviceHandle);
        /// <summary>
        /// This and the other IntPtr getters return a raw native pointer; nothing in this class
        /// converts it to a string or releases it.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetPorts(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetMacAddress(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetADBSerial(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetProductName(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetProductModel(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetProperties(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetAliasName(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetHostName(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetOSName(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetOSVersion(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetSDKVersion(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetDaemonVersion(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetServiceVersion(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetUSBSerial(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetUSBSerial2(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetUSBVendor(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetUSBProduct(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetUSBRoot(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetUSBGuid(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetConnectionTypeString(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetADBStatusString(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DeviceIsInterfaceEnabled(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DeviceIsDriverInstalled(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DeviceIsDriverStarted(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DeviceIsADBDevices(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DeviceIsForwarded(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DeviceIsServiceStarted(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DeviceIsDaemonStarted(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DeviceIsReady(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetProductManufacturer(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetProductBrand(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceGetADB(uint DeviceHandle);
        /// <summary>
        /// The defaults let a caller pass only the handle, serial and command line. When output is
        /// wanted, _output and output_size must be supplied together, and the builder's capacity
        /// should cover output_size because that is the amount the native side is told it may
        /// write.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADBShell(uint handle, [MarshalAs(UnmanagedType.LPStr)] string _serial, [MarshalAs(UnmanagedType.LPStr)] string _cmdline, [MarshalAs(UnmanagedType.LPStr)] string _input = null,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder _output = null, int output_size = 0, UInt64 _exitcode = 0, UInt64 _subexitcode = 0, uint options = 15);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceGetForwardFromPorts(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceSetServiceLocalDir(uint DeviceHandle, [MarshalAs(UnmanagedType.LPStr)] string _dir);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern string DeviceGetServiceLocalDir(uint DeviceHandle);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceShell(uint DeviceHandle, [MarshalAs(UnmanagedType.LPStr)] string cmd);
        /// <summary>
        /// Each array element is marshalled as a separate native string, and no element count is
        /// passed alongside the array.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceShells(uint DeviceHandle, string[] cmd);

        // variables
        #region private variables
        uint DeviceHandle = 0;
        #endregion

        // interface
        #region public functions
        public int Create([MarshalAs(UnmanagedType.FunctionPtr)] DeviceManagerAPI.DeviceManagerCallback callback, IntPtr callback_DeviceManagerHandle)
        {
            // The only result of creation is the value stored in DeviceHandle; whatever
            // DeviceCreate returns is kept there without being checked.
            DeviceHandle = DeviceCreate(callback, callback_DeviceManagerHandle);
            // Returns 0 in every case, so callers cannot learn from the return value whether the
            // native creation succeeded.
            return 0;
        }
        #endregion

        #region private basic functions
        /// <summary>
        /// Has the same effect as SetHandle but returns nothing and is private.
        /// </summary>
        void DeviceInitHandle(uint handle)
        {
            DeviceHandle = handle;
        }

        /// <summary>
        /// Attaches an existing native handle, for example a uint read back from a device list, and
        /// replaces any handle the instance held before; it returns 0 in every case.
        /// </summary>
        public int SetHandle(uint handle)
        {
            DeviceHandle = handle;
            return 0;
        }

        uint GetHandle()
        {
            return DeviceHandle;
        }
        #endregion

        #region private properties
        /// <summary>
        /// Each of these private queries forwards the stored handle; before Create or SetHandle
        /// runs, that handle is 0 and 0 is what reaches the native call.
        /// </summary>
        bool IsInterfaceEnabled()
        {
            return DeviceIsInterfaceEnabled(DeviceHandle);
        }
        bool IsDriverInstalled()
        {
            return DeviceIsDriverInstalled(DeviceHandle);
        }
        bool IsDriverStarted()
        {
            return DeviceIsDriverStarted(DeviceHandle);
        }
        bool IsADBDevices()
        {
            return DeviceIsADBDevices(DeviceHandle);
        }
        bool IsForwarded()
        {
            return DeviceIsForwarded(DeviceHandle);
        }
        bool IsServiceStarted()
        {
            return DeviceIsServiceStarted(DeviceHandle);
        }
        bool IsDaemonStarted()
        {
            return DeviceIsDaemonStarted(DeviceHandle);
        }
        bool IsReady()
        {
            return DeviceIsReady(DeviceHandle);
        }
        #endregion
    }
}
