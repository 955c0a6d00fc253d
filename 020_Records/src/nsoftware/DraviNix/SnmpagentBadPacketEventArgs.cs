/*
 * Event arguments carrying a packet's raw bytes, its source address and port, an error code and
 * description, and a Report flag that handlers can change. The raiser fills the internal fields
 * first; every public getter except Packet just returns one of them.
 */
using System;
using ralvanex;

namespace nsoftware.DraviNix {





  public class SnmpagentBadPacketEventArgs : EventArgs {
    public byte[] PacketB {
      get { return _PacketB; }
    }
    public string Packet {
      // Converted from PacketB through LXJ.f using Charset on every read, so Charset must be set
      // before handlers read this.
      get { return LXJ.f(PacketB, Charset); }
    }
    public string SourceAddress {
      get { return _SourceAddress; }
    }
    public int SourcePort {
      get { return _SourcePort; }
    }
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    public string ErrorDescription {
      get { return _ErrorDescription; }
    }
    public bool Report {
      get { return _Report; }
      set { _Report = value; }
    }
    

//these exist for internal use only.

    internal string Charset = null;    

    internal byte[] _PacketB = null;    
    internal string _SourceAddress = null;    
    internal int _SourcePort = 0;    
    internal int _ErrorCode = 0;    
    internal string _ErrorDescription = null;    
    /// <summary>
    /// Report starts false and stays so unless a handler sets it.
    /// </summary>
    internal bool _Report = false;
    public SnmpagentBadPacketEventArgs() {
    }

 
  }






}
