/*
 * Runs a TCP server that devices connect to and keeps one entry per connection, keyed by the
 * remote endpoint text. Initialize must be called first. It stores the message callback, starts a
 * heartbeat timer, binds the first free port counting up from TcpConst.TCP_PORT, and then starts
 * the accept thread and a UDP service thread. Each accepted client is asked for its device info
 * and gets its own receive thread, which reads frames, parses them and acts on replies by command,
 * updating the home page through the UI dispatcher. The client table is shared by the accept,
 * receive and timer threads, and DisconnectSocket removes an entry and reports that device
 * offline.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Collections.Concurrent;
using NorriTia.Model;
using NorriTia.Common;
using NorriTia.Utils.Udp;

namespace NorriTia.Utils.Tcp
{
    public class TCPServerSocket
    {
        /// <summary>
        /// The listening socket. It is bound in Initialize, and after that only the accept thread
        /// uses it.
        /// </summary>
        private Socket socketwatch;
        /// <summary>
        /// The accept thread, every receive thread and the heartbeat timer all use this table,
        /// hence a concurrent dictionary. The key is the remote endpoint text in address:port form,
        /// the same string stored as SocketInfo.ID.
        /// </summary>
        private ConcurrentDictionary<string, SocketInfo> clientSockets;
        /// <summary>
        /// Called after every message that has both command and message fields, with the client ID
        /// and the decoded message JSON as text, or null when that message decodes to JSON null.
        /// </summary>
        private Action<string, string> _onReceiveMsgCall;
        private Timer _timer;
        /// <summary>
        /// Heartbeat period in milliseconds, so each connected client is pinged every 10 seconds.
        /// </summary>
        private const int HeartbeatInterval = 10000;


        public void Initialize(Action<string, string> receiveMsgCall)
        {
            _onReceiveMsgCall = receiveMsgCall;
            clientSockets = new ConcurrentDictionary<string, SocketInfo>();
            // A due time of 0 fires the first heartbeat at once on a thread-pool thread. The table
            // already exists by then, and the callback returns immediately while the table is
            // empty.
            _timer = new Timer(OnHeartbeat, null, 0, HeartbeatInterval);
            int attempt = 0;
            socketwatch = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // Tries TCP_PORT, then TCP_PORT+1, up to TCP_PORT+MAX_ATTEMPTS, which is
            // MAX_ATTEMPTS+1 ports in all. For example, with a base of 9000 and MAX_ATTEMPTS of 3,
            // it tries 9000 through 9003 and keeps the first one that binds.
            while (attempt <= TcpConst.MAX_ATTEMPTS)
            {
                try
                {
                    IPEndPoint endpoint = new IPEndPoint(IPAddress.Any, TcpConst.TCP_PORT + attempt);
                    socketwatch.Bind(endpoint);
                    // Allows up to 100 pending connections to queue before Accept takes them.
                    socketwatch.Listen(100);
                    // Records the port that was actually bound in the shared
                    // TcpConst.TCP_CURRENT_PORT, which may differ from TCP_PORT.
                    TcpConst.TCP_CURRENT_PORT = endpoint.Port;
                    Log.Info($"[Tcp Server] Successfully bound to port: {endpoint.Port}");
                    break;
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.AddressAlreadyInUse)
                {
                    Log.Info($"[Tcp Server] Port {TcpConst.TCP_PORT + attempt} is occupied, trying the next port...");
                    attempt++;
                }
                catch (SocketException ex)
                {
                    Log.Error("[Tcp Server] Unable to bind to port " + (TcpConst.TCP_PORT + attempt) + ": " + ex.Message);
                    _timer.Dispose();
                    return;
                }
            }

            // Reached only when every tried port was in use, because the loop otherwise leaves
            // through break or return. In that case attempt equals MAX_ATTEMPTS+1, and neither the
            // accept thread nor the UDP thread is started.
            if (attempt > TcpConst.MAX_ATTEMPTS)
            {
                Log.Warning("[Tcp Server] Reached maximum number of attempts, unable to bind to any port.");
                return;
            }
            //监听连接请求的线程
            Thread m_AcceptSocketThread = new Thread(OnClientConnected);
            // A background thread does not keep the process alive when the application exits.
            m_AcceptSocketThread.IsBackground = true;
            m_AcceptSocketThread.Name = "TCPServerOnClientConnected";
            m_AcceptSocketThread.Start();

            //启动UDP监听线程
            StartUdpListener();
        }

        /// <summary>
        /// 心跳检测定时触发方法
        /// </summary>
        /// <param name="state"></param>
        private void OnHeartbeat(object state)
        {
            // Returns early when there is no table or no client to ping.
            if (clientSockets == null || clientSockets.Count == 0)
            {
                return;
            }
            // Enumerating a ConcurrentDictionary does not throw when entries are removed during
            // the loop, so calling DisconnectSocket inside it is allowed.
            foreach (var pair in clientSockets)
            {
                Socket curSocket = pair.Value.ClientSocket;
                try
                {
                    // Connected reflects the last send or receive, so a dropped peer may still
                    // read as true. In that case the ping send throws, and the catch below
                    // disconnects the client the same way.
                    if (curSocket.Connected == true)
                    {
                        // Sends a framed Heartbeat command with the text ping. No reply is awaited
                        // here.
                        SendHandler(pair.Value.ID, pair.Value.ClientSocket, SigmaMsgUtil.MaskMsg(SigmaMsgCmd.Heartbeat, "ping"));
                    }
                    else
                    {
                        Log.Warning("[Tcp Server] [Heartbeat] The client has disconnected, clean up redundant data! id=" + pair.Value.ID + " serial=" + pair.Value.Serial);
                        DisconnectSocket(pair.Value.ID, curSocket);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("[Tcp Server] [Heartbeat] Client disconnected! id=" + pair.Value.ID + " serial=" + pair.Value.Serial + " error=" + ex.Message);
                    DisconnectSocket(pair.Value.ID, curSocket);
                }
            }
        }

        private void StartUdpListener()
        {
            // Runs UdpSender.StartService on its own named background thread, so Initialize
            // returns without waiting for that service.
            var receiveSocketThread = new Thread(() =>
            {
                UdpSender.StartService();
            })
            {
                Name = "UdpSender",
                IsBackground = true
            };
            receiveSocketThread.Start();
        }

        /// <summary>
        /// The accept loop runs on its own thread for the server's lifetime. Accept blocks until a
        /// device connects; the client is then registered, asked for its device info and handed to
        /// a new receive thread.
        /// </summary>
        private void OnClientConnected()
        {
            while (true)
            {
                Socket clientsocket = null;
                string id = null;
                try
                {
                    clientsocket = socketwatch.Accept();
                    IPAddress ip = (clientsocket.RemoteEndPoint as IPEndPoint).Address;
                    int port = (clientsocket.RemoteEndPoint as IPEndPoint).Port;
                    Log.Info(string.Format("[Tcp Server] Client successfully connected! ip={0} port={1}", ip, port));
                    //向连接列表添加新的连接
                    id = clientsocket.RemoteEndPoint.ToString();

                    // The ID is the remote address:port, so two connections from the same device
                    // get two separate entries.
                    SocketInfo socketInfo = new SocketInfo();
                    socketInfo.ID = id;
                    socketInfo.ClientSocket = clientsocket;
                    // A duplicate ID is neither added again nor sent an info request, but a
                    // receive thread still starts for the new socket.
                    if (clientSockets != null && !clientSockets.ContainsKey(id))
                    {
                        clientSockets.TryAdd(id, socketInfo);
                        // Requests the device's info right away. Its DeviceInfoReply sets the
                        // serial that every serial-based send and GetSerialByID rely on.
                        GetDeviceInfoMsg(id);
                    }

                    //开启一个新线程执行监听客户端正在发送的消息的方法,避免主线程被阻塞  
                    Thread thread = new Thread(OnReceiveMsg);
                    thread.IsBackground = true; //设置为后台运行
                    // Passes the SocketInfo as the thread argument, and OnReceiveMsg casts it
                    // back.
                    thread.Start(socketInfo);
                }
                catch (Exception e)
                {
                    // Only this client is dropped; the loop goes on accepting the others.
                    Log.Error("[Tcp Server] Failed to listen to client messages: " + e.Message);
                    // id stays null when the failure came before the endpoint was read, and then
                    // nothing was registered that would need removing.
                    if (id != null)
                    {
                        DisconnectSocket(id, clientsocket);
                    }
                }
            }
        }

        /// <summary>
        /// The per-client receive loop, run on its own thread. It ends after DisconnectSocket when
        /// the peer closes, the socket drops or a read throws, while a frame that fails to parse is
        /// only logged and the loop goes on.
        /// </summary>
        private void OnReceiveMsg(object info)
        {
            SocketInfo socketInfo = info as SocketInfo;
            Socket socket = socketInfo.ClientSocket;
            // Each client has its own buffer; bytes past a whole frame wait there for the rest of
            // the next one.
            byte[] receiveBuff = new byte[8192];
            // The number of bytes currently held in receiveBuff. It is passed by ref so
            // ReceiveFrame can keep the count across calls.
            int received = 0;
            if (socket == null || socket.Connected == false)
            {
                Log.Info(string.Format("[Tcp Server] Client {0} does not exist and will be removed.", socketInfo.ID));
                DisconnectSocket(socketInfo.ID, socket);
                return;
            }
            while (true)
            {
                try
                {
                    if (socket.Connected == false)
                    {
                        DisconnectSocket(socketInfo.ID, socket);
                        break;
                    }
                    // A null or empty frame is handled by the else branch below as the peer having
                    // closed the connection.
                    byte[] frame = SigmaMsgUtil.ReceiveFrame(socket, receiveBuff, ref received);
                    int length = frame == null ? 0 : frame.Length;
                    // receiveBuff.Length is always 8192 here, so only the frame length decides the
                    // branch.
                    if (length > 0 && receiveBuff.Length > 0)
                    {
                        try
                        {
                            JObject result = SigmaMsgUtil.ParseMsg(frame, length);
                            // An exception from parsing or from handling a reply is caught just
                            // below, so only this frame is lost and the connection stays open.
                            parseMsg(result, socketInfo);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("[Tcp Server] Parsing message failed! " + ex.Message);
                        }
                    }
                    else
                    {
                        //服务器得到的数据为空，说明客户端主动关闭了连接
                        DisconnectSocket(socketInfo.ID, socket);
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // Any socket-level error ends this client's loop and removes the client from
                    // the table.
                    Log.Error("[Tcp Server] Received message exception: " + ex.Message);
                    DisconnectSocket(socketInfo.ID, socket);
                    break;
                }
            }
        }

        /// <summary>
        /// 解析json
        /// </summary>
        /// <param name="result"></param>
        /// <param name="socketInfo"></param>
        private void parseMsg(JObject result, SocketInfo socketInfo)
        {
            // Expects an envelope with an integer command and a URL-encoded JSON message string.
            // An envelope without both keys is ignored, and the callback is not called.
            if (result == null)
            {
                Log.Warning("[Tcp Server] Message is empty.");
                return;
            }
            if (result.ContainsKey("command") && result.ContainsKey("message"))
            {
                // int.Parse throws on a non-numeric command. The exception reaches the inner catch
                // in OnReceiveMsg, and only this frame is dropped.
                int command = int.Parse(result["command"].ToString());
                string msg = result["message"].ToString();
                // The message arrives URL-encoded; for example, %7B%22data%22%3A%22success%22%7D
                // decodes to {"data":"success"} before it is parsed as JSON.
                msg = HttpUtility.UrlDecode(msg, Encoding.UTF8);
                // The cast throws unless the message is a JSON object or JSON null. JSON null
                // gives null, which each case below checks for.
                JObject msgJson = (JObject)JsonConvert.DeserializeObject(msg);
                switch (command)
                {
                    // Builds a new Device with the ready state text and ConnectMode 2, then copies
                    // each field present in the reply. Any field that is missing stays null.
                    case SigmaMsgCmd.DeviceInfoReply:
                        //接收来自客户端设备信息
                        Device device = new Device
                        {
                            State = LanguageUtil.GetLanguageStr("tcc.device.manager.message.ready"),
                            ConnectMode = 2
                        };
                        if (msgJson != null)
                        {
                            if (msgJson.ContainsKey("name") && msgJson["name"] != null)
                            {
                                device.Name = msgJson["name"].ToString();
                            }
                            if (msgJson.ContainsKey("serial") && msgJson["serial"] != null)
                            {
                                device.Serial = msgJson["serial"].ToString();
                            }
                            if (msgJson.ContainsKey("ip") && msgJson["ip"] != null)
                            {
                                device.IP = msgJson["ip"].ToString();
                            }
                            if (msgJson.ContainsKey("password") && msgJson["password"] != null)
                            {
                                device.Password = msgJson["password"].ToString();
                            }
                            if (msgJson.ContainsKey("mode") && msgJson["mode"] != null)
                            {
                                // A non-numeric mode is logged, and Mode keeps its default of 0.
                                try
                                {
                                    device.Mode = int.Parse(msgJson["mode"].ToString());
                                }
                                catch (Exception ex)
                                {
                                    Log.Error("[Tcp Server] Reading device mode failed! " + ex.Message);
                                }
                            }
                        }
                        // Storing the serial on the connection is what lets SendMsgBySerial and
                        // GetSerialByID find this client. A reply with no serial leaves the serial
                        // null.
                        socketInfo.Serial = device.Serial;
                        DeviceOnline(device);
                        break;
                    // A data value of success counts as success and any other data value counts as
                    // failure. A reply without a data field changes nothing on screen.
                    case SigmaMsgCmd.TCP_SetPasswordReply:
                        //设置密码
                        if (msgJson != null && msgJson.ContainsKey("data"))
                        {
                            if (msgJson["data"].ToString().Equals("success"))
                            {
                                //view
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    // UI objects may only be touched on the dispatcher thread, so
                                    // every home-page update is queued with BeginInvoke, and this
                                    // receive thread does not wait for it to run.
                                    MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                                    if (mainWindow.PHome != null)
                                    {
                                       
                                        // The serial is looked up again on the UI thread by
                                        // connection ID. If the client disconnected in the
                                        // meantime, its entry is gone and this returns null.
                                        string serial = GetSerialByID(socketInfo.ID);
                                        if (!string.IsNullOrEmpty(serial))
                                        {
                                            mainWindow.PHome.UpdateDeviceState(serial, mainWindow.PHome.GetLangText("tcc.set.pwd.step.send.success", serial));
                                            Log.Info("[SetPwd] [TCP] [" + serial + "] Execution succeeded.");
                                            //显示⭕标记
                                            mainWindow.PHome.UpdateSetPwdStateBySerial(serial, Visibility.Visible);

                                            // The success counter is raised and the staged
                                            // password is applied before UpdateSetPwdProgress runs
                                            // for this device.
                                            mainWindow.PHome.SetPwdSuccess++;
                                            mainWindow.PHome.GetDeviceBySerial(serial).UpdateToTempPassword();
                                            mainWindow.PHome.UpdateSetPwdProgress(mainWindow.PHome.GetDeviceBySerial(serial));

                                        }
                                        else
                                        {
                                            Log.Warning("[SetPwd] [TCP] [" + serial + "] Unable to obtain device serial number and update displayed data.");
                                        }
                                    }
                                 
                                }));
                            }
                            else
                            {
                                //view
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                                    if (mainWindow.PHome != null)
                                    {
                                        string serial = GetSerialByID(socketInfo.ID);
                                        //显示失败
                                        if (!string.IsNullOrEmpty(serial))
                                        {
                                            Log.Warning("[SetPwd] [TCP] [" + serial + "] Execution failed.");
                                            mainWindow.PHome.UpdateDeviceState(serial, mainWindow.PHome.GetLangText("tcc.set.pwd.step.send.failed", new object[0], serial));
                                            mainWindow.PHome.UpdateSetPwdStateBySerial(serial, Visibility.Hidden);
                                            // The failure path raises the failure count and hides
                                            // the mark. It does not call UpdateToTempPassword, so
                                            // the device keeps its old Password.
                                            mainWindow.PHome.SetPwdFailed++;

                                            mainWindow.PHome.UpdateSetPwdProgress(mainWindow.PHome.GetDeviceBySerial(serial));
                                        }
                                        else
                                        {
                                            Log.Warning("[SetPwd] [TCP] [" + serial + "] Unable to obtain device serial number and update displayed data.");
                                        } 
                                    }

                                }));

                            }
                        }
                        break;
                    // Any reply that carries a fileName clears FileTransferLock, whatever the
                    // upload result was.
                    case SigmaMsgCmd.TCP_UploadAndInstallApkReply:
                        //apk文件上传的回调函数
                        Console.WriteLine($"+++++++++++++apk 上传的回调+++++++++++++++++++ {msgJson}");
                        if (msgJson != null && msgJson.ContainsKey("fileName"))
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                                if (mainWindow.PHome != null)
                                {
                                    //解锁
                                    mainWindow.PHome.FileTransferLock = false;
                                }
                            }));
                        }
                        break;
                    // Records each APK's install outcome in ApkInstallStatus. Only names already
                    // in that table are updated, and names not in the table are ignored.
                    case SigmaMsgCmd.TCP_Install_Apk:
                        //apk文件安装的回调函数
                        Console.WriteLine($"+++++++++++++apk 安装的回调+++++++++++++++++++ {msgJson}");
                        if (msgJson != null && msgJson.ContainsKey("data"))
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                                if (mainWindow.PHome != null)
                                {
                                    try
                                    {
                                        //记录是否存在install失败的apk
                                        var installStatus = msgJson["data"].ToString();
                                        // On success the entry is keyed by the file name taken
                                        // from filePath, so a/b/app.apk gives app.apk. On failure,
                                        // fileName is used exactly as sent.
                                        if (installStatus.Equals("success") && msgJson.ContainsKey("filePath"))
                                        {
                                            //成功，成功会返回filePath 记录成功的apk
                                            var name = Path.GetFileName(msgJson["filePath"].ToString());
                                            if (mainWindow.PHome.ApkInstallStatus.ContainsKey(name))
                                            {
                                                mainWindow.PHome.ApkInstallStatus[name] = true;
                                            }
                                        }
                                        if (installStatus.Equals("failed") && msgJson.ContainsKey("fileName"))
                                        {
                                            //失败，失败会返回fileName 记录失败的apk
                                            var name = msgJson["fileName"].ToString();
                                            if (mainWindow.PHome.ApkInstallStatus.ContainsKey(name))
                                            {
                                                mainWindow.PHome.ApkInstallStatus[name] = false;
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // Errors are only logged, and ApkInstallLock is cleared
                                        // below either way.
                                        Log.Error("[Tcp Server] Callback error during installation of APK: " + e.Message);
                                    }
                                    //解锁
                                    mainWindow.PHome.ApkInstallLock = false;
                                }
                            }));
                        }
                        break;
                    default:
                        break;
                }
                // Runs for every command, including unknown ones that fall to default. The UI work
                // above has only been queued at this point, so the callback may see the message
                // before the home page updates.
                if (_onReceiveMsgCall != null)
                {
                    this._onReceiveMsgCall(socketInfo.ID, msgJson?.ToString());
                }
            }
        }

        /// <summary>
        /// 设备上线
        /// </summary>
        private void DeviceOnline(Device device)
        {
            Log.Info("[Tcp Server] The device is online. Serial: " + device.Serial);
            // Queued to the UI thread. The Device built on the receive thread is passed across as
            // it is.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                if (mainWindow.PHome != null)
                {
                    mainWindow.PHome.AddOrUpdateDeviceByTCP(device);
                }
            }));
        }

        /// <summary>
        /// 设备下线
        /// </summary>
        /// <param name="serial"></param>
        private void DeviceOffline(string serial)
        {
            // Runs on the UI thread. The serial may be null when the client disconnected before
            // sending its info.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                if (mainWindow.PHome != null)
                {
                    //将状态设置为未连接
                    mainWindow.PHome.RemoveDeviceState(serial);
                    Log.Info("[Tcp Server] The device is offline. Serial: " + serial);

                }
            }));


        }

        /// <summary>
        /// Closes a client socket and drops its table entry. A second call for the same ID finds no
        /// entry, so DeviceOffline runs at most once per entry.
        /// </summary>
        private void DisconnectSocket(string id, Socket socket)
        {
            if (socket != null)
            {
                // A reset or already closed socket is no longer connected, and Shutdown would throw.
                if (socket.Connected)
                {
                    socket.Shutdown(SocketShutdown.Both);
                }
                socket.Close();
                Log.Info(string.Format("[Tcp Server] Close the Client {0} Socket for the connection.", id));
            }
            if (clientSockets != null && clientSockets.ContainsKey(id))
            {
                SocketInfo socketInfo = null;
                // TryRemove decides races between the heartbeat, accept and receive threads: only
                // the caller that actually removes the entry gets socketInfo back and reports the
                // device offline.
                clientSockets.TryRemove(id, out socketInfo);
                if (socketInfo != null)
                {
                    DeviceOffline(socketInfo.Serial);
                }
                Log.Info(string.Format("[Tcp Server] Remove the stored Client {0} Socket object.", id));
            }
        }

        /// <summary>
        /// Returns the serial stored from DeviceInfoReply, or null for an unknown ID or for a
        /// client that has not replied yet.
        /// </summary>
        public string GetSerialByID(string id)
        {
            if (clientSockets.ContainsKey(id))
            {
                return clientSockets[id].Serial;
            }
            return null;
        }

        /// <summary>
        /// Sends the text as UTF-8 bytes without adding any framing. Unknown IDs and sockets that
        /// are not connected are skipped without an error.
        /// </summary>
        public void SendMsgByID(string id, string msg)
        {
            if (clientSockets.ContainsKey(id))
            {
                Socket curSocket = clientSockets[id].ClientSocket;
                if (curSocket.Connected)
                {
                    byte[] msgByte = Encoding.UTF8.GetBytes(msg);
                    SendHandler(id, curSocket, msgByte);
                }
            }
        }

        /// <summary>
        /// Used for messages that MaskMsg has already framed. It follows the same rules as the
        /// string overload.
        /// </summary>
        public void SendMsgByID(string id, byte[] msg)
        {
            if (clientSockets.ContainsKey(id))
            {
                Socket curSocket = clientSockets[id].ClientSocket;
                if (curSocket.Connected)
                {
                    Console.WriteLine($"SendMsgByID id={id} msg>>>> {msg.Length}");
                    //转发消息
                    SendHandler(id, curSocket, msg);
                }
            }
        }

        /// <summary>
        /// Sends to every entry without checking Connected. A send that throws for one client
        /// propagates out and stops the loop.
        /// </summary>
        public void SendMsgToAll(string msg)
        {
            foreach (var sktPair in clientSockets)
            {
                byte[] msgByte = Encoding.UTF8.GetBytes(msg);
                SendHandler(sktPair.Value.ID, sktPair.Value.ClientSocket, msgByte);
            }
        }

        /// <summary>
        /// Sends to the first connected client whose serial matches and returns true; a match that
        /// is not connected is passed over. Returns false when the serial is empty, no connected
        /// client matches or sending throws.
        /// </summary>
        public bool SendMsgBySerial(string serial, string msg)
        {
            try
            {
                Console.WriteLine("Send TCP string command: serial=" + serial + " msg=" + msg);
                Log.Info("Send TCP string command: serial=" + serial + " msg=" + msg);
                if (!string.IsNullOrEmpty(serial) && clientSockets != null && clientSockets.Count > 0)
                {
                    foreach (var sktPair in clientSockets)
                    {
                        if (sktPair.Value.Serial != null)
                        {
                            if (sktPair.Value.Serial.Equals(serial))
                            {
                                if (sktPair.Value.ClientSocket.Connected)
                                {
                                    byte[] msgByte = Encoding.UTF8.GetBytes(msg);
                                    SendHandler(sktPair.Value.ID, sktPair.Value.ClientSocket, msgByte);
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to send message according to serial: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Byte version of the same lookup. Calling Equals on the argument means entries with a
        /// null serial simply do not match.
        /// </summary>
        public bool SendMsgBySerial(string serial, byte[] msg)
        {
            try
            {
                Console.WriteLine($"Send TCP byte command: serial={serial} msgLen={msg.Length}");
                Log.Info($"Send TCP byte command: serial={serial} msgLen={msg.Length}");
                if (!string.IsNullOrEmpty(serial) && clientSockets != null && clientSockets.Count > 0)
                {
                    foreach (var sktPair in clientSockets)
                    {
                        if (serial.Equals(sktPair.Value.Serial))
                        {
                            if (sktPair.Value.ClientSocket.Connected)
                            {
                                SendHandler(sktPair.Value.ID, sktPair.Value.ClientSocket, msg);
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to send message according to serial: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Every outgoing message passes through here. Socket.Send throws SocketException on
        /// failure, and each caller either catches it or lets it propagate.
        /// </summary>
        private void SendHandler(string id, Socket socket, byte[] msg)
        {
            socket.Send(msg);
        }

        /// <summary>
        /// Requests device info with an empty body. The answer comes back as DeviceInfoReply and is
        /// handled in parseMsg.
        /// </summary>
        public void GetDeviceInfoMsg(string id)
        {
            this.SendMsgByID(id, SigmaMsgUtil.MaskMsg(SigmaMsgCmd.DeviceInfo, ""));
        }

        public void GetDeviceInfoMsgToOne(string ip)
        {
            foreach (var sktPair in clientSockets)
            {
                // Appending the colon means an address does not also match a longer address that
                // begins with the same characters.
                if (sktPair.Value.ID.StartsWith(ip + ":"))
                {
                    this.SendMsgByID(sktPair.Value.ID, SigmaMsgUtil.MaskMsg(SigmaMsgCmd.DeviceInfo, ""));
                }
            }

        }
        /// <summary>
        /// Asks every registered client for its device info again, which refreshes each one through
        /// DeviceInfoReply.
        /// </summary>
        public void GetDeviceInfoMsgToAll()
        {
            foreach (var sktPair in clientSockets)
            {
                this.SendMsgByID(sktPair.Value.ID, SigmaMsgUtil.MaskMsg(SigmaMsgCmd.DeviceInfo, ""));
            }
        }

        /// <summary>
        /// The payload is {"type":"password","data":password} inside a TCP_SetPassword frame. The
        /// return value only says whether the frame was sent; the result arrives later as
        /// TCP_SetPasswordReply.
        /// </summary>
        public bool SetPasswordMsg(string serial, string password)
        {
            JObject data = new JObject();
            data.Add("type", "password");
            data.Add("data", password);
            return this.SendMsgBySerial(serial, SigmaMsgUtil.MaskMsg(SigmaMsgCmd.TCP_SetPassword, data.ToString()));
        }

        /// <summary>
        /// Wraps the file name in a TCP_UploadAndInstallApk frame. The device answers with
        /// TCP_UploadAndInstallApkReply, which clears FileTransferLock.
        /// </summary>
        public bool InstallApkAndServiceMsg(string serial, string fileName)
        {
            JObject data = new JObject();
            data.Add("fileName", fileName);
            return this.SendMsgBySerial(serial, SigmaMsgUtil.MaskMsg(SigmaMsgCmd.TCP_UploadAndInstallApk, data.ToString()));
        }

        /// <summary>
        /// A per-connection record. ID is the remote endpoint text, Serial stays null until the
        /// device's info reply arrives, and ClientSocket is the socket returned by Accept.
        /// </summary>
        private class SocketInfo
        {
            public string ID { get; set; }
            public string Serial { get; set; }
            public Socket ClientSocket { get; set; }
        }
    }
}
