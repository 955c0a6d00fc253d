/*
 * Pairs a name and an optional label with a UTF-8 byte buffer, so the content can be set or read
 * either as text or as raw bytes. Text passes through the buffer's encoding, and cloning swaps in
 * a new buffer so copies do not share one.
 */
namespace TlsHandshake {
  internal class NamedTextBuffer : CloneableBase {
    private string name;
    private string label;

    //default constructor
    public NamedTextBuffer() : this("", "", "") {
    }

    //constructor
    public NamedTextBuffer(string name, string text) : this(name, text, "") {
    }

    /// <summary>
    /// Initialized before any constructor body runs, so every constructor can set its encoding.
    /// </summary>
    private ByteBuffer buffer = new ByteBuffer();

    //constructor
    public NamedTextBuffer(string name, string text, string label) {
      this.name = name;
      buffer.WithEncoding("UTF-8");
      buffer.SetText(text);
      this.label = label;
    }

    //constructor
    public NamedTextBuffer(string name, byte[] bytes, int length) {
      this.name = name;
      buffer.WithEncoding("UTF-8");
      // The label is not assigned here, so it stays null.
      buffer.SetContentBytes(bytes, length);
    }

    //GetName
    public string GetName() {
      return name;
    }

    public string GetText() {
      return buffer.ToStringWithEncoding();
    }

    public byte[] GetBytes(int offset, int count) {
      // GetRange takes an end position, not a count: offset 2 with count 3 calls GetRange(2, 5).
      return buffer.GetRange(offset, offset + count);
    }

    public int GetLength() {
      return buffer.GetLength();
    }

    public string GetLabel() {
      return label;
    }

    //SetName
    public void SetName(string name) {
      this.name = name;
    }

    public void SetText(string text) {
      buffer.SetText(text);
    }

    public void SetBytes(byte[] bytes) {
      buffer.SetAllContent(bytes);
    }

    public void SetLabel(string label) {
      this.label = label;
    }

    public override object Clone() {
      NamedTextBuffer copy = (NamedTextBuffer)MemberwiseClone();
      // MemberwiseClone copies the buffer reference, so the copy gets a new UTF-8 buffer filled
      // with the full range instead.
      copy.buffer = new ByteBuffer().WithEncoding("UTF-8").SetAllContent(buffer.GetRange(0, buffer.GetLength()));
      return copy;
    }
  }
}
