/*
 * Event data with a URL and a command for launching a browser; both properties have setters, so a
 * handler can replace either value on the object it receives.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPLaunchBrowserEventArgs : AsyncEventArgs {
  internal String Charset;

  internal String _URL;
  internal String _Command;

  public IMAPLaunchBrowserEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public String URL {
    get {
      return(_URL);
    }
    set {
      _URL = value;
    }
  }

  public String Command {
    get {
      return(_Command);
    }
    set {
      _Command = value;
    }
  }
}

} // namespace
