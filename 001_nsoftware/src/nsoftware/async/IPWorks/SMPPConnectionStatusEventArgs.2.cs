using System;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
  /// <summary>
  ///   The arguments that are returned by the OnConnectionStatus event.
  ///   Fired to indicate changes in the connection state.
  /// </summary>
  public class SMPPConnectionStatusEventArgs : EventArgs {
    /// <summary>
    /// Set by SMPP from the session before handlers run. Assigning null keeps the previous value.
    /// </summary>
    private string charset_;
    internal string _ConnectionEvent;
    internal int _StatusCode;
    internal string _Description;
    private System.Threading.CancellationToken cancellationToken;
    
    /// <summary>
    /// Internal, so only SMPP creates these. SMPP fills the underscore fields after construction,
    /// and the getters return those fields.
    /// </summary>
    internal SMPPConnectionStatusEventArgs(System.Threading.CancellationToken token) {
      ConnectionEvent = _ConnectionEvent;
      StatusCode = _StatusCode;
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
    ///   The current connection event.
    ///   Possible values are WAITING (component has successfully connected and is waiting for the server to communicate) and SENDING (component is transmitting data to the server).
    /// </summary>
    public string ConnectionEvent {
      get {return _ConnectionEvent;}
      // Writes are discarded, so no handler can change the value later handlers see.
      set {}
    }

    /// <summary>
    ///   The numeric code returned by the server for the last command.
    ///   An SMS statuscode of 0 signifies no error; that is, the operation succeeded.
    /// </summary>
    public int StatusCode {
      get {return _StatusCode;}
      set {}
    }

    /// <summary>
    ///   A full text description of the event.
    ///   This property Contains a meaningful reply.
    /// </summary>
    public string Description {
      get {return _Description;}
      set {}
    }
  }
  
}
