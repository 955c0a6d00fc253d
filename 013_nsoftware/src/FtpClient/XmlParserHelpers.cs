using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace FtpClient {
	// The XML parser's names for the text builder, settings, string and token helpers.
	internal sealed partial class HeaderBuilder {
		public HeaderBuilder(int capacity) { text.Capacity = capacity; }
		public HeaderBuilder Append(string value) { return vI(value); }
		public HeaderBuilder Append(char c) { return vI(c); }
		public void SetLength(int length) { S(length); }
		public int GetLength() { return text.Length; }
		public string GetText() { return o(); }
	}

	internal sealed partial class SettingAccessor {
		public bool BoolValue() { return GetBool(); }
		public int IntValue() { return GetInt(); }
		public string Value() { return GetString(); }
		public string GetFileName() { return GetString(); }
	}

	internal sealed partial class ElementReader {
		public bool HasMoreTokens() { return X(); }
	}

	internal static partial class ByteArrayHelper {
		public static string Substring(string text, int begin) { return SubstringFrom(text, begin); }
		public static bool IsEmpty(string text) { return text == null || text.Length == 0; }
		public static string DecodeBytes(byte[] data, string charset) { return BytesToString(data, charset); }
		public static string BytesToDefaultString(byte[] data) { return Encoding.UTF8.GetString(data); }
		public static int ParseHex(string text) { return int.Parse(text, NumberStyles.HexNumber); }
	}

	internal sealed partial class BodyEncoder {
		public BodyEncoder Append(byte value) { return Append(new byte[] { value }); }
	}

	internal static partial class EncodingReaders {
		public static TextReader CreateReader(Stream stream, string charset) {
			return new StreamReader(stream, Encoding.GetEncoding(charset), false);
		}
	}

	/// <summary>The bytes of an XML input, read one at a time while its encoding is detected.</summary>
	internal abstract class ByteSource {
		public abstract int ReadNext();
		public abstract int BytesAvailable();
		public abstract void CloseSource();
	}

	/// <summary>An XML file as a byte source.</summary>
	internal sealed class PathStreamWrapper : ByteSource {
		internal readonly Stream stream;
		public PathStreamWrapper(string path) { stream = new FileStream(path, FileMode.Open, FileAccess.Read); }
		public override int ReadNext() { return stream.ReadByte(); }
		public override int BytesAvailable() { return (int) Math.Min(int.MaxValue, stream.Length - stream.Position); }
		public override void CloseSource() { stream.Close(); }
	}

	/// <summary>The rest of a byte source as a stream, for the text reader.</summary>
	internal sealed class ReaderStreamWrapper : Stream {
		private readonly ByteSource source;
		public ReaderStreamWrapper(ByteSource source) { this.source = source; }
		public override int Read(byte[] buffer, int offset, int count) {
			int done = 0;
			int next;
			while (done < count && (next = source.ReadNext()) >= 0) buffer[offset + done++] = (byte) next;
			return done;
		}
		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
	}
}
