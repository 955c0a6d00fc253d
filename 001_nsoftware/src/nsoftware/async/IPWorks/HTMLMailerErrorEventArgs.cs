/*
 * Event data for an HTMLMailer error: a numeric code and its description. Both are set internally
 * by the component and are read-only to handlers.
 */
using nsoftware.IPWorks;
using nsoftware.async.IPWorks;
namespace nsoftware.async.IPWorks {
	public class HTMLMailerErrorEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public HTMLMailerErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){}

		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		public string Description {
			get {
				return _Description;
			}
		}
	}
}
