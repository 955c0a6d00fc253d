using System;

namespace nsoftware.RalsaZa {
  // Event arguments of PipeClient, written from what pipeclient.cs sets on them.
  public class PipeClientConnectedEventArgs : EventArgs {
    internal string Charset;
  }

  public class PipeClientDataInEventArgs : EventArgs {
    internal string Charset;
    internal byte[] _TextB;
    public byte[] TextB { get { return _TextB; } }
    public string Text { get { return Transport.Streams.TextCodec.Decode(TextB, Charset); } }
    internal bool _EOL;
    public bool EOL { get { return _EOL; } }
  }

  public class PipeClientDisconnectedEventArgs : EventArgs {
    internal string Charset;
  }

  public class PipeClientErrorEventArgs : EventArgs {
    internal string Charset;
    internal int _ErrorCode;
    public int ErrorCode { get { return _ErrorCode; } }
    internal string _Description;
    public string Description { get { return _Description; } }
  }

  public class PipeClientReadyToSendEventArgs : EventArgs {
    internal string Charset;
  }
}
