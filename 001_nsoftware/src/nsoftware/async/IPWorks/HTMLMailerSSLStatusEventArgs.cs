/*
 * Event data for an HTMLMailer SSL status message. The component sets the message text internally,
 * and handlers can only read it.
 */
using nsoftware.IPWorks;
using nsoftware.async.IPWorks;
namespace nsoftware.async.IPWorks {
	public class HTMLMailerSSLStatusEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _Message;

		public HTMLMailerSSLStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){}

		public string Message {
			get {
				return _Message;
			}
		}
	}
}
