//////////////////////
// OftpserverStartTransferEventArgs
//////////////////////

using System;

namespace nsoftware.InEDI {
public class OftpserverStartTransferEventArgs : EventArgs {
	internal String Charset = null;

  #region Fields

  internal String _ConnectionId = null;
  /// <summary>
  /// These internal fields are set by code in this assembly; Direction is an integer that defaults
  /// to 0.
  /// </summary>
  internal Int32 _Direction = 0;
  internal String _LocalFile = null;
  internal String _VirtualFileName = null;
  internal String _VirtualFileDate = null;
  internal String _Destination = null;
  internal String _Originator = null;

  #endregion

	#region Constructor

  public OftpserverStartTransferEventArgs() {}
	#endregion

 	#region Properties

	public String ConnectionId {
		get { return _ConnectionId; }}

	public Int32 Direction {
		get { return _Direction; }}

	/// <summary>
	/// LocalFile is the only property with a setter, so a handler can supply or replace the local
	/// path while the other transfer fields stay read-only.
	/// </summary>
	public String LocalFile { 
		get { return _LocalFile; }
		set { _LocalFile = value; }}

	public String VirtualFileName {
		get { return _VirtualFileName; }}

	public String VirtualFileDate {
		get { return _VirtualFileDate; }}

	public String Destination {
		get { return _Destination; }}

	public String Originator {
		get { return _Originator; }}
	#endregion
}

}
