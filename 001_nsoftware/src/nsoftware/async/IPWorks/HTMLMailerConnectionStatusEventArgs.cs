/*
 * Carries one HTMLMailer connection status notification: the event name, a numeric status code and
 * a description. The component fills the internal fields, and handlers can only read them.
 */
using nsoftware.IPWorks;
using nsoftware.async.IPWorks;
namespace nsoftware.async.IPWorks {
	public class HTMLMailerConnectionStatusEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;

		public HTMLMailerConnectionStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){}

		public string ConnectionEvent {
			get {
				return _ConnectionEvent;
			}
		}
		public int StatusCode {
			get {
				return _StatusCode;
			}
		}
		public string Description {
			get {
				return _Description;
			}
		}
	}
}
