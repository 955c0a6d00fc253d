/*
 * A TcpClientControl that also implements ISslEventListener and keeps product name and build
 * number strings. One constructor forwards an already bound socket to the base.
 */
using System.Net.Sockets;

namespace CertificateTools
{
    internal class TcpSocketSession:TcpClientControl, ISslEventListener
    {
        public TcpSocketSession(object parent, object onWorkerThread):
            base(parent, onWorkerThread) {}

        public TcpSocketSession(object parent, Socket boundSocket, object onWorkerThread):
            base(parent, boundSocket, onWorkerThread) {}

        private string productName, buildNumber;
        public void SetProductName(string value) { productName = value; }
        public void SetBuildNumber(string value) { buildNumber = value; }
  
    }
}
