/*
 * Reports a transfer step to a handler: a direction, a byte count held in a long, a percentage and
 * the data as raw bytes.
 */
#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;

namespace nsoftware.@async.IPWorks {
    public class OAuthTransferEventArgs : AsyncEventArgs {

		internal string Charset;
		internal int _Direction;
		internal long _BytesTransferred;
		internal int _PercentDone;
		/// <summary>
		/// Raw data bytes that Text decodes with Charset.
		/// </summary>
		internal byte[] _TextB;
		
		public OAuthTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

		public int Direction { get {
			return _Direction; }
		}

		public long BytesTransferred { get {
			return _BytesTransferred; }
		}

		public int PercentDone { get {
			return _PercentDone; }
		}

		public byte[] TextB { get {
			return _TextB; }
		}

		/// <summary>
		/// Decodes TextB with Charset on each access, so repeated reads repeat the decoding. Use
		/// TextB when the data is binary.
		/// </summary>
		public string Text { get {
			return Common.TextCodec.DecodeText(TextB,Charset); }
		}

	}
}
