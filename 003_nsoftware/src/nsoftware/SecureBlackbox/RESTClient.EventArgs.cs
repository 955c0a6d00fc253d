/*
 * Holds the data passed to a client's events: each class derives from EventArgs and keeps its
 * values in internal fields, which only code in this assembly can fill, and exposes them to
 * handlers through public getters. Handlers outside the assembly can write a value back only
 * through the public setters on Charset in the intercept args, SignedData, Cancel, NewURL,
 * AllowRedirection, Accept and Abort. Every constructor here is empty, so every field starts at
 * its default: null for strings, objects and the byte array, 0 for numbers, false for flags. The
 * file also declares an exception type that only forwards to its base constructors, and a type
 * editor with no members of its own.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// ComVisible(false) keeps this editor out of COM type libraries; all of its behaviour comes
	/// from Core.TypeEditorBase.
	/// </summary>
	[ComVisible(false)]
	public class AboutPublicKeyCryptoTypeEditor : Core.TypeEditorBase
	{
		public AboutPublicKeyCryptoTypeEditor()
		: base()
		{

		}
	}
}

namespace nsoftware.SecureBlackbox 
{
	#region SecureBlackboxRESTClientException

	/// <summary>
	/// Each public constructor passes its arguments unchanged to SecureBlackboxException, so
	/// message and inner-exception handling are the base class's.
	/// </summary>
	[Serializable]
	public class SecureBlackboxRESTClientException : SecureBlackboxException
	{
		public SecureBlackboxRESTClientException () : base() { }
		public SecureBlackboxRESTClientException (string msg) : base(msg) { }
		public SecureBlackboxRESTClientException (string msg, Exception e) : base(msg, e) { }
		/// <summary>
		/// Being internal, this overload lets only code in this assembly build the exception from a
		/// Core.SecureBlackboxErrorBase.
		/// </summary>
		internal SecureBlackboxRESTClientException (Core.SecureBlackboxErrorBase e) : base(e) { }
	}
	#endregion

	#region RESTClientSupercoreInterceptEventArgs

	public class RESTClientSupercoreInterceptEventArgs : EventArgs
	{
				/// <summary>
				/// Unlike the other event argument classes, this one publishes Charset through a
				/// property with a setter, so a handler can both read and replace it.
				/// </summary>
				internal String _charset;
		internal Int32 _opId;
		internal String _id;
		/// <summary>
		/// Typed as Object, so a handler must cast Obj to whatever type was stored; it stays null
		/// if nothing was assigned.
		/// </summary>
		internal Object _obj;
		public Int32 OpId { 
			get { 
			return this._opId; 
			} 
		} 

public String Id { 
			get { 
			return this._id; 
			} 
		} 

public Object Obj { 
			get { 
			return this._obj; 
			} 
		} 

public String Charset { 
			get { 
			return this._charset; 
			} 
			set { 
			this._charset = value;
			} 
		} 


		public RESTClientSupercoreInterceptEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientCookieEventArgs

	public class RESTClientCookieEventArgs : EventArgs
	{
					/// <summary>
					/// In this class and the ones below, Charset is a bare internal field with no
					/// public accessor, so handlers outside the assembly never see it.
					/// </summary>
					internal String Charset; 
		internal String _CookieText;
		public String CookieText { 
			get { 
			return this._CookieText; 
			} 
		} 


		public RESTClientCookieEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientDocumentBeginEventArgs

	/// <summary>
	/// Carries no public data; a handler learns only that the event fired.
	/// </summary>
	public class RESTClientDocumentBeginEventArgs : EventArgs
	{
				internal String Charset;
		


		public RESTClientDocumentBeginEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientDocumentEndEventArgs

	public class RESTClientDocumentEndEventArgs : EventArgs
	{
				internal String Charset;
		


		public RESTClientDocumentEndEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientDynamicDataNeededEventArgs

	public class RESTClientDynamicDataNeededEventArgs : EventArgs
	{
					internal String Charset; 
		/// <summary>
		/// BytesNeeded has no setter, so a handler can read the requested count but cannot change
		/// it through this object.
		/// </summary>
		internal Int32 _BytesNeeded;
		public Int32 BytesNeeded { 
			get { 
			return this._BytesNeeded; 
			} 
		} 


		public RESTClientDynamicDataNeededEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientErrorEventArgs

	public class RESTClientErrorEventArgs : EventArgs
	{
					internal String Charset; 
		/// <summary>
		/// ErrorCode stays 0 and Description stays null unless assembly code sets them before
		/// raising the event.
		/// </summary>
		internal Int32 _ErrorCode;
internal String _Description;
		public Int32 ErrorCode { 
			get { 
			return this._ErrorCode; 
			} 
		} 

public String Description { 
			get { 
			return this._Description; 
			} 
		} 


		public RESTClientErrorEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientExternalSignEventArgs

	/// <summary>
	/// Only SignedData is writable; the other four strings are read-only inputs for the handler.
	/// </summary>
	public class RESTClientExternalSignEventArgs : EventArgs
	{
				internal String Charset;
		internal String _OperationId;
internal String _HashAlgorithm;
internal String _Pars;
internal String _Data;
internal String _SignedData;
		public String OperationId { 
			get { 
			return this._OperationId; 
			} 
		} 

public String HashAlgorithm { 
			get { 
			return this._HashAlgorithm; 
			} 
		} 

public String Pars { 
			get { 
			return this._Pars; 
			} 
		} 

public String Data { 
			get { 
			return this._Data; 
			} 
		} 

/// <summary>
/// A handler's assignment is stored on this same instance, where the code that raised the event can
/// read it after the handlers return; if no handler sets it, it remains null.
/// </summary>
public String SignedData { 
			get { 
			return this._SignedData; 
			} 
			set { 
			this._SignedData = value;
			} 
		} 


		public RESTClientExternalSignEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientHeadersPreparedEventArgs

	public class RESTClientHeadersPreparedEventArgs : EventArgs
	{
				internal String Charset;
		


		public RESTClientHeadersPreparedEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientHeadersReceivedEventArgs

	public class RESTClientHeadersReceivedEventArgs : EventArgs
	{
				internal String Charset;
		


		public RESTClientHeadersReceivedEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientNotificationEventArgs

	public class RESTClientNotificationEventArgs : EventArgs
	{
					internal String Charset; 
		internal String _EventID;
internal String _EventParam;
		public String EventID { 
			get { 
			return this._EventID; 
			} 
		} 

public String EventParam { 
			get { 
			return this._EventParam; 
			} 
		} 


		public RESTClientNotificationEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientProgressEventArgs

	public class RESTClientProgressEventArgs : EventArgs
	{
					internal String Charset; 
		internal Int64 _Total;
internal Int64 _Current;
/// <summary>
/// Cancel starts false, so nothing is cancelled unless a handler sets it to true.
/// </summary>
internal Boolean _Cancel;
		public Int64 Total { 
			get { 
			return this._Total; 
			} 
		} 

public Int64 Current { 
			get { 
			return this._Current; 
			} 
		} 

public Boolean Cancel { 
			get { 
			return this._Cancel; 
			} 
			set { 
			this._Cancel = value;
			} 
		} 


		public RESTClientProgressEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientRedirectionEventArgs

	public class RESTClientRedirectionEventArgs : EventArgs
	{
				internal String Charset;
		internal String _OldURL;
internal String _NewURL;
internal Boolean _AllowRedirection;
		public String OldURL { 
			get { 
			return this._OldURL; 
			} 
		} 

/// <summary>
/// Both NewURL and AllowRedirection are settable, so a handler can change the target as well as
/// decide whether to follow it; OldURL stays read-only.
/// </summary>
public String NewURL { 
			get { 
			return this._NewURL; 
			} 
			set { 
			this._NewURL = value;
			} 
		} 

/// <summary>
/// Defaults to false when assembly code leaves it unset, because the constructor assigns nothing.
/// </summary>
public Boolean AllowRedirection { 
			get { 
			return this._AllowRedirection; 
			} 
			set { 
			this._AllowRedirection = value;
			} 
		} 


		public RESTClientRedirectionEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientTLSCertNeededEventArgs

	public class RESTClientTLSCertNeededEventArgs : EventArgs
	{
				internal String Charset;
		internal String _Host;
internal String _CANames;
		public String Host { 
			get { 
			return this._Host; 
			} 
		} 

public String CANames { 
			get { 
			return this._CANames; 
			} 
		} 


		public RESTClientTLSCertNeededEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientTLSCertValidateEventArgs

	public class RESTClientTLSCertValidateEventArgs : EventArgs
	{
					internal String Charset; 
		internal String _ServerHost;
internal String _ServerIP;
/// <summary>
/// Accept starts false; if the raising code does not set it first, a handler must set it to true to
/// signal acceptance.
/// </summary>
internal Boolean _Accept;
		public String ServerHost { 
			get { 
			return this._ServerHost; 
			} 
		} 

public String ServerIP { 
			get { 
			return this._ServerIP; 
			} 
		} 

public Boolean Accept { 
			get { 
			return this._Accept; 
			} 
			set { 
			this._Accept = value;
			} 
		} 


		public RESTClientTLSCertValidateEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientTLSEstablishedEventArgs

	public class RESTClientTLSEstablishedEventArgs : EventArgs
	{
				internal String Charset;
		internal String _Host;
internal String _Version;
internal String _Ciphersuite;
/// <summary>
/// The getter returns the stored array itself rather than a copy, so a handler that changes its
/// elements changes the array held in this field.
/// </summary>
internal Byte[] _ConnectionId;
internal Boolean _Abort;
		public String Host { 
			get { 
			return this._Host; 
			} 
		} 

public String Version { 
			get { 
			return this._Version; 
			} 
		} 

public String Ciphersuite { 
			get { 
			return this._Ciphersuite; 
			} 
		} 

public Byte[] ConnectionId { 
			get { 
			return this._ConnectionId; 
			} 
		} 

/// <summary>
/// Abort defaults to false; a handler sets it to true to request that the connection not continue.
/// </summary>
public Boolean Abort { 
			get { 
			return this._Abort; 
			} 
			set { 
			this._Abort = value;
			} 
		} 


		public RESTClientTLSEstablishedEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientTLSHandshakeEventArgs

	public class RESTClientTLSHandshakeEventArgs : EventArgs
	{
				internal String Charset;
		internal String _Host;
/// <summary>
/// Same read-only Host plus writable Abort pattern as the established-session args, with the same
/// false default.
/// </summary>
internal Boolean _Abort;
		public String Host { 
			get { 
			return this._Host; 
			} 
		} 

public Boolean Abort { 
			get { 
			return this._Abort; 
			} 
			set { 
			this._Abort = value;
			} 
		} 


		public RESTClientTLSHandshakeEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientTLSPSKEventArgs

	public class RESTClientTLSPSKEventArgs : EventArgs
	{
				internal String Charset;
		internal String _Host;
/// <summary>
/// Host and Hint are both get-only, so a handler can read them but has no property here to return a
/// value.
/// </summary>
internal String _Hint;
		public String Host { 
			get { 
			return this._Host; 
			} 
		} 

public String Hint { 
			get { 
			return this._Hint; 
			} 
		} 


		public RESTClientTLSPSKEventArgs ()
		{

		}
	}

	#endregion

	#region RESTClientTLSShutdownEventArgs

	public class RESTClientTLSShutdownEventArgs : EventArgs
	{
				internal String Charset;
		internal String _Host;
public String Host { 
			get { 
			return this._Host; 
			} 
		} 


		public RESTClientTLSShutdownEventArgs ()
		{

		}
	}

	#endregion


	#region RESTClientAsyncCompletedEventArgs

	/// <summary>
	/// Unlike the other event argument classes, this one has no Charset field; it carries only an
	/// error code and description, which default to 0 and null.
	/// </summary>
	public class RESTClientAsyncCompletedEventArgs : EventArgs
	{
				internal Int32 _ErrorCode;
internal String _Description;
		public Int32 ErrorCode { 
			get { 
			return this._ErrorCode; 
			} 
		} 

public String Description { 
			get { 
			return this._Description; 
			} 
		} 


		public RESTClientAsyncCompletedEventArgs ()
		{

		}
	}

	#endregion

}
