/*
 * Manages WebSocket connections built from incoming sockets, keeping shared settings such as frame
 * size, buffering, close waiting, deflate and log level. Settings are read and written by name
 * through q. Each operation looks up its hCG connection by id with GetConnection and passes the
 * call on to it. Events go to the container only when it is an hMh; otherwise they are dropped.
 * Log calls pass through E, which filters them by logLevel.
 */
using System;
using System.Threading.Tasks;
namespace ipw240p
{
    internal class WebSocket : kh
    {
		#region Public Interface
		/// <summary>
		/// -1 and "" mean no close code or description is pending. fT passes them to one close and
		/// then resets them, so a value set here applies only to the next disconnect.
		/// </summary>
		private int disconnectStatusCode = -1;
		private string disconnectStatusDescription = "";
		/// <summary>
		/// 131072 bytes is 128 KiB.
		/// </summary>
		private int maxFrameSize = 131072;
		private bool bufferMessage = false;
		private bool waitForCloseResponse = true;
		private bool enablePermessageDeflate = true;
		private int logLevel = 1;
		/// <summary>
		/// Stays null unless the container is an hMh. Every event method below checks it and does
		/// nothing when it is null.
		/// </summary>
		private hMh listener = null;
		
		// constructors
		public WebSocket(object container, object val) : base(container, val)
		{
            // The listener is captured before the base setup calls and Initialize run.
            if (container is hMh) {
                listener = (hMh)container;
            }

            this.Lu(60);
			this.l(false);
			this.Initialize();
		}

		public override void K(string s)
		{
			base.K(s);
			// After the base handles s, the flag is recomputed by comparing TK() with a fixed
			// string.
			l(huu.qm(this.TK(), "GardeLia"));
		}
		public void c(string connectionId, string message)
		{
			E(connectionId, 1, message, "Info");
		}
		public void E(string connectionId, int level, string message, string logType)
		{
			// Example: with logLevel 1, a level-2 message is dropped, while level 0 or 1 reaches
			// TL.
			if (level > this.logLevel) {
				return;
			}
			this.TL(connectionId, level, message, logType);
		}
		
		public void l(bool on)
		{
            // On maps to 1 and off to 3. l() treats any value other than 3 as on, including values
            // set by other paths.
            this.qy(on ? 1 : 3);
		}
		
		public bool l()
		{
			return this.Li() != 3;
		}
		public int A()
		{
			return this.maxFrameSize;
		}
		public bool Q()
		{
			return this.bufferMessage;
		}
		public bool g()
		{
			return this.waitForCloseResponse;
		}
		public bool x()
		{
			return this.enablePermessageDeflate;
		}
		public override int TG()
		{
			return logLevel;
		}
		public override void Te(int lv)
		{
			logLevel = lv;
		}

		public override async Task To(object conn, string reason)
		{
			await this.GetConnection(conn).M(reason);
		}

		public async Task p(object conn, bool start)
        {
            await this.GetConnection(conn).H(start);
        }
        
        public override async Task Ti(object conn, string data)
        {
			await this.GetConnection(conn).r(data);
        }

        public override async Task fT(object conn)
        {
            try
            {
                await this.GetConnection(conn).l(disconnectStatusCode, disconnectStatusDescription, true);
            }
            finally {
                disconnectStatusCode = -1;
                disconnectStatusDescription = "";
            }
        }
        
        public async Task D(object conn)
        {
            var connObj = this.GetConnection(conn);
					// Unlike the other wrappers, D does nothing for an unknown id instead of
					// dereferencing null.
					if (connObj != null)
                    {
						await connObj.x();
					}
        }
		#endregion	// Public Interface

        #region Conversion Helpers

        protected internal override Vf TW(global::System.Net.Sockets.Socket socket, string origin)
        {
            // Each accepted socket gets its own hCG, bound to this component, bmw and the
            // request's origin. base.u is applied before the connection is returned.
            hCG cs = new hCG(this, socket, this.bmw, origin);
            cs.im(base.u);
            return cs;
        }

