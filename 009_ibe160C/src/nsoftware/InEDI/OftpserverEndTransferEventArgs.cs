//////////////////////
// OftpserverEndTransferEventArgs
//////////////////////

using System;

namespace nsoftware.InEDI {
public class OftpserverEndTransferEventArgs : EventArgs {
	internal String Charset = null;

  #region Fields

  /// <summary>
  /// Code in this assembly sets these internal fields; the properties below expose them to the
  /// handler.
  /// </summary>
  internal String _ConnectionId = null;
  internal Int32 _Direction = 0;
  internal String _LocalFile = null;
  internal String _VirtualFileName = null;
  internal String _VirtualFileDate = null;
  internal String _Destination = null;
  internal String _Originator = null;
  internal Int32 _ReasonCode = 0;
  internal String _ReasonText = null;
  /// <summary>
  /// FileSize is an Int64, so sizes above Int32's limit of 2,147,483,647 bytes still fit.
  /// </summary>
  internal Int64 _FileSize = 0;
  internal String _FileHash = null;
  internal Boolean _SendEndResponse = false;

  #endregion

	#region Constructor

  public OftpserverEndTransferEventArgs() {}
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

	public Int32 ReasonCode {
		get { return _ReasonCode; }}

	public String ReasonText {
		get { return _ReasonText; }}

	public Int64 FileSize {
		get { return _FileSize; }}

	public String FileHash {
		get { return _FileHash; }}

	/// <summary>
	/// SendEndResponse starts as false and is the only writable property; every transfer detail,
	/// reason and hash is read-only to the handler.
	/// </summary>
	public Boolean SendEndResponse { 
		get { return _SendEndResponse; }
		set { _SendEndResponse = value; }}
	#endregion
}

}
