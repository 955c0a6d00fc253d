/*
 * Holds an error code and description as read-only properties; code in the same assembly fills the
 * internal backing fields.
 */
using System;

namespace nsoftware.InEDI {
  public class As1receiverErrorEventArgs : EventArgs {

    ///<summary>A numeric error code.</summary>
    public int ErrorCode { 
      get {
        return _ErrorCode;
      }
    }
    /// <summary>
    /// Stays 0 if the raiser never assigns it.
    /// </summary>
    internal int _ErrorCode = 0;

    ///<summary>A description of the error.</summary>
    public string Description { 
      get {
        return _Description;
      }
    }
    internal string _Description = null;

    public As1receiverErrorEventArgs() {}
    internal string Charset = null;
  }
}
