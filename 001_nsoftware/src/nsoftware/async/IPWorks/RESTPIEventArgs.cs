/*
 * Carries a REST PI event's text, set by assembly code in _Text and read by handlers through the
 * read-only Text property.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTPIEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal String _Text;

    public RESTPIEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public String Text {
      get {
        return _Text;
      }
    }
  }
}
