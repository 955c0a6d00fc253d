using System;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
  /// <summary>
  ///   The arguments that are returned by the OnPITrail event.
  ///   This event is fired once for each protocol data unit (PDU) sent between the client and server.
  /// </summary>
  public class SMPPPITrailEventArgs : EventArgs {
    /// <summary>
    /// Set by SMPP from the session before handlers run. Assigning null keeps the previous value.
    /// </summary>
    private string charset_;
    internal int _Direction;
    /// <summary>
    /// The same array SMPP received. Changes to its bytes are visible to later handlers and to
    /// whoever else holds that array.
    /// </summary>
    internal byte[] _PDUB;
    internal int _CommandLength;
    internal int _CommandId;
    internal string _CommandDescription;
    internal string _CommandStatus;
    internal int _SequenceNumber;
    private System.Threading.CancellationToken cancellationToken;
    
    /// <summary>
    /// Internal, so only SMPP creates these. SMPP fills the underscore fields after construction,
    /// and the getters read those fields.
    /// </summary>
    internal SMPPPITrailEventArgs(System.Threading.CancellationToken token) {
      Direction = _Direction;
      PDU = _PDUB;
      CommandLength = _CommandLength;
      CommandId = _CommandId;
      CommandDescription = _CommandDescription;
      CommandStatus = _CommandStatus;
      SequenceNumber = _SequenceNumber;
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
    ///   Indicates whether the PDU from the server was sent (Direction = 0) or received (Direction = 1).
    /// </summary>
    public int Direction {
      get {return _Direction;}
      set {}
    }

    /// <summary>
    ///   The contents of the PDU.
    /// </summary>
    public byte[] PDU {
      get {return _PDUB;}
      // The setter is empty, so the array cannot be replaced, though its contents can still be
      // changed.
      set {}
    }

    /// <summary>
    ///   The length of the PDU excluding the command_length itself.
    /// </summary>
    public int CommandLength {
      get {return _CommandLength;}
      // Passed through unchanged from the session; this type does no length arithmetic of its own.
      set {}
    }

    /// <summary>
    ///   The specific PDU command being processed by the library during the trace event.
    ///   The following commands are supported: 1, 2147483649, 3, 2147483651, 4, 2147483652, 5, 2147483653, 6, 2147483654, 7, 2147483655, 8, 2147483656, 9, 2147483657, 10, 2147483658, 11, 2147483659, 21, 2147483669, 33, 2147483681, 258, 2147483906, 259, 2147483907, 260, 2147483908, 261, 2147483909, 264, 2147483912, 265, 2147483913, 266, 2147483914, 267, 2147483915, 268, 2147483916, 269, 2147483917, 270, 2147483918, 271, 2147483919, 272, 2147483920, 273, 2147483921, 274, 2147483922, 275, 2147483923, 276, 2147483924, 277, 2147483925, 278, 2147483926, 289, 2147483937, and 290.
    /// </summary>
    public int CommandId {
      get {return _CommandId;}
      set {}
    }

    /// <summary>
    ///   This is a textual description of the PDU being logged.
    /// </summary>
    public string CommandDescription {
      get {return _CommandDescription;}
      set {}
    }

    /// <summary>
    ///   This is a textual description of the result indicated by the PDU being logged.
    /// </summary>
    public string CommandStatus {
      get {return _CommandStatus;}
      set {}
    }

    /// <summary>
    ///   The sequence number of the PDU.
    /// </summary>
    public int SequenceNumber {
      get {return _SequenceNumber;}
      set {}
    }
  }
  
}
