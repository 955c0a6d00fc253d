/*
 * Progress event data whose PercentDone is filled internally and is read-only to handlers.
 */
using System;
using norviNor;

namespace nsoftware.IPWorks {
public class NetcodeProgressEventArgs : EventArgs {
    internal string Charset = null;
    internal int _PercentDone = 0;
    
    public int PercentDone {
      get { return _PercentDone; }
    }
    
    public NetcodeProgressEventArgs(){}
}
}
