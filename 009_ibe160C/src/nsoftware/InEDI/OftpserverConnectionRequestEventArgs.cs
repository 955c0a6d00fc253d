//////////////////////
// OftpserverConnectionRequestEventArgs
//////////////////////

using System;

namespace nsoftware.InEDI {
public class OftpserverConnectionRequestEventArgs : EventArgs {
	internal String Charset = null;

  #region Fields

  /// <summary>
  /// Address and Port describe the incoming request and are read-only to the handler.
  /// </summary>
  internal String _Address = null;
  internal Int32 _Port = 0;
  internal Boolean _Accept = false;

  #endregion

	#region Constructor

  public OftpserverConnectionRequestEventArgs() {}
	#endregion

 	#region Properties

	public String Address {
		get { return _Address; }}

	public Int32 Port {
		get { return _Port; }}

	/// <summary>
	/// Accept is the only writable member and starts as false, so it stays false unless a handler
	/// sets it to true.
	/// </summary>
	public Boolean Accept { 
		get { return _Accept; }
		set { _Accept = value; }}
	#endregion
}

}
