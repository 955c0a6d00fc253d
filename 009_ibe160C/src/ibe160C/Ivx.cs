/*
 * A simpler attachment holder with IvE's data, content type, path, name and stream fields, but no
 * headers and no change flag. Setting the content type copies into charset the S() of the
 * parameter for which b("charset") holds, and i can overwrite charset directly. w sets the path
 * and passes FilePath(path).j() to the name setter, while b sets the path alone.
 */
using System;

namespace ibe160C {
	internal class Ivx : uK {
		private byte[] data = uO.r;
		
		private string contentType = "application/edi-x12";
		
		private string filePath = "";
		
		private string fileName = "rfc1767.edi";
		
		private string partName = "";
		
		private string charset = null;
		
		private EngineStream inputStream = null;
		
		private EngineStream outputStream = null;
		
		public Ivx() {
		}
		
		public Ivx(byte[] content, string type) {
			this.v(content);
			this.C(type);
		}
		
		public Ivx(byte[] content, string type, string name) : this(content, type) {
			this.y(name);
		}
		
		public Ivx(string path, string type) {
			this.w(path);
			this.C(type);
		}
		
		/// <summary>
		/// The explicit name is applied after w, so it replaces the name taken from the path unless
		/// it is null or empty.
		/// </summary>
		public Ivx(string path, string type, string name) : this(path, type) {
			this.y(name);
		}
		
		public byte[] K() {
			return this.data;
		}
		
		public void v(byte[] content) {
			// A null array becomes uO.r, the value a new instance starts with.
			this.data = ((content == null) ? uO.r : content);
		}
		
		public void T(byte[] content, int offset, int length) {
			this.data = Pb.o(content, offset, length);
		}
		
		public string T() {
			return this.contentType;
		}
		
		public void C(string type) {
			this.contentType = type;
			EngineArrayList parameters = MimeHeaderParameter.v(type);
			for (int index = 0; index < parameters.j(); index++) {
				MimeHeaderParameter parameter = (MimeHeaderParameter)parameters.q(index);
				if (parameter.b("charset")) {
					this.charset = parameter.S();
				}
			}
		}
		
		public string P() {
			return this.filePath;
		}
		
		public void w(string path) {
			this.filePath = path;
			this.y(new FilePath(path).j());
		}
		
		public void b(string path) {
			this.filePath = path;
		}
		
		public void x(string value) {
			this.partName = value;
		}
		
		public EngineStream j() {
			return this.inputStream;
		}
		
		public void T(EngineStream stream) {
			this.inputStream = stream;
		}
		
		public EngineStream S() {
			return this.outputStream;
		}
		
		public void F(EngineStream stream) {
			this.outputStream = stream;
		}
		
		public string y() {
			return this.fileName;
		}
		
		/// <summary>
		/// Same quote-skipping bounds as IvE.QQ but without a change flag; a null or empty name
		/// keeps the current one.
		/// </summary>
		public void y(string name) {
			bool empty = name == null || name.Equals("");
			if (!empty) {
				int start = 0;
				int end = name.Length;
				while (start < name.Length && name[start] == '"') {
					start++;
				}
				while (end > start && name[end - 1] == '"') {
					end--;
				}
				this.fileName = Pb.W(name, start, end);
			}
		}

		/// <summary>
		/// Overrides the charset parsed by C until a later C call with a charset parameter replaces
		/// it.
		/// </summary>
		public void i(string value) {
			this.charset = value;
		}
		
		public override string cV() {
			return this.charset;
		}
	}
}
