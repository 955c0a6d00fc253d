/*
 * Event data carrying one header field name and its value from the IMAP component; handlers can
 * read both but cannot change them.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPHeaderEventArgs : AsyncEventArgs {
  internal String Charset;

  internal String _Field;
  internal String _Value;

  public IMAPHeaderEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public String Field {
    get {
      return(_Field);
    }
  }

  public String Value {
    get {
      return(_Value);
    }
  }
}

} // namespace
