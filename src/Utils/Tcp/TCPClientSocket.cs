/*
 * Connects a TCP client to a given address and port and passes each received block of bytes to a
 * callback on a background thread. Initialize stores the callback, connects, and starts the
 * receive loop only if the connection succeeds; a failed connect closes the socket and rethrows.
 * No framing is done here, so one message may arrive in several callbacks, or several messages in
 * one.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NorriTia.Utils.Tcp
{
    public class TCPClientSocket
    {
        private System.Net.Sockets.Socket _clientSocket = null;
        private byte[] _buffer = null;
        /// <summary>
        /// Called with the shared buffer and the byte count. The next Receive overwrites the
        /// buffer, so the callback must copy anything it keeps before it returns.
        /// </summary>
        private Action<byte[], int> _onReceiveMsgCall;
        public void Initialize(String IP, int port, Action<byte[], int> receiveMsgCall)
        {
            _onReceiveMsgCall = receiveMsgCall;
            _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Reads at most 1024 bytes at a time, so a longer message reaches the callback in
            // pieces.
            _buffer = new byte[1024];
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(IP), port);
            try
            {
                _clientSocket.Connect(endPoint);
                Console.WriteLine($"[TCPClientSocket] 客户端：{_clientSocket.LocalEndPoint.ToString()}，连接服务器成功!");
            }
            catch (Exception exp)
            {
                Console.WriteLine($"[TCPClientSocket] 连接服务器失败:\n" + exp.Message);
                _clientSocket.Close();
                throw exp;
            }
            var receiveThread = new Thread(OnReceiveMsg)
            {
                IsBackground = true
            };
            receiveThread.Start();
        }

        private void OnReceiveMsg()
        {
            try
            {
                while (true)
                {
                    int result = this._clientSocket.Receive(this._buffer);
                    // Zero bytes means the peer closed the connection, which ends the loop and closes
                    // the socket.
                    if (result <= 0)
                    {
                        break;
                    }
                    if (this._buffer.Length != 0 && _onReceiveMsgCall != null)
                    {
                        // Runs on the receive thread; an exception from the callback reaches the
                        // catch below and ends receiving.
                        _onReceiveMsgCall(_buffer, result);
                    }
                }
                this._clientSocket.Close();
            }
            catch (Exception exp)
            {
                Console.WriteLine($"[TCPClientSocket] 接收消息异常: " + exp.Message);
                // A reset socket is no longer connected, and Shutdown would throw. The exception is not
                // rethrown: on this background thread it would end the whole process.
                if (this._clientSocket.Connected)
                {
                    this._clientSocket.Shutdown(SocketShutdown.Both);
                }
                this._clientSocket.Dispose();
            }
        }

        /// <summary>
        /// Drops the message with no error when the socket is missing or not connected.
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
