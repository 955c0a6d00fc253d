/*
 * Event data for HTMLMailer transfer progress: the direction, bytes transferred as a long, percent
 * done and the raw text bytes. All are set internally and are read-only to handlers.
 */
using Common;
using nsoftware.IPWorks;
using nsoftware.async.IPWorks;
namespace nsoftware.async.IPWorks {
	public class HTMLMailerTransferEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _Direction;
		internal long _BytesTransferred;
		internal int _PercentDone;
		internal byte[] _TextB;

		public HTMLMailerTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){}

		public int Direction {
			get {
				return _Direction;
			}
		}
		public long BytesTransferred {
			get {
				return _BytesTransferred;
			}
		}
		public int PercentDone {
			get {
				return _PercentDone;
			}
		}
		public byte[] TextB {
			get {
				return _TextB;
			}
		}
		/// <summary>
		/// Decodes TextB with the event's Charset on each read rather than keeping a stored string.
		/// </summary>
		public string Text {
			get {
				return TextCodec.DecodeText(TextB, Charset);
			}
		}
	}
}
