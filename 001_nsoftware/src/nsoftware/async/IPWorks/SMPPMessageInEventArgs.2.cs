using System;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
  /// <summary>
  ///   The arguments that are returned by the OnMessageIn event.
  ///   This event is fired upon receipt of a message.
  /// </summary>
  public class SMPPMessageInEventArgs : EventArgs {
    /// <summary>
    /// Set by SMPP from the session before handlers run. Assigning null keeps the previous value.
    /// </summary>
    private string charset_;
    internal string _SourceAddress;
    internal string _ScheduleDeliveryTime;
    internal string _ValidityPeriod;
    internal string _Message;
    internal int _MessagePart;
    internal int _MessagePartCount;
    internal int _MessagePartReference;
    internal string _DestinationAddress;
    /// <summary>
    /// The only writable value on this type. SMPP seeds it from the session and copies it back
    /// after all handlers, including after a handler throws.
    /// </summary>
    internal int _ResponseErrorCode;
    private System.Threading.CancellationToken cancellationToken;
    
    /// <summary>
    /// Internal, so only SMPP creates these. SMPP fills the underscore fields after construction,
    /// and the read-only getters return those fields.
    /// </summary>
    internal SMPPMessageInEventArgs(System.Threading.CancellationToken token) {
      SourceAddress = _SourceAddress;
      ScheduleDeliveryTime = _ScheduleDeliveryTime;
      ValidityPeriod = _ValidityPeriod;
      Message = _Message;
      MessagePart = _MessagePart;
      MessagePartCount = _MessagePartCount;
      MessagePartReference = _MessagePartReference;
      DestinationAddress = _DestinationAddress;
      ResponseErrorCode = _ResponseErrorCode;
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
    ///   This parameter specifies the address of the External Short Messaging Entity (ESME) from which the message originated.
    /// </summary>
    public string SourceAddress {
      get {return _SourceAddress;}
      // Writes are discarded; every property here except ResponseErrorCode ignores assignment.
      set {}
    }

    /// <summary>
    ///   The message's scheduled delivery time, if present.
    /// </summary>
    public string ScheduleDeliveryTime {
      get {return _ScheduleDeliveryTime;}
      set {}
    }

    /// <summary>
    ///   The message's validity time, if present.
    /// </summary>
    public string ValidityPeriod {
      get {return _ValidityPeriod;}
      set {}
    }

    /// <summary>
    ///   The message content.
    /// </summary>
    public string Message {
      get {return _Message;}
      set {}
    }

    /// <summary>
    ///   The message part parameter is populated if the message part type parameter is segmented or concatenated.
    /// </summary>
    public int MessagePart {
      get {return _MessagePart;}
      set {}
    }

    /// <summary>
    ///   The message part count parameter is populated if the message part type parameter is segmented or concatenated.
    /// </summary>
    public int MessagePartCount {
      get {return _MessagePartCount;}
      set {}
    }

    /// <summary>
    ///   The message part reference parameter is populated if the message part type parameter is segmented or concatenated.
    /// </summary>
    public int MessagePartReference {
      get {return _MessagePartReference;}
      set {}
    }

    /// <summary>
    ///   This parameter specifies the address of the External Short Messaging Entity (ESME) to which the message was sent.
    /// </summary>
    public string DestinationAddress {
      get {return _DestinationAddress;}
      set {}
    }

    /// <summary>
    ///   The response code to be returned to the server after the SMPP component processes the message.
    ///   If the application does not set this value, the component will acknowledge receipt by returning a response code of 0, which specifies a successful message receipt.
    /// </summary>
    public int ResponseErrorCode {
      get { return _ResponseErrorCode; }
      // Not range-checked. Each handler sees what the previous one wrote, and the last write is
      // what goes back to the session.
      set { _ResponseErrorCode = value; }
    }
  }
  
}
