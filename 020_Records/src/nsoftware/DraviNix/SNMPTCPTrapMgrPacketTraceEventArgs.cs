using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  Fired for every packet sent or received.
  /// </summary>
  public class SNMPTCPTrapMgrPacketTraceEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// Changing Charset changes how the packet bytes are decoded into Packet.
    /// </summary>
    public string Charset{ get { return _Charset; } set { _Charset = value; }}
    /// <summary>
    /// The ISO-8859-1 default gives a one-to-one mapping between bytes and characters, so raw
    /// packet bytes survive decoding.
    /// </summary>
    private string _Charset = "iso-8859-1";
    
    internal byte[] _PacketB;
    /// <summary>
    ///  Content of the packet as a hexadecimal string.
    /// </summary>
    public string Packet
    {
      get { return((DraviNixCharset) this._Charset).Decode(this._PacketB); }
      set { this._PacketB = ((DraviNixCharset) this._Charset).Encode(value); }
    }
    
    /// <summary>
    /// 0 means the packet was received and 1 means it was sent.
    /// </summary>
    internal int _Direction;
    /// <summary>
    ///  The direction of the packet (0 = inbound 1 = outbound).
    /// </summary>
    public int Direction
    {
      get { return this._Direction; }
    }
    
    internal string _PacketAddress;
    /// <summary>
    ///  The IP address of the remote agent.
    /// </summary>
    public string PacketAddress
    {
      get { return this._PacketAddress; }
    }
    
    internal int _PacketPort;
    /// <summary>
    ///  The port of the remote agent.
    /// </summary>
    public int PacketPort
    {
      get { return this._PacketPort; }
    }
    
    /// <summary>
    ///  A collection of key value pairs.
    /// </summary> 
    public KeyValuePairList Tags = new KeyValuePairList();

  }
  

  
}
