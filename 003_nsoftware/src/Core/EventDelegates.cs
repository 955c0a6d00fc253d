/*
 * Declares the callback signatures that components raise to their owners. A ref parameter is the
 * handler's way to answer: whatever the handler assigns to Action, Cancel, Accept, Skip, Proceed
 * or Signature is what the raising code sees once the call returns.
 */
using System;

namespace Core {
	public delegate void KeyFingerprintEvent(Object Sender, Int32 Algorithm, Int32 Bits, String FingerprintSHA256, ref Int32 Action);
	public delegate void FilenameEvent(Object Sender, String Filename);
	/// <summary>
	/// Total and Current are Int64, so byte counts beyond 2 GB fit. Note the order: Total comes
	/// before Current.
	/// </summary>
	public delegate void ProgressEvent(Object Sender, Int64 Total, Int64 Current, ref bool Cancel);
	public delegate void NotifyEvent(Object Sender);
	public delegate void SignatureValidationEvent(Object Sender, String IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound,
	  ref bool ValidateSignature, ref bool ValidateChain);
	public delegate void CertificateEvent(Object Sender, String Cert);
	public delegate void TextLanguageEvent(Object Sender, byte[] Text, byte[] Language);
	public delegate void CertificateDownloadEvent(Object Sender, String Cert, String CACert, String Location);
	public delegate void AcceptEvent(Object Sender, ref bool Accept);
	public delegate void CertificateLocationEvent(Object Sender, String Cert, String CACert, String Location);
	public delegate void FileOperationEvent(Object Sender, Int32 Operation, String RemotePath, String LocalPath, ref bool Skip, ref bool Cancel);
	/// <summary>
	/// Signature is ref byte[], so the handler can hand back a new array of any length rather than
	/// fill one it was given.
	/// </summary>
	public delegate void RemoteSignEvent(Object Sender, byte[] Hash, ref byte[] Signature);
	public delegate void LocationEvent(Object Sender, String Cert, String Location);
	public delegate void SignatureFoundEvent(Object Sender, String IssuerRDN, byte[] SerialNumber, bool CertFound);
	public delegate void CancelEvent(Object Sender, ref bool Cancel);
	/// <summary>
	/// This is the only delegate here with no Sender and a non-void return, so the transformed
	/// object is whatever the handler returns.
	/// </summary>
	public delegate Object ObjectTransformEvent(Object o);
	public delegate void AcceptRequestEvent(Object Sender, ref bool Accept);
	public delegate void FileSizeEvent(Object Sender, String FileName, Int64 FileSize, Int32 DataSource);
	public delegate void TarFileEvent(Object Sender, String TarFilename, ref bool Proceed);
}
