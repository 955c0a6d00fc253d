using System;
using System.IO;
using System.IO.Compression;

namespace FtpClient {
	/// <summary>
	/// MODE Z of an FTP data connection: what is sent is compressed into one zlib stream (flushed
	/// after every block), what is received is inflated from one.
	/// </summary>
	internal sealed class StreamFilter {
		private MemoryStream packed, received;
		private DeflateStream deflater;
		private long inflated;

		/// <summary>Starts the filter at the given compression level (0–9).</summary>
		public void q(int level) {
			packed = new MemoryStream();
			packed.WriteByte(0x78);
			packed.WriteByte(0x9C);
			deflater = new DeflateStream(packed, level == 0 ? CompressionLevel.NoCompression : level < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal, true);
			received = new MemoryStream();
			inflated = 0;
		}

		public void q() {
			if (deflater != null) deflater.Dispose();
			deflater = null;
		}

		/// <summary>The block compressed.</summary>
		public byte[] q(byte[] data, int offset, int count) {
			deflater.Write(data, offset, count);
			deflater.Flush();
			byte[] output = packed.ToArray();
			packed.SetLength(0);
			return output;
		}

		/// <summary>The bytes the received block completes (the stream inflated from its start past what was given before).</summary>
		public byte[] N(byte[] data, int offset, int count) {
			received.Write(data, offset, count);
			MemoryStream output = new MemoryStream();
			byte[] buffer = new byte[8192];
			try {
				using (DeflateStream inflater = new DeflateStream(new MemoryStream(received.GetBuffer(), 2, (int) received.Length - 2), CompressionMode.Decompress)) {
					int read;
					while ((read = inflater.Read(buffer, 0, buffer.Length)) > 0) output.Write(buffer, 0, read);
				}
			} catch (InvalidDataException) {
			}
			byte[] all = output.ToArray();
			byte[] fresh = new byte[Math.Max(0, all.Length - inflated)];
			Array.Copy(all, inflated, fresh, 0, fresh.Length);
			inflated += fresh.Length;
			return fresh;
		}
	}
}
