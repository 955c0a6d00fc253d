//////////////////////
// OftpserverEndResponseEventArgs
//////////////////////

using System;

namespace nsoftware.InEDI {
public class OftpserverEndResponseEventArgs : EventArgs {
	internal String Charset = null;

  #region Fields

  /// <summary>
  /// Code in this assembly fills these internal fields before the event is raised.
  /// </summary>
  internal String _ConnectionId = null;
  internal String _VirtualFileName = null;
  internal String _VirtualFileDate = null;
  internal String _Destination = null;
  internal String _Originator = null;
  internal String _Creator = null;
  internal Int32 _ReasonCode = 0;
  internal String _ReasonText = null;
  internal String _FileHash = null;
  internal String _Signature = null;
  /// <summary>
  /// Direction is an integer that defaults to 0; this class gives its values no meaning.
  /// </summary>
  internal Int32 _Direction = 0;

  #endregion

	#region Constructor

  public OftpserverEndResponseEventArgs() {}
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

	public String Creator {
		get { return _Creator; }}

	public Int32 ReasonCode {
		get { return _ReasonCode; }}

	public String ReasonText {
		get { return _ReasonText; }}

	/// <summary>
	/// FileHash is the only property with a setter, so it is the one value a handler can replace;
	/// Signature, the reason code and text, and the file details are read-only.
	/// </summary>
	public String FileHash { 
		get { return _FileHash; }
		set { _FileHash = value; }}

	public String Signature {
		get { return _Signature; }}

	public Int32 Direction {
		get { return _Direction; }}
	#endregion
}

}