        protected internal override async Task<string> q(hus propVal)
        {
            // Names are tested one after another. When y() is true, the current value is returned
            // as a string; otherwise the value is written from t(), x() or A() and "" is returned.
            // For example, a write of MaxFrameSize 4096 sets maxFrameSize and returns "". Names
            // that match nothing fall through to base.q.
            if (propVal.l("DisconnectStatusCode"))
            {
                if (propVal.y())
                    return this.disconnectStatusCode.ToString() ?? "";


                this.disconnectStatusCode = propVal.t();
                return "";
            }


            if (propVal.l("DisconnectStatusDescription"))
            {
                if (propVal.y())
                    return this.disconnectStatusDescription;


                this.disconnectStatusDescription = propVal.x();
                return "";
            }


            if (propVal.l("MaxFrameSize"))
            {
                if (propVal.y())
                    return this.maxFrameSize.ToString() ?? "";


                this.maxFrameSize = propVal.t();
                return "";
            }


            if (propVal.l("BufferMessage"))
            {
                if (propVal.y())
                    return this.bufferMessage.ToString() ?? "";


                this.bufferMessage = propVal.A();
                return "";
            }


            if (propVal.l("WaitForCloseResponse"))
            {
                if (propVal.y())
                    return this.waitForCloseResponse.ToString() ?? "";


                this.waitForCloseResponse = propVal.A();
                return "";
            }


            if (propVal.l("EnablePermessageDeflate"))
            {
                if (propVal.y())
                    return this.enablePermessageDeflate.ToString() ?? "";


                this.enablePermessageDeflate = propVal.A();
                return "";
            }


            if (propVal.l("LogLevel"))
            {
                if (propVal.y())
                    return this.TG().ToString() ?? "";


                this.Te(propVal.t());
                return "";
            }


            if (propVal.l("MessageLength"))
            {
                // Per-connection properties take the connection id from D(), using "" when it is
                // null. When no connection matches, a read returns "" and a write is silently
                // ignored.
                var conn = propVal.D();
                hCG cs = this.GetConnection(conn ?? "");

                if (cs != null)
                {
                    if (propVal.y())
                        return cs.t().ToString() ?? "";


                    cs.l(propVal.t());
                }
                
                return "";
            }


            if (propVal.l("MaxLineLength"))
            {
                var conn = propVal.D();
                hCG cs = this.GetConnection(conn ?? "");

                if (cs != null)
                {
                    if (propVal.y())
                        return cs.D().ToString() ?? "";


                    cs.v(propVal.t());
                }
                
                return "";
            }

            return await base.q(propVal);
        }

        protected internal override async Task Lz(object conn)
        {
            // The cast requires conn to be an hCG. n, Tb, the start log and t(true, false) run in
            // that order.
            hCG connection = (hCG)conn;
            await connection.n();
            connection.Tb();
            this.c(((ue)connection).p(), "WebSocket Connection Started");
            await connection.t(true, false);
        }

        #endregion	// Conversion Helpers

		/// <summary>
		/// A null from dd stays null, but a stored object that is not an hCG throws
		/// InvalidCastException.
		/// </summary>
		private hCG GetConnection(object connectionId)
		{
			return (hCG)this.dd(connectionId);
		}

		/// <remarks>
		/// Initializes the WebSocket instance.
		/// </remarks>
		private void Initialize()
		{
				logLevel = 1;
		}
        
        /// <summary>
        /// err and cm are arrays, so the listener's handler can write values back that the caller
        /// reads after this returns.
        /// </summary>
        public virtual void c(string url, string origin, string resource, string headers, string[] protocols, string selectedProtocol, string selectedExtensions, int[] err, string[] cm) {
            if (listener != null) {
                listener.FireWebSocketOpenRequest(url, origin, resource, headers, protocols, selectedProtocol, selectedExtensions, err, cm);
            }
        }
        public virtual void fz(string conn) {
            // The id is added to iba before the log line and before Connected fires.
            iba.Add(conn);
            c(conn, "WebSocket Connection Complete");
            if (listener != null) {
                listener.FireConnected(conn);
            }
        }
        public virtual async Task l(string conn, int op, byte[] dat, bool frag, bool fin) {
            if (listener != null) {
                listener.FireDataIn(conn, op, dat, frag, fin);
            }
        }
        public virtual void l(string conn, byte[] dat, bool auth) {
            if (listener != null) {
                listener.FirePing(conn, dat, auth);
            }
        }
        public virtual async Task Tf(string conn, int cde, string desc) {
            object removed;
            object taken;
            // The connection's entry is removed from iaz before the log line and before
            // Disconnected fires.
            iaz.TryRemove(conn, out removed);
            iba.TryTake(out taken);
            
            c(conn, "WebSocket Connection Closed");
            if (listener != null) {
                listener.FireDisconnected(conn, cde, desc);
            }
        }
        /// <summary>
        /// The listener answers through accept. With no listener, the array keeps whatever the
        /// caller put in it.
        /// </summary>
        protected internal override void TC(string remoteHost, int remotePort, bool[] accept) {
            if (listener != null) {
                listener.FireConnectionRequest(remoteHost, remotePort, accept);
            }
        }
        public override void fX(string connectionId) {
            if (listener != null) {
                listener.FireReadyToSend(connectionId);
            }
        }
        protected internal override void Th(string connectionId, int errorCode, string description) {
            if (listener != null) {
                listener.FireError(connectionId, errorCode, description);
            }
        }
        public virtual void TL(string connectionId, int logLevel, string message, string logType) {
            if (listener != null) {
                listener.FireLog(connectionId, logLevel, message, logType);
            }
        }
    }
}
