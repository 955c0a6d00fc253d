/*
 * Record pairing id and name text with a list of XtJ items and a Hashtable of XtB values. Q
 * replaces the whole list, w indexes it with no range check, and c looks keys up in whatever table
 * F last set.
 */
namespace calvoTro {
using System.Collections;

internal sealed class XtO : fC {
	private fg id = new fg();
	private fg name = new fg();
	private aB items = new aB();
	private Hashtable lookup;

	public string x() {
		return this.id.e();
	}

	public void P(string value) {
		this.id.N(value);
	}

	public string Y() {
		return this.name.e();
	}

	public void r(string value) {
		this.name.N(value);
	}

	public XtJ w(int index) {
		return (XtJ) this.items.M(index);
	}

	public int b() {
		return this.items.Q();
	}

	public void Q(aB value) {
		this.items = value;
	}

	public void F(Hashtable value) {
		this.lookup = value;
	}

	public XtB c(string key) {
		return (XtB) St.f(this.lookup, key);
	}
}
}
