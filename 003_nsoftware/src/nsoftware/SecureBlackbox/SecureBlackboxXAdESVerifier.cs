/*
 * Holds the public-facing types for the XAdES verifier and the XML decryptor. There is an empty
 * design-time type editor, an exception type whose constructors wrap messages, inner exceptions or
 * core error objects, and one EventArgs class per decryptor event. In each EventArgs class,
 * read-only properties expose internal fields that the component fills before raising the event.
 * Settable properties such as Charset, CancelDecryption and Data let a handler pass values back.
 */
using Core;
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// The class declares no members, so all of its editor behaviour comes from TypeEditorBase.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutXAdESVerifierTypeEditor : TypeEditorBase {
}
}




namespace nsoftware.SecureBlackbox {
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

[Serializable]
public class SecureBlackboxXMLDecryptorException : SecureBlackboxException {
	public SecureBlackboxXMLDecryptorException() {}
	public SecureBlackboxXMLDecryptorException(string msg) : base(msg) { }
	public SecureBlackboxXMLDecryptorException(string msg, Exception e) : base(msg, e) { }
	/// <summary>
	/// These internal constructors turn core error objects into this public exception type.
	/// </summary>
	internal SecureBlackboxXMLDecryptorException(Core.SecureBlackboxException2 e) : base(e) { }
	internal SecureBlackboxXMLDecryptorException(SecureBlackboxErrorBase e) : base(e) { }
}



#region XMLDecryptor SuperCoreIntercept event.

/// <summary>
/// Charset is the one settable member here; OpId, Id and Obj are read-only for handlers.
/// </summary>
public class XMLDecryptorSupercoreInterceptEventArgs : EventArgs {
	internal string _charset;
	public int OpId {get { return _opId; } }
	internal int _opId;
	public string Id {get { return _id; } }
	internal string _id;
	public object Obj {get { return _obj; } }
	internal object _obj;
	public string Charset {get { return _charset; } set { _charset = value; } }
}

#endregion XMLDecryptor SuperCoreIntercept event.



#region XMLDecryptor DecryptionInfoNeeded event.

public class XMLDecryptorDecryptionInfoNeededEventArgs : EventArgs {
	internal bool _CancelDecryption;
	/// <summary>
	/// Setting this to true in a handler is how the handler asks for the decryption to be
	/// cancelled.
	/// </summary>
	public bool CancelDecryption {get { return _CancelDecryption; } set { _CancelDecryption = value; } }
	internal string Charset;
}

#endregion XMLDecryptor DecryptionInfoNeeded event.



#region XMLDecryptor Error event.

public class XMLDecryptorErrorEventArgs : EventArgs {
	public int ErrorCode {get { return _ErrorCode; } }
	internal int _ErrorCode;
	public string Description {get { return _Description; } }
	internal string _Description;
	internal string Charset;
}

#endregion XMLDecryptor Error event.



#region XMLDecryptor ExternalDecrypt event.

public class XMLDecryptorExternalDecryptEventArgs : EventArgs {
	public string OperationId {get { return _OperationId; } }
	internal string _OperationId;
	public string Algorithm {get { return _Algorithm; } }
	internal string _Algorithm;
	public string Pars {get { return _Pars; } }
	internal string _Pars;
	public string EncryptedData {get { return _EncryptedData; } }
	internal string _EncryptedData;
	/// <summary>
	/// Data is the only settable property of this event, so it is the handler's channel for
	/// returning a result.
	/// </summary>
	public string Data {get { return _Data; } set { _Data = value; } }
	internal string _Data;
	internal string Charset;
}

#endregion XMLDecryptor ExternalDecrypt event.



#region XMLDecryptor Notification event.

public class XMLDecryptorNotificationEventArgs : EventArgs {
	public string EventID {get { return _EventID; } }
	internal string _EventID;
	public string EventParam {get { return _EventParam; } }
	internal string _EventParam;
	internal string Charset;
}

#endregion XMLDecryptor Notification event.



#region XMLDecryptor SaveExternalData event.

public class XMLDecryptorSaveExternalDataEventArgs : EventArgs {
	/// <summary>
	/// The getter returns the stored array itself, not a copy, so a handler that changes its
	/// contents changes the stored data.
	/// </summary>
	public byte[] ExternalData {get { return _ExternalData; } }
	internal byte[] _ExternalData;
	internal string Charset;
}

#endregion XMLDecryptor SaveExternalData event.



#region XMLDecryptor AsyncCompleted event.

/// <summary>
/// Unlike the other argument classes in this file, this one has no Charset field.
/// </summary>
public class XMLDecryptorAsyncCompletedEventArgs : EventArgs {
	public int ErrorCode {get { return _ErrorCode; } }
	internal int _ErrorCode;
	public string Description {get { return _Description; } }
	internal string _Description;
}

#endregion XMLDecryptor AsyncCompleted event.


}
