//////////////////////
// OftpserverAcceptFileEventArgs
//////////////////////

using System;

namespace nsoftware.InEDI {
public class OftpserverAcceptFileEventArgs : EventArgs {
	internal String Charset = null;

  #region Fields

  /// <summary>
  /// Code in this assembly fills these internal fields before raising the event; the properties
  /// expose them to the handler.
  /// </summary>
  internal String _ConnectionId = null;
  internal String _VirtualFileName = null;
  internal String _VirtualFileDate = null;
  internal String _Destination = null;
  internal String _Originator = null;
  /// <summary>
  /// Accept and Overwrite start as false and Filename as null, and they keep those values unless a
  /// handler assigns them.
  /// </summary>
  internal Boolean _Accept = false;
  internal String _Filename = null;
  internal Boolean _Overwrite = false;
  internal Int32 _ErrorCode = 0;
  internal String _ErrorDescription = null;

  #endregion

	#region Constructor

  public OftpserverAcceptFileEventArgs() {}
	#endregion

 	#region Properties

	public String ConnectionId {
		get { return _ConnectionId; }}

	public String VirtualFileName {
		get { return _VirtualFileName; }}

	public String VirtualFileDate {
		get { return _VirtualFileDate; }}

	public String Destination {
		get { return _Destination; }}

	public String Originator {
		get { return _Originator; }}

	/// <summary>
	/// Accept, Filename, Overwrite, ErrorCode and ErrorDescription are writable, the only members a
	/// handler can change; the connection id and the virtual file name, date, destination and
	/// originator are read-only.
	/// </summary>
	public Boolean Accept { 
		get { return _Accept; }
		set { _Accept = value; }}

	public String Filename { 
		get { return _Filename; }
		set { _Filename = value; }}

	public Boolean Overwrite { 
		get { return _Overwrite; }
		set { _Overwrite = value; }}

	public Int32 ErrorCode {
		get { return _ErrorCode; }
		set { _ErrorCode = value; }}

	public String ErrorDescription {
		get { return _ErrorDescription; }
		set { _ErrorDescription = value; }}
	#endregion
}

}
