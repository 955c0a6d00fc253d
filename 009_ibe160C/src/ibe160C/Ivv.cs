/*
 * Base for header documents that are both parsed and written as XML. o() loads text and lets the
 * subclass read its fields through QN(). The setters S and F mark the cached text stale, and i()
 * regenerates it with QY() only then, under a lock on adf. The remaining helpers read required or
 * optional paths and append indented opening, closing and value tags to a TextValue.
 */
namespace ibe160C
{
	internal abstract class Ivv : XmlDocumentReader
	{
		public Ivv(object syncRoot, string headerName) : base(null, syncRoot) {
			this.O = "";
			this.cun = false;
			// Defaults to 1; only 0 and 1 pass ValidateVersion, which runs on set and on every
			// read through w().
			this.rnifVersion = 1;
			this.headerName = headerName;
		}

		// Fields
		protected internal string O;
		protected internal bool cun;
		private string headerName;
		private int rnifVersion;

		protected internal abstract string QY();

		protected internal abstract void QN();

		// Methods (protected internal)
		protected internal virtual void QI() {}

		public string i() {
			lock (this.adf)
			{
				// QI() runs on every call, before the text is checked for staleness.
				this.QI();
				if (this.cun)
				{
					this.O = this.QY();
					this.cun = false;
				}
				return this.O;
			}
		}

		public byte[] K() {
			return Pb.Dy(this.i());
		}

		protected internal int w() {
			this.ValidateVersion();
			return this.rnifVersion;
		}

		public void v(int version) {
			this.rnifVersion = version;
			this.ValidateVersion();
		}

		private void ValidateVersion() {
			if (this.rnifVersion < 0 || this.rnifVersion >= 2)
			{
				throw new EdiEngineException(3004, "Invalid RNIF version value.");
			}
		}

		public void o(string text, bool postProcess) {
			lock (this.adf)
			{
				this.Ok();
				this.Qr(true);
				this.O = text;
				this.Qe(text);
				this.QN();
				if (postProcess)
				{
					base.OQ();
				}
				// The raw input stays as the cached output and the stale flag is cleared after
				// parsing, so i() returns the input unchanged until a setter runs.
				this.cun = false;
			}
		}

		protected internal bool x(string path, bool required) {
			lock (this.adf)
			{
				if (this.QY(path))
				{
					this.QD(path);
					return true;
				}
				// A missing optional path returns false; a missing required one throws 3007 naming
				// headerName and the path.
				if (!required)
				{
					return false;
				}
				string message = this.headerName + " header is missing the required field \"" + path + "\".";
				throw new EdiEngineException(3007, message);
			}
		}

		protected internal void cB(TextValue target, string path, bool required) {
			target.H((this.x(path, required) ? this.ox() : ""));
		}

		protected internal void T(TextValue target, string path, string nextPath, bool required) {
			this.cB(target, path, required);
			this.x(nextPath, true);
		}

		/// <summary>
		/// Empty values read as false; otherwise the result comes from value.K("Yes").
		/// </summary>
		protected internal bool C(TextValue value) {
			if (value.w() == 0)
			{
				return false;
			}
			return value.K("Yes");
		}

		protected internal void S(TextValue target, string value) {
			target.H(value);
			this.cun = true;
		}

		protected internal void F(TextValue target, bool value) {
			this.S(target, (value ? "Yes" : "No"));
		}

		protected internal void K(TextValue builder, string tag, int indent, bool newLine) {
			this.o(builder, tag, "", indent, newLine);
		}

		protected internal void o(TextValue builder, string tag, string attributes, int indent, bool newLine) {
			for (int i = 0; i < indent; i++)
			{
				builder.T("  ");
			}
			builder.T("<" + tag);
			if (this.v(attributes) > 0)
			{
				builder.T(" " + attributes);
			}
			builder.T(">" + (newLine ? "\r\n" : ""));
		}

		protected internal void cf(TextValue builder, string tag, int indent) {
			// Closing tags get a line break only when indented, so a root closed at indent 0 ends
			// the text without one.
			this.v(builder, tag, indent, (indent > 0));
		}

		protected internal void v(TextValue builder, string tag, int indent, bool newLine) {
			for (int i = 0; i < indent; i++)
			{
				builder.T("  ");
			}
			builder.T("</" + tag + ">");
			if (newLine)
			{
				builder.T("\r\n");
			}
		}

		protected internal void P(TextValue builder, string tag, TextValue value, int indent) {
			this.q(builder, tag, value.x(), indent);
		}

		protected internal void q(TextValue builder, string tag, string value, int indent) {
			this.x(builder, tag, "", value, indent);
		}

		/// <summary>
		/// Writes a one-line element: two spaces per indent level, then the opening tag, the value
		/// and the closing tag; for example, indent 2 gives "    &lt;Tag&gt;value&lt;/Tag&gt;"
		/// followed by CRLF.
		/// </summary>
		protected internal void x(TextValue builder, string tag, string attributes, string value, int indent) {
			this.o(builder, tag, attributes, indent, false);
			builder.T(value);
			this.v(builder, tag, 0, true);
		}

		protected internal void S(TextValue builder, string tag, string childTag, TextValue value, int indent) {
			this.T(builder, tag, childTag, "", value, indent);
		}

		protected internal void T(TextValue builder, string tag, string childTag, string childAttributes, TextValue value, int indent) {
			this.K(builder, tag, indent, true);
			this.x(builder, childTag, childAttributes, value.x(), (indent + 1));
			this.cf(builder, tag, indent);
		}
	}
}
