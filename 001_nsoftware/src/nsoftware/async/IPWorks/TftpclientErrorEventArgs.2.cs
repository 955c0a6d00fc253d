/*
 * Carries an error code and description as read-only event data, filled in through internal fields
 * from within the assembly.
 */
using System;

namespace nsoftware.async.IPWorks {


  public class TftpclientErrorEventArgs : EventArgs{
    internal String Charset = null;
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    internal String _Description = null;
    public String Description {
      get {
        return _Description;
      }
    }

	/// <summary>
	/// Leaves ErrorCode at 0 and Description null until those fields are assigned.
	/// </summary>
	public TftpclientErrorEventArgs() {
		} 
  
  }
}
