/*
 * Announces this machine on the local network by broadcasting a UDP message once per second from
 * each IPv4 address of the host. StartService resolves the host's own addresses and starts one
 * background task for each IPv4 address. Each task binds that address on UdpConst.UDP_PORT, builds
 * a PC-info frame that carries TcpConst.TCP_CURRENT_PORT, and repeats the send until a send fails.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using NorriTia.Common;
using NorriTia.Model.Socket;
using NorriTia.Utils.Tcp;

namespace NorriTia.Utils.Udp
{
    public class UdpSender
    {
        public static void StartService()
        {
            try
            {
                IPHostEntry IpEntry = Dns.GetHostEntry(Dns.GetHostName());
                if (IpEntry.AddressList.Length != 0)
                {
                    foreach (IPAddress ip in IpEntry.AddressList)
                    {
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            Log.Info($"[Udp Sender] Available IP address: {ip}.");
                            SendMsg(ip);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Log.Error($"[Udp Sender] Failed to start Udp Sender.", exp);
            }
        }

        private static void SendMsg(IPAddress ip)
        {
            var cts = new CancellationTokenSource();
            Task.Factory.StartNew(() =>
            {
                // Binding fails if the port is already taken on that address; the task then faults
                // and the continuation below logs the cause.
                UdpClient client = new UdpClient(new IPEndPoint(ip, UdpConst.UDP_PORT));
                client.EnableBroadcast = true;
                client.Client.ReceiveTimeout = 200;

                IPEndPoint remotePoint = new IPEndPoint(IPAddress.Broadcast, UdpConst.UDP_PORT);
                JObject jObject = new JObject();
                jObject.Add("from", "TC Connect");
                jObject.Add("port", TcpConst.TCP_CURRENT_PORT);
                Log.Info($"[Udp Sender] {ip} Send Message: {jObject}");
                // Built once before the loop, so a running task does not pick up a later change to
                // TCP_CURRENT_PORT.
                byte[] buffer = SigmaMsgUtil.MaskMsg(CustomMessageHeader.SYS_COMMAND_REQUEST_PC_INFO, jObject.ToString());
                // The token source is local to this method and is never cancelled here, so the
                // loop ends at the first send error.
                while (!cts.IsCancellationRequested)
                {
                    try
                    {
                        client.Send(buffer, buffer.Length, remotePoint);
                        Thread.Sleep(1000);
                    }
                    catch (Exception exp)
                    {
                        Log.Error($"[Udp Sender] Send Message Failed.", exp);
                        break;
                    }
                }
                client.Close();
            }, cts.Token).ContinueWith(task => Log.Error($"[Udp Sender] {ip} Failed to start sending.", task.Exception.InnerException),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
