using System;

namespace nsoftware.IPWorks {
	// Event data of LicensedComponent, absent from the shipped files. Written from the component's Fire methods:
	// the fields they fill, the public read-only view, and setters where the component reads the value back.
	public class S3BucketListEventArgs : EventArgs {
		internal string Charset;
		internal string _BucketName;
		internal string _CreationDate;
		internal string _OwnerId;
		internal string _OwnerName;
		public string BucketName { get { return _BucketName; } }
		public string CreationDate { get { return _CreationDate; } }
		public string OwnerId { get { return _OwnerId; } }
		public string OwnerName { get { return _OwnerName; } }
	}

	public class S3EndTransferEventArgs : EventArgs {
		internal string Charset;
		internal int _Direction;
		public int Direction { get { return _Direction; } }
	}

	public class S3ErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class S3FragmentCompleteEventArgs : EventArgs {
		internal string Charset;
		internal int _FragmentNumber;
		internal int _FragmentCount;
		internal bool _Interrupt;
		public int FragmentNumber { get { return _FragmentNumber; } }
		public int FragmentCount { get { return _FragmentCount; } }
		public bool Interrupt { get { return _Interrupt; } set { _Interrupt = value; } }
	}

	public class S3HeaderEventArgs : EventArgs {
		internal string Charset;
		internal string _Field;
		internal string _Value;
		public string Field { get { return _Field; } }
		public string Value { get { return _Value; } }
	}

	public class S3LogEventArgs : EventArgs {
		internal string Charset;
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;
		public int LogLevel { get { return _LogLevel; } }
		public string Message { get { return _Message; } }
		public string LogType { get { return _LogType; } }
	}

	public class S3MetadataListEventArgs : EventArgs {
		internal string Charset;
		internal string _Name;
		internal string _Value;
		public string Name { get { return _Name; } }
		public string Value { get { return _Value; } }
	}

	public class S3ObjectListEventArgs : EventArgs {
		internal string Charset;
		internal string _BucketName;
		internal string _ObjectName;
		internal string _LastModified;
		internal long _Size;
		internal string _ETag;
		internal string _OwnerId;
		internal string _OwnerName;
		internal string _UploadId;
		internal string _VersionId;
		internal bool _LatestVersion;
		internal bool _Deleted;
		public string BucketName { get { return _BucketName; } }
		public string ObjectName { get { return _ObjectName; } }
		public string LastModified { get { return _LastModified; } }
		public long Size { get { return _Size; } }
		public string ETag { get { return _ETag; } }
		public string OwnerId { get { return _OwnerId; } }
		public string OwnerName { get { return _OwnerName; } }
		public string UploadId { get { return _UploadId; } }
		public string VersionId { get { return _VersionId; } }
		public bool LatestVersion { get { return _LatestVersion; } }
		public bool Deleted { get { return _Deleted; } }
	}

	public class S3PartListEventArgs : EventArgs {
		internal string Charset;
		internal int _PartNumber;
		internal string _ObjectName;
		internal string _LastModified;
		internal long _Size;
		internal string _ETag;
		internal string _OwnerId;
		internal string _OwnerName;
		public int PartNumber { get { return _PartNumber; } }
		public string ObjectName { get { return _ObjectName; } }
		public string LastModified { get { return _LastModified; } }
		public long Size { get { return _Size; } }
		public string ETag { get { return _ETag; } }
		public string OwnerId { get { return _OwnerId; } }
		public string OwnerName { get { return _OwnerName; } }
	}

	public class S3PrefixListEventArgs : EventArgs {
		internal string Charset;
		internal string _BucketName;
		internal string _Prefix;
		public string BucketName { get { return _BucketName; } }
		public string Prefix { get { return _Prefix; } }
	}

	public class S3ProgressEventArgs : EventArgs {
		internal string Charset;
		internal int _Direction;
		internal long _BytesTransferred;
		internal long _TotalBytes;
		internal int _PercentDone;
		public int Direction { get { return _Direction; } }
		public long BytesTransferred { get { return _BytesTransferred; } }
		public long TotalBytes { get { return _TotalBytes; } }
		public int PercentDone { get { return _PercentDone; } }
	}

	public class S3SSLServerAuthenticationEventArgs : EventArgs {
		internal string Charset;
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		internal bool _Accept;
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		public string CertEncoded { get { return Asn1Support.EncodingHelper.ToText(_CertEncodedB, Charset); } }
		public string CertSubject { get { return _CertSubject; } }
		public string CertIssuer { get { return _CertIssuer; } }
		public string Status { get { return _Status; } }
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}

	public class S3SSLStatusEventArgs : EventArgs {
		internal string Charset;
		internal string _Message;
		public string Message { get { return _Message; } }
	}

	public class S3StartTransferEventArgs : EventArgs {
		internal string Charset;
		internal int _Direction;
		public int Direction { get { return _Direction; } }
	}

	public class S3TransferEventArgs : EventArgs {
		internal string Charset;
		internal int _Direction;
		internal long _BytesTransferred;
		internal int _PercentDone;
		internal byte[] _TextB;
		public int Direction { get { return _Direction; } }
		public long BytesTransferred { get { return _BytesTransferred; } }
		public int PercentDone { get { return _PercentDone; } }
		public byte[] TextB { get { return _TextB; } }
		public string Text { get { return Asn1Support.EncodingHelper.ToText(_TextB, Charset); } }
	}
}
