using System;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
  /// <summary>
  ///   The arguments that are returned by the OnReadyToSend event.
  ///   This event is fired when the component is ready to send data.
  /// </summary>
  public class SMPPReadyToSendEventArgs : EventArgs {
    /// <summary>
    /// Set by SMPP from the session before handlers run. Assigning null keeps the previous value.
    /// </summary>
    private string charset_;
    private System.Threading.CancellationToken cancellationToken;
    
    /// <summary>
    /// Internal, so only SMPP creates these. Apart from Charset, the token is the only value these
    /// args carry.
    /// </summary>
    internal SMPPReadyToSendEventArgs(System.Threading.CancellationToken token) {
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
  }
  
}
