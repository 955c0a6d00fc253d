using System;
using System.IO;
using Asn1Support;
using Org.BouncyCastle.Utilities.Zlib;

namespace CertificateTools {
	// Absent compression streams of CompressionFilterStream, written from its calls: the raw-DEFLATE
	// reader (_i0F) with its gzip (_Yk) and zlib (_OIe) forms, the gzip (_28A) and zlib (_BlH) writers
	// over DeflateStream2, and the System.IO.Stream views (ReadOnlyWrapper, WriteWrapper) the filter
	// hands out. Decoding is over BouncyCastle's zlib.

	/// <summary>
	/// Inflates raw DEFLATE read from source. AvailableBytes inflates what the source has so far; with
	/// _ihI(true) a source that ends before the stream end is not an error (input arrives in pieces),
	/// and with _b6H(true) bytes after the stream end (a gzip/zlib trailer) are ignored.
	/// </summary>
	internal class _i0F : ByteStream {
		protected readonly ByteStream source;
		private ZStream z;
		private byte[] output = new byte[0];
		private int outputPos;
		private bool finished, partialInput, ignoreTrailer, autoFlush = true;

		public _i0F(ByteStream source) { this.source = source; }

		public void _Qeg(bool value) { autoFlush = value; }
		public void _ihI(bool value) { partialInput = value; }
		public void _b6H(bool value) { ignoreTrailer = value; }

		// Header bytes are read straight from the source, before any inflating.
		protected int ReadHeaderByte() {
			byte[] one = new byte[1];
			if (source.ReadRange(one, 0, 1) != 1) throw new IOException("Unexpected end of the compressed data header.");
			return one[0];
		}

		public override int AvailableBytes() {
			while (outputPos == output.Length && !finished) {
				byte[] chunk = new byte[8192];
				int n = source.ReadRange(chunk, 0, chunk.Length);
				if (n <= 0) {
					if (!partialInput) throw new IOException("Unexpected end of the compressed data.");
					break;
				}
				Inflate(chunk, n);
			}
			return output.Length - outputPos;
		}

		private void Inflate(byte[] data, int length) {
			if (z == null) {
				z = new ZStream();
				z.inflateInit(true);
			}
			z.next_in = data;
			z.next_in_index = 0;
			z.avail_in = length;
			MemoryStream produced = new MemoryStream();
			produced.Write(output, outputPos, output.Length - outputPos);
			byte[] chunk = new byte[8192];
			while (true) {
				z.next_out = chunk;
				z.next_out_index = 0;
				z.avail_out = chunk.Length;
				int rc = z.inflate(autoFlush ? JZlib.Z_SYNC_FLUSH : JZlib.Z_NO_FLUSH);
				if (rc != JZlib.Z_OK && rc != JZlib.Z_STREAM_END && rc != JZlib.Z_BUF_ERROR) throw new IOException("Failed to decompress the data: " + (z.msg ?? rc.ToString()));
				produced.Write(chunk, 0, z.next_out_index);
				if (rc == JZlib.Z_STREAM_END) {
					finished = true;
					if (z.avail_in > 8 && !ignoreTrailer) throw new IOException("Unexpected data after the end of the compressed data.");
					break;
				}
				if (z.avail_in == 0 && z.next_out_index < chunk.Length) break;
				if (rc == JZlib.Z_BUF_ERROR) break;
			}
			output = produced.ToArray();
			outputPos = 0;
		}

		public override int ReadRange(byte[] b, int off, int len) {
			int available = AvailableBytes();
			if (available == 0) return -1;
			int n = Math.Min(available, len);
			Array.Copy(output, outputPos, b, off, n);
			outputPos += n;
			return n;
		}

		public override int ReadByte() {
			byte[] one = new byte[1];
			return ReadRange(one, 0, 1) == 1 ? one[0] : -1;
		}

		public override void Close() {
			if (z != null) z.inflateEnd();
			source.Close();
		}
	}

	/// <summary>gzip: _tZF reads the header (RFC 1952) from the source; the body is raw DEFLATE.</summary>
	internal class _Yk : _i0F {
		public string FileName = "";
		public _Yk(ByteStream source) : base(source) { }

		// Reads the member header; name receives nothing back, the stored name is kept in FileName.
		public void _tZF(string name) {
			if (ReadHeaderByte() != 0x1F || ReadHeaderByte() != 0x8B || ReadHeaderByte() != 8) throw new IOException("Not in GZIP format.");
			int flags = ReadHeaderByte();
			for (int i = 0; i < 6; i++) ReadHeaderByte(); // MTIME, XFL, OS
			if ((flags & 4) != 0) {
				int length = ReadHeaderByte() | (ReadHeaderByte() << 8);
				for (int i = 0; i < length; i++) ReadHeaderByte();
			}
			if ((flags & 8) != 0) {
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				for (int c = ReadHeaderByte(); c != 0; c = ReadHeaderByte()) sb.Append((char)c);
				FileName = sb.ToString();
			}
			if ((flags & 16) != 0) while (ReadHeaderByte() != 0) { }
			if ((flags & 2) != 0) { ReadHeaderByte(); ReadHeaderByte(); }
		}
	}

