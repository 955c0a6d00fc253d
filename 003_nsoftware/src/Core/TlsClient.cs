/*
 * Wraps a native SecureBlackbox simple TLS client, holding one instance in FClient and adding the
 * settings, events and error handling of the shared client base. Before each Connect,
 * BeforeOpenSession copies certificate stores and settings into the native client. After Open,
 * LoadConnectionInfo reads handshake details back into HandshakeData. Native callbacks are routed
 * through the Report and Request overrides to EventSink, and they do nothing when the owner is not
 * an ITlsEvents2. Receive calls fill ReceivedData, which the ReceivedText and ReceivedBytes
 * properties then expose. ClearState throws away the native client and builds a new one.
 */
using Core;
namespace Core
{
	using System;
	using System.IO;

	using nsoftware.SecureBlackbox;
	#pragma warning disable 108
    public class TlsClient : TlsClientSettingsBase
	{
		/// <summary>
		/// Native client that does the socket and TLS work; CreateClient replaces it, and
		/// DisposeManaged releases it.
		/// </summary>
		protected internal SBSimpleSSL.TElSimpleSSLClient FClient;
		/// <summary>
		/// Set only when the owner implements ITlsEvents2; when it is null, every event forwarder
		/// below returns without doing anything.
		/// </summary>
		protected internal ITlsEvents2 EventSink;
		/// <summary>
		/// Result of the most recent receive; ReceiveInternal resets it to empty at the start of
		/// each call.
		/// </summary>
		protected internal byte[] ReceivedData;
		
		/// <summary>
		/// Any earlier native client is disposed before the new one is built, so event handlers
		/// attached to the old instance go away with it. The dispose runs through an object
		/// temporary because DisposeAndNull takes an object by ref.
		/// </summary>
		internal void CreateClient()
		{
		  TlsClient self = this;
			if ( FClient != null )
			{
				object tmp_ = FClient;
				ValueUtilities.DisposeAndNull( ref tmp_ );
				FClient = (SBSimpleSSL.TElSimpleSSLClient) tmp_;
			}
			
			// Settings applied to the previous native client do not carry over to this one;
			// BeforeOpenSession applies them again before each connection.
			FClient = new SBSimpleSSL.TElSimpleSSLClient( null );
			self.SetupTLSClientEvents( FClient );
			FClient.OnError += new SBUtils.TSBErrorEvent(ClientError);
		}
		
		/// <summary>
		/// Must run before Open or StartTLS uses the native client, because it is what moves stores
		/// and settings into FClient.
		/// </summary>
		protected internal void BeforeOpenSession()
		{
			TlsClient self = this;
			self.CopyStoresToNative();
			
			self.ApplyTLSClientSettings( FClient );
			
			// A mode value of 0 is replaced by 3 before the mode is applied.
			if ( SessionState.TlsModeValue == 0 )
			{
				SessionState.TlsModeValue = 3;
			}
			
			// In mode 1 the native client is opened with Enabled set to false; in every other mode
			// it is set to true.
			FClient.Enabled = !( SessionState.TlsModeValue == 1 );
			self.RaiseIntercept( 0, "TLSClient.BeforeOpenSession.TLSClient", FClient );
		}
		
		protected internal void LoadConnectionInfo()
		{
			// Web tunnel response headers and body are read back only for proxy type 3.
			if ( ProtocolState.ProxyType == 3 )
			{
				ProtocolState.ResponseHeaders = FClient.WebTunnelResponseHeaders.Text;
				ProtocolState.ResponseBody = FClient.WebTunnelResponseBody;
			}
			
			HandshakeData.Load( FClient.ConnectionInfo );
		}
		
