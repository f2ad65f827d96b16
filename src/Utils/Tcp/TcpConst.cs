/*
 * Mutable static TCP settings; TCP_CURRENT_PORT starts equal to TCP_PORT when the class
 * initializes.
 */
namespace NorriTia.Utils.Tcp
{
    class TcpConst
    {
        public TcpConst()
        {

        }
        public static int TCP_PORT = 13013;
        public static int TCP_CURRENT_PORT = TCP_PORT;

        public static int MAX_ATTEMPTS = 100;
    }
}
