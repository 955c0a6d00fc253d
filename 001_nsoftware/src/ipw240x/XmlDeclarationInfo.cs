/*
 * Holds the version, encoding and standalone flag of an XML declaration, defaulting to "1.0",
 * "utf-8" and true. y restores those defaults.
 */
using Nk = AeadCipher.CloneableBase;
using ipw240x;

namespace ipw240x {
/************************************************************************************************************************/

internal sealed class XmlDeclarationInfo : Nk {
	public XmlDeclarationInfo() {
	}

	public XmlDeclarationInfo(string versionValue, string encodingValue, bool standaloneValue) {
		version = versionValue;
		encoding = encodingValue;
		standalone = standaloneValue;
	}
	
	public void y() {
		version = "1.0";
		encoding = "utf-8";
		this.standalone = true;
	}

	public string N() {
		return version;
	}

	public void O(string v) {
		// A null argument becomes "", so T can read Length afterwards.
		version = (v == null) ? "" : v;
	}

	public string g() {
		return encoding;
	}

	public void g(string v) {
		encoding = (v == null) ? "" : v;
	}

	public bool w() {
		return standalone;
	}

	public void w(bool v) {
		standalone = v;
	}

	public bool T() {
		// Returns true when the version is empty.
		return (version.Length <= 0);
	}
	
	public override object Clone() {
		// Makes a shallow copy. The fields are strings and a bool, so the copy shares no mutable
		// state.
		return MemberwiseClone();
	}

	private string version = "1.0";
	private string encoding = "utf-8";
	private bool standalone = true;
}

} //end namespace
