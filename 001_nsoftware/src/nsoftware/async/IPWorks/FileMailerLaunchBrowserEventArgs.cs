using System.Threading;

namespace nsoftware.async.IPWorks {
  /// <summary>
  /// Unlike most event arguments here, URL and Command are writable, so a handler can replace
  /// either value.
  /// </summary>
  public class FileMailerLaunchBrowserEventArgs : AsyncEventArgs {
internal string Charset;
    internal string _URL;
    internal string _Command;

    public FileMailerLaunchBrowserEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}

    /// <summary>
		///   The URL that needs to be open in a browser.
		/// </summary>
    public string URL {
      get { return _URL; }
      set { _URL = value; }
    }

    /// <summary>
		///   The command line to use to open a browser.
		/// </summary>
    public string Command {
      get { return _Command; }
      set { _Command = value; }
    }

  }

}