		/// <summary>
		/// Only the ServerHello disposition is handled. If the server sent a non-empty PSK identity
		/// hint, the hint is stored in HandshakeData and reported twice: once as a notification,
		/// and once as a TLSPSK event for the host name that the converter's ClientHelper resolves
		/// from Sender.
		/// </summary>
		protected internal override void HandleExtensionsReceived( object Sender,
			SBSSLCommon.TSBSSLExtensionDisposition Disposition )
		{
			if ( Disposition == SBSSLCommon.TSBSSLExtensionDisposition.tedServerHello )
			{
				string hint = ((SBSSLCommon.TElServerSSLExtensions) FClient.PeerExtensions).PSKIdentityHint;
				
				if ( !ValueUtilities.IsNullOrEmptyString( hint ) )
				{
					HandshakeData.PreSharedIdentityHint = hint;
					if ( EventSink != null )
					{
						EventSink.FireNotification( "TLSExtensions.PreSharedIdentityHint", hint );
						EventSink.FireTLSPSK( ((TlsClientSettingsBase.ClientHelper) this.GetConverter()).GetHostName( Sender ), hint );
					}
				}
			}
		}
		
		/// <summary>
		/// Wired into HandshakeData by the constructor, so the sent and received byte counts always
		/// reflect the current native client's running totals.
		/// </summary>
		protected internal long GetBytesSent( object sender )
		{
			long count = FClient.TotalBytesSent;
			
			return count;
		}
		
		protected internal long GetBytesReceived( object sender )
		{
			long count = FClient.TotalBytesReceived;
			
			return count;
		}

		/// <summary>
		/// A buffer of maxSize bytes is allocated, and received goes in as its capacity and comes
		/// back as the number of bytes read. Only that prefix is copied into ReceivedData; for
		/// example, with maxSize 4096 and 100 bytes read, ReceivedData holds 100 bytes. When wait
		/// is false, the read happens only if CanReceive(0) reports data, and otherwise
		/// ReceivedData stays empty.
		/// </summary>
		protected internal void ReceiveInternal( int maxSize, bool wait )
		{
			byte[] buffer = null;
			ReceivedData = ValueUtilities.EmptyBytes();
			buffer = ValueUtilities.ResizeBytes( buffer, maxSize );
			int received = maxSize;
			
			try
			{
				if ( wait ? true : FClient.CanReceive( 0 ) )
				{
					FClient.ReceiveData( ref buffer, ref received, wait );
					ReceivedData = SBStrUtils.__Global.SBCopy( buffer, 0, received );
				}
			}
			catch( SBSocket.EElSocketError ex )
			{
				// Socket error code 96258 is reported with the message "Connection lost".
				if ( ex.ErrorCode == 96258 )
				{
					StreamUtils.ThrowWithMessage( ex, "Connection lost" );
				}
			}
			catch ( System.Exception error )
			{
				StreamUtils.ThrowWithMessage( error, "Failed to receive data" );
			}
		}

