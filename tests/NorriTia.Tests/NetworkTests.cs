using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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

        private static JObject ReceiveFrame(Socket socket)
        {
            byte[] buffer = new byte[8192];
            socket.ReceiveTimeout = 10000;
            int length = socket.Receive(buffer);
            return SigmaMsgUtil.ParseMsg(buffer, length);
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
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            TcpConst.TCP_PORT = ((IPEndPoint)listener.LocalEndpoint).Port;

            new FileSocketClient().Initialize();
            Socket tablet = listener.AcceptSocket();
            KeepOpen.Add(listener);
            KeepOpen.Add(tablet);

            JObject info = ReceiveFrame(tablet);
            Assert.Equal(SigmaMsgCmd.DeviceInfoReply, (int)info["command"]);
            Assert.Equal("1112223333", (string)Decode(info)["serial"]);

            tablet.Send(SigmaMsgUtil.MaskMsg(SigmaMsgCmd.TCP_SetPassword, "{\"type\":\"password\",\"data\":\"pw\"}"));
            JObject reply = ReceiveFrame(tablet);
            Assert.Equal(SigmaMsgCmd.TCP_SetPasswordReply, (int)reply["command"]);
            Assert.Equal("success", (string)Decode(reply)["data"]);
        }

        [Fact]
        public void HttpGetOfARefusedAddressGivesNull()
        {
            Assert.Null(HttpHelper.HttpGet("http://127.0.0.1:" + FreePort() + "/"));
        }
    }
}
