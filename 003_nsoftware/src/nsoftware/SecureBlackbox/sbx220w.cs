/*
 * Supplies a LicenseProvider that, in runtime mode, takes a key saved in the license context,
 * copies it onto the Tlsserver instance and wraps its bytes in the returned license. Without a
 * saved key, it asks sbx220w.f.S for one and saves it in the context. The same file declares the
 * TSP server exception and its event-argument classes. Each event class exposes read-only data
 * through getters over internal fields, plus a few settable members (Accept, Allow, SignedData,
 * Time, Abort, PSK, Ciphersuite) that start at false or null for handlers to fill in.
 */
using System;
using System.Text;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
internal sealed class TlsserverExtraValues : LicenseProvider {
	/// <summary>
	/// A null context returns null at once. In runtime mode a saved key ends the call early. Design
	/// mode, or a runtime lookup that finds nothing, falls through to the second lookup, which
	/// never returns that key.
	/// </summary>
	public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
		int _error = 0;
		sbx220w.K _key = null;
		if (null == context) {
			return null;
		}
		if (context.UsageMode == LicenseUsageMode.Runtime) {
			string _keystr = null;
			try {
				// A SecurityException is swallowed, so a context that refuses the lookup is
				// treated as having no saved key.
				_keystr = context.GetSavedLicenseKey(type, null);
			} catch (System.Security.SecurityException) { }
			if (_keystr != null) {
				// The key is turned into bytes with Encoding.Default and a trailing NUL. For
				// example, "AB" becomes three bytes, the last being zero.
				_key = new sbx220w.K(Encoding.Default.GetBytes(_keystr + "\0"));
				// The instance must be a Tlsserver, because the cast throws InvalidCastException
				// for any other type.
				Tlsserver _boundType = (Tlsserver)instance;
				_boundType.RuntimeLicense = _keystr;
			}
			if (_key != null) {
				return _key;
			}
		}
		// _key is null whenever this point is reached, since a non-null key was already returned
		// above.
		if (_key == null) {
			string _keystr = null;
			try {
				// Any exception here leaves _keystr null, so nothing is saved and the method still
				// returns normally.
				_keystr = sbx220w.f.S(851, type, ref _error);
			} catch (Exception) { }
			if (_keystr != null) {
				// This stores the key under the same type that the runtime branch later passes to
				// GetSavedLicenseKey.
				context.SetSavedLicenseKey(type, _keystr);
			}
		}
		// Callers get a non-null License built from null on this path, rather than a null result.
		return new sbx220w.K(null);
	}
}
[Serializable()]
public class SecureBlackboxTspserverException : SecureBlackboxException {
	public SecureBlackboxTspserverException() :  base() { }
	public SecureBlackboxTspserverException(String msg) : base(msg) { }
	public SecureBlackboxTspserverException(String msg, Exception e) : base(msg, e) { }
	protected SecureBlackboxTspserverException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
	[System.Security.SecurityCritical]
	public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { base.GetObjectData(info, context); }
internal SecureBlackboxTspserverException(sbx220w.zi e) : base(e) { }
}

public class TspserverSupercoreInterceptEventArgs : EventArgs {
	internal int _opId;
	public int OpId { get { return _opId; } }
	public string Id { get { return _id; } }
	public object Obj { get { return _obj; } }
	/// <summary>
	/// Unlike the other event classes, Charset here is a public read-write property over an
	/// internal field.
	/// </summary>
	public string Charset { get { return _charset; } set { _charset = value; } }
	internal string _charset = null;
	internal string _id = null;
	internal object _obj = null;

}

public class TspserverAcceptEventArgs : EventArgs {
	public string RemoteAddress { get { return _RemoteAddress; } }
	public int RemotePort { get { return _RemotePort; } }
	/// <summary>
	/// Accept starts false, so it stays false unless a handler sets it.
	/// </summary>
	public bool Accept { get { return _Accept; } set { _Accept = value; } }
	internal string Charset = null;
	internal string _RemoteAddress = null;
	internal int _RemotePort = 0;
	internal bool _Accept = false;

}

public class TspserverAuthAttemptEventArgs : EventArgs {
	public long ConnectionID { get { return _ConnectionID; } }
	public string HTTPMethod { get { return _HTTPMethod; } }
	public string URI { get { return _URI; } }
	public string AuthMethod { get { return _AuthMethod; } }
	public string Username { get { return _Username; } }
	public string Password { get { return _Password; } }
	/// <summary>
	/// Allow starts false, so an attempt is reported as not allowed unless a handler sets it to
	/// true.
	/// </summary>
	public bool Allow { get { return _Allow; } set { _Allow = value; } }
	internal string Charset = null;
	internal long _ConnectionID = 0;
	internal string _HTTPMethod = null;
	internal string _URI = null;
	internal string _AuthMethod = null;
	internal string _Username = null;
	internal string _Password = null;
	internal bool _Allow = false;

}

