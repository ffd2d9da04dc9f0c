using System.Net.Sockets;

namespace RALNOLIO.Multitouch.Client
{
    /// <summary>
    /// Receive state handed to BeginReceive: the socket read from and the buffer read into.
    /// </summary>
    class StateObject
    {
        internal Socket workSocket;
        internal byte[] buffer = new byte[1024];
    }
}
