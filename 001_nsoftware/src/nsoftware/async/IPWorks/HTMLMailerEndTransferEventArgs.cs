/*
 * Event data for the end of an HTMLMailer transfer. The component sets the direction field
 * internally, and handlers can only read it.
 */
using nsoftware.IPWorks;
using nsoftware.async.IPWorks;
namespace nsoftware.async.IPWorks {
	public class HTMLMailerEndTransferEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _Direction;

		public HTMLMailerEndTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){}

		public int Direction {
			get {
				return _Direction;
			}
		}
	}
}
