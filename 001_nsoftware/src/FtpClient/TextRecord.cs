namespace FtpClient {
internal class TextRecord : AddressBase {
	private string _name;
	private string _tag;

	public TextRecord() : this("", "", "") {
	}

	public TextRecord(string name, string text) : this(name, text, "") {
	}
	private ByteCollector _content = new ByteCollector();
	public TextRecord(string name, string text, string tag) {
		_name = name;
		_content.SetEncoding("UTF-8");
		_content.SetText(text);
		_tag = tag;
	}

	/// <summary>
	/// Unlike the other constructors, this one leaves the tag null rather than empty.
	/// </summary>
	public TextRecord(string name, byte[] bytes, int length) {
		_name = name;

		_content.SetEncoding("UTF-8");
		_content.LoadBytes(bytes, length);
	}

	public string GetName() {
		return _name;
	}

	public string GetText() {
		return _content.GetText();
	}

	public byte[] ReadBytes(int offset, int count) {
		// GetRange takes an end position, not a count; for example, offset 4 and count 3 ask for 4
		// to 7.
		return _content.GetRange(offset, offset + count);
	}

	public int GetLength() {
		return _content.GetLength();
	}

	public string GetTag() {
		return _tag;
	}

	public void SetName(string name) {
		_name = name;
	}

	public void SetText(string text) {
		_content.SetText(text);
	}

	public void SetBytes(byte[] bytes) {
		_content.SetBytes(bytes);
	}

	public void SetTag(string tag) {
		_tag = tag;
	}

	/// <summary>
	/// MemberwiseClone copies only references, so the clone is given its own ByteCollector holding
	/// a copy of the content, and setting text or bytes on either record leaves the other alone.
	/// </summary>
	public override object Clone() {
		TextRecord copy = (TextRecord)this.MemberwiseClone();
		int length = _content.GetLength();
		copy._content = new ByteCollector();
		copy._content.SetEncoding("UTF-8");
		copy._content.LoadBytes(_content.GetRange(0, length), length);
		return copy;
	}
}
}