	/// <summary>zlib: _A3e reads the 2-byte header (RFC 1950) from the source; the body is raw DEFLATE.</summary>
	internal class _OIe : _i0F {
		private bool checkHeader;
		public _OIe(ByteStream source, bool checkHeader) : base(source) { this.checkHeader = checkHeader; }
		public void _OGG(bool value) { checkHeader = value; }
		public void _A3e() {
			int cmf = ReadHeaderByte(), flg = ReadHeaderByte();
			if (checkHeader && ((cmf & 0x0F) != 8 || ((cmf << 8) | flg) % 31 != 0)) throw new IOException("Not in ZLIB format.");
		}
	}

	/// <summary>Frames a raw DEFLATE writer: the header is written first, the trailer when the stream closes.</summary>
	internal class FramedOutput : ByteStream {
		private readonly ByteStream output;
		private readonly Func<byte[]> trailer;
		public FramedOutput(ByteStream output, byte[] header, Func<byte[]> trailer) {
			this.output = output;
			this.trailer = trailer;
			output.WriteRange(header, 0, header.Length);
		}
		public override void WriteRange(byte[] b, int off, int len) { output.WriteRange(b, off, len); }
		public override void WriteByte(int b) { output.WriteByte(b); }
		public override void Flush() { output.Flush(); }
		public override void Close() {
			byte[] t = trailer();
			output.WriteRange(t, 0, t.Length);
			output.Close();
		}
	}

	/// <summary>gzip writer: 10-byte header, raw DEFLATE, CRC-32 and size (little endian).</summary>
	internal class _28A : DeflateStream2 {
		private uint crc = 0xFFFFFFFF;
		private long size;
		private static uint[] table;

		public _28A(ByteStream output) : this(output, new _28A[1]) { }
		private _28A(ByteStream output, _28A[] self) : base(new FramedOutput(output, new byte[] { 0x1F, 0x8B, 8, 0, 0, 0, 0, 0, 0, 255 }, () => self[0].Trailer())) { self[0] = this; }

		public override void WriteRange(byte[] data, int offset, int length) {
			if (table == null) {
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++) {
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				table = t;
			}
			for (int i = offset; i < offset + length; i++) crc = table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			size += length;
			base.WriteRange(data, offset, length);
		}

		private byte[] Trailer() {
			uint c = crc ^ 0xFFFFFFFF, s = (uint)size;
			return new byte[] { (byte)c, (byte)(c >> 8), (byte)(c >> 16), (byte)(c >> 24), (byte)s, (byte)(s >> 8), (byte)(s >> 16), (byte)(s >> 24) };
		}
	}

	/// <summary>zlib writer: 2-byte header, raw DEFLATE, Adler-32 (big endian).</summary>
	internal class _BlH : DeflateStream2 {
		private uint a = 1, b;

		public _BlH(ByteStream output) : this(output, new _BlH[1]) { }
		private _BlH(ByteStream output, _BlH[] self) : base(new FramedOutput(output, new byte[] { 0x78, 0x9C }, () => self[0].Trailer())) { self[0] = this; }

		public override void WriteRange(byte[] data, int offset, int length) {
			for (int i = offset; i < offset + length; i++) {
				a = (a + data[i]) % 65521;
				b = (b + a) % 65521;
			}
			base.WriteRange(data, offset, length);
		}

		private byte[] Trailer() {
			uint v = (b << 16) | a;
			return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
		}
	}

	/// <summary>A read-only System.IO.Stream over a decoder.</summary>
	internal class ReadOnlyWrapper : Stream {
		private readonly ByteStream inner;
		public ReadOnlyWrapper(ByteStream inner) { this.inner = inner; }
		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override int Read(byte[] buffer, int offset, int count) { int n = inner.ReadRange(buffer, offset, count); return n < 0 ? 0 : n; }
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		public override void Close() { inner.Close(); base.Close(); }
	}

	/// <summary>A write-only System.IO.Stream over an encoder.</summary>
	internal class WriteWrapper : Stream {
		private readonly ByteStream inner;
		public WriteWrapper(ByteStream inner) { this.inner = inner; }
		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		public override void Flush() { inner.Flush(); }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { inner.WriteRange(buffer, offset, count); }
		public override void Close() { inner.Close(); base.Close(); }
	}
}