		/// <summary>
		/// Each override below forwards a native TLS callback to EventSink. Array arguments such as
		/// signedData, accept and abort are passed through so the handler can write its answer into
		/// them.
		/// </summary>
		protected internal override void RequestSignature( string operationId, string hashAlgorithm, string pars, string data, string[] signedData )
		{
			if (EventSink != null)
				EventSink.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
		protected internal override void ReportCertificateValidation( string serverHost, string serverIp, bool[] accept )
		{
			if (EventSink != null)
				EventSink.FireTLSCertValidate(serverHost, serverIp, accept);
		}
		protected internal override void RequestClientCertificate(string host, string caNames)
		{
			if (EventSink != null)
				EventSink.FireTLSCertNeeded(host, caNames);
		}
		protected internal override void ReportPskIdentity(string host, string hint)
		{
			if (EventSink != null)
				EventSink.FireTLSPSK(host, hint);
		}
		protected internal override void ReportSessionInit(string serverName, bool[] abort)
		{
			if (EventSink != null)
				EventSink.FireTLSHandshake(serverName, abort);
		}
		protected internal override void ReportHandshakeEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
		{
			if (EventSink != null)
				EventSink.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
		}
		protected internal override void ReportSessionClosed(string host)
		{
			if (EventSink != null)
				EventSink.FireTLSShutdown(host);
		}
		/// <summary>
		/// Host and status are joined with a semicolon into a single notification parameter.
		/// </summary>
		protected internal override void ReportOcspStatus(string host, string status)
		{
			if (EventSink != null)
				EventSink.FireNotification("TLSExtensions.CertificateStatus", host + ";" + status);
		}

		protected internal override void LogTlsParameter(string eventId, string eventParam)
		{
			if (EventSink != null)
				EventSink.FireNotification(eventId, eventParam);
		}

		/// <summary>
		/// Attached to the native client's OnError in CreateClient; the description is always
		/// passed as an empty string.
		/// </summary>
		protected internal void ClientError( object sender, int errorCode, bool fatal, bool remote )
		{
			if (EventSink != null)
				EventSink.FireError(errorCode, fatal, remote, "");
			
		}
		
		protected internal override string GetPeerExtensions()
		{
			string extensions = TlsSettingsApplier.EncodeTLSPeerExtensions( FClient.Client );
			
			return extensions;
		}
		
		/// <summary>
		/// A value held by the base class takes priority; only when it is empty is the list encoded
		/// from the native client.
		/// </summary>
		protected internal override string GetTlsExtensions()
		{
			string extensions = base.GetTlsExtensions();
			
			if ( ValueUtilities.IsNullOrEmptyString( extensions ) )
			{
				extensions = TlsSettingsApplier.EncodeTLSExtensions( FClient.Client );
			}
			
			return extensions;
		}
		
		/// <summary>
		/// The value is stored in the base and also applied to the current native client. A later
		/// ClearState creates a new client that does not get it until settings are applied again.
		/// </summary>
		protected internal override void SetTlsExtensions( string extensions )
		{
			base.SetTlsExtensions( extensions );
			TlsSettingsApplier.ApplyTLSExtensions( FClient.Client, extensions );
		}

		public bool GetActive()
		{
			bool active = FClient.Active;
			
			return active;
		}
		
		public string GetReceivedText()
		{
			string text = SBUtils.__Global.StringOfBytes( ReceivedData );
			
			return text;
		}
		
		public byte[] GetReceivedBytes()
		{
			byte[] bytes = SBBufferUtils.__Global.CloneArray( ReceivedData );
			
			return bytes;
		}
		
		protected internal override string GetConfig( string name )
		{
			string value = base.GetConfig (name);
			
			return value;
		}
		
		protected internal override void SetConfig( string name, string value )
		{
			base.SetConfig( name, value );
		}

		/// <summary>
		/// Resetting state also replaces the native client, so connection and TLS state from a
		/// previous session are not reused.
		/// </summary>
		protected internal override void ClearState()
		{
			TlsClient self = this;
			base.ClearState();
			self.CreateClient();
		}
		
		public TlsClient( object owner, object context ) : base( owner, context )
		{
		  TlsClient self = this;
			if ( owner is ITlsEvents2 )
			{
				EventSink = (ITlsEvents2) owner;
			}
			
			FClient = null;
			// The byte counters are wired before CreateClient runs, but they read FClient only
			// when they are called.
			HandshakeData.SentBytesHandler += new SenderLengthHandler( GetBytesSent );
			HandshakeData.ReceivedBytesHandler += new SenderLengthHandler( GetBytesReceived );
			self.CreateClient();
		}

		public override void DisposeManaged()
		{
			object tmp_ = FClient;
			ValueUtilities.DisposeAndNull( ref tmp_ );
			FClient = (SBSimpleSSL.TElSimpleSSLClient) tmp_;
			// The native client is released before base cleanup runs.
			base.DisposeManaged();
		}

		public void Connect( string address, int port )
		{
			TlsClient self = this;
			
			// An empty or null address is rejected with an error code before any settings are
			// applied.
			if ( ValueUtilities.IsNullOrEmptyString( address ) )
			{
				ValueUtilities.ThrowWithCode( 1048577, "No address specified" );
			}
			
			self.BeforeOpenSession();
			
			try
			{
				FClient.Address = address;
				FClient.Port = port;
				FClient.Open();
				// Connection details are loaded only after Open succeeds; if any step fails, the
				// exception is passed on with "Connection failed".
				self.LoadConnectionInfo();
			}
			catch ( System.Exception error )
			{
				StreamUtils.ThrowWithMessage( error, "Connection failed" );
			}
		}

		public void Disconnect()
		{
			TlsClient self = this;
			
			try
			{
				FClient.Close( false );
			}
			catch ( System.Exception error )
			{
				StreamUtils.ThrowWithMessage( error, "Disconnect failed" );
			}
			finally
			{
				// The native stores are cleared even when Close fails, which mirrors the
				// CopyStoresToNative call in BeforeOpenSession.
				self.ClearNativeStores();
			}
		}

		public void SendText( string text )
		{
			try
			{
				FClient.SendText( text );
			}
			catch ( System.Exception error )
			{
				StreamUtils.ThrowWithMessage( error, "Failed to send data" );
			}
		}

		public void SendBytes( byte[] data )
		{
			try
			{
				// A null array is sent with a length of 0.
				FClient.SendData( data, data == null ? 0 : ((Array) data).Length );
			}
			catch ( System.Exception error )
			{
				StreamUtils.ThrowWithMessage( error, "Failed to send data" );
			}
		}

		/// <summary>
		/// The stream is sent in chunks of up to 102400 bytes until Read returns 0, so every byte
		/// left from the stream's current position is sent.
		/// </summary>
		public void SendStream( System.IO.Stream stream )
		{
			int read;
			byte[] buffer = null;
			
			try
			{
				buffer = ValueUtilities.ResizeBytes( buffer, 102400 );
				
				do
				{
					read = stream.Read( buffer, 0, buffer == null ? 0 : ((Array) buffer).Length );
					
					if ( read > 0 )
					{
						FClient.SendData( buffer, read );
					}
				}while ( read > 0 );
			}
			catch ( System.Exception error )
			{
				StreamUtils.ThrowWithMessage( error, "Failed to send data" );
			}
		}

		public bool SendKeepAlive()
		{
			bool result;
			
			try
			{
				result = FClient.SendKeepAlive();
			}
			catch ( System.Exception error )
			{
				result = false;
				StreamUtils.ThrowWithMessage( error, "Operation failed" );
			}
			
			return result;
		}

		public void TryReceive( int maxSize )
		{
			TlsClient self = this;
			self.ReceiveInternal( maxSize, false );
		}
		
		public void Receive( int maxSize )
		{
			TlsClient self = this;
			self.ReceiveInternal( maxSize, true );
		}
		
		public byte[] ExportKeyMaterial( string label, byte[] context, int length )
		{
			// The label is converted to UTF-8 before it is passed, together with context and
			// length, to the native exporter.
			byte[] material = FClient.Client.GenerateExporter( SBStrUtils.__Global.StrToUTF8( label ), context, length );
			
			return material;
		}

		public void StartTls()
		{
			try
			{
				FClient.StartTLS();
				// After an in-band upgrade, handshake details are loaded the same way as after
				// Connect.
				HandshakeData.Load( FClient.ConnectionInfo );
			}
			catch ( System.Exception error )
			{
				StreamUtils.ThrowWithMessage( error, "TLS connection error" );
			}
		}
		
		public void StopTls( bool graceful )
		{
			try
			{
				FClient.StopTLS( graceful );
			}
			catch ( System.Exception error )
			{
				StreamUtils.ThrowWithMessage( error, "TLS connection error" );
			}
		}

		public bool Active
		{
			get
			{
				TlsClient self = this;
				
				return self.GetActive();
			}
		}
		
		public string ReceivedText
		{
			get
			{
				TlsClient self = this;
				
				return self.GetReceivedText();
			}
		}
		
		public byte[] ReceivedBytes
		{
			get
			{
				TlsClient self = this;
				
				return self.GetReceivedBytes();
			}
		}

		public override ComponentBase.ValueConverter GetConverter()
		{
			// Every TlsClient returns the single shared descriptor instance.
			return TlsClient.TlsClientDescriptor.Instance83;
		}

		/// <summary>
		/// Factory and type descriptor for TlsClient; CreateComponent builds a client with the
		/// given owner and context.
		/// </summary>
		public class TlsClientDescriptor : TlsClientSettingsBase.ClientHelper
		{
			public static readonly TlsClient.TlsClientDescriptor Instance83;
		
			static TlsClientDescriptor()
			{
				Instance83 = new TlsClient.TlsClientDescriptor();
			}
			
			protected internal TlsClientDescriptor()
			{
			}
			
			public override Type GetComponentType()
			{
				return typeof( TlsClient );
			}
			
			public override object CreateComponent( object owner, object context )
			{
				return new TlsClient( owner, context );
			}
		}
	}
	#pragma warning restore 108

}
