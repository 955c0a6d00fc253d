/*
 * Event data for an HTMLMailer request to launch a browser. Both the URL and the command have
 * public setters, so a handler can replace either value.
 */
using nsoftware.IPWorks;
using nsoftware.async.IPWorks;
namespace nsoftware.async.IPWorks {
	public class HTMLMailerLaunchBrowserEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _URL;
		internal string _Command;

		public HTMLMailerLaunchBrowserEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){}

		public string URL {
			get {
				return _URL;
			}
			set {
				_URL = value;
			}
		}
		public string Command {
			get {
				return _Command;
			}
			set {
				_Command = value;
			}
		}
	}
}
