using System.IO;
using System.Text;

namespace FtpClient {
	/// <summary>
	/// Collects a message body's bytes and gives them back as text in the body's charset
	/// (Latin-1 when none is set).
	/// </summary>
	internal sealed partial class BodyEncoder {
		private MemoryStream data = new MemoryStream();
		private string charset = "";

		public BodyEncoder Append(byte[] bytes) {
			data.Write(bytes, 0, bytes.Length);
			return this;
		}

		public BodyEncoder Append(string text) {
			return Append(Charset().GetBytes(text));
		}

		public BodyEncoder V(byte[] bytes) {
			return Append(bytes);
		}

		/// <summary>The index of the pattern in the data from the offset on, -1 when absent.</summary>
		public static int B(byte[] data, byte[] pattern, int offset) {
			for (int k = offset; k + pattern.Length <= data.Length; k++) {
				int m = 0;
				while (m < pattern.Length && data[k + m] == pattern[m]) m++;
				if (m == pattern.Length) return k;
			}
			return -1;
		}

		public void B(byte value) {
			data.WriteByte(value);
		}

		/// <summary>Adds the bytes of the data from begin up to end.</summary>
		public void j(byte[] bytes, int begin, int end) {
			data.Write(bytes, begin, end - begin);
		}

		public void T(byte[] bytes) {
			SetBytes(bytes);
		}

		public string K() {
			return ToText();
		}

		public static bool B(byte[] a, byte[] b) {
			return a.Length == b.Length && System.Linq.Enumerable.SequenceEqual(a, b);
		}

		public byte[] V() {
			return ToArray();
		}

		/// <summary>The number of bytes held.</summary>
		public int T() {
			return (int) data.Length;
		}

		public BodyEncoder AppendBytes(byte[] bytes) {
			return Append(bytes);
		}

		public BodyEncoder AppendValue(long value) {
			return Append(value.ToString());
		}

		public void SetBytes(byte[] bytes) {
			data.SetLength(0);
			Append(bytes);
		}

		public void SetString(string text) {
			data.SetLength(0);
			Append(text);
		}

		public string ToText() {
			return Charset().GetString(ToArray());
		}

		private Encoding Charset() {
			return charset.Length == 0 ? Encoding.GetEncoding(28591) : Encoding.GetEncoding(charset);
		}

		public void d(byte value) {
			data.WriteByte(value);
		}

		public void SetCharset(string value) {
			charset = value ?? "";
		}

		public void j(string value) {
			SetCharset(value);
		}

		public byte[] ToArray() {
			return data.ToArray();
		}

		/// <summary>The text in the body's charset; an unknown charset raises EngineException2.</summary>
		public string GetText() {
			Encoding encoding;
			try {
				encoding = charset.Length == 0 ? Encoding.GetEncoding(28591) : Encoding.GetEncoding(charset);
			} catch (System.ArgumentException ex) {
				throw new EngineException2(ex);
			}
			return encoding.GetString(ToArray());
		}

		public string h() {
			return GetText();
		}

		public string GetRawText() {
			return Encoding.GetEncoding(28591).GetString(ToArray());
		}
	}
}
