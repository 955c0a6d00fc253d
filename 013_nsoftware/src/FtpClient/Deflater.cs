using System.IO;
using System.IO.Compression;

namespace FtpClient {
	/// <summary>Raw deflate into a message stream (permessage-deflate): QU writes, ps flushes the block, nR ends it.</summary>
	internal sealed class Deflater {
		private readonly DeflateStream deflate;
		public Deflater(MessageStream output) { deflate = new DeflateStream(new StreamOut(output), CompressionMode.Compress, true); }
		public void QU(byte[] data, int offset, int length) { deflate.Write(data, offset, length); }
		public void ps() { deflate.Flush(); }
		public void nR() { deflate.Close(); }

		// DeflateOutputStream wraps no stream of its own (CanWrite false): writes go to it directly.
		private sealed class StreamOut : MemoryStream {
			private readonly MessageStream target;
			public StreamOut(MessageStream target) { this.target = target; }
			public override void Write(byte[] buffer, int offset, int count) { target.Write(buffer, offset, count); }
		}

	}

	/// <summary>Raw inflate of one received message (ending in the sync marker).</summary>
	internal sealed class Inflater {
		public byte[] N(byte[] data, int offset, int length) {
			using (DeflateStream inflate = new DeflateStream(new MemoryStream(data, offset, length), CompressionMode.Decompress))
			using (MemoryStream output = new MemoryStream()) {
				byte[] buffer = new byte[4096];
				int n;
				try {
					while ((n = inflate.Read(buffer, 0, buffer.Length)) > 0) output.Write(buffer, 0, n);
				} catch (EndOfStreamException) { }
				return output.ToArray();
			}
		}
	}
}
