using System.IO;

namespace NorriTia.Utils
{
    /// <summary>
    /// Big-endian (network order) integers of the message frame.
    /// </summary>
    class ByteHelper
    {
        public static int ReadIntFromStream(byte[] buff)
        {
            return (buff[0] << 24) | (buff[1] << 16) | (buff[2] << 8) | buff[3];
        }

        public static short ReadShortFromStream(byte[] buff)
        {
            return (short)((buff[0] << 8) | buff[1]);
        }

        public static void WriteIntToStream(Stream stream, int value)
        {
            stream.WriteByte((byte)(value >> 24));
            stream.WriteByte((byte)(value >> 16));
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        public static void WriteShortToStream(Stream stream, short value)
        {
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }
    }
}
