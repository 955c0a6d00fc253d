using System;
#if WINCE
#else
using System.ComponentModel;
#endif

namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxArchiveReaderException : SecureBlackboxException {
		public SecureBlackboxArchiveReaderException() : base() { }
		public SecureBlackboxArchiveReaderException(string msg) : base(msg) { }
		public SecureBlackboxArchiveReaderException(string msg, Exception e) : base(msg, e) { }
		internal SecureBlackboxArchiveReaderException(Core.SecureBlackboxException2 e) : base(e){} 
	}
	public class ArchiveReaderSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;
		public int OpId { get {return _opId;} }
		public string Id { get {return _id;} }
		public System.Object Obj { get {return _obj;} }
		public string Charset { get { return _charset; } set { _charset = value; } }
	}
	public class ArchiveReaderActionNeededEventArgs : EventArgs {
		internal string Charset;
		internal int _WhatFor;
		internal string _EntryPath;
		internal string _DestPath;
		internal string _Description;
		internal int _Action;
		public int WhatFor { get {return _WhatFor;} }
		public string EntryPath { get {return _EntryPath;} }
		public string DestPath { get {return _DestPath;} }
		public string Description { get {return _Description;} }
		public int Action { get { return _Action; }
			set { _Action = value; } }
	}
	public class ArchiveReaderAfterExtractFileEventArgs : EventArgs {
		internal string Charset;
		internal string _Path;
		internal long _FileSize;
		internal int _DataSource;
		public string Path { get {return _Path;} }
		public long FileSize { get {return _FileSize;} }
		public int DataSource { get {return _DataSource;} }
	}
	public class ArchiveReaderBeforeExtractFileEventArgs : EventArgs {
		internal string Charset;
		internal string _Path;
		internal long _FileSize;
		internal int _DataSource;
		internal string _ExtractionPath;
		internal bool _Skip;
		public string Path { get {return _Path;} }
		public long FileSize { get {return _FileSize;} }
		public int DataSource { get { return _DataSource; }
			set { _DataSource = value; } }
		public string ExtractionPath { get { return _ExtractionPath; }
			set { _ExtractionPath = value; } }
		public bool Skip { get { return _Skip; }
			set { _Skip = value; } }
	}
	public class ArchiveReaderDecryptionPasswordNeededEventArgs : EventArgs {
		internal string Charset;
		internal string _PasswordTarget;
		internal bool _Cancel;
		public string PasswordTarget { get {return _PasswordTarget;} }
		public bool Cancel { get { return _Cancel; }
			set { _Cancel = value; } }
	}
	public class ArchiveReaderErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get {return _ErrorCode;} }
		public string Description { get {return _Description;} }
	}
	public class ArchiveReaderNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		public string EventID { get {return _EventID;} }
		public string EventParam { get {return _EventParam;} }
	}
	public class ArchiveReaderProgressEventArgs : EventArgs {
		internal string Charset;
		internal long _Processed;
		internal long _Total;
		internal long _OverallProcessed;
		internal long _OverallTotal;
		internal bool _Cancel;
		public long Processed { get {return _Processed;} }
		public long Total { get {return _Total;} }
		public long OverallProcessed { get {return _OverallProcessed;} }
		public long OverallTotal { get {return _OverallTotal;} }
		public bool Cancel { get { return _Cancel; }
			set { _Cancel = value; } }
	}
	public class ArchiveReaderRecipientFoundEventArgs : EventArgs {
		internal string Charset;
		internal string _PublicKeyHash;
		internal bool _CertFound;
		public string PublicKeyHash { get {return _PublicKeyHash;} }
		public bool CertFound { get {return _CertFound;} }
	}
	public class ArchiveReaderSignatureFoundEventArgs : EventArgs {
		internal string Charset;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal bool _CertFound;
		internal bool _ValidateSignature;
		internal bool _ValidateChain;
		public string IssuerRDN { get {return _IssuerRDN;} }
		public byte[] SerialNumber { get {return _SerialNumber;} }
		public byte[] SubjectKeyID { get {return _SubjectKeyID;} }
		public bool CertFound { get {return _CertFound;} }
		public bool ValidateSignature { get { return _ValidateSignature; }
			set { _ValidateSignature = value; } }
		public bool ValidateChain { get { return _ValidateChain; }
			set { _ValidateChain = value; } }
	}
	public class ArchiveReaderAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get {return _ErrorCode;} }
		public string Description { get {return _Description;} }
	}
}
