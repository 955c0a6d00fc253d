namespace Records {

// Written from its callers (absent from the repo): one variable binding, the OID, the ASN.1 type and
// the value as the engine keeps it (numbers and OIDs as text, octet strings as their bytes).
internal sealed class VarBind {
	private string oid = "";
	private int type = 5;
	private byte[] value = new byte[0];

	public void SetOid(string oid) { this.oid = oid; }
	public string GetOid() { return oid; }
	public void SetObjectType(int type) { this.type = type; }
	public int GetObjectType() { return type; }
	public void SetValue(byte[] value) { this.value = value; }
	public byte[] GetValue() { return value; }

	// The name of the type, for packet traces.
	public string GetTypeName() {
		switch (type) {
			case 2: return "Integer";
			case 4: return "OctetString";
			case 5: return "Null";
			case 6: return "ObjectId";
			case 64: return "IpAddress";
			case 65: return "Counter32";
			case 66: return "Gauge32";
			case 67: return "TimeTicks";
			case 68: return "Opaque";
			case 69: return "NsapAddress";
			case 70: return "Counter64";
			case 71: return "UnsignedInteger32";
			case 128: return "NoSuchObject";
			case 129: return "NoSuchInstance";
			case 130: return "EndOfMibView";
			default: return "Type" + type;
		}
	}
}
}
