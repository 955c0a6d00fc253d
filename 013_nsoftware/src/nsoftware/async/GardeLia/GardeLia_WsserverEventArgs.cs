/*
 * Defines the objects that a WebSocket server component raises with its events, the exception it
 * throws, and a license provider used when a control is created. Each event-args class keeps
 * internal backing fields that the component fills in before raising the event. Handlers read
 * these through public getters, and a few properties also have setters so a handler can send a
 * decision back. The license provider first looks for a runtime key, then for a saved design-time
 * key, and otherwise returns an evaluation license.
 */
using System;
using System.ComponentModel;
using System.Text;
using FtpClient;

namespace nsoftware.@async.GardeLia {

	/// <summary>
	/// Errors are reported through this type. Each constructor only forwards to GardeLiaException,
	/// and the internal overload turns an EngineException into this type.
	/// </summary>
	[Serializable]
	public class GardeLiaWsserverException : GardeLiaException {
	
	  public GardeLiaWsserverException() {}
	
	  public GardeLiaWsserverException(string msg) : base(msg) {}
	
	  public GardeLiaWsserverException(string msg, Exception e) : base(msg,e) {}
	
	  /// <summary>
	  /// This protected serialization constructor is the one a [Serializable] exception needs so
	  /// that an instance can be rebuilt from SerializationInfo.
	  /// </summary>
	  protected GardeLiaWsserverException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
	
	  [System.Security.SecurityCritical()]
	  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
	    base.GetObjectData(info, context);
	  }
	
