/*
 * Event-argument classes that carry data from a CAdES signer to its handlers for the timestamp,
 * TLS and async-completion events. Each value sits in an internal field that same-assembly code
 * fills in, and a public property exposes it. Most properties are get-only. The ones with setters
 * (ValidateTimestamp, ValidateChain, TimestampResponse, SuppressDefault, Cancel, Accept, Abort)
 * are the only way a handler can write a value back onto the shared instance. The parameterless
 * constructors set nothing, so every field keeps its default (null, 0 or false) until internal
 * code assigns it.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Identifies a found timestamp by Index and by its signer's issuer RDN, serial number and
	/// subject key ID. The two settable flags let the handler choose whether the timestamp and its
	/// chain get validated.
	/// </summary>
	public class CAdESSignerTimestampFoundEventArgs : EventArgs {
		internal int _Index;
		public int Index {
			get { return _Index; }
		}
		internal string Charset;

		internal string _EntityLabel;
		public string EntityLabel {
			get { return _EntityLabel; }
		}

		internal string _IssuerRDN;
		public string IssuerRDN {
			get { return _IssuerRDN; }
		}

		/// <summary>
		/// The getter hands out the stored array itself, not a copy, so a handler that changes its
		/// bytes changes the field.
		/// </summary>
		internal byte[] _SerialNumber;
		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}

		internal byte[] _SubjectKeyID;
		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}

		internal bool _CertFound;
		public bool CertFound {
			get { return _CertFound; }
		}

		internal bool _ValidateTimestamp;
		public bool ValidateTimestamp {
			get { return _ValidateTimestamp; }
			set { _ValidateTimestamp = value; }
		}

		internal bool _ValidateChain;
		public bool ValidateChain {
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}

		public CAdESSignerTimestampFoundEventArgs() {}
	}

	/// <summary>
	/// Gives the TSA and the prepared request as strings; the handler can fill in
	/// TimestampResponse.
	/// </summary>
	public class CAdESSignerTimestampRequestEventArgs : EventArgs {
		internal string Charset;

		internal string _TSA;
		public string TSA {
			get { return _TSA; }
		}

		internal string _TimestampRequest;
		public string TimestampRequest {
			get { return _TimestampRequest; }
		}

		internal string _TimestampResponse;
		public string TimestampResponse {
			get { return _TimestampResponse; }
			set { _TimestampResponse = value; }
		}

		/// <summary>
		/// Defaults to false, since the constructor leaves it unset.
		/// </summary>
		internal bool _SuppressDefault;
		public bool SuppressDefault {
			get { return _SuppressDefault; }
			set { _SuppressDefault = value; }
		}

		public CAdESSignerTimestampRequestEventArgs() {}
	}

	/// <summary>
	/// Carries the same identity fields as the found event, plus the time and three integer
	/// results; only Cancel is writable.
	/// </summary>
	public class CAdESSignerTimestampValidatedEventArgs : EventArgs {
		internal int _Index;
		public int Index {
			get { return _Index; }
		}
		internal string Charset;

		internal string _EntityLabel;
		public string EntityLabel {
			get { return _EntityLabel; }
		}

		internal string _IssuerRDN;
		public string IssuerRDN {
			get { return _IssuerRDN; }
		}

		internal byte[] _SerialNumber;
		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}

		internal byte[] _SubjectKeyID;
		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}

		internal string _Time;
		public string Time {
			get { return _Time; }
		}

		/// <summary>
		/// Exposed as a raw int; this class gives the number no meaning of its own.
		/// </summary>
		internal int _ValidationResult;
		public int ValidationResult {
			get { return _ValidationResult; }
		}

		internal int _ChainValidationResult;
		public int ChainValidationResult {
			get { return _ChainValidationResult; }
		}

		internal int _ChainValidationDetails;
		public int ChainValidationDetails {
			get { return _ChainValidationDetails; }
		}

		/// <summary>
		/// Defaults to false until a handler sets it.
		/// </summary>
		internal bool _Cancel;
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}

		public CAdESSignerTimestampValidatedEventArgs() {}
	}

	/// <summary>
	/// Read-only host and CA names; the class has no member through which a handler can return a
	/// certificate.
	/// </summary>
	public class CAdESSignerTLSCertNeededEventArgs : EventArgs {
		internal string Charset;

		internal string _Host;
		public string Host {
			get { return _Host; }
		}

		internal string _CANames;
		public string CANames {
			get { return _CANames; }
		}

		public CAdESSignerTLSCertNeededEventArgs() {}
	}

	public class CAdESSignerTLSCertValidateEventArgs : EventArgs {
		internal string Charset;

		internal string _ServerHost;
		public string ServerHost {
			get { return _ServerHost; }
		}

		internal string _ServerIP;
		public string ServerIP {
			get { return _ServerIP; }
		}

		/// <summary>
		/// Starts false unless internal code sets it before raising the event.
		/// </summary>
		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

		public CAdESSignerTLSCertValidateEventArgs() {}
	}

	/// <summary>
	/// Reports the negotiated version, ciphersuite and connection ID for Host; Abort is the only
	/// value a handler can change.
	/// </summary>
	public class CAdESSignerTLSEstablishedEventArgs : EventArgs {
		internal string Charset;

		internal string _Host;
		public string Host {
			get { return _Host; }
		}

		internal string _Version;
		public string Version {
			get { return _Version; }
		}

		internal string _Ciphersuite;
		public string Ciphersuite {
			get { return _Ciphersuite; }
		}

		internal byte[] _ConnectionId;
		public byte[] ConnectionId {
			get { return _ConnectionId; }
		}

		internal bool _Abort;
		public bool Abort {
			get { return _Abort; }
			set { _Abort = value; }
		}

		public CAdESSignerTLSEstablishedEventArgs() {}
	}

	public class CAdESSignerTLSHandshakeEventArgs : EventArgs {
		internal string Charset;

		internal string _Host;
		public string Host {
			get { return _Host; }
		}

		internal bool _Abort;
		public bool Abort {
			get { return _Abort; }
			set { _Abort = value; }
		}

		public CAdESSignerTLSHandshakeEventArgs() {}
	}

	public class CAdESSignerTLSShutdownEventArgs : EventArgs {
		internal string Charset;

		internal string _Host;
		public string Host {
			get { return _Host; }
		}

		public CAdESSignerTLSShutdownEventArgs() {}
	}
	/// <summary>
	/// Holds an error code and description, both read-only; they are 0 and null until assigned.
	/// </summary>
	public class CAdESSignerAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal string _Description;
		public string Description {
			get { return _Description; }
		}
		public CAdESSignerAsyncCompletedEventArgs() {}
	}
}
