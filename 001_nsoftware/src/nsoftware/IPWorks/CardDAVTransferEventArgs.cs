/*
 * Reports transfer progress as direction, a long byte count and a percent value, plus the chunk's
 * raw bytes.
 */
namespace nsoftware.IPWorks {
  using System;
  using nsoftware.Async;
  public class CardDAVTransferEventArgs : EventArgs {

    internal int _Direction;

    internal long _BytesTransferred;

    internal int _PercentDone;

    internal byte[] _TextB;
    public byte[] TextB { get { return _TextB; } }

    /// <summary>
    /// Decodes TextB with Charset each time it is read. The raw bytes stay available through TextB.
    /// </summary>
    public string Text { get { return Asn1Support.EncodingHelper.ToText(TextB, Charset); } }

    public int Direction { get { return _Direction; } }

    public long BytesTransferred { get { return _BytesTransferred; } }

    public int PercentDone { get { return _PercentDone; } }

    internal string Charset;

    public CardDAVTransferEventArgs() {  }
  }
}
