using System;

namespace nsoftware.IPWorks {

  /// <summary>The event arguments for Error.</summary>
  public class HttpErrorEventArgs : EventArgs {
    /// <summary>
    /// Static, so one array is shared by every instance of this class.
    /// </summary>
    internal static char[] BQ;
    /// <summary>An error code associated with this error.</summary>
    public int ErrorCode { 
      get { return _ErrorCode; }
    }

    /// <summary>A description of the error.</summary>
    public string Description { 
      get { return _Description; }
    }

    internal string Charset = null;
    /// <summary>
    /// Defaults to 0 when the component assigns no code before raising the event.
    /// </summary>
    internal int _ErrorCode = 0;
    /// <summary>
    /// May be null, so check before using it as text.
    /// </summary>
    internal string _Description = null;
  }

}
