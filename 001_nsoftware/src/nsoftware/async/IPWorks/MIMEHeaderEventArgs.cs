/*
 * Carries one MIME part header to event handlers: the part index, the field name and the raw value
 * bytes.
 */
using System.Threading;

namespace nsoftware.async.IPWorks {
  public class MIMEHeaderEventArgs : AsyncEventArgs {
    internal string Charset;
    internal int _PartIndex;
    internal string _Field;
    internal byte[] _ValueB;

    public MIMEHeaderEventArgs(CancellationToken cancellationToken)
      : base(cancellationToken) { }

    public int PartIndex {
      get{
        return _PartIndex;
      }
    }

    public string Field {
      get{
        return _Field;
      }
    }

    public byte[] ValueB {
      get{
        return _ValueB;
      }
    }

    /// <summary>
    /// Value decodes ValueB with Charset on every read, so Charset must be set before handlers read
    /// Value.
    /// </summary>
    public string Value {
      get{
        return global::Common.TextCodec.DecodeText(ValueB, Charset);
      }
    }
  }
}
