using NorriTia.Model.Socket;

namespace NorriTia.Utils.Tcp
{
    /// <summary>
    /// Commands of the message frame, as CustomMessageHeader numbers them.
    /// </summary>
    class SigmaMsgCmd
    {
        public const int Heartbeat = 0;
        public const int DeviceInfo = CustomMessageHeader.SYS_COMMAND_REQUEST_DEVICE_INFO;
        public const int DeviceInfoReply = CustomMessageHeader.SYS_COMMAND_RESPONSE_DEVICE_INFO;
        public const int TCP_SetPassword = CustomMessageHeader.SYS_COMMAND_REQUEST_SET_PASSWORD;
        public const int TCP_SetPasswordReply = CustomMessageHeader.SYS_COMMAND_RESPONSE_SET_PASSWORD;
        public const int TCP_UploadAndInstallApk = CustomMessageHeader.SYS_COMMAND_REQUEST_FILE_TRANSFER;
        public const int TCP_UploadAndInstallApkReply = CustomMessageHeader.SYS_COMMAND_RESPONSE_FILE_TRANSFER;
        public const int TCP_Install_Apk = CustomMessageHeader.SYS_COMMAND_RESPONSE_APK_INSTALL;
    }
}
