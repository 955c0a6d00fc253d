/*
 * Signals the start of a transfer to a handler, carrying only an integer Direction code.
 */
#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;

namespace nsoftware.@async.IPWorks {
    public class OAuthStartTransferEventArgs : AsyncEventArgs {

		internal string Charset;
		internal int _Direction;
		
		public OAuthStartTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

		public int Direction { get {
			return _Direction; }
		}

	}
}
