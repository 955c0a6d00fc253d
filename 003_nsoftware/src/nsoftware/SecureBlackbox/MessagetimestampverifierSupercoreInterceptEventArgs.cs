/*
 * Event data carrying an id, an object and an operation number through read-only properties; only
 * Charset has a public setter, so a handler can change it.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  public class MessagetimestampverifierSupercoreInterceptEventArgs : EventArgs {

    internal string _charset = null;
    public string Charset {
      get { return _charset; }
      set { _charset = value; }
    }

    internal string _id = null;
    public string Id { get { return _id; } }

    internal object _obj = null;
    public object Obj { get { return _obj; } }

    internal int _opId;
    public int OpId { get { return _opId; } }

  } // class MessagetimestampverifierSupercoreInterceptEventArgs

} // namespace nsoftware.SecureBlackbox
