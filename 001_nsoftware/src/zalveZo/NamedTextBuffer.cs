using Cpd = AeadCipher.CloneableBase;
using Cpb = TlsHandshake.ByteBuffer;
using System;
namespace zalveZo {
internal sealed class NamedTextBuffer : Cpd {
	private string name;
	private string attribute;
	public NamedTextBuffer() : this("", "", "") { }
	public NamedTextBuffer(string name, string value) : this(name, value, "") { }
	private Cpb valueBuffer = new Cpb();
	public NamedTextBuffer(string name, string value, string attribute) {
		this.name = name; valueBuffer.WithEncoding("UTF-8"); valueBuffer.SetText(value); this.attribute = attribute;
	}
	/// <summary>
	/// attribute is left null here, unlike the string constructors, which default it to an empty
	/// string.
	/// </summary>
	public NamedTextBuffer(string name, byte[] data, int length) {
		this.name = name; valueBuffer.WithEncoding("UTF-8"); valueBuffer.SetContentBytes(data, length);
	}
	public string M() { return name; }
	public string o() { return valueBuffer.ToStringWithEncoding(); }
	/// <summary>
	/// Converts offset and count into an end index, so offset 2 with count 3 asks valueBuffer.GetRange
	/// for 2 to 5.
	/// </summary>
	public byte[] F(int offset, int count) { return valueBuffer.GetRange(offset, offset + count); }
	public int V() { return valueBuffer.GetLength(); }
	public string e() { return attribute; }
	public void H(string value) { name = value; }
	public void R(string value) { valueBuffer.SetText(value); }
	public void s(string value) { attribute = value; }
	/// <summary>
	/// MemberwiseClone is shallow, then the clone gets its own copy of valueBuffer; calling R on
	/// either one changes only that one's value.
	/// </summary>
	public override Object Clone() {
		NamedTextBuffer copy = (NamedTextBuffer)MemberwiseClone(); copy.valueBuffer = new Cpb(); copy.valueBuffer.WithEncoding("UTF-8");
		copy.valueBuffer.SetContentBytes(valueBuffer.GetRange(0, valueBuffer.GetLength()), valueBuffer.GetLength()); return copy;
	}
}
}
