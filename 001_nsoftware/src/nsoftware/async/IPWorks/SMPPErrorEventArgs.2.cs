using System;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
  /// <summary>
  ///   The arguments that are returned by the OnError event.
  ///   This event is fired when the server detects an error.
  /// </summary>
  public class SMPPErrorEventArgs : EventArgs {
    /// <summary>
    /// Set in FireError. ReportEventError leaves it null.
    /// </summary>
    private string charset_;
    internal int _ErrorCode;
    internal string _Description;
    private System.Threading.CancellationToken cancellationToken;
    
    /// <summary>
    /// Internal, so only SMPP creates these. SMPP fills the underscore fields after construction,
    /// and the getters read those fields.
    /// </summary>
    internal SMPPErrorEventArgs(System.Threading.CancellationToken token) {
      ErrorCode = _ErrorCode;
      Description = _Description;
      cancellationToken = token;
    }

    /// <summary>
    ///   The character set to be used for event string arguments.
    ///   The character set used to represent strings passed to the class through properties or events.&lt;p&gt;The value of field must &lt;i&gt;exactly&lt;/i&gt; match one of the character set aliases specified by &lt;a href=&quot;#http://www.iana.org/assignments/character-sets&quot;&gt;IANA&lt;/a&gt;.&lt;/p&gt;&lt;p&gt;Instances of charsets like Shift_JIS are platform dependent with the exception of Unicode. Please see your system administrator for a list of valid charsets for your platform.&lt;/p&gt;
    /// </summary>
    public string Charset {
      get { return charset_; }
      set { charset_ = (value == null) ? charset_ : value; }
    }


    /// <summary>
    ///   The CancellationToken provides the ability to cancel the ongoing method.
    /// </summary>
    public System.Threading.CancellationToken CancellationToken { get { return cancellationToken; } }

    /// <summary>
    ///   The numeric code returned by the server for the last command.
    ///   For API errors, see the error codes that are supported by the SMPP component.
    /// </summary>
    public int ErrorCode {
      get {return _ErrorCode;}
      // Writes are discarded, so no handler can change the value later handlers see.
      set {}
    }

    /// <summary>
    ///   A full text description of the event.
    ///   An SMS statuscode of 0 signifies no error; that is, the operation succeeded.
    /// </summary>
    public string Description {
      get {return _Description;}
      set {}
    }
  }
  
}
