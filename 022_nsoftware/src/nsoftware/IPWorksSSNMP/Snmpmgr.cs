/*
 * Defines the argument objects for the SNMP manager's events. Each class keeps its data in
 * internal fields that code in the same assembly fills in, and exposes them through public
 * read-only properties. A few properties also have setters, so an event handler can write a value
 * back into the same object for later reading by that code. Every class carries a Charset field,
 * which the byte-array classes use to turn raw bytes into text.
 */
using System;
using System.ComponentModel;
using System.Text;

using MibParsing;

 #pragma warning disable 1591, 0169

namespace nsoftware.IPWorksSSNMP {
  #region Event Args
  /// <summary>
  /// Carries an incoming packet that could not be handled, with its source endpoint and the error
  /// code and text, plus a writable Report flag.
  /// </summary>
  public class SnmpmgrBadPacketEventArgs : System.EventArgs {
    internal String Charset = null;
    internal byte[] _PacketB = null;
    public byte[] PacketB { get { return _PacketB; } }
    /// <summary>
    /// Decodes PacketB with Charset on each read rather than caching, so the text reflects whatever
    /// bytes and Charset the object holds at that moment; PacketB itself returns the stored array,
    /// not a copy.
    /// </summary>
    public String Packet { get { return TextCodec.GetString(PacketB, Charset); } }
    internal String _SourceAddress = null;
    public String SourceAddress { get { return _SourceAddress; } }
    internal int _SourcePort = 0;
    public int SourcePort { get { return _SourcePort; } }
    internal int _ErrorCode = 0;
    public int ErrorCode { get { return _ErrorCode; } }
    internal String _ErrorDescription = null;
    public String ErrorDescription { get { return _ErrorDescription; } }
    internal bool _Report = false;
    /// <summary>
    /// The only settable member here; a handler changes Report, and the default is false.
    /// </summary>
    public bool Report { get { return _Report; } set { _Report = value; } }
  }

  /// <summary>
  /// Holds engine discovery values from a request (engine id, boots, time, user, security level)
  /// and its source endpoint.
  /// </summary>
  public class SnmpmgrDiscoveryRequestEventArgs : System.EventArgs {
    internal String Charset = null;
    internal byte[] _EngineIdB = null;
    public byte[] EngineIdB { get { return _EngineIdB; } }
    public String EngineId { get { return TextCodec.GetString(EngineIdB, Charset); } }
    internal int _EngineBoots = 0;
    public int EngineBoots { get { return _EngineBoots; } }
    internal int _EngineTime = 0;
    public int EngineTime { get { return _EngineTime; } }
    internal String _User = null;
    public String User { get { return _User; } }
    internal int _SecurityLevel = 0;
    public int SecurityLevel { get { return _SecurityLevel; } }
    internal String _SourceAddress = null;
    public String SourceAddress { get { return _SourceAddress; } }
    internal int _SourcePort = 0;
    public int SourcePort { get { return _SourcePort; } }
    internal bool _Respond = false;
    /// <summary>
    /// Writable by the handler and false unless set, so nothing in this object marks the request
    /// for a reply unless a handler sets it.
    /// </summary>
    public bool Respond { get { return _Respond; } set { _Respond = value; } }
  }

  /// <summary>
  /// Has the same discovery fields as the request arguments but no Respond flag, because a response
  /// needs no decision passed back.
  /// </summary>
  public class SnmpmgrDiscoveryResponseEventArgs : System.EventArgs {
    internal String Charset = null;
    internal byte[] _EngineIdB = null;
    public byte[] EngineIdB { get { return _EngineIdB; } }
    public String EngineId { get { return TextCodec.GetString(EngineIdB, Charset); } }
    internal int _EngineBoots = 0;
    public int EngineBoots { get { return _EngineBoots; } }
    internal int _EngineTime = 0;
    public int EngineTime { get { return _EngineTime; } }
    internal String _User = null;
    public String User { get { return _User; } }
    internal int _SecurityLevel = 0;
    public int SecurityLevel { get { return _SecurityLevel; } }
    internal String _SourceAddress = null;
    public String SourceAddress { get { return _SourceAddress; } }
    internal int _SourcePort = 0;
    public int SourcePort { get { return _SourcePort; } }
  }

  /// <summary>
  /// Pairs a numeric error code with its description; neither can be changed by a handler.
  /// </summary>
  public class SnmpmgrErrorEventArgs : System.EventArgs {
    internal String Charset = null;
    internal int _ErrorCode = 0;
    public int ErrorCode { get { return _ErrorCode; } }
    internal String _Description = null;
    public String Description { get { return _Description; } }
  }

  /// <summary>
  /// Supplies a password and the number of its authentication algorithm; Hash starts null and is
  /// the one value a handler is expected to fill in.
  /// </summary>
  public class SnmpmgrHashPasswordEventArgs : System.EventArgs {
    internal String Charset = null;
    internal String _Password = null;
    public String Password { get { return _Password; } }
    internal int _AuthAlgorithm = 0;
    public int AuthAlgorithm { get { return _AuthAlgorithm; } }
    internal String _Hash = null;
    public String Hash { get { return _Hash; } set { _Hash = value; } }
  }

