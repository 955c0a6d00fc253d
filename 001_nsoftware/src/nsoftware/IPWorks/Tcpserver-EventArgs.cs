/*
 * Event arguments for a TCP server's connect, disconnect, error and SSL-status notifications, each
 * carrying a connection identifier plus a code, description or message. Each public property is
 * read-only and returns a matching internal field, so only code in the same assembly can set the
 * values before a handler sees them.
 */
using System;


namespace nsoftware.IPWorks {
    public class TcpserverConnectedEventArgs : EventArgs {


		public String ConnectionId { get { return _ConnectionId; } }

		public int StatusCode { get { return _StatusCode; } }

		public String Description { get { return _Description; } }

        internal String Charset = null;
		internal String _ConnectionId;
		internal int _StatusCode;
		internal String _Description;

        /// <summary>
        /// The parameterless constructor leaves every field at its default, so any field not
        /// assigned afterward reads as null or zero.
        /// </summary>
        public TcpserverConnectedEventArgs() { }
    }

    public class TcpserverDisconnectedEventArgs : EventArgs {


		public String ConnectionId { get { return _ConnectionId; } }

		public int StatusCode { get { return _StatusCode; } }

		public String Description { get { return _Description; } }

        internal String Charset = null;
		internal String _ConnectionId;
		internal int _StatusCode;
		internal String _Description;

        public TcpserverDisconnectedEventArgs() { }
    }

    public class TcpserverErrorEventArgs : EventArgs {


		public String ConnectionId { get { return _ConnectionId; } }

		/// <summary>
		/// No range is checked, so any int assigned passes through as is.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }

		public String Description { get { return _Description; } }

        internal String Charset = null;
		internal String _ConnectionId;
		internal int _ErrorCode;
		internal String _Description;

        public TcpserverErrorEventArgs() { }
    }

    public class TcpserverSSLStatusEventArgs : EventArgs {


		/// <summary>
		/// SSL status carries only free text, with no numeric code.
		/// </summary>
		public String ConnectionId { get { return _ConnectionId; } }

		public String Message { get { return _Message; } }

        internal String Charset = null;
		internal String _ConnectionId;
		internal String _Message;

        public TcpserverSSLStatusEventArgs() { }
    }

}
