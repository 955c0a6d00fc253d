/*
 * Holds a URL and a command for a browser-launch event handler. Both properties have setters, so
 * the handler can overwrite either value on the same object.
 */
#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;

namespace nsoftware.@async.IPWorks {
    public class OAuthLaunchBrowserEventArgs : AsyncEventArgs {

		internal string Charset;
		internal string _URL;
		internal string _Command;
		
		public OAuthLaunchBrowserEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

		public string URL { get {
			return _URL; }
			set { _URL = value; }
		}

		public string Command { get {
			return _Command; }
			set { _Command = value; }
		}

	}
}
