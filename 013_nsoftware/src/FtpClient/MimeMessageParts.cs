using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FtpClient {
	/// <summary>
	/// MimePart as the Htmlmailer engine (MimeMessage) uses it: a multipart body (TF: its parts) of the
	/// given content type (h) and boundary (mG), each part with its data or file, content type, charset
	/// parameter, Content-ID, disposition and transfer encoding (0 7bit, 1 quoted-printable, 2 base64,
	/// 3 8bit, 4 as it is with its own headers). K encodes it, e is the encoded body, M its headers,
	/// q writes the body to a stream.
	/// </summary>
	internal sealed partial class MimePart {
		private string contentType = "multipart/mixed";
		private byte[] encoded;

		/// <summary>Settings (MaxParts: the parts are the ones in TF).</summary>
		public string ny(string setting) { return ""; }
		public void h(string value) { contentType = value ?? ""; }
		public void mG(string value) { boundary = value ?? ""; }
		private MimeSubPart Part(int index) { return (MimeSubPart) parts[index]; }
		public void bE(int index, byte[] data) { Part(index).Data = data; }
		public void bI(int index, string file) { Part(index).FileName = file ?? ""; }
		public void bt(int index, string type) { Part(index).ContentType = type ?? ""; }
		public void bp(int index, int encoding) { Part(index).Encoding = encoding; }
		public void bs(int index, string parameters) { Part(index).Parameters = parameters ?? ""; }
		public void bk(int index, string headers) { Part(index).Headers = headers ?? ""; }
		public void bH(int index, string contentId) { Part(index).ContentId = contentId ?? ""; }
		public void bn(int index, string disposition) { Part(index).Disposition = disposition ?? ""; }

		public void K() {
			if (boundary.Length == 0) boundary = NewBoundary();
			MemoryStream body = new MemoryStream();
			foreach (MimeSubPart part in parts) {
				Write(body, ByteArrayHelper.ToBytes("--" + boundary + "\r\n" + part.HeaderText() + "\r\n"));
				Write(body, part.Encoded());
				Write(body, ISyncRootProvider.Crlf);
			}
			Write(body, ByteArrayHelper.ToBytes("--" + boundary + "--\r\n"));
			encoded = body.ToArray();
		}

		public byte[] e() { if (encoded == null) K(); return encoded; }
		public string M() { return "MIME-Version: 1.0\r\nContent-Type: " + contentType + "; boundary=\"" + boundary + "\"\r\n"; }
		public void q(MessageStream stream) { byte[] body = e(); stream.Write(body, 0, body.Length); }

		public static string NewBoundary() { return "boundary" + ByteArrayHelper.j(RandomBytes.j(12)).Replace('+', '-').Replace('/', '_').TrimEnd('='); }
	}

	/// <summary>A part of a MIME message: its data (or file) and headers.</summary>
	internal class MimeSubPart : MultipartField {
		public byte[] Data;
		public string Parameters = "", Headers = "", ContentId = "", Disposition = "";

		/// <summary>A part is base64 unless its encoding is set.</summary>
		public MimeSubPart() { Encoding = 2; }

		/// <summary>The transfer encoding code.</summary>
		public int X() { return Encoding; }
		/// <summary>The file the part is read from.</summary>
		public void o(string file) { FileName = file ?? ""; }
		public string L() { return Path.GetFileName(FileName); }
		/// <summary>The name the part is sent under (the filename parameter).</summary>
		public void u(string name) { Name = name ?? ""; }

		public override byte[] Body() { return Data ?? (FileName.Length > 0 ? File.ReadAllBytes(FileName) : ISyncRootProvider.EmptyBytes); }

		public string HeaderText() {
			if (Encoding == 4) return ConnectionBase.d(Headers);
			StringBuilder head = new StringBuilder();
			string type = ContentType.Length > 0 ? ContentType : FileName.Length > 0 ? TypeOf(FileName) : "text/plain";
			head.Append("Content-Type: ").Append(type).Append(Parameters.Length > 0 ? "; " + Parameters : "").Append("\r\n");
			head.Append("Content-Transfer-Encoding: ").Append(Encoding == 1 ? "quoted-printable" : Encoding == 2 ? "base64" : Encoding == 3 ? "8bit" : "7bit").Append("\r\n");
			if (ContentId.Length > 0) head.Append("Content-ID: ").Append(ContentId).Append("\r\n");
			string name = Name.Length > 0 ? Name : L();
			if (Disposition.Length > 0 || name.Length > 0)
				head.Append("Content-Disposition: ").Append(Disposition.Length > 0 ? Disposition : "attachment").Append(name.Length > 0 ? "; filename=\"" + name + "\"" : "").Append("\r\n");
			return head.ToString();
		}

		/// <summary>The content type a file's extension names.</summary>
		private static string TypeOf(string file) {
			switch (Path.GetExtension(file).ToLowerInvariant()) {
				case ".png": return "image/png";
				case ".gif": return "image/gif";
				case ".jpg": case ".jpeg": return "image/jpeg";
				case ".bmp": return "image/bmp";
				case ".css": return "text/css";
				case ".htm": case ".html": return "text/html";
				case ".txt": return "text/plain";
				default: return "application/octet-stream";
			}
		}

		public byte[] Encoded() {
			byte[] body = Body();
			if (Encoding == 2) return ByteArrayHelper.ToBytes(Convert.ToBase64String(body, Base64FormattingOptions.InsertLineBreaks) + "\r\n");
			if (Encoding == 1) return QuotedPrintable(body);
			return body;
		}

		private static byte[] QuotedPrintable(byte[] data) {
			StringBuilder text = new StringBuilder();
			int column = 0;
			for (int i = 0; i < data.Length; i++) {
				byte b = data[i];
				if (b == 13 && i + 1 < data.Length && data[i + 1] == 10) { text.Append("\r\n"); i++; column = 0; continue; }
				bool next = i + 1 < data.Length && data[i + 1] != 13;
				string piece = (b >= 33 && b <= 126 && b != 61) || ((b == 32 || b == 9) && next) ? ((char) b).ToString() : "=" + b.ToString("X2");
				if (column + piece.Length > 75) { text.Append("=\r\n"); column = 0; }
				text.Append(piece);
				column += piece.Length;
			}
			return ByteArrayHelper.ToBytes(text.ToString());
		}
	}

	/// <summary>An attachment of the Htmlmailer's message.</summary>
	internal sealed class AttachmentItem : MimeSubPart {
	}

	internal static class Sha1Hasher {
		public static byte[] j(byte[] data) { using (SHA1 sha = SHA1.Create()) return sha.ComputeHash(data); }
	}

	internal sealed partial class HeaderBuilder {
		public int Y() { return text.Length; }
		public void Jt(char[] chars, int offset, int count) { text.Append(chars, offset, count); }
		public HeaderBuilder vI(object value) { text.Append(value); return this; }
	}

	internal static partial class ByteArrayHelper {
		public static char Sm(HeaderBuilder text, int index) { return text.o()[index]; }
		/// <summary>Format 3: a URL-encoded path decoded.</summary>
		public static string S(int format, string text) { return Uri.UnescapeDataString(text); }
		/// <summary>Whether the data is hex text (an even count of hex digits).</summary>
		public static bool PS(byte[] data) {
			if (data == null || data.Length == 0 || data.Length % 2 != 0) return false;
			foreach (byte b in data) if (Uri.IsHexDigit((char) b) == false) return false;
			return true;
		}
		public static byte[] K(int format, byte[] data) { return AuthSession.Decode(format, data); }
		public static byte[] g(byte[] data) { return data == null ? null : (byte[]) data.Clone(); }
	}

	internal sealed partial class FileLocator {
		public FileLocator(string folder, string path) : this(Path.Combine(folder ?? "", path ?? "")) { }
	}

	internal abstract partial class ConnectionBase {
		public virtual void Close(bool disposing) { Dispose(); }
		/// <summary>The file whose content is sent after the message body.</summary>
		public void A(string file) { lbc = file; }
		public void SetBuildVersion(string value) { vv(value); }
		public void SetLocalAddress(string value) { SetLocalHost(value); }
		public bool GetConnected() { return IsConnected(); }
		public string ProcessSetting(string configurationString) { return Config(configurationString); }
	}

	internal static partial class LicenseHelper2 {
		public static void VerifyRuntimeLicense(int product, Type type, string key) { CheckRuntime(product, type, key); }
	}
}

namespace nsoftware.GardeLia {
	/// <summary>An image of the Htmlmailer's HTML message.</summary>
	public class HTMLImage : System.ICloneable {
		private FtpClient.BinaryBody obj;
		internal HTMLImage(FtpClient.BinaryBody obj) { this.obj = obj; }
		internal FtpClient.BinaryBody Unwrap() { return obj; }
		public object Clone() { return new HTMLImage(obj); }
	}

	/// <summary>An attachment of the Htmlmailer's message.</summary>
	public class FileAttachment : System.ICloneable {
		private FtpClient.AttachmentItem obj;
		internal FileAttachment(FtpClient.AttachmentItem obj) { this.obj = obj; }
		internal FtpClient.AttachmentItem Unwrap() { return obj; }
		public object Clone() { return new FileAttachment(obj); }
	}
}
