/*
 * Event arguments for a finished asynchronous operation, carrying an error code and a description
 * that outside code can only read because both are set through internal fields.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;


namespace nsoftware.SecureBlackbox {
  public class CadessignerAsyncCompletedEventArgs : System.EventArgs {
    internal int _ErrorCode;
    
    public int ErrorCode { 
      get {
        return _ErrorCode;
      }
    }
    internal string _Description;
    
    public string Description { 
      get {
        return _Description;
      }
    }
  }

}
