using System;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
  /// <summary>
  ///   The arguments that are returned by the OnMessageStatus event.
  ///   This event is fired upon receipt of a message.
  /// </summary>
  public class SMPPMessageStatusEventArgs : EventArgs {
    /// <summary>
    /// Set by SMPP from the session before handlers run. Assigning null keeps the previous value.
    /// </summary>
    private string charset_;
    internal string _MessageId;
    internal int _MessageState;
    internal int _MessageError;
    internal string _FinalDate;
    private System.Threading.CancellationToken cancellationToken;
    
    /// <summary>
    /// Internal, so only SMPP creates these. SMPP fills the underscore fields after construction,
    /// and the getters return those fields.
    /// </summary>
    internal SMPPMessageStatusEventArgs(System.Threading.CancellationToken token) {
      MessageId = _MessageId;
      MessageState = _MessageState;
      MessageError = _MessageError;
      FinalDate = _FinalDate;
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
    ///   The identifier of the message whose status is reported.
    /// </summary>
    public string MessageId {
      get {return _MessageId;}
      // Writes are discarded, so no handler can change the value later handlers see.
      set {}
    }

    /// <summary>
    ///   This property indicates the message state parameter from the server.
    ///   Currently, there are nine message state values: SCHEDULED, ENROUTE, DELIVERED, EXPIRED, DELETED, UNDELIVERABLE, ACCEPTED, UNKNOWN, and REPLACED. These states reflect the status of the message at the time of the query.
    /// </summary>
    public int MessageState {
      get {return _MessageState;}
      // Passed through from the session as a plain int; nothing here checks it against the listed
      // states.
      set {}
    }

    /// <summary>
    ///   The code identifying the specific error from the server related to the message, if the message was unsuccessful.
    ///   If no error was encountered, it will be sent as 0. The application should check the messageerrorstatus row of the following table to determine what the meaning of this code is.
    /// </summary>
    public int MessageError {
      get {return _MessageError;}
      set {}
    }

    /// <summary>
    ///   This date and time correspond to when the message reached final delivery.
    /// </summary>
    public string FinalDate {
      get {return _FinalDate;}
      set {}
    }
  }
  
}
