using System;
namespace nsoftware.GardeLia {
  /// <summary>
  /// Carries one chunk of received data.
  /// </summary>
  public class SslclientDataInEventArgs : EventArgs {
    internal string Charset = null;
    public SslclientDataInEventArgs() {}

    /// <summary>The incoming data.</summary>
    public byte[] TextB { 
      get { return _TextB; } 
    }
    internal byte[] _TextB = null;
            /// <summary>The incoming data.</summary>
    public string Text { 
      // Converted on each read using Charset. Prefer TextB when the data may not be text.
      get { return FtpClient.StringConverter.F(TextB, Charset); } 
    }

    /// <summary>Whether the intermediary terminator was found on a Get method.</summary>
    public bool EOL { 
      get { return _EOL; } 
    }
    internal bool _EOL = false;

  }
}
