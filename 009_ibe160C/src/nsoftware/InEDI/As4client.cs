using System;
namespace nsoftware.InEDI {

/// <summary>
///   Information about the connected event.
/// </summary>
public class As4clientConnectedEventArgs : EventArgs {
	
	/// <summary>
	/// Charset is used only by the string views of byte payloads; null here defers the choice to
	/// Kb.U.
	/// </summary>
	internal string Charset = null;
	/// <summary>
	/// Fields stay at their defaults (0, null, false) until set inside the assembly, so handlers
	/// see those values when nothing was filled in.
	/// </summary>
	internal int _StatusCode = 0;
	internal string _Description = null;

	/// <summary>
	/// The status code received from the server.
	/// </summary>
	
	public int StatusCode {
		get { return _StatusCode; }
	}

	/// <summary>
	/// The description that was received from the server.
	/// </summary>
	
	public string Description {
		get { return _Description; }
	}
}


/// <summary>
///   Information about the disconnected event.
/// </summary>
public class As4clientDisconnectedEventArgs : EventArgs {
	
	internal string Charset = null;
	internal int _StatusCode = 0;
	internal string _Description = null;

	/// <summary>
	/// The status code received from the server.
	/// </summary>
	
	public int StatusCode {
		get { return _StatusCode; }
	}

	/// <summary>
	/// The description that was received from the server.
	/// </summary>
	
	public string Description {
		get { return _Description; }
	}
}


/// <summary>
///   Information about the end transfer event.
/// </summary>
public class As4clientEndTransferEventArgs : EventArgs {
	
	internal string Charset = null;
	/// <summary>
	/// Only 0 (received) and 1 (sent) are documented; other values are not mapped here.
	/// </summary>
	internal int _Direction = 0;

	/// <summary>
	/// 0 (received payload from the server), 1 (sent payload to the server).
	/// </summary>
	
	public int Direction {
		get { return _Direction; }
	}
}


/// <summary>
///   Information about the error event.
/// </summary>
public class As4clientErrorEventArgs : EventArgs {
	
	internal string Charset = null;
	internal int _ErrorCode = 0;
	internal string _Description = null;

	/// <summary>
	/// The error code.
	/// </summary>
	
	public int ErrorCode {
		get { return _ErrorCode; }
	}

	/// <summary>
	/// The error code description.
	/// </summary>
	
	public string Description {
		get { return _Description; }
	}
}


/// <summary>
///   Information about the header event.
/// </summary>
public class As4clientHeaderEventArgs : EventArgs {
	
	internal string Charset = null;
	internal string _Field = null;
	internal string _Value = null;

	/// <summary>
	/// The name of the header field.
	/// </summary>
	
	public string Field {
		get { return _Field; }
	}

	/// <summary>
	/// The value of the header field.
	/// </summary>
	
	public string Value {
		get { return _Value; }
	}
}


/// <summary>
///   Information about the log event.
/// </summary>
public class As4clientLogEventArgs : EventArgs {
	
	internal string Charset = null;
	internal string _LogType = null;
	internal string _LogMessage = null;

	/// <summary>
	/// The type of log entry.
	/// </summary>
	
	public string LogType {
		get { return _LogType; }
	}

	/// <summary>
	/// The log message.
	/// </summary>
	
	public string LogMessage {
		get { return _LogMessage; }
	}
}


/// <summary>
///   Information about the recipient info event.
/// </summary>
public class As4clientRecipientInfoEventArgs : EventArgs {
	
	internal string Charset = null;
	internal string _Issuer = null;
	internal string _SerialNumber = null;
	internal string _EncryptionAlgorithm = null;
	internal string _SubjectKeyIdentifier = null;

	/// <summary>
	/// The issuer of the certificate used to encrypt the S/MIME(rfc3851) entity.
	/// </summary>
	
	public string Issuer {
		get { return _Issuer; }
	}

	/// <summary>
	/// The serial number of the certificate used to encrypt the S / MIME(rfc3851) entity.
	/// </summary>
	
	public string SerialNumber {
		get { return _SerialNumber; }
	}

	/// <summary>
	/// The encryption algorithm used to encrypt the S/MIME(rfc3851) entity.
	/// </summary>
	
	public string EncryptionAlgorithm {
		get { return _EncryptionAlgorithm; }
	}

	/// <summary>
	/// The subject key identifier of the certificate used to encrypt the S/MIME(rfc3851) entity.
	/// </summary>
	
	public string SubjectKeyIdentifier {
		get { return _SubjectKeyIdentifier; }
	}
}


/// <summary>
///   Information about the set cookie event.
/// </summary>
public class As4clientSetCookieEventArgs : EventArgs {
	
	internal string Charset = null;
	internal string _Name = null;
	internal string _Value = null;
	internal string _Expires = null;
	internal string _Domain = null;
	internal string _Path = null;
	/// <summary>
	/// Defaults to false, so an unset flag reads as a non-secure cookie.
	/// </summary>
	internal bool _Secure = false;

	/// <summary>
	/// The cookie name.
	/// </summary>
	
	public string Name {
		get { return _Name; }
	}

	/// <summary>
	/// Additional information.
	/// </summary>
	
	public string Value {
		get { return _Value; }
	}

	/// <summary>
	/// The expiration time.
	/// </summary>
	
