namespace nsoftware.IPWorksEncrypt {
using System;
using System.ComponentModel;
using nsoftware.IPWorksEncrypt;

	/// <summary>
	/// ErrorCode stays 0 and Description null unless the raising code fills them.
	/// </summary>
	public class CMSErrorEventArgs : EventArgs {
	
	
		
		/// <summary>
		/// A code indicating the error.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }

		/// <summary>
		/// Text description of the error.
		/// </summary>
		public string Description { get { return _Description; } }

		internal string Charset = null;

		internal int _ErrorCode = 0;
		internal string _Description = null;

	}

	public class CMSLogEventArgs : EventArgs {
	
	
		
		/// <summary>
		/// The log level of the current message.
		/// </summary>
		public int LogLevel { get { return _LogLevel; } }

		/// <summary>
		/// The log message.
		/// </summary>
		public string Message { get { return _Message; } }

		/// <summary>
		/// The type of log entry.
		/// </summary>
		public string LogType { get { return _LogType; } }

		internal string Charset = null;

		internal int _LogLevel = 0;
		internal string _Message = null;
		internal string _LogType = null;

	}

	/// <summary>
	/// All four strings stay null unless the raising code sets them, so handlers should allow for
	/// missing values.
	/// </summary>
	public class CMSRecipientInfoEventArgs : EventArgs {
	
	
		
		/// <summary>
		/// The issuer of the certificate.
		/// </summary>
		public string Issuer { get { return _Issuer; } }

		/// <summary>
		/// The serial number of the certificate.
		/// </summary>
		public string SerialNumber { get { return _SerialNumber; } }

		/// <summary>
		/// The subject key identifier.
		/// </summary>
		public string SubjectKeyIdentifier { get { return _SubjectKeyIdentifier; } }

		/// <summary>
		/// The encryption algorithm used for encryption a session key.
		/// </summary>
		public string EncryptionAlgorithm { get { return _EncryptionAlgorithm; } }

		internal string Charset = null;

		internal string _Issuer = null;
		internal string _SerialNumber = null;
		internal string _SubjectKeyIdentifier = null;
		internal string _EncryptionAlgorithm = null;

	}

	/// <summary>
	/// CertEncoded is not stored; every read decodes CertEncodedB again with Charset.
	/// </summary>
	public class CMSSignerCertInfoEventArgs : EventArgs {
	
	
		
		/// <summary>
		/// The issuer of the certificate.
		/// </summary>
		public string Issuer { get { return _Issuer; } }

		/// <summary>
		/// The serial number of the certificate.
		/// </summary>
		public string SerialNumber { get { return _SerialNumber; } }

		/// <summary>
		/// The subjectkey identifier.
		/// </summary>
		public string SubjectKeyIdentifier { get { return _SubjectKeyIdentifier; } }

		/// <summary>
		/// The full certificate in encoded form.
		/// </summary>
		public byte[] CertEncodedB { get { return _CertEncodedB; } }

		/// <summary>
		/// The full certificate in encoded form.
		/// </summary>
		public string CertEncoded { get { return XmlEncryption.StringCodec.Decode(CertEncodedB, Charset); } }

		/// <summary>
		/// Unlike the other argument classes, this Charset is read: it must be set before handlers
		/// run or CertEncoded decodes with null.
		/// </summary>
		internal string Charset = null;

		internal string _Issuer = null;
		internal string _SerialNumber = null;
		internal string _SubjectKeyIdentifier = null;
		/// <summary>
		/// CertEncodedB returns this same array, so a handler that edits it changes what every
		/// later reader of these args sees.
		/// </summary>
		internal byte[] _CertEncodedB = null;

	}

} // end namespace
