/*
 * Event data for one HTMLMailer PITrail entry, pairing a numeric direction with its message text.
 * Both are set internally and are read-only to handlers.
 */
using nsoftware.IPWorks;
using nsoftware.async.IPWorks;
namespace nsoftware.async.IPWorks {
	public class HTMLMailerPITrailEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _Direction;
		internal string _Message;

		public HTMLMailerPITrailEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){}

		public int Direction {
			get {
				return _Direction;
			}
		}
		public string Message {
			get {
				return _Message;
			}
		}
	}
}
