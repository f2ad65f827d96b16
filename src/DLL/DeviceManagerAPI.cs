/*
 * Wraps a native device-manager library through platform invoke. The static extern declarations
 * map its C exports, and each instance holds one native handle that its wrappers pass as the first
 * argument. The constructor obtains a handle, Create closes any current one and gets a new one,
 * and Stop halts and closes it and resets the field to zero, so wrappers called after Stop pass 0
 * until Create runs again. Most instance methods are one-line forwards that return the native
 * result unchanged. Native events come back through a Cdecl callback handed over by Start, and
 * string results arrive as raw pointers decoded by GetStringFromIntPtr.
 */
using System.Runtime.InteropServices;
using System;
using System.Text;
using NorriTia.Common;
using NorriTia.Model;

namespace NorriTia.DLL
{
    /// <summary>
    /// The externs are public as well as the instance wrappers, so code elsewhere can call them
    /// directly with any handle value and bypass the handle kept here.
    /// </summary>
    public class DeviceManagerAPI
    {
        /// <summary>
        /// Start does not store this delegate in a field, so the caller must keep a reference to
        /// the delegate instance for as long as the library may invoke it; otherwise the garbage
        /// collector can reclaim it while the native side still holds the function pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int DeviceManagerCallback(IntPtr message_DeviceManagerHandle, UInt32 msg, UInt32 wparam, UInt32 lparam);

        //dll func begin
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 DeviceManagerCreate();
        /********************
         *   Free function
         *********************/
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerClose(UInt32 DeviceManagerHandle);

        /**********************
         *  Device Manager Operate Fuction
         ************************/
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceManagerStart(UInt32 DeviceManagerHandle, [MarshalAs(UnmanagedType.FunctionPtr)]DeviceManagerCallback callback, IntPtr callback_DeviceManagerHandle, IntPtr hwnd);
        /// <summary>
        /// Returns an int, but the Stop wrapper ignores it and goes on to close the handle whatever
        /// the result.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceManagerStop(UInt32 DeviceManagerHandle);
        /// <summary>
        /// Forwarded unchanged by Scan, which returns this native code to its caller.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceManagerScan(UInt32 DeviceManagerHandle);
        /// <summary>
        /// Takes a device serial, so a restart is addressed to one device rather than to the whole
        /// manager.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceManagerServiceRestart(UInt32 handle, String _adb_serial);
        /// <summary>
        /// Paired with DeviceInitStop below; both take the same serial string to identify the
        /// device.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceManagerDeviceInitStart(UInt32 DeviceManagerHandle, String serial);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceManagerDeviceInitStop(UInt32 DeviceManagerHandle, String serial);

        /// <summary>
        /// No CharSet is given on these imports, so string arguments are marshaled as ANSI by
        /// default; paths with characters outside the system code page may not reach the library
        /// intact.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetADBDriverDir(UInt32 DeviceManagerHandle, String _path);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetUSBWhiteListPath(UInt32 DeviceManagerHandle, String _path);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetUSBBlackListPath(UInt32 DeviceManagerHandle, String _path);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetIgnoreListPath(UInt32 DeviceManagerHandle, String _path);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetADBPath(UInt32 DeviceManagerHandle, String _path);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetADBTimeout(UInt32 DeviceManagerHandle, int timeout);
        /// <summary>
        /// A C# bool is marshaled here as a 4-byte Win32 BOOL by default, since no MarshalAs
        /// attribute narrows it.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetServiceInstallEnable(UInt32 DeviceManagerHandle, bool enable);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetServiceStartEnable(UInt32 DeviceManagerHandle, bool enable);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetDaemonInstallEnable(UInt32 DeviceManagerHandle, bool enable);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetDaemonStartEnable(UInt32 DeviceManagerHandle, bool enable);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetUSBConnectionConfirmEnable(UInt32 DeviceManagerHandle, bool enable);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetAndroidDataDir(UInt32 DeviceManagerHandle, String _dir);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetAndroidTempDir(UInt32 DeviceManagerHandle, String _dir);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetAndroidSDCardDir(UInt32 DeviceManagerHandle, String _dir);

