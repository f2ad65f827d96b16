using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;
using NorriTia.Utils;
using NorriTia.Utils.Tcp;
using Xunit;

namespace NorriTia.Tests
{
    /// <summary>
    /// The TCP server and the tablet-side client, on loopback. Sockets stay open until the test
    /// process ends: the server's disconnect path shows the device offline through WPF.
    /// </summary>
    public class NetworkTests
    {
        private static readonly List<object> KeepOpen = new List<object>();

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static JObject Decode(JObject frame)
        {
            return JObject.Parse(HttpUtility.UrlDecode((string)frame["message"], Encoding.UTF8));
        }

        private static JObject ReceiveFrame(Socket socket, byte[] buffer, ref int held)
        {
            socket.ReceiveTimeout = 10000;
            byte[] frame = SigmaMsgUtil.ReceiveFrame(socket, buffer, ref held);
            return SigmaMsgUtil.ParseMsg(frame, frame.Length);
        }

        /// <summary>
        /// Connects the tablet-side client to a listener on loopback and reads its device message.
        /// </summary>
        private static Socket ConnectTablet(byte[] buffer, ref int held)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            TcpConst.TCP_PORT = ((IPEndPoint)listener.LocalEndpoint).Port;

            new FileSocketClient().Initialize();
            Socket tablet = listener.AcceptSocket();
            KeepOpen.Add(listener);
            KeepOpen.Add(tablet);

            JObject info = ReceiveFrame(tablet, buffer, ref held);
            Assert.Equal(SigmaMsgCmd.DeviceInfoReply, (int)info["command"]);
            Assert.Equal("1112223333", (string)Decode(info)["serial"]);
            return tablet;
        }

        [Fact]
        public void ServerAsksAConnectedClientForItsDeviceInfo()
        {
            TcpConst.TCP_PORT = FreePort();
            TCPServerSocket server = new TCPServerSocket();
            server.Initialize(null);
            Assert.Equal(TcpConst.TCP_PORT, TcpConst.TCP_CURRENT_PORT);

            BlockingCollection<byte[]> received = new BlockingCollection<byte[]>();
            TCPClientSocket client = new TCPClientSocket();
            client.Initialize("127.0.0.1", TcpConst.TCP_CURRENT_PORT, (buffer, length) =>
            {
                byte[] copy = new byte[length];
                Array.Copy(buffer, copy, length);
                received.Add(copy);
            });
            KeepOpen.Add(server);
            KeepOpen.Add(client);

            Assert.True(received.TryTake(out byte[] frame, 10000));
            Assert.Equal(SigmaMsgCmd.DeviceInfo, (int)SigmaMsgUtil.ParseMsg(frame, frame.Length)["command"]);
        }

        [Fact]
        public void ServerBindsTheNextPortWhenItsPortIsTaken()
        {
            int port = FreePort();
            TcpListener taken = new TcpListener(IPAddress.Any, port);
            taken.Start();
            KeepOpen.Add(taken);
            TcpConst.TCP_PORT = port;

            TCPServerSocket server = new TCPServerSocket();
            server.Initialize(null);
            KeepOpen.Add(server);

            Assert.Equal(port + 1, TcpConst.TCP_CURRENT_PORT);
        }

        [Fact]
        public void TabletClientSendsItsDeviceAndAnswersSetPassword()
        {
            byte[] buffer = new byte[8192];
            int held = 0;
            Socket tablet = ConnectTablet(buffer, ref held);

            // Two requests in one read, then one split over two reads: each is answered once.
            byte[] setPassword = SigmaMsgUtil.MaskMsg(SigmaMsgCmd.TCP_SetPassword, "{\"type\":\"password\",\"data\":\"pw\"}");
            tablet.Send(setPassword.Concat(setPassword).ToArray());
            tablet.Send(setPassword, 0, 10, SocketFlags.None);
            Thread.Sleep(300);
            tablet.Send(setPassword, 10, setPassword.Length - 10, SocketFlags.None);
            for (int i = 0; i < 3; i++)
            {
                JObject reply = ReceiveFrame(tablet, buffer, ref held);
                Assert.Equal(SigmaMsgCmd.TCP_SetPasswordReply, (int)reply["command"]);
                Assert.Equal("success", (string)Decode(reply)["data"]);
            }
        }

        [Fact]
        public void TabletClientSavesEachTransferAfreshAndClosesWithTheServer()
        {
            // The folder the client saves into; under Mono a folder of that name in the working
            // directory.
            string saveDir = Path.GetFullPath("C:\\Users\\user\\Desktop\\test\\");
            string saved = Path.Combine(saveDir, "a.apk");
            bool made = !Directory.Exists(saveDir);
            Directory.CreateDirectory(saveDir);
            try
            {
                byte[] buffer = new byte[8192];
                int held = 0;
                Socket tablet = ConnectTablet(buffer, ref held);

                // Two chunks of a.apk, then a.apk sent again as one chunk.
                foreach (var chunk in new[] { new { Offset = 0, Data = "ab", File = "ab" }, new { Offset = 2, Data = "cd", File = "abcd" }, new { Offset = 0, Data = "xy", File = "xy" } })
                {
                    byte[] data = Encoding.ASCII.GetBytes(chunk.Data);
                    JObject message = new JObject { { "fileName", "a.apk" }, { "offset", chunk.Offset }, { "count", data.Length }, { "fileData", data } };
                    tablet.Send(SigmaMsgUtil.MaskMsg(SigmaMsgCmd.TCP_UploadAndInstallApk, message.ToString()));

                    Assert.Equal(SigmaMsgCmd.TCP_UploadAndInstallApkReply, (int)ReceiveFrame(tablet, buffer, ref held)["command"]);
                    Assert.Equal(chunk.File, File.ReadAllText(saved));
                }

                tablet.Shutdown(SocketShutdown.Send);
                Assert.Equal(0, tablet.Receive(new byte[16]));
            }
            finally
            {
                File.Delete(saved);
                if (made)
                {
                    Directory.Delete(saveDir);
                }
            }
        }

        [Fact]
        public void HttpGetOfARefusedAddressGivesNull()
        {
            Assert.Null(HttpHelper.HttpGet("http://127.0.0.1:" + FreePort() + "/"));
        }
    }
}