public class TspserverConnectEventArgs : EventArgs {
	public long ConnectionID { get { return _ConnectionID; } }
	public string RemoteAddress { get { return _RemoteAddress; } }
	public int RemotePort { get { return _RemotePort; } }
	internal string Charset = null;
	internal long _ConnectionID = 0;
	internal string _RemoteAddress = null;
	internal int _RemotePort = 0;

}

public class TspserverDisconnectEventArgs : EventArgs {
	public long ConnectionID { get { return _ConnectionID; } }
	internal string Charset = null;
	internal long _ConnectionID = 0;

}

public class TspserverErrorEventArgs : EventArgs {
	public long ConnectionId { get { return _ConnectionId; } }
	public int ErrorCode { get { return _ErrorCode; } }
	public string Description { get { return _Description; } }
	internal string Charset = null;
	internal long _ConnectionId = 0;
	internal int _ErrorCode = 0;
	internal string _Description = null;

}

public class TspserverExternalSignEventArgs : EventArgs {
	public long ConnectionID { get { return _ConnectionID; } }
	public string OperationId { get { return _OperationId; } }
	public string HashAlgorithm { get { return _HashAlgorithm; } }
	public string Pars { get { return _Pars; } }
	public string Data { get { return _Data; } }
	/// <summary>
	/// SignedData is the only writable member here and starts null until a handler assigns it.
	/// </summary>
	public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
	internal string Charset = null;
	internal long _ConnectionID = 0;
	internal string _OperationId = null;
	internal string _HashAlgorithm = null;
	internal string _Pars = null;
	internal string _Data = null;
	internal string _SignedData = null;

}

public class TspserverNotificationEventArgs : EventArgs {
	public string EventID { get { return _EventID; } }
	public string EventParam { get { return _EventParam; } }
	internal string Charset = null;
	internal string _EventID = null;
	internal string _EventParam = null;

}

public class TspserverTimestampRequestEventArgs : EventArgs {
	public long ConnectionId { get { return _ConnectionId; } }
	public string HashAlgorithm { get { return _HashAlgorithm; } }
	public byte[] MessageImprint { get { return _MessageImprint; } }
	/// <summary>
	/// Both Time and Accept are writable. Time starts null and Accept starts false.
	/// </summary>
	public string Time { get { return _Time; } set { _Time = value; } }
	public bool Accept { get { return _Accept; } set { _Accept = value; } }
	internal string Charset = null;
	internal long _ConnectionId = 0;
	internal string _HashAlgorithm = null;
	internal byte[] _MessageImprint = null;
	internal string _Time = null;
	internal bool _Accept = false;

}

public class TspserverTLSCertValidateEventArgs : EventArgs {
	public long ConnectionID { get { return _ConnectionID; } }
	public bool Accept { get { return _Accept; } set { _Accept = value; } }
	internal string Charset = null;
	internal long _ConnectionID = 0;
	internal bool _Accept = false;

}

public class TspserverTLSEstablishedEventArgs : EventArgs {
	public long ConnectionID { get { return _ConnectionID; } }
	internal string Charset = null;
	internal long _ConnectionID = 0;

}

public class TspserverTLSHandshakeEventArgs : EventArgs {
	public long ConnectionID { get { return _ConnectionID; } }
	public string ServerName { get { return _ServerName; } }
	/// <summary>
	/// Abort starts false and stays so unless a handler sets it.
	/// </summary>
	public bool Abort { get { return _Abort; } set { _Abort = value; } }
	internal string Charset = null;
	internal long _ConnectionID = 0;
	internal string _ServerName = null;
	internal bool _Abort = false;

}

public class TspserverTLSPSKEventArgs : EventArgs {
	public long ConnectionID { get { return _ConnectionID; } }
	public string Identity { get { return _Identity; } }
	/// <summary>
	/// PSK and Ciphersuite are both writable and start null. Identity is read-only.
	/// </summary>
	public string PSK { get { return _PSK; } set { _PSK = value; } }
	public string Ciphersuite { get { return _Ciphersuite; } set { _Ciphersuite = value; } }
	internal string Charset = null;
	internal long _ConnectionID = 0;
	internal string _Identity = null;
	internal string _PSK = null;
	internal string _Ciphersuite = null;

}

public class TspserverTLSShutdownEventArgs : EventArgs {
	public long ConnectionID { get { return _ConnectionID; } }
	internal string Charset = null;
	internal long _ConnectionID = 0;

}
}
