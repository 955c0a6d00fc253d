/*
 * Adapts a TElSocket to the socket operations that the forwarding subsystem handler base calls;
 * disconnect, readiness, connection state, write and read all act on the shared FSocket field. The
 * server handler receives its socket through the Socket property and does nothing on connect. The
 * builtin client handler creates its own socket in Initialize, connects it to Host and Port in
 * SocketConnect and frees it in NFinalize. Each class has a nested MetaClass singleton whose
 * factory methods construct that exact class.
 */
using SBSocket;
using SBSSHHandlers;
using SBSSHCommon;

namespace SBSSHForwardingHandlers
{
    /// <summary>
    /// Implements the basic functionality required to handle port forwarding requests on both server and client.
    /// </summary>
    public class TElTCPForwardingSSHSubsystemHandler : TElCustomSocketForwardingSSHSubsystemHandler
    {
        protected internal TElSocket FSocket;

        /// <summary>
        /// Errors from closing go to the default exception handler and are rethrown only when it
        /// returns true; otherwise they are swallowed.
        /// </summary>
        protected internal override void SocketDisconnect()
        {
            try
            {
                FSocket.Close(true);
            }
            catch (System.Exception e)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reports whether the socket can receive data within the given timeout.
        /// </summary>
        protected internal override bool SocketReadable(int Timeout)
        {
            int actualTimeout = Timeout;
            bool result = FSocket.CanReceive(actualTimeout);
            return result;
        }

        protected internal override bool SocketConnected()
        {
            bool result = FSocket.State == TSBSocketConnectionState.sckConnected;
            return result;
        }

        /// <summary>
        /// Sends until all Size bytes are written, moving forward by the count each Send reports
        /// and using the handler's Timeout on each call. For Size 10, a send of 6 leaves 4 bytes at
        /// Offset+6, and a further send of 4 ends the loop. A send of 0 stops the loop so it cannot
        /// spin, and this method then leaves the rest unsent without raising an error.
        /// </summary>
        protected internal override void SocketWrite(byte[] Buffer, int Offset, int Size)
        {
            int sent = 0;
            int sizeLeft = Size;
            byte[] localBuffer = Buffer;
            int localOffset = Offset;
            while (sizeLeft > 0)
            {
                FSocket.Send(localBuffer, localOffset, sizeLeft, this.Timeout, ref sent);
                localOffset += sent;
                sizeLeft -= sent;
                if (sent == 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Reads at most Size bytes into Buffer, which is passed by reference to Receive, and
        /// returns the count that Receive reports.
        /// </summary>
        protected internal override int SocketRead(ref byte[] Buffer, int Size)
        {
            int actualTimeout = this.Timeout;
            int read = 0;
            FSocket.Receive(ref Buffer, Size, actualTimeout, ref read);
            int result = read;
            return result;
        }

        public override TElCustomSSHSubsystemHandler.MetaClass GetMetaClass()
        {
            return TElTCPForwardingSSHSubsystemHandler.MetaClass.Instance;
        }

        public TElTCPForwardingSSHSubsystemHandler(TElSSHTunnelConnection Connection, bool Delayed) : base(Connection, Delayed)
        {
        }

        public TElTCPForwardingSSHSubsystemHandler()
        {
        }

        public class MetaClass : TElCustomSocketForwardingSSHSubsystemHandler.MetaClass
        {
            public static readonly TElTCPForwardingSSHSubsystemHandler.MetaClass Instance;

            protected internal MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new TElTCPForwardingSSHSubsystemHandler.MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TElTCPForwardingSSHSubsystemHandler);
            }

            public override object @new(TElSSHTunnelConnection Connection, bool Delayed)
            {
                return new TElTCPForwardingSSHSubsystemHandler(Connection, Delayed);
            }

            public override object @new()
            {
                return new TElTCPForwardingSSHSubsystemHandler();
            }
        }
    }

    public class TElServerTCPForwardingSSHSubsystemHandler : TElTCPForwardingSSHSubsystemHandler
    {
        /// <summary>
        /// This class never creates a socket, so the one assigned here is the socket every
        /// inherited operation uses.
        /// </summary>
        public TElSocket Socket
        {
            get { return FSocket; }
            set { FSocket = value; }
        }

        /// <summary>
        /// Does nothing: no connection is opened for the assigned socket.
        /// </summary>
        protected internal override void SocketConnect()
        {
        }

        public override TElCustomSSHSubsystemHandler.MetaClass GetMetaClass()
        {
            return TElServerTCPForwardingSSHSubsystemHandler.MetaClass.Instance;
        }

        public TElServerTCPForwardingSSHSubsystemHandler(TElSSHTunnelConnection Connection, bool Delayed) : base(Connection, Delayed)
        {
        }

        public TElServerTCPForwardingSSHSubsystemHandler()
        {
        }

        /// <summary>
        /// Redeclares MetaClass with its own Instance, so GetMetaClass and the factory methods
        /// yield the server type rather than the base type.
        /// </summary>
        public new class MetaClass : TElTCPForwardingSSHSubsystemHandler.MetaClass
        {
            public static new readonly TElServerTCPForwardingSSHSubsystemHandler.MetaClass Instance;

            protected internal MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new TElServerTCPForwardingSSHSubsystemHandler.MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TElServerTCPForwardingSSHSubsystemHandler);
            }

            public override object @new(TElSSHTunnelConnection Connection, bool Delayed)
            {
                return new TElServerTCPForwardingSSHSubsystemHandler(Connection, Delayed);
            }

            public override object @new()
            {
                return new TElServerTCPForwardingSSHSubsystemHandler();
            }
        }
    }

