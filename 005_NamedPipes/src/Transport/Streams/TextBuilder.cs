using System.Text;

namespace Transport.Streams {
  internal class TextBuilder {
    private StringBuilder sb;
    public TextBuilder() { sb = new StringBuilder(); }
    public TextBuilder(string a) { sb = new StringBuilder(a); }
    public TextBuilder Append(string a) { sb.Append(a); return this; }
    public TextBuilder AppendChar(char a) { sb.Append(a); return this; }
    public string GetText() { return sb.ToString(); }
    public override string ToString() { return sb.ToString(); }
  }
}
