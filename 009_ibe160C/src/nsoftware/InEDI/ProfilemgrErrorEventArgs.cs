/*
 * Event data holding an error code and description, both read-only to handlers and set through
 * internal fields.
 */
using System;

namespace nsoftware.InEDI{
  public class ProfilemgrErrorEventArgs:EventArgs {
	internal String Charset = null;
    
    internal int _ErrorCode = 0;
    public int ErrorCode { get { return _ErrorCode; }  }
    internal string _Description = null;
    public string Description { get { return _Description; }  }
	public ProfilemgrErrorEventArgs() {}
  }
}
