/*
 * Carries the text of a REST IgnorableWhitespace event, set internally in _Text and read by
 * handlers through the read-only Text property.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTIgnorableWhitespaceEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal String _Text;

    public RESTIgnorableWhitespaceEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public String Text {
      get {
        return _Text;
      }
    }
  }
}
