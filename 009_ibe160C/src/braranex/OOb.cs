/*
 * Exposes an ASP.NET request body as a read-only, forward-only Stream. The constructor reads
 * HttpRequest's non-public _wr field by reflection to reach the HttpWorkerRequest and takes its
 * preloaded body. Read() serves the preloaded bytes first and then pulls the rest with
 * ReadEntityBody. Every seek, length, position, write and flush member throws
 * NotSupportedException.
 */
using System;
using System.Reflection;

namespace braranex {

	internal class OOb : System.IO.Stream {
		private System.Web.HttpWorkerRequest worker;
		private byte[] preloaded = null;
		/// <summary>
		/// Set to -1 while no preloaded bytes remain; otherwise it is the next index into
		/// preloaded.
		/// </summary>
		private int position=-1;

		public OOb(System.Web.HttpRequest request) : base()
		{
			worker = (System.Web.HttpWorkerRequest) typeof(System.Web.HttpRequest).GetField("_wr", BindingFlags.Instance|BindingFlags.NonPublic).GetValue(request);
			preloaded = worker.GetPreloadedEntityBody();
			if (preloaded != null) position = 0;
		}

		/// <summary>
		/// Advances offset and count through ref so Read() continues where this stopped. For
		/// example, with 100 preloaded bytes at position 0 and count 150, all 100 are copied,
		/// offset grows by 100, count becomes 50 and the buffer is dropped. With count 40, only 40
		/// are copied and count becomes 0.
		/// </summary>
		private int ReadPreloaded(byte[] buffer, ref int offset, ref int count) {
			int remaining;

			if(preloaded == null) {
				return 0;
			}
			try {
				preloaded = worker.GetPreloadedEntityBody();
			} catch (System.Exception) {
				preloaded = null;
			}
			remaining = preloaded.Length - position;
			if(count < remaining) {
				int copied = count;
				System.Buffer.BlockCopy(preloaded, position, buffer, offset, copied);
				offset = offset + copied;
				count = 0;
				position += copied;
				return copied;
			} else {
				System.Buffer.BlockCopy(preloaded, position, buffer, offset, remaining);
				offset = offset + remaining;
				count = count - remaining;
				position = -1;
				preloaded = null;
				return remaining;
			}
		}

		public override int Read(byte[] buffer, int offset, int count) {
			int fromPreloaded = ReadPreloaded(buffer, ref offset, ref count);
			int fromBody = 0;
			// Only the part not served from the preloaded bytes is requested. The bytes land in a
			// temporary array first, then are copied in at the advanced offset.
			if(count > 0) {
				byte[] chunk = new byte[count];
				fromBody = worker.ReadEntityBody(chunk, count);
				if(fromBody > 0) {
					System.Buffer.BlockCopy(chunk, 0, buffer, offset, fromBody);
				}
			}

			return fromPreloaded + fromBody;
		}

		public override bool CanRead {
			get {
				return true;
			}
		}

		public override bool CanSeek {
			get {
				return false;
			}
		}

		public override bool CanWrite {
			get {
				return false;
			}
		}

		public override void Flush() {
			throw (new NotSupportedException());
		}

		public override long Length {
			get {
				throw (new NotSupportedException());
			}
		}

		public override long Position {
			get {
				throw (new NotSupportedException());
			}
			set {
				throw (new NotSupportedException());
			}
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin) {
			throw (new NotSupportedException());
		}

		public override void SetLength(long value) {
			throw (new NotSupportedException());
		}

		public override void Write(byte[] buffer, int offset, int count) {
			throw (new NotSupportedException());
		}
	}
}
