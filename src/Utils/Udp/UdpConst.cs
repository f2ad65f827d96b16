/*
 * UDP port that UdpSender both binds to locally and broadcasts to.
 */
namespace NorriTia.Utils.Udp
{
    class UdpConst
    {
        public UdpConst()
        {

        }

        public static int UDP_PORT = 13012;
    }
}
