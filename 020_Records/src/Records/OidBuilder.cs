namespace Records {
using System.Text;

// Written from its callers (absent from the repo): the MIB lexer's text buffer. Append appends, GetText() is the text,
// GetLength() the length, SetLength(n) cuts the text to n characters.
internal sealed class OidBuilder {
	private StringBuilder text = new StringBuilder();

	public OidBuilder Append(object o) { text.Append(o); return this; }
	public override string ToString() { return text.ToString(); }
	public string GetText() { return text.ToString(); }
	public int GetLength() { return text.Length; }
	public void SetLength(int length) { text.Length = length; }
}
}
