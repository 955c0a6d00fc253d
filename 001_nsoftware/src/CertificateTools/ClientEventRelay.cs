using System;
using System.Net.Sockets;

namespace CertificateTools 
{
    /// <summary>
    /// Relays every TCP event it receives to one TcpTransport on the calling thread and keeps no
    /// state of its own.
    /// </summary>
    internal class ClientEventRelay:TcpClientControl
    {
        private TcpTransport transport;

        public ClientEventRelay(object parent, object onWorkerThread, TcpTransport handle):
            base(parent, onWorkerThread)
        {
            transport = handle;
        }
        //called when a new connection had been accepted
        //<param name="newConnId">[out] new connection id</param>
        //<param name="address">[out] address</param>
        public override void FireConnected(int newConnId, string address)
        {
            transport.NotifyConnected(newConnId, address);
        }
        //called to report connection status information
        //<param name="connectionId">[out] connection Id</param>
        //<param name="statusCode">[out] status code</param>
        //<param name="description">[out] description</param>
        public override void FireConnectionStatus(string connectionId, int statusCode, string description, string remoteHost)
        {
            // remoteHost is not forwarded; the transport gets only the id, code and description.
            transport.NotifyConnectionStatus(connectionId, statusCode, description);
        }
        public override void FireDataIn(byte[] dataIn, bool finalDataChunk)
        {
            transport.NotifyData(dataIn, finalDataChunk);
            return;
        }
        public override void FireDisconnected(int connStatus, string description)
        {
            transport.NotifyDisconnected(connStatus, description);
        }
        //called when error occurs on a specified server connection
        //<param name="connId">[out] connection id</param>
        //<param name="errormsg">[out] error message</param>
        public override void FireError(int connId, string errormsg)
        {
            transport.NotifyError(connId, errormsg);
        }
        public override void FireReadyToSend() {
            transport.NotifyReset();
        }
        public override void FireSSLStatus(string e) {
            transport.NotifySslStatus(e);
        }
        public override void FireSSLServerAuthentication(byte[] e, String o, String @as, String by, bool[] ce) {
            // The bool array is passed by reference, so any element the transport sets is visible
            // to the caller.
            transport.NotifySslServerAuthentication(e, o, @as, by, ce);
        }
    }
}
