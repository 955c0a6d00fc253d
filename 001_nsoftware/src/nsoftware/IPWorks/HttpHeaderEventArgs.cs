using System;

namespace nsoftware.IPWorks {

  /// <summary>The event arguments for Header.</summary>
  public class HttpHeaderEventArgs : EventArgs {
    /// <summary>The header field name.</summary>
    public string Field { 
      // Returned exactly as the component stored it, with no change of case or trimming.
      get { return _Field; }
    }

    /// <summary>The header value.</summary>
    public string Value { 
      get { return _Value; }
    }

    internal string Charset = null;
    internal string _Field = null;
    /// <summary>
    /// Null unless assigned, so a handler may receive a null value.
    /// </summary>
    internal string _Value = null;
  }

}
