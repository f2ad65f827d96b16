using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Web;
using NorriTia.Common;
using NorriTia.Model.Socket;

namespace NorriTia.Utils
{
  class SigmaMsgUtil
  {
    /// <summary>
    /// Frame layout: magic 4, version 2, reserved 2 and total 4, a 12-byte header. After it come
    /// cmd 4, offset 4, length 4 and then the data; total counts everything after the header.
    /// "command" is added only when the whole frame fits in receiveLen. "message" stays
    /// URL-encoded, because it is not decoded here.
    /// </summary>
    public static JObject ParseMsg(byte[] _buffer, int receiveLen)
    {
      JObject jObject = new JObject();
      if (receiveLen > 0 && _buffer.Length > 0)
      {
        int offset = 0;
        byte[] buff = new byte[4];

        //  magic
        Array.Copy(_buffer, offset, buff, 0, buff.Length);
        int magic = ByteHelper.ReadIntFromStream(buff);
        if (magic != CustomMessageHeader.SYS_MAGIC)
        {
          Log.Error("[ParseMsg] Invalid message: magic.");
          return jObject;
        }
        offset += buff.Length;

        // version
        buff = new byte[2];
        Array.Copy(_buffer, offset, buff, 0, buff.Length);
        short version = ByteHelper.ReadShortFromStream(buff);
        offset += buff.Length;

        // reserved
        buff = new byte[2];
        Array.Copy(_buffer, offset, buff, 0, buff.Length);
        short reserved = ByteHelper.ReadShortFromStream(buff);
        offset += buff.Length;

        // total
        buff = new byte[4];
        Array.Copy(_buffer, offset, buff, 0, buff.Length);
        int total = ByteHelper.ReadIntFromStream(buff);
        // The whole frame must lie within what was received; bytes past receiveLen are left over
        // from an earlier message.
        if (total > 0 && 12 + total <= receiveLen)
        {
          try
          {
            offset += buff.Length;

            // cmd
            buff = new byte[4];
            Array.Copy(_buffer, offset, buff, 0, buff.Length);
            int cmd = ByteHelper.ReadIntFromStream(buff);
            jObject.Add("command", cmd);
            offset += buff.Length;

            // offset
            buff = new byte[4];
            Array.Copy(_buffer, offset, buff, 0, buff.Length);
            int offsetTemp = ByteHelper.ReadIntFromStream(buff);
            offset += buff.Length;

            // length
            buff = new byte[4];
            Array.Copy(_buffer, offset, buff, 0, buff.Length);
            int length = ByteHelper.ReadIntFromStream(buff);
            offset += buff.Length;

            // data
            buff = new byte[total - 4 - 4 - 4];
            Array.Copy(_buffer, offset, buff, 0, buff.Length);
            string msg = Encoding.UTF8.GetString(buff);
            jObject.Add("message", msg);
          }
          catch (Exception err)
          {
            Log.Error("[ParseMsg] The message format is incorrect." + err.ToString());
          }
        }
      }
      else
      {
        Log.Warning("[ParseMsg] The message is empty.");
      }
      return jObject;
    }

    public static byte[] MaskMsg(int command, string msg)
    {
      // The header counts the bytes of the URL-encoded text. For example, "hi" is 2 bytes, total
      // is 14 and the frame is 26 bytes.
      string encoded = HttpUtility.UrlEncode(msg, Encoding.UTF8);
      byte[] msgByte = Encoding.GetEncoding("UTF-8").GetBytes(encoded);

      CustomMessageHeader header = new CustomMessageHeader();
      header.length = msgByte.Length;

      MemoryStream memoryStream;
      using (memoryStream = new MemoryStream())
      {
        // header
        ByteHelper.WriteIntToStream(memoryStream, header.magic);
        ByteHelper.WriteShortToStream(memoryStream, header.version);
        ByteHelper.WriteShortToStream(memoryStream, header.reserved);
        ByteHelper.WriteIntToStream(memoryStream, 12 + header.length);

        // body
        ByteHelper.WriteIntToStream(memoryStream, command);
        ByteHelper.WriteIntToStream(memoryStream, 0);
        ByteHelper.WriteIntToStream(memoryStream, msgByte.Length);
        // msg
        memoryStream.Write(msgByte, 0, msgByte.Length);
      }

      // MemoryStream.ToArray still works after the stream is disposed.
      return memoryStream.ToArray();
    }

    /// <summary>
    /// Reads from socket until buffer holds one whole frame (the 12-byte header and the total it
    /// declares) and returns that frame. Bytes after it stay at the front of buffer, counted by
    /// received, for the next call. A header that declares more than buffer can hold hands on all
    /// that is held, for ParseMsg to reject. Null once the peer has closed the connection.
    /// </summary>
    public static byte[] ReceiveFrame(Socket socket, byte[] buffer, ref int received)
    {
      int frameLength;
      // received never exceeds buffer.Length. A complete frame is always found before the buffer
      // fills, because FrameLength caps total at buffer.Length - 12.
      while ((frameLength = FrameLength(buffer, received)) == 0)
      {
        int length = socket.Receive(buffer, received, buffer.Length - received, SocketFlags.None);
        if (length <= 0)
        {
          return null;
        }
        received += length;
      }
      byte[] frame = new byte[frameLength];
      Array.Copy(buffer, frame, frameLength);
      received -= frameLength;
      // Leftover bytes move to the front: with 40 held and a 26-byte frame, 14 remain at index 0.
      Array.Copy(buffer, frameLength, buffer, 0, received);
      return frame;
    }

    private static int FrameLength(byte[] buffer, int received)
    {
      if (received < 12)
      {
        return 0;
      }
      byte[] buff = new byte[4];
      Array.Copy(buffer, 8, buff, 0, buff.Length);
      int total = ByteHelper.ReadIntFromStream(buff);
      // An impossible total hands back everything held, so the wait ends, received drops to 0, and
      // ParseMsg rejects the bytes.
      if (total < 0 || total > buffer.Length - 12)
      {
        return received;
      }
      return 12 + total <= received ? 12 + total : 0;
    }

  }
}
