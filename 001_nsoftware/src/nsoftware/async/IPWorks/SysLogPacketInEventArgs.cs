/*
 * Describes one received syslog packet: its parsed header parts and message, whether it conforms,
 * its raw bytes and the address it came from. Every property but Packet returns a stored internal
 * field, and the cancellation token is handed to the base class.
 */
using System.Threading;

namespace nsoftware.@async.IPWorks {
  public class SysLogPacketInEventArgs : AsyncEventArgs {
		internal string Charset;
  
    internal int _FacilityCode;
    internal string _Facility;
    internal int _SeverityCode;
    internal string _Severity;
    internal string _Timestamp;
    internal string _Hostname;
    internal string _Message;
    internal bool _Conforms;
    internal byte[]_PacketB;
    internal string _SourceAddress;
    internal int _SourcePort;

    public SysLogPacketInEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}

    
    public int FacilityCode {
      get { return _FacilityCode; }
    }

    public string Facility {
      get { return _Facility; }
    }

    public int SeverityCode {
      get { return _SeverityCode; }
    }

    public string Severity {
      get { return _Severity; }
    }

    public string Timestamp {
      get { return _Timestamp; }
    }

    public string Hostname {
      get { return _Hostname; }
    }

    public string Message {
      get { return _Message; }
    }

    public bool Conforms {
      get { return _Conforms; }
    }

    /// <summary>
    /// Returns the stored array itself, not a copy, so a handler that changes it alters what later
    /// reads of PacketB and Packet see.
    /// </summary>
    public byte[] PacketB {
      get { return _PacketB; }
    }
		/// <summary>
		/// Decodes the raw bytes with Charset on every read, so the text depends on Charset as it
		/// stands at that moment.
		/// </summary>
		public string Packet {
			get { return Clock3.TextCodec.DecodeText(_PacketB, Charset); }
		}

    public string SourceAddress {
      get { return _SourceAddress; }
    }

    public int SourcePort {
      get { return _SourcePort; }
    }

  }
}
