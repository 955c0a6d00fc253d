using System.IO;

namespace FtpClient {
	/// <summary>
	/// A stream the engines read message data from or write it to; it passes everything on to the
	/// stream it wraps (x). The components cast the Stream they are given to this type.
	/// </summary>
	internal abstract class MessageStream : Stream {
		internal Stream x;

		public override bool CanRead { get { return x != null && x.CanRead; } }
		public override bool CanSeek { get { return x != null && x.CanSeek; } }
		public override bool CanWrite { get { return x != null && x.CanWrite; } }
		public override long Length { get { return x.Length; } }
		public override long Position { get { return x.Position; } set { x.Position = value; } }
		public override void Flush() { x.Flush(); }
		public override int Read(byte[] buffer, int offset, int count) { return x.Read(buffer, offset, count); }
		public override long Seek(long offset, SeekOrigin origin) { return x.Seek(offset, origin); }
		public override void SetLength(long value) { x.SetLength(value); }
		public override void Write(byte[] buffer, int offset, int count) { x.Write(buffer, offset, count); }

		public int QI(byte[] buffer, int offset, int count) {
			return Read(buffer, offset, count);
		}

		public void QU(byte[] buffer, int offset, int count) {
			Write(buffer, offset, count);
		}

		public long nc() {
			return Length;
		}

		/// <summary>Skips to the given offset.</summary>
		public void Ia(long offset) {
			Seek(offset, SeekOrigin.Begin);
		}

		public void IQ(byte[] data) {
			Write(data, 0, data.Length);
		}

		public void nR() {
			Close();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && x != null) x.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>A message written to a new file.</summary>
	internal sealed class FileWriteStream : MessageStream {
		public FileWriteStream(string path) {
			x = new FileStream(path, FileMode.Create, FileAccess.Write);
		}

		/// <summary>A local file written from the start, or appended to.</summary>
		public FileWriteStream(FileLocator file) : this(file, false) {
		}

		public FileWriteStream(FileLocator file, bool append) {
			x = new FileStream(file.HT(), append ? FileMode.Append : FileMode.Create, FileAccess.Write);
		}
	}

	/// <summary>A local file read from the start.</summary>
	internal sealed class FileReadStream : MessageStream {
		public FileReadStream(FileLocator file) {
			x = new FileStream(file.HT(), FileMode.Open, FileAccess.Read);
		}

		public FileReadStream(string path) : this(new FileLocator(path)) {
		}
	}

	/// <summary>The stream an upload reads from.</summary>
	internal sealed class WriteStream : MessageStream {
		public WriteStream(Stream inner) {
			x = inner;
		}
	}

	/// <summary>Writes to the wrapped stream through a buffer.</summary>
	internal sealed class ReadThrottleStream : MessageStream {
		public ReadThrottleStream(Stream inner) {
			x = new BufferedStream(inner);
		}
	}

	/// <summary>A message kept in memory.</summary>
	internal sealed class MemoryMessageStream : MessageStream {
		public MemoryMessageStream() {
			x = new MemoryStream();
		}

		public byte[] EE() {
			return ((MemoryStream) x).ToArray();
		}
	}
}
