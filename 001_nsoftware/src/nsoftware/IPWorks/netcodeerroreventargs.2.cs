/*
 * Event data for netcode errors. Internal code fills the fields, and handlers read ErrorCode and
 * Description through getters.
 */
using System;
using norviNor;

namespace nsoftware.IPWorks {
public class NetcodeErrorEventArgs : EventArgs {
    internal string Charset = null;
    internal int _ErrorCode = 0;
    internal string _Description = null;
    
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    public string Description {
      get { return _Description; }
    }
    
    public NetcodeErrorEventArgs(){}
}
}