	  internal GardeLiaWsserverException(EngineException e) : base(e) {}

	}

	public class WsserverConnectedEventArgs : System.EventArgs {
	
  	  /// <summary>
  	  /// Every args class carries Charset. The byte-array properties pass it to TextCodec.Decode to
  	  /// build their string views.
  	  /// </summary>
  	  internal string Charset = null;
  	  
		internal string _ConnectionId = null;
		public string ConnectionId { get { return _ConnectionId; }}

	}
		
	public class WsserverConnectionRequestEventArgs : System.EventArgs {
	
  	  internal string Charset = null;
  	  
		internal string _Address = null;
		public string Address { get { return _Address; }}

		internal int _Port = 0;
		public int Port { get { return _Port; }}

		internal bool _Accept = false;
		/// <summary>
		/// Accept has a setter so a handler can change the decision. It starts as false and stays
		/// false unless some handler sets it.
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }

	}
		
	public class WsserverDataInEventArgs : System.EventArgs {
	
  	  internal string Charset = null;
  	  
		internal string _ConnectionId = null;
		public string ConnectionId { get { return _ConnectionId; }}

		internal int _DataFormat = 0;
		public int DataFormat { get { return _DataFormat; }}

		internal byte[] _TextB = null;
		public byte[] TextB { get { return _TextB; }}

		/// <summary>
		/// Text decodes TextB again on every read and keeps no cache. Code that reads it in a loop
		/// pays for the decode each time, and a handler should read TextB to get the raw bytes.
		/// </summary>
		public string Text { get { return TextCodec.Decode(TextB, Charset); }}

		internal bool _EOM = false;
		public bool EOM { get { return _EOM; }}

		internal bool _EOL = false;
		public bool EOL { get { return _EOL; }}

	}
		
	public class WsserverDisconnectedEventArgs : System.EventArgs {
	
  	  internal string Charset = null;
  	  
		internal string _ConnectionId = null;
		public string ConnectionId { get { return _ConnectionId; }}

		internal int _StatusCode = 0;
		public int StatusCode { get { return _StatusCode; }}

		internal string _Description = null;
		public string Description { get { return _Description; }}

	}
		
	public class WsserverErrorEventArgs : System.EventArgs {
	
  	  internal string Charset = null;
  	  
		internal string _ConnectionId = null;
		public string ConnectionId { get { return _ConnectionId; }}

		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; }}

		internal string _Description = null;
		public string Description { get { return _Description; }}

	}
		
	public class WsserverLogEventArgs : System.EventArgs {
	
  	  internal string Charset = null;
  	  
		internal string _ConnectionId = null;
		public string ConnectionId { get { return _ConnectionId; }}

		internal int _LogLevel = 0;
		public int LogLevel { get { return _LogLevel; }}

		internal string _Message = null;
		public string Message { get { return _Message; }}

		internal string _LogType = null;
		public string LogType { get { return _LogType; }}

	}
		
	public class WsserverPingEventArgs : System.EventArgs {
	
  	  internal string Charset = null;
  	  
		internal string _ConnectionId = null;
		public string ConnectionId { get { return _ConnectionId; }}

		internal byte[] _PayloadB = null;
		public byte[] PayloadB { get { return _PayloadB; }}

		/// <summary>
		/// Payload decodes PayloadB with Charset on each read, in the same way as Text.
		/// </summary>
		public string Payload { get { return TextCodec.Decode(PayloadB, Charset); }}

		internal bool _Response = false;
		public bool Response { get { return _Response; }}

	}
		
	public class WsserverReadyToSendEventArgs : System.EventArgs {
	
  	  internal string Charset = null;
  	  
		internal string _ConnectionId = null;
		public string ConnectionId { get { return _ConnectionId; }}

	}
		
	public class WsserverSSLClientAuthenticationEventArgs : System.EventArgs {
	
  	  internal string Charset = null;
  	  
		internal string _ConnectionId = null;
		public string ConnectionId { get { return _ConnectionId; }}

		internal byte[] _CertEncodedB = null;
		public byte[] CertEncodedB { get { return _CertEncodedB; }}

		/// <summary>
		/// CertEncoded is the certificate bytes from CertEncodedB, decoded as text with Charset on
		/// each read.
		/// </summary>
		public string CertEncoded { get { return TextCodec.Decode(CertEncodedB, Charset); }}

		internal string _CertSubject = null;
		public string CertSubject { get { return _CertSubject; }}

		internal string _CertIssuer = null;
		public string CertIssuer { get { return _CertIssuer; }}

		internal string _Status = null;
		public string Status { get { return _Status; }}

		internal bool _Accept = false;
		/// <summary>
		/// A handler can set this to accept the client certificate. Its starting value is false.
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }

	}
		
	public class WsserverSSLConnectionRequestEventArgs : System.EventArgs {
	
  	  internal string Charset = null;
  	  
		internal string _ConnectionId = null;
		public string ConnectionId { get { return _ConnectionId; }}

		internal string _SupportedCipherSuites = null;
		public string SupportedCipherSuites { get { return _SupportedCipherSuites; }}

		internal string _SupportedSignatureAlgs = null;
		public string SupportedSignatureAlgs { get { return _SupportedSignatureAlgs; }}

		internal int _CertStoreType = 0;
		/// <summary>
		/// The four settable certificate properties start as 0 or null, and a handler fills them in
		/// to choose the certificate for this connection.
		/// </summary>
		public int CertStoreType { get { return _CertStoreType; } set { _CertStoreType = value; } }

		internal string _CertStore = null;
		public string CertStore { get { return _CertStore; } set { _CertStore = value; } }

		internal string _CertPassword = null;
		public string CertPassword { get { return _CertPassword; } set { _CertPassword = value; } }

		internal string _CertSubject = null;
		public string CertSubject { get { return _CertSubject; } set { _CertSubject = value; } }

	}
		
	public class WsserverSSLStatusEventArgs : System.EventArgs {
	
  	  internal string Charset = null;
  	  
		internal string _ConnectionId = null;
		public string ConnectionId { get { return _ConnectionId; }}

		internal string _Message = null;
		public string Message { get { return _Message; }}

	}
		
	public class WsserverWebSocketOpenRequestEventArgs : System.EventArgs {
	
  	  internal string Charset = null;
  	  
		internal string _ConnectionId = null;
		public string ConnectionId { get { return _ConnectionId; }}

		internal string _RequestURI = null;
		public string RequestURI { get { return _RequestURI; }}

		internal string _HostHeader = null;
		public string HostHeader { get { return _HostHeader; }}

		internal string _OriginHeader = null;
		public string OriginHeader { get { return _OriginHeader; }}

		internal string _SubProtocols = null;
		/// <summary>
		/// SubProtocols, StatusCode and ResponseHeaders are writable so the handler can shape the
		/// reply to the open request. The read-only properties describe the incoming request.
		/// </summary>
		public string SubProtocols { get { return _SubProtocols; } set { _SubProtocols = value; } }

		internal string _Extensions = null;
		public string Extensions { get { return _Extensions; }}

		internal string _RequestHeaders = null;
		public string RequestHeaders { get { return _RequestHeaders; }}

		internal int _StatusCode = 0;
		public int StatusCode { get { return _StatusCode; } set { _StatusCode = value; } }

		internal string _ResponseHeaders = null;
		public string ResponseHeaders { get { return _ResponseHeaders; } set { _ResponseHeaders = value; } }

	}
	
	#region Support Classess and Utilities
	
	/// <summary>
	/// GetLicense checks sources in this order: the saved runtime key when in runtime mode, then a
	/// design-time key read by LicenseHelper, and finally an evaluation license built from null.
	/// </summary>
	internal sealed class WsclientExtraValues : LicenseProvider {
	
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
			License license = null;
			int fault = 0;
			// A null context returns null, not the evaluation license that every other path
			// returns.
			if (context == null) {
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string runtimeLic = null;
				
				// We intentionally allow runtime key generation to fail silently, so we can fall
				// back to the design-time key
				try {
					// If a SecurityException is thrown here it is caught, runtimeLic stays null,
					// and control falls through to the design-time lookup.
					runtimeLic = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {
					// We're in partial-trust, so a runtime key is not available.
				}
				
				if (runtimeLic != null) {
					// The key string is turned into bytes with Encoding.Default, and a trailing
					// zero byte is added by appending "\0" before encoding.
					license = new ProviderLicense(Encoding.Default.GetBytes(runtimeLic+"\0"));
					// The instance is cast to Wsclient, and the key is stored on it through
					// RuntimeLicense.
					Wsclient ctl = (Wsclient)instance;
					// Hand the runtime key to the control.
					ctl.RuntimeLicense = runtimeLic;
				}
				
				// If the runtime key is valid, use it.
				if (license != null) {
					return license;
				}
			}
	
			// In runtime mode this point is only reached when no runtime key was found. In
			// design-time mode it is always reached.
			if (license == null) {
				// Check for cached design-time key in context.
				string savedkey = null;
				try {
					// Any exception from this lookup is caught, so savedkey stays null and the
					// evaluation path continues.
					savedkey = LicenseHelper.GetSavedKey(20, type, ref fault);
				} catch (Exception) {
					// We continue with the evaluation.
				}
				
				if (savedkey != null) {
					// A key that is found is recorded in the context under this type. Even then,
					// the method goes on to return the evaluation license built from null rather
					// than a license made from this key.
					context.SetSavedLicenseKey(type, savedkey);
				}
				
			}
	
			// Neither runtime nor design-time keys are available.
			// Provide evaluation license, so that the component can run in evaluation mode.
			
			return new ProviderLicense(null);
		}
	
	}

	#endregion

}