	public string Expires {
		get { return _Expires; }
	}

	/// <summary>
	/// The domain.
	/// </summary>
	
	public string Domain {
		get { return _Domain; }
	}

	/// <summary>
	/// The path of the cookie.
	/// </summary>
	
	public string Path {
		get { return _Path; }
	}

	/// <summary>
	/// Whether Secure is included in the cookie.
	/// </summary>
	
	public bool Secure {
		get { return _Secure; }
	}
}


/// <summary>
///   Information about the signer cert info event.
/// </summary>
public class As4clientSignerCertInfoEventArgs : EventArgs {
	
	internal string Charset = null;
	internal string _Issuer = null;
	internal string _SerialNumber = null;
	internal string _SubjectKeyIdentifier = null;

	/// <summary>
	/// The issuer of the certificate associated with the signature.
	/// </summary>
	
	public string Issuer {
		get { return _Issuer; }
	}

	/// <summary>
	/// The serial number of the certificate associated with the signature.
	/// </summary>
	
	public string SerialNumber {
		get { return _SerialNumber; }
	}

	/// <summary>
	/// The subject key identifier of the certificate associated with the signature.
	/// </summary>
	
	public string SubjectKeyIdentifier {
		get { return _SubjectKeyIdentifier; }
	}
}


/// <summary>
///   Information about the SSL server authentication event.
/// </summary>
public class As4clientSSLServerAuthenticationEventArgs : EventArgs {
	
	internal string Charset = null;
	/// <summary>
	/// Raw certificate bytes; CertEncoded decodes them with Charset on each read.
	/// </summary>
	internal byte[] _CertEncodedB = null;
	internal string _CertSubject = null;
	internal string _CertIssuer = null;
	internal string _Status = null;
	/// <summary>
	/// Starts false, so the certificate counts as rejected unless a handler sets Accept to true.
	/// </summary>
	internal bool _Accept = false;

	/// <summary>
	/// The certificate that was received from the server.
	/// </summary>
	
	public byte[] CertEncodedB {
		get { return _CertEncodedB; }
	}

	/// <summary>
	/// The certificate that was received from the server.
	/// </summary>
	public string CertEncoded {
		// Decodes the bytes again on every access, so cache the string if it is read many times.
		get { return ibe160C.Kb.U(CertEncodedB, Charset); }
	}

	/// <summary>
	/// The name of the certificate subject.
	/// </summary>
	
	public string CertSubject {
		get { return _CertSubject; }
	}

	/// <summary>
	/// The name of the certificate issuer.
	/// </summary>
	
	public string CertIssuer {
		get { return _CertIssuer; }
	}

	/// <summary>
	/// The status of this certificate.
	/// </summary>
	
	public string Status {
		get { return _Status; }
	}

	/// <summary>
	/// Whether the certificate is to be accepted.
	/// </summary>
	
	public bool Accept {
		// The only settable member in these event args, letting a handler pass its verdict back to
		// the component.
		get { return _Accept; }
		set { _Accept = value; }
	}
}


/// <summary>
///   Information about the SSL status event.
/// </summary>
public class As4clientSSLStatusEventArgs : EventArgs {
	
	internal string Charset = null;
	internal string _Message = null;

	/// <summary>
	/// The message received from the server.
	/// </summary>
	
	public string Message {
		get { return _Message; }
	}
}


/// <summary>
///   Information about the start transfer event.
/// </summary>
public class As4clientStartTransferEventArgs : EventArgs {
	
	internal string Charset = null;
	internal int _Direction = 0;

	/// <summary>
	/// 0 (received payload from the server), 1 (sent payload to the server).
	/// </summary>
	
	public int Direction {
		get { return _Direction; }
	}
}


/// <summary>
///   Information about the transfer event.
/// </summary>
public class As4clientTransferEventArgs : EventArgs {
	
	internal string Charset = null;
	internal int _Direction = 0;
	/// <summary>
	/// Long so the byte count holds payloads larger than int.MaxValue.
	/// </summary>
	internal long _BytesTransferred = 0;
	/// <summary>
	/// Percentage of the payload; for example 512 of 2048 bytes gives 25.
	/// </summary>
	internal int _PercentDone = 0;
	/// <summary>
	/// Null when no payload bytes came with this event, for example while sending.
	/// </summary>
	internal byte[] _TextB = null;

	/// <summary>
	/// A value indicating a payload being received from the server, or sent to the server.
	/// </summary>
	public int Direction {
		get { return _Direction; }
	}

	/// <summary>
	/// How many bytes of the payload have been transferred.
	/// </summary>
	public long BytesTransferred {
		get { return _BytesTransferred; }
	}

	/// <summary>
	/// How much of the payload has been transferred, as a percentage.
	/// </summary>
	public int PercentDone {
		get { return _PercentDone; }
	}

	/// <summary>
	/// The payload that was received from the server (if any).
	/// </summary>
	public byte[] TextB {
		get { return _TextB; }
	}

	/// <summary>
	/// The payload that was received from the server (if any).
	/// </summary>
	public string Text {
		// Decodes TextB with Charset each time it is read; what a null TextB gives depends on
		// Kb.U.
		get { return ibe160C.Kb.U(TextB, Charset); }
	}
}

}
