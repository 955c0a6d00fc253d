using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  Fired for erroneous and/or malformed messages.
  /// </summary>
  public class SNMPTCPTrapMgrBadPacketEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// Setting Charset changes how the stored packet bytes are decoded into Packet, so the string view follows
    /// the new encoding.
    /// </summary>
    public string Charset{ get { return _Charset; } set { _Charset = value; }}
    /// <summary>
    /// ISO-8859-1 maps each byte to one character, so until Charset is changed, decoding and
    /// re-encoding Packet preserves the bytes.
    /// </summary>
    private string _Charset = "iso-8859-1";
    
    internal byte[] _PacketB;
    /// <summary>
    ///  The malformed packet.
    /// </summary>
    public string Packet
    {
      get { return((DraviNixCharset) this._Charset).Decode(this._PacketB); }
      set { this._PacketB = ((DraviNixCharset) this._Charset).Encode(value); }
    }
    
    internal string _SourceAddress;
    /// <summary>
    ///  The IP address from which the packet was received.
    /// </summary>
    public string SourceAddress
    {
      get { return this._SourceAddress; }
    }
    
    internal int _SourcePort;
    /// <summary>
    ///  The port of the remote host from which the packet was received.
    /// </summary>
    public int SourcePort
    {
      get { return this._SourcePort; }
    }
    
    internal int _ErrorCode;
    /// <summary>
    ///  An error code.
    /// </summary>
    public int ErrorCode
    {
      get { return this._ErrorCode; }
    }
    
    internal string _ErrorDescription;
    /// <summary>
    ///  A description of the error condition.
    /// </summary>
    public string ErrorDescription
    {
      get { return this._ErrorDescription; }
    }
    
    /// <summary>
    /// This field is public so the handler's choice can be copied back into report[0] after the
    /// event.
    /// </summary>
    public bool _Report;
    /// <summary>
    ///  Whether or not to throw an Error event.
    /// </summary>
    public bool Report
    {
      get { return this._Report; }
      set { this._Report = value; }
    }
    
    /// <summary>
    ///  A collection of key value pairs.
    /// </summary> 
    public KeyValuePairList Tags = new KeyValuePairList();

  }
  

  
}
