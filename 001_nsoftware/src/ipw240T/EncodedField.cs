namespace ipw240T
{
internal sealed class EncodedField : IEU {
#region Private Fields
string name;
string tag;
#endregion
#region Constructors/Destructors
public EncodedField() : this("", "", "") {}
public EncodedField(string name, string value) : this(name, value, "") {}
IEX valueBuffer = new IEX();
public EncodedField(string name, string value, string tag) {
this.name = name;
valueBuffer.w("UTF-8");
valueBuffer.U(value);
this.tag = tag;
}
/// <summary>
/// This constructor never assigns tag, so GetTag returns null here.
/// </summary>
public EncodedField(string name, byte[] value, int length) {
this.name = name;
valueBuffer.w("UTF-8");
valueBuffer.d(value, length);
}
#endregion
public string GetName() {
return name;
}
public string GetValue() {
return valueBuffer.V();
}
/// <summary>
/// The second argument is an end position: offset 4, length 3 passes 4 and 7.
/// </summary>
public byte[] GetValueBytes(int offset, int length) {
return valueBuffer.o(offset, offset + length);
}
public int GetValueLength() {
return valueBuffer.A();
}
public string GetTag() {
return tag;
}
public void SetName(string value) {
name = value;
}
public void SetValue(string value) {
valueBuffer.U(value);
}
public void SetTag(string value) {
tag = value;
}
/// <summary>
/// MemberwiseClone copies only the valueBuffer reference, so the clone is given its own buffer
/// holding a copy of the value; SetValue on either changes only that field.
/// </summary>
public override object Clone() {
EncodedField copy = (EncodedField)MemberwiseClone();
copy.valueBuffer = new IEX();
copy.valueBuffer.w("UTF-8");
copy.valueBuffer.d(GetValueBytes(0, GetValueLength()), GetValueLength());
return copy;
}
}
}
