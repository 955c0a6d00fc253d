/*
 * Adds nothing to SocketServer; the constructor only forwards both arguments.
 */
namespace CertificateTools
{
    internal class RemoteSession:SocketServer
    {
        public RemoteSession(object parent, object onWorkerThread)
            :base(parent,onWorkerThread){}
    }
}
