/*
 * Event data for Error handlers, holding a numeric error code and its text description. Both are
 * read-only to handlers and can be set only within the assembly.
 */
using System.Threading;

namespace nsoftware.@async.IPWorks {
/// <summary>The event args object for the Error event.</summary>
public class XMLErrorEventArgs : AsyncEventArgs {
  internal string Charset;
  public XMLErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken){ }

  // fields

  internal int _ErrorCode; 
  public int ErrorCode {
    get {
      return _ErrorCode;
    }
  }

  internal string _Description; 
  public string Description {
    get {
      return _Description;
    }
  }

}
}
