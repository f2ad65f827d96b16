/*
 * Connects a TCP client to this machine on the port in TcpConst, sends a device record, then
 * answers the server's requests on a background thread. Initialize connects and sends the
 * device-info message before it starts the receive loop. The loop takes whole frames from
 * SigmaMsgUtil.ReceiveFrame, parses each one into JSON and branches on its "command". Password and
 * install requests get a fixed success reply. File-transfer chunks are appended to a file under
 * one save folder and then acknowledged. Every reply is a SigmaMsgUtil.MaskMsg frame sent through
 * SendMsg, and the apkName field carries the current file's name from one chunk to the next.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;
using NorriTia.Model.Socket;

namespace NorriTia.Utils.Tcp
{
    public class FileSocketClient
    {
        /// <summary>
        /// Created in Initialize and shared by the caller's thread, through SendMsg, and the
        /// receive thread, which closes or disposes it when the connection ends.
        /// </summary>
        private System.Net.Sockets.Socket _clientSocket = null;
        private byte[] _buffer = null;
        /// <summary>
        /// Must run before anything is sent, because SendMsg does nothing until this socket is
        /// connected. If connecting or the first send throws, the socket is closed, the exception
        /// is rethrown and no receive thread is started.
        /// </summary>
        public void Initialize()
        {
            _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // 2 MB buffer; a chunk message may arrive over several reads, or share one with the next,
            // and SigmaMsgUtil.ReceiveFrame cuts each whole one out of it.
            _buffer = new byte[2 * 1024 * 1024];
            // Uses TCP_PORT, not TCP_CURRENT_PORT, which is the port UdpSender broadcasts.
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), TcpConst.TCP_PORT);
            try
            {
                _clientSocket.Connect(endPoint);
                Console.WriteLine($"[FileSocketClient] 客户端：{_clientSocket.LocalEndPoint.ToString()}，连接服务器成功!");
                JObject obj = new JObject();
                obj.Add("name", "dddddd");
                obj.Add("serial", "1112223333");
                obj.Add("ip", "203.0.113.4");
                obj.Add("password", "123456");
                obj.Add("mode", 1);
                Console.WriteLine($"device >>>>>>>>>> {obj} ");
                SendMsg(SigmaMsgUtil.MaskMsg(CustomMessageHeader.SYS_COMMAND_RESPONSE_DEVICE_INFO, obj.ToString()));
            }
            catch (Exception exp)
            {
                Console.WriteLine($"[FileSocketClient] 连接服务器失败:\n" + exp.Message);
                _clientSocket.Close();
                throw exp;
            }
            var receiveThread = new Thread(OnReceiveMsg)
            {
                IsBackground = true
            };
            receiveThread.Start();
        }

        /// <summary>
        /// Name of the file whose chunks are being appended. Only the receive thread touches it,
        /// and it is null until the first transfer chunk arrives.
        /// </summary>
        private String apkName;
        /// <summary>
        /// Runs on the background thread for the life of the connection. An error while handling
        /// one message is logged by the inner catch and the loop goes on. An error from
        /// ReceiveFrame itself reaches the outer catch and ends the thread.
        /// </summary>
        private void OnReceiveMsg()
        {
            // Kept across loop passes and passed by reference, so ReceiveFrame can carry state in
            // it from one call to the next.
            int received = 0;
            while (true)
            {
                try
                {
                    // Blocks until a whole message has arrived; 0 means the peer closed, which ends
                    // this loop and closes the socket.
                    byte[] frame = SigmaMsgUtil.ReceiveFrame(this._clientSocket, this._buffer, ref received);
                    int result = frame == null ? 0 : frame.Length;
                    if (result > 0)
                    {
                        if (this._buffer.Length == 0)
                        {
                            continue;
                        }
                        try
                        {
                            JObject msgResult = SigmaMsgUtil.ParseMsg(frame, result);
                            Console.WriteLine($"[FileSocketClient] result={msgResult}");
                            if (msgResult.ContainsKey("command"))
                            {
                                // A non-numeric command makes int.Parse throw; the inner catch
                                // logs it and the loop reads the next frame.
                                int command = int.Parse(msgResult["command"].ToString());
                                Console.WriteLine($"[FileSocketClient] command={command}");
                                // A set-password request is answered with its reply and "success".
                                if (command == CustomMessageHeader.SYS_COMMAND_REQUEST_SET_PASSWORD)
                                {
                                    JObject obj = new JObject();
                                    obj.Add("data", "success");
                                    SendMsg(SigmaMsgUtil.MaskMsg(CustomMessageHeader.SYS_COMMAND_RESPONSE_SET_PASSWORD, obj.ToString()));
                                }
                                else if (command == CustomMessageHeader.SYS_COMMAND_REQUEST_FILE_TRANSFER)
                                {
                                    // A transfer request without "message" is dropped with no
                                    // reply, and continue goes straight to the next receive.
                                    if (!msgResult.ContainsKey("message"))
                                    {
                                        continue;
                                    }
                                    // The chunk is a URL-encoded JSON string nested in the outer
                                    // message, and it is decoded as UTF-8 before parsing.
                                    String messageStr = HttpUtility.UrlDecode(msgResult.GetValue("message").ToString(), Encoding.UTF8);
                                    if (String.IsNullOrEmpty(messageStr))
                                    {
                                        continue;
                                    }
                                    JObject message = JObject.Parse(messageStr);
                                    String fileName = message["fileName"].ToString();
                                    // A missing "offset" or "count" key makes these casts throw,
                                    // and the inner catch logs it with no reply.
                                    int offset = (int)message["offset"];
                                    int count = (int)message["count"];
                                    byte[] fileData = (byte[])message["fileData"];
                                  Console.WriteLine($"[FileSocketClient] fileName={fileName} offset={offset} count={count} fileData={fileData.Length}");

                                    String saveDir = System.IO.Path.GetFullPath("C:\\Users\\user\\Desktop\\test\\");
                                    String savePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(saveDir, fileName));
                                    // Rejects names that resolve outside the save folder, such as
                                    // "..\\a.apk", or that resolve to the folder itself, such as
                                    // an empty name. Those chunks get no reply.
                                    if (!savePath.StartsWith(saveDir, StringComparison.OrdinalIgnoreCase) || savePath.Length == saveDir.Length)
                                    {
                                        Console.WriteLine($"[FileSocketClient] invalid fileName={fileName}");
                                        continue;
                                    }
                                    // The first chunk of a file (offset 0, or a new name) deletes an
                                    // old copy; later chunks of the same name append, so chunks must
                                    // come in order.
                                    if (offset == 0 || String.IsNullOrEmpty(apkName) || !apkName.Equals(fileName))
                                    {//第一次收到
                                        if (System.IO.File.Exists(savePath))
                                            System.IO.File.Delete(savePath);

                                        // Example: chunks a.apk at 0 and then a.apk at 4096 build
                                        // one file, but a following b.apk at 8192 deletes b.apk
                                        // and starts it over.
                                        apkName = fileName;
                                    }

                                    // Append mode creates a missing file, and offset is never used
                                    // as a seek position, so each chunk lands after the bytes the
                                    // file already holds.
                                    using (System.IO.FileStream stream = new System.IO.FileStream(savePath, System.IO.FileMode.Append, System.IO.FileAccess.Write))
                                    {
                                        // Writes the first count bytes of the chunk. If count is
                                        // larger than the decoded data, Write throws and the inner
                                        // catch logs it with no reply.
                                        stream.Write(fileData, 0, count);
                                        stream.Flush();
                                        stream.Close();
                                    }

                                    //return data
                                    JObject transferReply = new JObject();
                                    transferReply.Add("fileName", "xxx.apk");
                                    SendMsg(SigmaMsgUtil.MaskMsg(CustomMessageHeader.SYS_COMMAND_RESPONSE_FILE_TRANSFER, transferReply.ToString()));
                                }
                                else if (command == CustomMessageHeader.SYS_COMMAND_REQUEST_APK_INSTALL)
                                {
                                    // Unlike a file transfer, a missing "message" key throws here and is
                                    // caught by the inner handler.
                                    String messageStr = HttpUtility.UrlDecode(msgResult.GetValue("message").ToString(), Encoding.UTF8);
                                  System.Console.WriteLine("[FileSocketClient] SYS_COMMAND_REQUEST_APK_INSTALL=" + messageStr);
                                    if (!String.IsNullOrEmpty(messageStr))
                                    {
                                        JObject message = JObject.Parse(messageStr);
                                        String name = message["name"].ToString();
                                        JObject installReply = new JObject();
                                        installReply.Add("name", name);
                                        installReply.Add("data", "success");
                                        SendMsg(SigmaMsgUtil.MaskMsg(CustomMessageHeader.SYS_COMMAND_RESPONSE_APK_INSTALL, installReply.ToString()));//安装完成，返回
                                    }
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                            // Logs the whole exception and keeps the connection open for the next
                            // frame.
                            Console.WriteLine(exp.ToString());
                        }
                    }
                    else
                    {
                        // Reached when ReceiveFrame returns null or an empty frame.
                        this._clientSocket.Close();
                        break;
                    }
                }
                catch (Exception exp)
                {
                    Console.WriteLine($"[FileSocketClient] 接收消息异常: " + exp.Message);
                   // Closes the socket on a receive error and ends this background thread; a reset
                   // socket is no longer connected, and Shutdown would throw.
                   if (this._clientSocket.Connected)
                   {
                       this._clientSocket.Shutdown(SocketShutdown.Both);
                   }
                   this._clientSocket.Dispose();
                    break;
                }
            }
        }

        /// <summary>
        /// Sends nothing and raises nothing when Initialize has not run or the socket is not
        /// connected, so the caller gets no sign that the message was dropped.
        /// </summary>
        public void SendMsg(String msg)
        {
            if (_clientSocket != null && _clientSocket.Connected)
            {
                _clientSocket.Send(Encoding.UTF8.GetBytes(msg));
            }
        }
        public void SendMsg(byte[] msg)
        {
            if (_clientSocket != null && _clientSocket.Connected)
            {
                _clientSocket.Send(msg);
            }
        }
    }
}
