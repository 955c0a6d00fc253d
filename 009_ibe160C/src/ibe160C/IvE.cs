/*
 * Holds one attachment: raw bytes or a file path and streams, a content type with its charset,
 * file and part names, MIME-style content fields and a list D of IvC headers. Most setters call
 * Qr(true) first, so the flag read by KR() turns true whenever content or headers change. The
 * label, output stream, header cursor and processed flag are set without touching that flag.
 * Headers are reached through a cursor: QW stores an index, and b, QN, KX and QD read or write the
 * IvC at that index in D.
 */
using System;

namespace ibe160C {
	internal sealed class IvE : uK {
		private int headerIndex = 0;
		
		private string contentId = null;
		
		private string contentDescription = null;
		
		private string contentDisposition = null;
		
		private byte[] data = uO.r;
		
		private string contentType = "application/edi-x12";
		
		private string filePath = "";
		
		private string fileName = "rfc1767.edi";
		
		private string partName = "";
		
		private string charset = null;
		
		private string contentTransferEncoding = null;
		
		private string contentLocation = "";
		
		/// <summary>
		/// Starts true, so a new part counts as changed before any setter has run, and only Qr can
		/// turn it off.
		/// </summary>
		private bool changed = true;
		
		private string label = "";
		
		private EngineStream inputStream = null;
		
		private EngineStream outputStream = null;
		
		private bool processed = false;
		
		protected internal EngineArrayList D = new EngineArrayList();
		
		public IvE() {
		}
		
		public IvE(byte[] content, string type) {
			this.e(content);
			this.r(type);
		}
		
		public IvE(string path, string type) {
			this.x(path);
			this.r(type);
		}
		
		public byte[] K() {
			return this.data;
		}
		
		public void e(byte[] content) {
			this.Qr(true);
			this.data = content;
		}
		
		public void F(byte[] content, int offset, int length) {
			this.Qr(true);
			this.data = Pb.o(content, offset, length);
		}
		
		public string T() {
			return this.contentType;
		}
		
		public void r(string type) {
			this.Qr(true);
			this.contentType = type;
			// Each item from MimeHeaderParameter.v(type) for which b("charset") holds overwrites
			// charset with its S(), so the last such item wins. A type without one leaves any
			// earlier charset in place.
			EngineArrayList parameters = MimeHeaderParameter.v(type);
			for (int index = 0; index < parameters.j(); index++) {
				MimeHeaderParameter parameter = (MimeHeaderParameter)parameters.q(index);
				if (parameter.b("charset")) {
					this.charset = parameter.S();
				}
			}
		}
		
		public string P() {
			return this.label;
		}
		
		public void C(string value) {
			this.label = value;
		}
		
		public string j() {
			return this.contentLocation;
		}
		
		public void A(string value) {
			this.Qr(true);
			this.contentLocation = value;
		}
		
		public string S() {
			return this.filePath;
		}
		
		/// <summary>
		/// Setting the path also derives the file name from it through FilePath. H(string) sets the path
		/// without touching the name.
		/// </summary>
		public void x(string path) {
			this.Qr(true);
			this.filePath = path;
			this.QQ(new FilePath(path).j());
		}
		
		public void H(string path) {
			this.Qr(true);
			this.filePath = path;
		}
		
		public void i(string value) {
			this.Qr(true);
			this.partName = value;
		}
		
		public EngineStream y() {
			return this.inputStream;
		}
		
		public void v(EngineStream stream) {
			this.Qr(true);
			this.inputStream = stream;
		}
		
		public EngineStream d() {
			return this.outputStream;
		}
		
		public void QM(EngineStream stream) {
			this.outputStream = stream;
		}
		
		public string i() {
			return this.fileName;
		}
		
		/// <summary>
		/// The changed flag is set even when the name is null or empty, and in that case fileName
		/// stays as it was. Otherwise start and end skip leading and trailing double quotes before
		/// Pb.W gets them: for the seven characters "a.edi" with both quotes, start is 1 and end is
		/// 6. A name made only of quotes gives start equal to end.
		/// </summary>
		public void QQ(string name) {
			this.Qr(true);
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
		
		public override string cV() {
			return this.charset;
		}
		
		public string m() {
			return this.contentTransferEncoding;
		}
		
		public void Qg(string value) {
			this.Qr(true);
			this.contentTransferEncoding = value;
		}
		
		public int U() {
			return this.D.j();
		}
		
		/// <summary>
		/// A larger count appends count minus D.j() fresh IvC entries, so with 2 headers Qt(5) adds
		/// 3. A smaller count is passed to D.U. An equal count changes nothing but the changed
		/// flag.
		/// </summary>
		public void Qt(int count) {
			this.Qr(true);
			if (count > this.D.j()) {
				for (int index = this.D.j(); index < count; index++) {
					this.D.Add(new IvC());
				}
			} else if (count < this.D.j()) {
				this.D.U(count);
			}
		}
		
		public int C() {
			return this.headerIndex;
		}
		
		/// <summary>
		/// Only stores the cursor and does not mark the part changed; b, QN, KX and QD all fetch
		/// their IvC from D at this index.
		/// </summary>
		public void QW(int index) {
			this.headerIndex = index;
		}
		
		public string b() {
			return ((IvC)this.D.T(this.headerIndex)).U();
		}
		
		public void QN(string value) {
			this.Qr(true);
			((IvC)this.D.T(this.headerIndex)).x(value);
		}
		
		public string KX() {
			return ((IvC)this.D.T(this.headerIndex)).H();
		}
		
		public void QD(string value) {
			this.Qr(true);
			((IvC)this.D.T(this.headerIndex)).m(value);
		}
		
		public string KK() {
			return this.contentId;
		}
		
		public void Qk(string value) {
			this.Qr(true);
			this.contentId = value;
		}
		
		public string KT() {
			return this.contentDescription;
		}
		
		public void QL(string value) {
			this.Qr(true);
			this.contentDescription = value;
		}
		
		public string KP() {
			return this.contentDisposition;
		}
		
		public void Qe(string value) {
			this.Qr(true);
			this.contentDisposition = value;
		}
		
		public void QO(IvC header) {
			this.Qr(true);
			this.D.Add(header);
		}
		
		/// <summary>
		/// Returns D itself, and changes made through the returned list do not set the changed
		/// flag.
		/// </summary>
		public EngineArrayList Kj() {
			return this.D;
		}
		
		public void Qr(bool value) {
			this.changed = value;
		}
		
		public bool KR() {
			return this.changed;
		}
		
		public bool KO() {
			return this.processed;
		}
		
		public void Qu(bool value) {
			this.processed = value;
		}
	}
}
