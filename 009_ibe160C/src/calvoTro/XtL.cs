/*
 * Tree node holding tag, name, description and pending text, a flag, occurrence bounds, a position
 * and a level, plus ordered XtL children and XtR references.
 */
namespace calvoTro {

internal sealed class XtL : fC {
	private fg tag = new fg();
	private fg name = new fg();
	private fg description = new fg();
	private bool flag;
	private fg pendingText = new fg();
	private aB references = new aB();
	/// <summary>
	/// Starts at 1, while maxOccurs starts at -1; both are stored as given and nothing here checks
	/// one against the other.
	/// </summary>
	private int minOccurs;
	private int position;
	private int maxOccurs;
	private int level;
	private aB children = new aB();

	public XtL() {
		this.position = 0;
		this.maxOccurs = -1;
		this.flag = false;
		this.minOccurs = 1;
		this.level = 1;
	}

	public string b() {
		return this.pendingText.e();
	}

	public void d(string value) {
		this.pendingText.N(value);
	}

	public string c() {
		return this.tag.e();
	}

	public void c(string value) {
		this.tag.N(value);
	}

	public string P() {
		return this.name.e();
	}

	public void M(string value) {
		this.name.N(value);
	}

	public string l() {
		return this.description.e();
	}

	public void e(string value) {
		this.description.N(value);
	}

	public bool O() {
		return this.flag;
	}

	/// <summary>
	/// Accepts 1, yes or true and 0, no or false after two preparatory calls on a copy. Any other
	/// text throws VC 202 and leaves the flag unchanged.
	/// </summary>
	public void S(string value) {
		fg o = new fg();
		o.N(value);
		o.b();
		o.O();
		if (o.F("1") || o.F("yes") || o.F("true")) {
			this.flag = true;
		} else if (o.F("0") || o.F("no") || o.F("false")) {
			this.flag = false;
		} else {
			throw new VC(202, "Error parsing boolean value.");
		}
	}

	public int Y() {
		return this.minOccurs;
	}

	public void k(int value) {
		this.minOccurs = value;
	}

	public int T() {
		return this.position;
	}

	public void x(int value) {
		this.position = value;
	}

	public int F() {
		return this.maxOccurs;
	}

	public void I(int value) {
		this.maxOccurs = value;
	}

	public int S() {
		return this.level;
	}

	public void Y(int value) {
		this.level = value;
	}

	public bool M() {
		return (this.children.Q() > 0);
	}

	public int u() {
		return this.children.Q();
	}

	/// <summary>
	/// Returns null rather than throwing when index is outside 0 to count-1; dd does the same for
	/// references.
	/// </summary>
	public XtL H(int index) {
		if (!(index >= 0 && index < this.children.Q())) {
			return null;
		}
		return (XtL) this.children.M(index);
	}

	public void Z(XtL child) {
		this.children.Add(child);
		this.pendingText.I();
	}

	public void dU(XtR reference) {
		this.references.Add(reference);
	}

	public int Xi() {
		return this.references.Q();
	}

	public XtR dd(int index) {
		if (!(index >= 0 && index < this.references.Q())) {
			return null;
		}
		return (XtR) this.references.M(index);
	}
}
}