    public class TElBuiltinClientTCPForwardingSSHSubsystemHandler : TElBuiltinTCPForwardingSSHSubsystemHandler
    {
        internal TElSocket FClientSocket;

        /// <summary>
        /// Points the owned socket at the handler's Host and Port, then connects it, passing 0 to
        /// Connect.
        /// </summary>
        protected internal override void SocketConnect()
        {
            FClientSocket.Address = this.Host;
            FClientSocket.Port = this.Port;
            FClientSocket.Connect(0);
        }

        /// <summary>
        /// Base initialization runs first. The new socket is then also stored in FSocket so the
        /// inherited read, write and state methods operate on it.
        /// </summary>
        protected internal override void Initialize()
        {
            base.Initialize();
            FClientSocket = new TElSocket();
            FSocket = FClientSocket;
        }

        /// <summary>
        /// Frees the owned socket and also clears FSocket, so the shared field does not keep
        /// pointing at the freed object.
        /// </summary>
        protected internal override void NFinalize()
        {
            object clientSocket = FClientSocket;
            SBUtils.__Global.FreeAndNil(ref clientSocket);
            FClientSocket = (TElSocket)clientSocket;
            FSocket = null;
        }

        public override TElCustomSSHSubsystemHandler.MetaClass GetMetaClass()
        {
            return TElBuiltinClientTCPForwardingSSHSubsystemHandler.MetaClass.Instance;
        }

        public TElBuiltinClientTCPForwardingSSHSubsystemHandler(TElSSHTunnelConnection Connection, bool Delayed) : base(Connection, Delayed)
        {
        }

        public TElBuiltinClientTCPForwardingSSHSubsystemHandler()
        {
        }

        public new class MetaClass : TElBuiltinTCPForwardingSSHSubsystemHandler.MetaClass
        {
            public static new readonly TElBuiltinClientTCPForwardingSSHSubsystemHandler.MetaClass Instance;

            protected internal MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new TElBuiltinClientTCPForwardingSSHSubsystemHandler.MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TElBuiltinClientTCPForwardingSSHSubsystemHandler);
            }

            public override object @new(TElSSHTunnelConnection Connection, bool Delayed)
            {
                return new TElBuiltinClientTCPForwardingSSHSubsystemHandler(Connection, Delayed);
            }

            public override object @new()
            {
                return new TElBuiltinClientTCPForwardingSSHSubsystemHandler();
            }
        }
    }
}
