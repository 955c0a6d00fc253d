using System;
using System.Threading;

namespace nsoftware.@async.IPWorks {
  using Common;
/// <summary>
///   The arguments for the DataIn event of DTLSClient.
/// </summary>
  public class DTLSClientDataInEventArgs : AsyncEventArgs {
    #region Constructor
	  public DTLSClientDataInEventArgs(CancellationToken cancellationToken) : base (cancellationToken) {
    }
    #endregion
    
    #region Properties

    /// <summary>
    /// Character set that Datagram uses to decode DatagramB.
    /// </summary>
    internal string Charset;
    

    internal byte[] _DatagramB;
    /// <summary>
    ///   The raw <see cref="Datagram" /> data, as a byte array.
    /// </summary>
    /// <remarks>
    ///   The raw, unconverted value of <see cref="Datagram"/>, as a byte array.
    /// 
    /// Using this property can be useful when the data being read from the component isn't a UTF-8 string. 
    /// 
    /// Example uses include binary data, character sets incompatible with UTF-8 (e.g. Shift-JIS used in Japan), multibyte unicode characters, and others. 
    /// 
    /// The behavior of this property is identical to <see cref="Datagram" />, only it does not attempt to automatically convert the data read into a .NET String.
    /// </remarks>
    public byte[] DatagramB {
      // Returns the stored array, not a copy, so edits made by a handler also change what Datagram
      // returns later.
      get { return this._DatagramB; }
    }

    /// <summary>
    ///   This property contains incoming datagrams.
    /// </summary>
    /// <remarks>
    ///   This property holds the data buffer just read, converted to a String
    /// using the event's character set. If the data is binary, use the <see cref="DatagramB" /> property 
    /// to avoid loss of information in conversion.
    /// </remarks>
    public string Datagram {
      get {
        // Decoded again on every read, so the result depends on the Charset value at the time of
        // the call.
        return TextCodec.DecodeText(this.DatagramB, this.Charset);
      }
    }

    /// <summary>
    /// SourceAddress and SourcePort identify the sender and are read-only to handlers.
    /// </summary>
    internal string _SourceAddress;
    /// <summary>
    ///   The IP address of the datagram sender.
    /// </summary>
    /// <remarks>
    /// This property contains the IP address of the datagram sender.
    /// </remarks>
    public string SourceAddress {
      get { return this._SourceAddress; }
    }

    internal int _SourcePort;
    /// <summary>
    ///   The port that the remote host is using.
    /// </summary>
    /// <remarks>
    /// This property specifies the port that the remote host is using.
    /// </remarks>
    public int SourcePort {
      get { return this._SourcePort; }
    }

    #endregion
  }
}
