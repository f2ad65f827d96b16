/*
 * Describes a socket message header: a magic number, version, command and per-message sequence
 * number, plus command codes for Android↔PC requests and responses. Each new header takes its
 * defaults from the static fields and its sequence number from a counter shared across the
 * process.
 */
using System;

namespace NorriTia.Model.Socket
{
    /// <summary>
    /// Static fields are not part of the serialized state, so only the five instance properties are
    /// written.
    /// </summary>
    [Serializable()]
    public class CustomMessageHeader
    {

        public static int TCP_AUTOMATOR_PORT = 11023;//TCP port
        public static int SYS_MAGIC = 0x52434D53;//message header magic number 
        public static Int16 SYS_VERSION = 1;//message version
        public static Int16 SYS_COMMAND_GET_MODE = 1017;//linux命令发送模式命令
        /*1接受Android传来的PC端设备信息
        2响应Android端送来的PC设备信息
        3接受Android端的设备信息请求
        4响应Android端的设备信息响应
        5接受Android端的密码设置指令（连接密码）
        6响应Android端的密码设置指令
        7接受Android端的，PC端文件传输
        8响应Android端的文件传输请求
        9接受Android端传来的Android应用安装请求
        10 响应Android端传来的Android应用安装请求
         */
        public const Int16 SYS_COMMAND_REQUEST_PC_INFO = 1;//接受Android传来的PC端设备信息
        public const Int16 SYS_COMMAND_RESPONSE_PC_INFO = 2;//响应Android端送来的PC设备信息
        public const Int16 SYS_COMMAND_REQUEST_DEVICE_INFO = 3;//接受Android端的设备信息请求
        public const Int16 SYS_COMMAND_RESPONSE_DEVICE_INFO = 4;//响应Android端的设备信息响应
        public const Int16 SYS_COMMAND_REQUEST_SET_PASSWORD = 5;//接受Android端的密码设置指令（连接密码）
        public const Int16 SYS_COMMAND_RESPONSE_SET_PASSWORD = 6;//响应Android端的密码设置指令
        public const Int16 SYS_COMMAND_REQUEST_FILE_TRANSFER = 7;//接受Android端的，PC端文件传输
        public const Int16 SYS_COMMAND_RESPONSE_FILE_TRANSFER = 8;//响应Android端的文件传输请求
        public const Int16 SYS_COMMAND_REQUEST_APK_INSTALL = 9;//接受Android端传来的Android应用安装请求
        public const Int16 SYS_COMMAND_RESPONSE_APK_INSTALL = 10;//响应Android端传来的Android应用安装请求

        /// <summary>
        /// Unlike the other fields, length has no initializer, so it starts at 0 until the sender
        /// sets it.
        /// </summary>
        public int length { get; set; }

        private static Int16 index = 1;

        /// <summary>
        /// 生成一个序列号，重复的间隔不在32767次
        /// </summary>
        /// <returns>返回下一个序列号</returns>
        public static Int16 getOperationNum()
        {
            // Counts 2, 3, … up to 32767, then resets to 0. Because index starts at 1, the first
            // call returns 2, and after 32767 the next calls return 0, then 1.
            if (index >= Int16.MaxValue)
            {
                index = 0;
            }
            else
            {
                index++;
            }
            return index;
        }

        /// <summary>
        /// These initializers read the mutable static fields when each instance is created.
        /// Changing SYS_VERSION, for example, affects only headers built afterwards.
        /// </summary>
        public int magic { get; set; } = SYS_MAGIC;
        public Int16 version { get; set; } = SYS_VERSION;
        public Int16 command { get; set; } = SYS_COMMAND_GET_MODE;
        /// <summary>
        /// Every constructed header advances the shared counter, even if it is never sent.
        /// </summary>
        public Int16 reserved { get; set; } = getOperationNum();

    }
}
