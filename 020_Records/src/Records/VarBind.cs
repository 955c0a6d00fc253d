namespace Records {

// Written from its callers (absent from the repo): one variable binding, the OID (C/s), the ASN.1 type (l/X) and
// the value as the engine keeps it (j/r: numbers and OIDs as text, octet strings as their bytes).
internal sealed class VarBind {
	private string oid = "";
	private int type = 5;
	private byte[] value = new byte[0];

	public void C(string oid) { this.oid = oid; }
	public string s() { return oid; }
	public void l(int type) { this.type = type; }
	public int X() { return type; }
	public void j(byte[] value) { this.value = value; }
	public byte[] r() { return value; }
}
}
