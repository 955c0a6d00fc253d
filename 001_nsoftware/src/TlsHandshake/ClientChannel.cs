using System;

namespace TlsHandshake
{
	class ClientChannel : TlsListener
	{
		/// <summary>
		/// Holds the event target; it stays null unless the constructor's control argument is an
		/// EventHub2, and then every event override below does nothing.
		/// </summary>
		private EventHub2 control;

		// constructors
		public ClientChannel(object control, object o) : base(control, o, true, true)
		{
			if (control is EventHub2) this.control = (EventHub2)control;
			// Runs in the constructor, so the value 60 is set before any connect, open or send
			// call.
			SetTimeout8(60);
		}

		// connection methods
		public async System.Threading.Tasks.Task ConnectAsync(string addr)
		{
			// Each per-address operation looks up the session with GetSessionById(addr, true) and
			// then works on what _5RA() returns.
			await GetSessionById(addr, true)._5RA()._m5i().ConfigureAwait(false);
		}

		public async System.Threading.Tasks.Task OpenAsync()
		{
			// Activation goes outer then inner: the base listener first, then SetActiveAsync2;
			// CloseAsync undoes these in the reverse order.
			await base.SetActiveAsync(true).ConfigureAwait(false);
			await SetActiveAsync2(true).ConfigureAwait(false);
		}

		public async System.Threading.Tasks.Task ShutdownAsync()
		{
			// Deactivates only the SetActiveAsync2 layer, leaving the base listener active, unlike
			// CloseAsync.
			await SetActiveAsync2(false).ConfigureAwait(false);
		}

		public async System.Threading.Tasks.Task CloseAsync()
		{
			await SetActiveAsync2(false).ConfigureAwait(false);
			await base.SetActiveAsync(false).ConfigureAwait(false);
		}

		public async System.Threading.Tasks.Task SendAsync(string addr, byte[] b)
		{
			await GetSessionById(addr, true)._5RA()._sPA(b).ConfigureAwait(false);
		}

		public async System.Threading.Tasks.Task SendSegmentAsync(string addr, byte[] b, int off, int len)
		{
			// Sends the range of b given by off and len, passed through StringUtil._z0j, on the
			// same path SendAsync uses for a whole array.
			await GetSessionById(addr, true)._5RA()._sPA(StringUtil._z0j(b, off, len)).ConfigureAwait(false);
		}

		public async System.Threading.Tasks.Task AuthenticateAsync(string addr, string file)
		{
			// The file argument is passed with _fiE() to StringUtil._3hh, and that result is sent
			// like ordinary data.
			await GetSessionById(addr, true)._5RA()._sPA(StringUtil._3hh(file, _fiE())).ConfigureAwait(false);
		}

		public async System.Threading.Tasks.Task DisconnectAsync(string addr)
		{
			// DisconnectAsync and ResetAsync make the same _5vG call and differ only by the flag,
			// false here and true there.
			await GetSessionById(addr, true)._5vG(false).ConfigureAwait(false);
		}

		public async System.Threading.Tasks.Task ResetAsync(string addr)
		{
			await GetSessionById(addr, true)._5vG(true).ConfigureAwait(false);
		}

		// events

		protected internal override async System.Threading.Tasks.Task AcceptConnectionAsync(string iPAddress, int iPVersion, bool[] aIPChain, System.Threading.CancellationToken cancellationToken)
		{
			// aIPChain is an array, so the handler can set its elements and the caller sees the
			// changes.
			if (control != null) await control.FireConnectionRequest(iPAddress, iPVersion, aIPChain, cancellationToken).ConfigureAwait(false);
		}

		protected internal override async System.Threading.Tasks.Task LogEventAsync(string address, string localHost, int localPort, int iPVersion, string connectionId, System.Threading.CancellationToken cancellationToken)
		{
			if (control != null) await control.FireConnected(address, localHost, localPort, iPVersion, connectionId, cancellationToken).ConfigureAwait(false);
		}

		protected internal override async System.Threading.Tasks.Task ReadDataAsync(string address, int status, string connectionId, System.Threading.CancellationToken cancellationToken)
		{
			// Despite the method name, this forwards to FireDisconnected with the status code.
			if (control != null) await control.FireDisconnected(address, status, connectionId, cancellationToken).ConfigureAwait(false);
		}

		protected internal override async System.Threading.Tasks.Task WriteDataAsync(string address, string localHost, int localPort, byte[] b, System.Threading.CancellationToken cancellationToken)
		{
			// Only the address and bytes reach FireDataIn; localHost and localPort are dropped.
			if (control != null) await control.FireDataIn(address, b, cancellationToken).ConfigureAwait(false);
		}

		protected internal override async System.Threading.Tasks.Task NotifyAsync(string address, int errorCode, string description, System.Threading.CancellationToken cancellationToken)
		{
			if (control != null) await control.FireError(address, errorCode, description, cancellationToken).ConfigureAwait(false);
		}

		protected internal override async System.Threading.Tasks.Task ReportStatusAsync(string address, int level, string message, string logType, System.Threading.CancellationToken cancellationToken)
		{
			if (control != null) await control.FireLog(address, level, message, logType, cancellationToken).ConfigureAwait(false);
		}

		protected internal override async System.Threading.Tasks.Task CloseAsync(string sslHost, string sslCertStore, System.Threading.CancellationToken cancellationToken)
		{
			// This overload takes SSL arguments and raises FireSSLStatus; it is separate from the
			// parameterless public CloseAsync.
			if (control != null) await control.FireSSLStatus(sslHost, sslCertStore, cancellationToken).ConfigureAwait(false);
		}

		protected internal override async System.Threading.Tasks.Task ValidateCertificateAsync(string sslStatus, byte[] sslPackage, string clientHost, string clientCertStore, string username, bool[] response, System.Threading.CancellationToken cancellationToken)
		{
			// The handler can set elements of the response array, which the caller reads after the
			// await.
			if (control != null) await control.FireSSLClientAuthentication(sslStatus, sslPackage, clientHost, clientCertStore, username, response, cancellationToken).ConfigureAwait(false);
		}
	}
}
