namespace Records {
using System.Text;

// Written from its callers (absent from the repo): the MIB lexer's text buffer. Jk appends, C() is the text, W() the
// length, i(n) cuts the text to n characters.
internal sealed class OidBuilder {
	private StringBuilder text = new StringBuilder();

	public OidBuilder Jk(object o) { text.Append(o); return this; }
	public override string ToString() { return text.ToString(); }
	public string C() { return text.ToString(); }
	public int W() { return text.Length; }
	public void i(int length) { text.Length = length; }
}
}
