/*
 * Read-only progress data for one SMTP transfer step: a direction, the running byte count, the
 * percent done and the raw text bytes.
 */
namespace nsoftware.@async.IPWorks {
	using System;
	using System.Runtime.InteropServices.ComTypes;
	using System.Threading;

	public class SMTPTransferEventArgs : AsyncEventArgs {
		internal String Charset;
		internal int _Direction;
		internal long _BytesTransferred;
		internal int _PercentDone;
		internal byte[] _TextB;

		public SMTPTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
		}

		public int Direction { get { return _Direction; } }

		public long BytesTransferred { get { return _BytesTransferred; } }

		public int PercentDone { get { return _PercentDone; } }

		public byte[] TextB { get { return _TextB; } }

		/// <summary>
		/// Decodes TextB with the internal Charset each time it is read, so the result depends on
		/// Charset being set before handlers run.
		/// </summary>
		public String Text { 
			get { 
				return global::Common.TextCodec.DecodeText(TextB,Charset); 
			} 
		}

	}
}
