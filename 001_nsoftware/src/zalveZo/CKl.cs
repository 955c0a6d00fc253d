using Cpd = AeadCipher.CloneableBase;
using Cpb = TlsHandshake.ByteBuffer;
using System;
namespace zalveZo {
internal sealed class CKl : Cpd {
	private string name;
	private string attribute;
	public CKl() : this("", "", "") { }
	public CKl(string name, string value) : this(name, value, "") { }
	private Cpb valueBuffer = new Cpb();
	public CKl(string name, string value, string attribute) {
		this.name = name; valueBuffer.WithEncoding("UTF-8"); valueBuffer.SetText(value); this.attribute = attribute;
	}
	/// <summary>
	/// attribute is left null here, unlike the string constructors, which default it to an empty
	/// string.
	/// </summary>
	public CKl(string name, byte[] data, int length) {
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
	/// MemberwiseClone is shallow, so the clone shares valueBuffer with this instance; calling R on
	/// either one changes the value seen by both.
	/// </summary>
	public override Object Clone() { return MemberwiseClone(); }
}
}
