/*
 * Declares the callback delegate types that event members can be typed with. Most take the raising
 * object as Sender first and pass inputs by value. Parameters marked ref, such as Skip, Cancel,
 * Accept, Action or LocalPath, are how a handler answers back, because whatever it assigns is
 * visible to the code that invoked it. The TLS, chain-download and error delegates take no Sender,
 * and those among them that answer back do so through arrays instead of ref.
 */
namespace App.Items
{
  public delegate void AuthenticationHandler(object Sender, int AuthenticationType);
  public delegate void FileSourceHandler(object Sender, string FileName, long FileSize, ref int DataSource, ref string LocalPath, ref bool Skip);
  public delegate void CloseReasonHandler(object Sender, int CloseReason);
  public delegate void CertSignatureHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, ref bool ValidateSignature, ref bool ValidateChain);
  public delegate void CertValidityHandler(object Sender, string Cert, ref int Validity, ref int ValidationDetails, ref bool DoContinue);
  public delegate void TimestampSkipHandler(object Sender, string Filename, string Timestamp, ref bool Skip);
  /// <summary>
  /// Returns its result instead of writing to a parameter; with several handlers attached to one
  /// multicast instance, invoking it yields only the last handler's return value.
  /// </summary>
  public delegate object ObjectTransformHandler(object o);
  public delegate void TlsCertValidateHandler(string ServerHostname, string ServerIP, bool[] Accept);
  public delegate void ProgressCancelHandler(object Sender, long Total, long Current, ref bool Cancel);
  public delegate void FilenameHandler(object Sender, string Filename);
  public delegate void FileSizeSourceHandler(object Sender, string FileName, long FileSize, int DataSource);
  public delegate void CancelHandler(object Sender, ref bool Cancel);
  public delegate void ChainElementDownloadHandler(int ElementKind, string Cert, string CACert, string Location, int[] Action);
  public delegate void TotalProgressHandler(object Sender, long Total, long Current, ref bool Cancel);
  public delegate void TextLineHandler(object Sender, string TextLine);
  /// <summary>
  /// Takes Current before Total, the reverse of ProgressCancelHandler and TotalProgressHandler;
  /// both are long, so passing them in the wrong order still compiles.
  /// </summary>
  public delegate void CurrentProgressHandler(object Sender, long Current, long Total, ref bool Cancel);
  public delegate void CertHandler(object Sender, string Cert);
  public delegate void TlsAbortHandler(string Host, bool[] Abort);
  public delegate void CertChainLocationHandler(object Sender, string Cert, string CACert, string Location);
  public delegate void CertFoundHandler(object Sender, string IssuerRDN, byte[] SerialNumber, bool CertFound);
  public delegate void AuthTypeHandler(object Sender, int AuthType);
  public delegate void ConnectionTotalsHandler(object Sender, ref long TotalBytesSent, ref long TotalBytesReceived, ref string CloseReason);
  public delegate void UserChangeHandler(object Sender, int UserIndex, string UserName, int ChangeType);
  public delegate void ErrorHandler(int ErrorCode, string Description);
  public delegate void TlsEstablishedHandler(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
  public delegate void AcceptHandler(object Sender, ref bool Accept);
  public delegate void AuthMethodHandler(object Sender, string UserID, string AuthMethod, ref string AuthMethodPars, ref string AuthMethodData);
  public delegate void TlsCertNeededHandler(string Host, string CANames);
  public delegate void SkipHandler(object Sender, ref bool Skip);
  public delegate void FileActionHandler(object Sender, string Path, long FileSize, ref int DataSource, ref string LocalPath, ref int Action);
  public delegate void TlsConnectionHandler(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
  /// <summary>
  /// Same signature as AcceptHandler, yet a distinct type, so an instance of one cannot be assigned
  /// to a variable of the other without wrapping; the same holds for TlsEstablishedHandler and
  /// TlsConnectionHandler.
  /// </summary>
  public delegate void AcceptRequestHandler(object Sender, ref bool Accept);
  public delegate void AuthValidationHandler(object Sender, string UserID, string AuthMethod, string AuthToken, string AuthMethodData, ref string Valid);
  public delegate void TimestampFileHandler(object Sender, string Filename, string Timestamp);
  public delegate void KeyActionHandler(object Sender, int Algorithm, int Bits, string FingerprintSHA256, ref int Action);
  public delegate void FileReceivedHandler(object Sender, string FileName, long FileSize, int DataSource);
  public delegate void OverallProgressHandler(object Sender, long Processed, long Total, long OverallProcessed, long OverallTotal, ref bool Cancel);
  /// <summary>
  /// Buf is an array, so the caller sees the handler's writes into it; the int result follows
  /// multicast rules, so only the last attached handler's value reaches the caller.
  /// </summary>
  public delegate int BufferReadHandler(byte[] Buf);
  public delegate void CertLocationHandler(object Sender, string Cert, string Location);
  public delegate void PasswordTargetHandler(object Sender, string PasswordTarget, ref bool Cancel);
  public delegate void FileNameNotifyHandler(object Sender, string Filename);
}
