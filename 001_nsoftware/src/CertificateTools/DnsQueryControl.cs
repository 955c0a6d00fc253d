/*
 * Sends DNS queries over HTTPS and passes each reply to the DnsResolver. The resolver supplies the
 * URL, the method (wire POST, wire GET or JSON GET), the query name and the query type. Push
 * builds and runs one request. HandleResponse then adds the body to a per-endpoint buffer and
 * gives the whole buffer to the resolver. SSL and error events go to the owner when the owner is
 * an ISslTunnelListener.
 */
using System;

namespace CertificateTools {
	internal class DnsQueryControl : HttpClient2, IConnectionState {
		private const int DohMethodPost = 0;
		private const int DohMethodGet = 1;
		private const int DohMethodJson = 2;

		private DnsResolver resolver;
		private ISslTunnelListener listener;
		private bool active;
		/// <summary>
		/// Keyed by "host:port". A new table replaces it on every SetActive call, whatever the
		/// value.
		/// </summary>
		private System.Collections.Hashtable buffers = new System.Collections.Hashtable();

		public DnsQueryControl(Object owner, Object parent, DnsResolver dnsResolver) : base(null, parent) {
			SetKeepAlive(true);

			resolver = dnsResolver;
			if( owner is ISslTunnelListener ) {
				listener = (ISslTunnelListener) owner;
			}
		}

		public bool IsActive() {
			return active;
		}

		public void SetActive(bool value) {
			// Only activating a control that is already active throws (104). Deactivating still
			// runs the steps below.
			if( IsActive() && value ) {
				throw new NativeException(104, "Control is already Active.");
			}

			_A1D( resolver._ugA() );

			active = value;
			buffers = new System.Collections.Hashtable();
		}

		public void Push(byte[] query) {
			if( query == null || query.Length == 0 ) {
				return;
			}

			int length = query.Length;

			// The three branches follow the DoH forms: binary body by POST, binary message in a
			// GET parameter, or the JSON API by name and type.
			if( resolver.GetDohMethod() == DohMethodPost ) {
				SetUrl( resolver.GetDohUrl() );

				SetPostDataRange( query, 0, length );
				SetContentType( "application/dns-message" );
				SetAccept( "application/dns-message" );
				ExecuteRequest( 2 );
			}
			else if( resolver.GetDohMethod() == DohMethodGet ) {
				// The GET form carries the message base64url-encoded without padding, which is why
				// '=' is passed to _TOD.
				string url = resolver.GetDohUrl() + "?dns=" + StringUtil.Base64UrlEncode( query );
				SetUrl( StringUtil._TOD(url, new char[] { '=' }) );
				SetAccept( "application/dns-message" );
				ExecuteRequest( 1 );
			}
			else if( resolver.GetDohMethod() == DohMethodJson ) {
				// A resolver query type of 100 is sent as type 12. Every other type is sent as its
				// own number.
				string url = resolver.GetDohUrl() + "?name=" + resolver.GetQueryName() + "&ct=application/dns-json&do=false&cd=false&type=" + (resolver.GetQueryType() == 100 ? 12 : resolver.GetQueryType()).ToString();
				SetUrl(url);
				ExecuteRequest( 1 );
			}
			// This runs even when the method matches none of the three branches, so it then reads
			// whatever body the client already holds.
			HandleResponse( GetResponseBody(), GetRemoteHost(), GetRemotePort() );
		}

		private void HandleResponse(byte[] response, string host, int port) {
			string key = host + ":" + port.ToString();
			ByteBuffer2 buffer = null;
			if( !buffers.ContainsKey( key ) ) {
				buffer = new ByteBuffer2();
				ThreadWaiter._oFI( buffers, key, buffer );
			}
			else {
				buffer = (ByteBuffer2) ThreadWaiter._d4g( buffers, key );
			}

			buffer._j6j( response );

			resolver.ProcessResponse( buffer._abG(), host, port );
			try {
				// A NativeException from ConnectInternal is swallowed, so Push does not fail once
				// the resolver has seen the response.
				ConnectInternal( false, false );
			} catch (NativeException) {
			}
			buffer._3vf();
		}

		public override void FireError(int code, string description) {
			// With no listener, errors and SSL events are dropped. Server authentication then
			// leaves accept unchanged.
			if( listener != null ) {
				listener.FireError(code, description);
			}
		}
		public override void FireSSLStatus(string message) {
			if( listener != null ) {
				listener.FireSSLStatus( GetRemoteHost(), GetRemotePort(), message );
			}
		}
		public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if( listener != null ) {
				listener.FireSSLServerAuthentication( GetRemoteHost(), GetRemotePort(), certEncoded, certSubject, certIssuer, status, accept );
			}
		}

		public void Start() {
			this.StampTimeout();
		}

		public void Stop() {
			this.RaiseInterrupted();
		}

		public void ClearState() {
			this.Poll();
		}

	}
}
