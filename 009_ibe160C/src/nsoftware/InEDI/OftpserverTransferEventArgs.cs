//////////////////////
// OftpserverTransferEventArgs
//////////////////////

using System;

namespace nsoftware.InEDI {
public class OftpserverTransferEventArgs : EventArgs {
	internal String Charset = null;

  #region Fields

  internal String _ConnectionId = null;
  internal Int32 _Direction = 0;
  internal String _LocalFile = null;
  internal String _VirtualFileName = null;
  internal String _VirtualFileDate = null;
  internal String _Destination = null;
  internal String _Originator = null;
  /// <summary>
  /// BytesTransferred is an Int64, so counts above 2,147,483,647 bytes do not overflow.
  /// </summary>
  internal Int64 _BytesTransferred = 0;
  internal Byte[] _TextB = null;

  #endregion

	#region Constructor

  public OftpserverTransferEventArgs() {}
	#endregion

 	#region Properties

	public String ConnectionId {
		get { return _ConnectionId; }}

	public Int32 Direction {
		get { return _Direction; }}

	public String LocalFile {
		get { return _LocalFile; }}

	public String VirtualFileName {
		get { return _VirtualFileName; }}

	public String VirtualFileDate {
		get { return _VirtualFileDate; }}

	public String Destination {
		get { return _Destination; }}

	public String Originator {
		get { return _Originator; }}

	public Int64 BytesTransferred {
		get { return _BytesTransferred; }}

	/// <summary>
	/// TextB returns the stored array itself rather than a copy, so changing its contents also
	/// changes what Text returns.
	/// </summary>
	public Byte[] TextB {
		get { return _TextB; }}
	/// <summary>
	/// Text is recomputed on every read by passing _TextB and Charset to ibe160C.Kb.U.
	/// </summary>
	public String Text {
		get {return ibe160C.Kb.U(_TextB, Charset);  }}
	#endregion
}

}
