using System;
namespace nsoftware.@async.IPWorks {
 /// <summary>
 /// Properties are read-only, so values come from internal fields set within the assembly.
 /// </summary>
 public class IcmpErrorEventArgs : EventArgs {
    /// <summary>The code of the error that occured.</summary>
    public int ErrorCode {
      get {
         return _ErrorCode;
      }
    }

    /// <summary>A description of the error.</summary>
    public string Description {
      get {
         return _Description;
      }
    }

    /// <summary>
    /// Charset is only stored here; nothing in this class reads it or applies it to Description.
    /// </summary>
    internal string Charset = null;
    internal int _ErrorCode = 0;
    internal string _Description = null;

    /// <summary>Creates a new IcmpErrorEventArgs.</summary>
    public IcmpErrorEventArgs() {}
 }
}
