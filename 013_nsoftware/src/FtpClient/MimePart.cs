using System;
using System.IO;
using System.Text;

namespace FtpClient {
	/// <summary>
	/// The multipart/form-data encoder of HttpPostClient: its parts (TF) are written, each with its
	/// Content-Disposition and headers, between boundary lines into the file named by B(bytes).
	/// </summary>
	internal sealed partial class MimePart : IDisposable {
		private DirEntryList2 parts = new DirEntryList2();
		private string boundary = "";
		private string outputFile = "";
		private bool dontFoldHeaders;
		private bool useTempFiles;
		private int maxLineLength;

		public MimePart(object owner, object context) { }

		public void sq(bool value) { useTempFiles = value; }
		public void T(int value) { maxLineLength = value; }
		public bool F() { return dontFoldHeaders; }
		public void j(bool value) { dontFoldHeaders = value; }
		public DirEntryList2 TF() { return parts; }
		public string B() { return boundary; }

		/// <summary>The file the encoded body goes to.</summary>
		public void B(byte[] file) { outputFile = ByteArrayHelper.Pj(file); }

		protected internal string ProcessOption(SettingAccessor option) {
			if (option.T()) return dontFoldHeaders.ToString();
			dontFoldHeaders = option.j();
			return "";
		}

		/// <summary>Action 5 starts a new message (no parts, a new boundary); action 3 encodes the parts to the file.</summary>
		public void sd(int action) {
			if (action == 5) {
				parts.Clear();
				boundary = NewBoundary();
			}
			else if (action == 3) {
				using (FileStream output = new FileStream(outputFile, FileMode.Create)) {
					for (int k = 0; k < parts.Count; k++) {
						MultipartField part = (MultipartField) parts[k];
						StringBuilder head = new StringBuilder("--" + boundary + "\r\n");
						head.Append("Content-Disposition: form-data; name=\"" + part.Name + "\"");
						if (part.FileName.Length > 0) head.Append("; filename=\"" + Path.GetFileName(part.FileName) + "\"");
						head.Append("\r\n");
						if (part.ContentType.Length > 0) head.Append("Content-Type: " + part.ContentType + "\r\n");
						if (part.TransferEncoding.Length > 0) head.Append("Content-Transfer-Encoding: " + part.TransferEncoding + "\r\n");
						head.Append("\r\n");
						Write(output, ByteArrayHelper.ToBytes(head.ToString()));
						Write(output, part.Body());
						Write(output, ISyncRootProvider.Crlf);
					}
					Write(output, ByteArrayHelper.ToBytes("--" + boundary + "--\r\n"));
				}
			}
		}

		private static void Write(Stream output, byte[] data) {
			output.Write(data, 0, data.Length);
		}

		public void Dispose() { }
	}

	/// <summary>A part of a form post: its name, headers and body.</summary>
	internal abstract class MultipartField {
		public string Name = "", FileName = "", ContentType = "", TransferEncoding = "";
		public int Encoding;
		public abstract byte[] Body();

		public string K() { return ContentType; }
		public void K(string value) { ContentType = value ?? ""; }
		public void pQ(string value) { K(value); }
		/// <summary>The part's transfer encoding code (0: 7bit text, 4: binary); the body goes as it is.</summary>
		public void h(int encoding) { Encoding = encoding; }
		public void B(string transferEncoding) { TransferEncoding = transferEncoding ?? ""; }
	}

	/// <summary>A form field.</summary>
	internal sealed class FormVar : MultipartField {
		private string value = "";
		private byte[] data = ISyncRootProvider.EmptyBytes;

		public FormVar() { }
		public FormVar(string name, string value) { Name = name ?? ""; this.value = value ?? ""; }

		public string T() { return value; }
		public void sT(byte[] encoded) { data = encoded; }
		/// <summary>Whether the field is plain text (no content type of its own).</summary>
		public bool F() { return ContentType.Length == 0; }
		public override byte[] Body() { return data; }
	}

	/// <summary>A file field: the file's bytes, or the stream's or data given instead.</summary>
	internal sealed class FileVar : MultipartField {
		private MessageStream stream;
		private byte[] data;
		private string contentTransferEncoding = "";

		public FileVar() { }
		public FileVar(string name, string fileName, MessageStream stream, byte[] data) {
			Name = name ?? ""; FileName = fileName ?? ""; this.stream = stream; this.data = data;
		}

		/// <summary>The Content-Transfer-Encoding asked for this file ("" for none).</summary>
		public string L() { return contentTransferEncoding; }
		public void T(string value) { contentTransferEncoding = value ?? ""; }

		public override byte[] Body() {
			if (data != null) return data;
			if (stream != null) {
				MemoryStream copy = new MemoryStream();
				stream.CopyTo(copy);
				return copy.ToArray();
			}
			return File.ReadAllBytes(FileName);
		}
	}

	internal sealed partial class FileLocator {
		/// <summary>A new temporary file (prefix and extension given).</summary>
		public static FileLocator X(string prefix, string extension) {
			return new FileLocator(Path.Combine(Path.GetTempPath(), prefix + Path.GetRandomFileName() + "." + extension));
		}

		public string o() { return path; }
		public string T() { return path; }
	}
}