        /// <summary>
        /// The local and remote version paths are set separately; the wrappers below forward each
        /// one as given, with no check that the path exists.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetVersionLocalPath(UInt32 DeviceManagerHandle, String _path);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetVersionRemotePath(UInt32 DeviceManagerHandle, String _path);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetDaemonFileName(UInt32 DeviceManagerHandle, String _name);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetDaemonLocalDir(UInt32 DeviceManagerHandle, String _dir);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetServiceLocalDir(UInt32 DeviceManagerHandle, String _dir);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetDaemonStartCmdline(UInt32 DeviceManagerHandle, String _cmdline);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetPackageName(UInt32 DeviceManagerHandle, String _name);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetPackageFileName(UInt32 DeviceManagerHandle, String _name);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetPackageLocalDir(UInt32 DeviceManagerHandle, String _dir);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetServiceStartCmdline(UInt32 DeviceManagerHandle, String _cmdline);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetServiceStopCmdline(UInt32 DeviceManagerHandle, String _cmdline);
        /// <summary>
        /// Sets the lower end of a port range; SetForwardFromPortEnd sets the upper end through a
        /// separate call, and no code here checks that begin is not above end.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetForwardFromPortBegin(UInt32 DeviceManagerHandle, UInt16 port);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetForwardFromPortEnd(UInt32 DeviceManagerHandle, UInt16 port);
        /// <summary>
        /// The managed array is passed as a pointer to its first element for the duration of the
        /// call; the signature carries no separate element count.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetForwardToPorts(UInt32 DeviceManagerHandle, UInt16[] _ports);

        /// <summary>
        /// This logging export takes no handle, so it is not tied to any one instance and has no
        /// instance wrapper.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceManagerSetLogLevel(int level);

        /// <summary>
        /// Also handle-free; the int result is returned directly to whoever calls the extern.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceManagerSetLogFilePath(string path);
        /// <summary>
        /// Handle-free and returns nothing, so a caller cannot learn from here whether cleaning
        /// succeeded.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerCleanLog();

        /// <summary>
        /// Wrapped by StartActive, which forwards the serial and returns this native code.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceManagerServiceActive(UInt32 DeviceManagerHandle, String _adb_serial);
        /// <summary>
        /// Declared as IntPtr rather than string so the marshaler does not take ownership of the
        /// native buffer and try to free it; GetADBPath reads the text from the pointer instead.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DeviceManagerGetADBPath(UInt32 DeviceManagerHandle);

        /// <summary>
        /// Process lookups by port and by name are process-wide and take no device-manager handle.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SystemGetProcessIdByPort(UInt16 port);
        /// <summary>
        /// The caller allocates the StringBuilder with enough capacity and passes that capacity as
        /// size, so the library knows how many characters it may write into the buffer.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SystemGetProcessPathByPort(UInt16 port, [Out] StringBuilder _path, int size);

        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SystemGetProcessIdByName(string name);

        /// <summary>
        /// An instance method further down has the same name with only the bool parameter; overload
        /// resolution on parameter count keeps the two apart.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetADBTCPIPEnable(UInt32 DeviceManagerHandle, bool enable);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceManagerADBConnect(UInt32 DeviceManagerHandle, String _adb_serial);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceManagerADBDisconnect(UInt32 DeviceManagerHandle, String serial);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceManagerADBWaitDevice(UInt32 DeviceManagerHandle, String _adb_serial);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceManagerADBSetDaemonPort(UInt32 DeviceManagerHandle, String _adb_serial, int port);

        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetFastConnectionEnable(UInt32 DeviceManagerHandle, bool enable);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetServiceFileName(UInt32 DeviceManagerHandle, String name);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeviceManagerSetServicePackageName(UInt32 DeviceManagerHandle, String name);