  /// <summary>
  /// Covers an inform request, using Community for one SNMP version and User and SecurityLevel for
  /// another, as seen in the fields side by side.
  /// </summary>
  public class SnmpmgrInformRequestEventArgs : System.EventArgs {
    internal static char[] InformCharTable;
    internal String Charset = null;
    internal int _RequestId = 0;
    public int RequestId { get { return _RequestId; } }
    internal int _SNMPVersion = 0;
    public int SNMPVersion { get { return _SNMPVersion; } }
    internal String _Community = null;
    public String Community { get { return _Community; } }
    internal String _User = null;
    public String User { get { return _User; } }
    internal int _SecurityLevel = 0;
    public int SecurityLevel { get { return _SecurityLevel; } }
    internal String _SourceAddress = null;
    public String SourceAddress { get { return _SourceAddress; } }
    internal int _SourcePort = 0;
    public int SourcePort { get { return _SourcePort; } }
    internal int _ErrorIndex = 0;
    /// <summary>
    /// Unlike the Report and Response arguments, ErrorIndex and ErrorStatus are writable here, so a
    /// handler can set the error values carried with its reply alongside Respond.
    /// </summary>
    public int ErrorIndex { get { return _ErrorIndex; } set { _ErrorIndex = value; } }
    internal int _ErrorStatus = 0;
    public int ErrorStatus { get { return _ErrorStatus; } set { _ErrorStatus = value; } }
    internal String _ErrorDescription = null;
    public String ErrorDescription { get { return _ErrorDescription; } }
    internal bool _Respond = false;
    public bool Respond { get { return _Respond; } set { _Respond = value; } }
  }

  /// <summary>
  /// Describes one traced packet: its bytes, an integer Direction, and the remote address and port
  /// it was sent to or received from.
  /// </summary>
  public class SnmpmgrPacketTraceEventArgs : System.EventArgs {
    internal String Charset = null;
    internal byte[] _PacketB = null;
    public byte[] PacketB { get { return _PacketB; } }
    /// <summary>
    /// Decoded on each read from PacketB with Charset, in the same way as the bad-packet arguments.
    /// </summary>
    public String Packet { get { return TextCodec.GetString(PacketB, Charset); } }
    internal int _Direction = 0;
    public int Direction { get { return _Direction; } }
    internal String _PacketAddress = null;
    public String PacketAddress { get { return _PacketAddress; } }
    internal int _PacketPort = 0;
    public int PacketPort { get { return _PacketPort; } }
  }

  /// <summary>
  /// Has no public members; only the internal Charset field exists, so the event conveys just the
  /// fact that it was raised.
  /// </summary>
  public class SnmpmgrReadyToSendEventArgs : System.EventArgs {
    internal String Charset = null;
  }

  /// <summary>
  /// Has the same shape as the response arguments, but every property is read-only, so a handler
  /// can only inspect the error values.
  /// </summary>
  public class SnmpmgrReportEventArgs : System.EventArgs {
    internal String Charset = null;
    internal int _RequestId = 0;
    public int RequestId { get { return _RequestId; } }
    internal int _SNMPVersion = 0;
    public int SNMPVersion { get { return _SNMPVersion; } }
    internal String _Community = null;
    public String Community { get { return _Community; } }
    internal String _User = null;
    public String User { get { return _User; } }
    internal int _SecurityLevel = 0;
    public int SecurityLevel { get { return _SecurityLevel; } }
    internal String _SourceAddress = null;
    public String SourceAddress { get { return _SourceAddress; } }
    internal int _SourcePort = 0;
    public int SourcePort { get { return _SourcePort; } }
    internal int _ErrorIndex = 0;
    public int ErrorIndex { get { return _ErrorIndex; } }
    internal int _ErrorStatus = 0;
    public int ErrorStatus { get { return _ErrorStatus; } }
    internal String _ErrorDescription = null;
    public String ErrorDescription { get { return _ErrorDescription; } }
  }

  /// <summary>
  /// Reports the outcome of a request by RequestId, with error status, index and description all
  /// read-only.
  /// </summary>
  public class SnmpmgrResponseEventArgs : System.EventArgs {
    internal String Charset = null;
    internal int _RequestId = 0;
    public int RequestId { get { return _RequestId; } }
    internal int _SNMPVersion = 0;
    public int SNMPVersion { get { return _SNMPVersion; } }
    internal String _Community = null;
    public String Community { get { return _Community; } }
    internal String _User = null;
    public String User { get { return _User; } }
    internal int _SecurityLevel = 0;
    public int SecurityLevel { get { return _SecurityLevel; } }
    internal String _SourceAddress = null;
    public String SourceAddress { get { return _SourceAddress; } }
    internal int _SourcePort = 0;
    public int SourcePort { get { return _SourcePort; } }
    internal int _ErrorIndex = 0;
    public int ErrorIndex { get { return _ErrorIndex; } }
    internal int _ErrorStatus = 0;
    public int ErrorStatus { get { return _ErrorStatus; } }
    internal String _ErrorDescription = null;
    public String ErrorDescription { get { return _ErrorDescription; } }
  }

  /// <summary>
  /// Trap arguments add TrapOID and a TimeStamp stored as a long, while the other fields match the
  /// request-style arguments.
  /// </summary>
  public class SnmpmgrTrapEventArgs : System.EventArgs {
    internal static int[] TrapIntTable;
    internal String Charset = null;
    internal int _RequestId = 0;
    public int RequestId { get { return _RequestId; } }
    internal int _SNMPVersion = 0;
    public int SNMPVersion { get { return _SNMPVersion; } }
    internal String _Community = null;
    public String Community { get { return _Community; } }
    internal String _User = null;
    public String User { get { return _User; } }
    internal int _SecurityLevel = 0;
    public int SecurityLevel { get { return _SecurityLevel; } }
    internal String _TrapOID = null;
    public String TrapOID { get { return _TrapOID; } }
    internal long _TimeStamp = 0;
    public long TimeStamp { get { return _TimeStamp; } }
    internal String _SourceAddress = null;
    public String SourceAddress { get { return _SourceAddress; } }
    internal int _SourcePort = 0;
    public int SourcePort { get { return _SourcePort; } }
  }
  #endregion
}
