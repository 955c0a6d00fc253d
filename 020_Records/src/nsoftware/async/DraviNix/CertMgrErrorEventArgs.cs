using System;
using System.ComponentModel;

namespace nsoftware.@async.DraviNix {
  /* <summary>
  Notifies the application of any errors or warnings that may occur.
  </summary>
  <remarks>
  The <A HREF="dravinix_ctl_certmgr.htm#CertMgrErrorEventArgs.ErrorCode">ErrorCode</A> and <A HREF="dravinix_ctl_certmgr.htm#CertMgrErrorEventArgs.Description">Description</A> parameters contain the error code and description, respectively.  The error is considered fatal if <A HREF="dravinix_ctl_certmgr.htm#CertMgrErrorEventArgs.ErrorCode">ErrorCode</A> is greater than 0.  Otherwise, it is a warning and the operation and connection (if applicable) are retained.  Please see the component's "Errors" section for a description of the codes and their meanings.
  </remarks>
  */
  public class CertMgrErrorEventArgs : EventArgs {
    internal string Charset = null;
    /// <summary>
    /// A value greater than 0 marks a fatal error; 0 or less marks a warning.
    /// </summary>
    internal int _ErrorCode = 0;  public int ErrorCode { get { return _ErrorCode; } }
    internal string _Description = null;  public string Description { get { return _Description; } }
    public CertMgrErrorEventArgs() : base() { }
  }

}
