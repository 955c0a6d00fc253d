//////////////////////
// OftpserverPITrailEventArgs
//////////////////////

using System;

namespace nsoftware.InEDI {
public class OftpserverPITrailEventArgs : EventArgs {
	/// <summary>
	/// Charset is passed along with the byte array whenever Data is read.
	/// </summary>
	internal String Charset = null;

  #region Fields

  internal String _ConnectionId = null;
  internal Int32 _Direction = 0;
  internal Byte[] _DataB = null;
  internal Int32 _CommandId = 0;
  internal String _CommandDescription = null;

  #endregion

	#region Constructor

  public OftpserverPITrailEventArgs() {}
	#endregion

 	#region Properties

	public String ConnectionId {
		get { return _ConnectionId; }}

	public Int32 Direction {
		get { return _Direction; }}

	/// <summary>
	/// DataB returns the stored array itself, so a caller that changes its contents also changes
	/// what Data returns afterwards.
	/// </summary>
	public Byte[] DataB {
		get { return _DataB; }}
	/// <summary>
	/// Data is not cached: each read passes _DataB and Charset to ibe160C.Kb.U and returns that
	/// call's result.
	/// </summary>
	public String Data {
		get {return ibe160C.Kb.U(_DataB, Charset);  }}

	public Int32 CommandId {
		get { return _CommandId; }}

	public String CommandDescription {
		get { return _CommandDescription; }}
	#endregion
}

}