        /// <summary>
        /// connection_type selects the kind of connection; every wrapper in this class passes 2,
        /// which the comment on GetDeviceBySerial names as the USB type.
        /// </summary>
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 DeviceManagerLockDeviceBySerial(UInt32 DeviceManagerHandle, String serial, int connection_type);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeviceManagerUnlockDeviceBySerial(UInt32 DeviceManagerHandle, String serial, int connection_type);
        [DllImport("dll/DeviceManagerDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 DeviceManagerGetDeviceBySerial(UInt32 DeviceManagerHandle, String serial, int connection_type);

        // IntPtr to String Convert

        private string GetStringFromIntPtr(IntPtr str)
        {
            // Fixed number of bytes copied from the pointer when the ANSI read yields null.
            int len = 16;
            // Reads bytes up to the first zero byte and widens them using the system ANSI code
            // page.
            string str_ret = Marshal.PtrToStringAnsi(str);
            if (str_ret == null)
            {
                // Fallback path: exactly 16 bytes are copied, regardless of where the native
                // string ends.
                byte[] bytes = new byte[len];
                Marshal.Copy(str, bytes, 0, len);
                // Decodes those 16 bytes as UTF-8; any trailing zero bytes inside them stay in the
                // returned string as NUL characters.
                return System.Text.Encoding.UTF8.GetString(bytes);
            }
            else
                return str_ret;
        }
        /// <summary>
        /// The returned handle is not checked here, so a failed create leaves the field at 0 while
        /// the log line below is still written.
        /// </summary>
        public DeviceManagerAPI()
        {
            // The constructor already creates a handle; calling Create afterwards closes it first.
            DeviceManagerHandle = DeviceManagerCreate();
            Log.Info("DMS initialization.");
        }

        /// <summary>
        /// Returns -1 when the library hands back a zero handle and 0 otherwise, giving callers a
        /// way to detect a failed create that the constructor does not offer.
        /// </summary>
        public int Create()
        {
            // A zero handle means nothing is open, for example after Stop, so the close is skipped
            // and a handle is never closed twice through this path.
            if (DeviceManagerHandle != 0)
            {
                DeviceManagerClose(DeviceManagerHandle);
            }
            // The old handle is closed before this call, so at most one native handle is held by
            // the instance at a time.
            DeviceManagerHandle = DeviceManagerCreate();

            // Zero is treated as the failure value, matching the check used before closing.
            if (DeviceManagerHandle == 0)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Returns an empty string rather than null when the library gives back a null pointer, so
        /// callers can use the result without a null check.
        /// </summary>
        public string GetADBPath()
        {
            string ret = "";
            // The pointer is only read here, never freed; the native buffer stays owned by the
            // library.
            IntPtr ptr = DeviceManagerGetADBPath(DeviceManagerHandle);
            if (ptr != IntPtr.Zero)
            {
                ret = GetStringFromIntPtr(ptr);
            }
            return ret;
        }
        /// <summary>
        /// Empty finalizer: DeviceManagerClose is never called from here, so the native handle is
        /// released only by Stop or Create.
        /// </summary>
        ~DeviceManagerAPI()
        {
        }

        /// <summary>
        /// Zero means no open handle; it is written only by the constructor, Create and Stop, and
        /// every wrapper passes it unchanged to the native side.
        /// </summary>
        private UInt32 DeviceManagerHandle;

        /// <summary>
        /// Despite the name, this forwards to the ServiceActive export for the given serial and
        /// returns its code.
        /// </summary>
        public int StartActive(String _adb_serial)
        {
            return DeviceManagerServiceActive(DeviceManagerHandle, _adb_serial);
        }

        /// <summary>
        /// The hwnd and the callback context pointer are passed through untouched; this class never
        /// reads them itself.
        /// </summary>
        public int Start(DeviceManagerCallback callback, IntPtr callback_DeviceManagerHandle, IntPtr hwnd)
        {
            return DeviceManagerStart(DeviceManagerHandle, callback, callback_DeviceManagerHandle, hwnd);
        }

        /// <summary>
        /// Stop must come before Close so the library halts its work while the handle is still
        /// valid.
        /// </summary>
        public int Stop()
        {
            DeviceManagerStop(DeviceManagerHandle);
            DeviceManagerClose(DeviceManagerHandle);

            // Clearing the field lets Create later skip closing an already closed handle.
            DeviceManagerHandle = 0;
            // Always 0: the native stop result is not propagated.
            return 0;
        }

        /// <summary>
        /// Returns the native scan result; no retry or interpretation happens here.
        /// </summary>
        public int Scan()
        {
            return DeviceManagerScan(DeviceManagerHandle);
        }

        /// <summary>
        /// Like the other setters below, this forwards the value immediately, so it must follow the
        /// constructor or Create to act on a live handle.
        /// </summary>
        public void SetIgnoreListPath(string _path)
        {
            DeviceManagerSetIgnoreListPath(DeviceManagerHandle, _path);
        }

        public void SetUSBWhiteListPath(string _path)
        {
            DeviceManagerSetUSBWhiteListPath(DeviceManagerHandle, _path);
        }
        public void SetUSBBlackListPath(string _path)
        {
            DeviceManagerSetUSBBlackListPath(DeviceManagerHandle, _path);
        }

        /// <summary>
        /// The path given here sets the value the library reports back through GetADBPath.
        /// </summary>
        public void SetADBPath(string _path)
        {
            DeviceManagerSetADBPath(DeviceManagerHandle, _path);
        }

        /// <summary>
        /// The timeout is passed as a plain int with no unit conversion or range check on the
        /// managed side.
        /// </summary>
        public void SetADBTimeout(int timeout)
        {
            DeviceManagerSetADBTimeout(DeviceManagerHandle, timeout);
        }

        public void SetServiceInstallEnable(bool enable)
        {
            DeviceManagerSetServiceInstallEnable(DeviceManagerHandle, enable);
        }

        public void SetServiceStartEnable(bool enable)
        {
            DeviceManagerSetServiceStartEnable(DeviceManagerHandle, enable);
        }

        public void SetDaemonInstallEnable(bool enable)
        {
            DeviceManagerSetDaemonInstallEnable(DeviceManagerHandle, enable);
        }

        public void SetDaemonStartEnable(bool enable)
        {
            DeviceManagerSetDaemonStartEnable(DeviceManagerHandle, enable);
        }

        public void SetUSBConnectionConfirmEnable(bool enable)
        {
            DeviceManagerSetUSBConnectionConfirmEnable(DeviceManagerHandle, enable);
        }
        public void SetAndroidDataDir(string _dir)
        {
            DeviceManagerSetAndroidDataDir(DeviceManagerHandle, _dir);
        }

        public void SetAndroidTempDir(string _dir)
        {
            DeviceManagerSetAndroidTempDir(DeviceManagerHandle, _dir);
        }
        public void SetAndroidSDCardDir(string _dir)
        {
            DeviceManagerSetAndroidSDCardDir(DeviceManagerHandle, _dir);
        }

        public void SetVersionLocalPath(string _path)
        {
            DeviceManagerSetVersionLocalPath(DeviceManagerHandle, _path);
        }

        public void SetVersionRemotePath(string _path)
        {
            DeviceManagerSetVersionRemotePath(DeviceManagerHandle, _path);
        }

        public void SetPackageName(string _name)
        {
            DeviceManagerSetPackageName(DeviceManagerHandle, _name);
        }

        public void SetPackageFileName(string _name)
        {
            DeviceManagerSetPackageFileName(DeviceManagerHandle, _name);
        }

        public void SetPackageLocalDir(string _dir)
        {
            DeviceManagerSetPackageLocalDir(DeviceManagerHandle, _dir);
        }

        public void SetServiceStartCmdline(string _cmdline)
        {
            DeviceManagerSetServiceStartCmdline(DeviceManagerHandle, _cmdline);
        }

        public void SetServiceStopCmdline(string _cmdline)
        {
            DeviceManagerSetServiceStopCmdline(DeviceManagerHandle, _cmdline);
        }

        public void SetDaemonFileName(string _name)
        {
            DeviceManagerSetDaemonFileName(DeviceManagerHandle, _name);
        }

        public void SetDaemonLocalDir(string _dir)
        {
            DeviceManagerSetDaemonLocalDir(DeviceManagerHandle, _dir);
        }

        public void SetServiceLocalDir(string _dir)
        {
            DeviceManagerSetServiceLocalDir(DeviceManagerHandle, _dir);
        }

        public void SetADBDriverDir(string _dir)
        {
            DeviceManagerSetADBDriverDir(DeviceManagerHandle, _dir);
        }

        public void SetDaemonStartCmdline(string _cmdline)
        {
            DeviceManagerSetDaemonStartCmdline(DeviceManagerHandle, _cmdline);
        }

        /// <summary>
        /// Works with SetForwardFromPortEnd to bound a port range; the 16-bit type limits each end
        /// to 0 through 65535.
        /// </summary>
        public void SetForwardFromPortBegin(UInt16 port)
        {
            DeviceManagerSetForwardFromPortBegin(DeviceManagerHandle, port);
        }

        public void SetForwardFromPortEnd(UInt16 port)
        {
            DeviceManagerSetForwardFromPortEnd(DeviceManagerHandle, port);
        }

        /// <summary>
        /// The array is passed through as is; an empty array still reaches the library as a
        /// pointer.
        /// </summary>
        public void SetForwardToPorts(UInt16[] _ports)
        {
            DeviceManagerSetForwardToPorts(DeviceManagerHandle, _ports);
        }

        public int ServiceRestart(String adb_serial)
        {
            return DeviceManagerServiceRestart(DeviceManagerHandle, adb_serial);
        }

        /// <summary>
        /// Calls a handle-free export, so the result does not depend on whether this instance has
        /// an open handle.
        /// </summary>
        public int GetProcessIdByName(String name)
        {
            return SystemGetProcessIdByName(name);
        }

        /// <summary>
        /// Resolves to the two-parameter extern of the same name, adding the instance handle in
        /// front of the flag.
        /// </summary>
        public void DeviceManagerSetADBTCPIPEnable(bool enable)
        {
            DeviceManagerSetADBTCPIPEnable(DeviceManagerHandle, enable);
        }

        /// <summary>
        /// Same naming pattern: the one-argument wrapper calls the two-argument extern with the
        /// stored handle.
        /// </summary>
        public int DeviceManagerADBDisconnect(string _adb_serial)
        {
            return DeviceManagerADBDisconnect(DeviceManagerHandle, _adb_serial);
        }

        public int DeviceManagerADBConnect(String _adb_serial)
        {
            return DeviceManagerADBConnect(DeviceManagerHandle, _adb_serial);
        }

        /// <summary>
        /// The port is an int here, unlike the UInt16 used by the forward-port setters.
        /// </summary>
        public int DeviceManagerADBSetDaemonPort(String _adb_serial, int port)
        {
            return DeviceManagerADBSetDaemonPort(DeviceManagerHandle, _adb_serial, port);
        }

        public void DeviceManagerSetFastConnectionEnable(bool enable)
        {
            DeviceManagerSetFastConnectionEnable(DeviceManagerHandle, enable);
        }
        /// <summary>
        /// Starts initialization for one serial; DeviceInitStop takes the same serial to end it.
        /// </summary>
        public int DeviceInitStart(string serial)
        {
            return DeviceManagerDeviceInitStart(DeviceManagerHandle, serial);
        }
        public int DeviceInitStop(string serial)
        {
            return DeviceManagerDeviceInitStop(DeviceManagerHandle, serial);
        }
        public void SetServiceFileName(String name)
        {
            DeviceManagerSetServiceFileName(DeviceManagerHandle, name);
        }

        public void SetServicePackageName(String name)
        {
            DeviceManagerSetServicePackageName(DeviceManagerHandle, name);
        }

        /// <summary>
        /// Returns the 32-bit value from the native lock call as is; this class does not keep it or
        /// interpret it.
        /// </summary>
        public UInt32 LockDeviceBySerial(String serial)
        {
            return DeviceManagerLockDeviceBySerial(DeviceManagerHandle, serial, 2);
        }

        /// <summary>
        /// Passes the same connection type as LockDeviceBySerial, so the unlock targets the same
        /// USB connection that was locked.
        /// </summary>
        public int UnlockDeviceBySerial(String serial)
        {
            return DeviceManagerUnlockDeviceBySerial(DeviceManagerHandle, serial, 2);
        }

        /// <summary>
        /// Uses the same connection type value as the lock and unlock wrappers above.
        /// </summary>
        public UInt32 GetDeviceBySerial(String serial)
        {
            return DeviceManagerGetDeviceBySerial(DeviceManagerHandle, serial, 2);// USB_CONNECTION_TYPE
        }

        //---------------- DMS API End-----------------
    }
}
