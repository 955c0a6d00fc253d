/*
 * Base tree node holding parent, next and previous links. Subclasses override its virtual members
 * for names (QD, QM), type code (QW), children (QJ, Qu, Qf) and segments (Qa, Qz). n() walks a
 * path one step at a time: it reads each step from path.F(), matches it against this node or its
 * children, and recurses while path.T() is true. v() builds a positional path such as "/X[2]" by
 * asking each ancestor where its child sits among same-named siblings.
 */
using System;
using System.IO.Compression;
namespace ibe160C {
internal class Ivz : uK {
	/// <summary>
	/// Set by containers through G(node) when a child is added; null for a detached node or the
	/// root.
	/// </summary>
	private Ivz parent = null; 
	private Ivz next = null;
	private Ivz previous = null;
	public Ivz T() {
		return parent;
	}
	public void G(Ivz node) {
		parent = node;
	}
	public virtual int Qf() {
		return 0;
	}
	public virtual Ivz QJ() {
		return null;
	}
	public virtual Ivz Qu() {
		return null;
	}
	public virtual string QD() {
		return "";
	}
	public virtual string QM() {
		return "";
	}
	public virtual int QW() {
		return 0;
	}
	public Ivz G() {
		return this.next;
	}
	/// <summary>
	/// y and l each update the neighbour's opposite link as well, so a single call keeps both
	/// directions in step.
	/// </summary>
	public void y(Ivz node) {
		this.next = node;
		if ((node != null)) {
			node.previous = this;
		}
	}
	public void l(Ivz node) {
		previous = node;
		if ((node != null)) {
			node.next = this;
		}
	}
	public virtual void QR(Ivz node) {
		;
	}
	public virtual void EQ(Ivz node, int position) {
		;
	}
	public virtual EdiSegment Qa() {
		return null;
	}
	public virtual EdiSegment Qz() {
		return null;
	}
	/// <summary>
	/// False when there is no segment or no such field; otherwise the result of Pb.fq on the value
	/// and the field's A().
	/// </summary>
	public bool j(string name, string value) {
		EdiSegment item = Qz();
		bool check = ((item == null)) == true;
		if ((check) == true) return false;
		Ivm field = item.QJ(name);
		check = ((field == null)) == true;
		if ((check) == true) return false;
		else return Pb.fq(value, field.A());
	}
	/// <summary>
	/// Like j, except that a null value matches any field that is present.
	/// </summary>
	public bool C(string name, string value) {
		EdiSegment item = Qz();
		bool check = ((item == null)) == true;
		if ((check) == true) return false;
		Ivm field = item.QJ(name);
		check = ((field == null)) == true;
		if ((check) == true) return false;
		else return (value == null || Pb.fq(value, field.A()));
	}
	/// <summary>
	/// A null, empty or "*" name matches every node. Otherwise the name is tested against QD, then
	/// QM.
	/// </summary>
	public virtual bool Qt(string name) {
		bool check = ((((name == null) || (((name.Length == 0)) || (((name.Equals("*"))))))) == true) == true;
		if ((check) == true) {
			return true;
		}
		else {
			check = ((Pb.fq(name, QD())) == true);
			if ((check) == true) {
				return true;
			}
			else return Pb.fq(name, QM());
		}
	}
	/// <summary>
	/// Step forms are ".", "..", and "name" with an optional bracket predicate. With checkSelf set,
	/// this node itself must pass the name and predicate test and is then returned; with it
	/// cleared, the first matching child is searched for.
	/// </summary>
	public Ivz n(Jb path, bool checkSelf) {
		Ivz node = null;
		string step = path.F();
		int pos, end;
		string predicate, key, str;
		char delim;
		string offsetText;
		bool check = ((step.Equals("."))) == true;
		if ((check) == true) {
			node = this;
		}
		else {
			check = ((step.Equals(".."))) == true;
			if ((check) == true) {
				node = parent;
			}
			else {
				pos = 0;
				end = 0;
				predicate = "";
				// For example, "SEG[2]" becomes the step "SEG" with the predicate "2".
				check = ((pos = step.IndexOf("[")) > ((-1))) == true;
				if ((check) == true) {
					end = step.IndexOf("]", pos);
					predicate = Pb.W(step, pos + 1, end).Trim();
					step = Pb.W(step, 0, pos).Trim();
				}
				check = ((((((step.Length > 0)) && (((checkSelf != false)))) && (((Qt(step) == false)))))) == true;
				if ((check) == true) {
					return null;
				}
				// Predicates are evaluated only when the node has children. A leaf with a
				// predicate falls to the plain branch, which finds nothing unless checkSelf is
				// set.
				check = (((((predicate.Length > 0)) && (((QJ() != null)))))) == true;
				if ((check) == true) {
					check = ((IsNumeric(predicate)) == true);
					if ((check) == true) {
						// An empty predicate counts as numeric and parses to 0, which fails this
						// range check. For example, "[4]" with three children also returns null.
						pos = ParseNumber(predicate);
						check = ((((pos < 1) || (((pos > Qf())))))) == true;
						if ((check) == true) {
							return null;
						}
						// Counts down only on children whose name matches, so "[2]" means the
						// second matching child. If too few match, the walk ends with null.
						check = ((checkSelf) == false);
						if ((check) == true) {
							node = QJ();
							while (node != null) {
								check = ((node.Qt(step)) == true);
								if ((check) == true) {
									pos = pos - 1;
								}
								check = ((pos == 0) == true);
								if ((check) == true) {
									break;
								}
								node = node.next;
							}
						}
						else {
							// A node tested against itself can only be the first, so only "[1]"
							// passes.
							check = ((pos == 1) == false);
							if ((check) == true) {
								return null;
							}
						}
					}
					else {
						check = ((predicate.StartsWith("@")) == true);
						if ((check) == true) {
							key = "";
							str = "";
							// The '=' must come after the key. Runs of the quote character found
							// at the last position are skipped from both ends before the value is
							// taken.
							check = ((pos = predicate.IndexOf("=", 1)) > 1) == true;
							if ((check) == true) {
								key = Pb.W(predicate, 1, pos).Trim();
								pos = pos + 1;
								end = predicate.Length - 1;
								delim = predicate[end];
								check = ((((delim == ('"')) || (((delim == '\'')))))) == true;
								if ((check) == true) {
									while ((predicate[pos] == delim)) {
										pos = pos + 1;
									}
								}
								delim = predicate[end];
								check = ((((delim == ('"')) || (((delim == '\'')))))) == true;
								if ((check) == true) {
									while ((predicate[end] == delim)) {
										end = end - 1;
									}
								}
								str = Pb.W(predicate, pos, end + 1).Trim();
							}
							else {
								// Without '=', the whole rest becomes the key and the value stays
								// empty, so j compares against "".
								key = Pb.fE(predicate, 1).Trim();
							}
							check = ((checkSelf) == false);
							if ((check) == true) {
								node = QJ();
								while (node != null) {
									check = ((node.Qt(step)) == true && (((node.j(key, str)) == true))) == true;
									if ((check) == true) {
										break;
									}
									node = node.next;
								}
							}
							else {
								check = ((j(key, str)) == false);
								if ((check) == true) {
									return null;
								}
							}
						}
						else {
							check = ((predicate.StartsWith("last()")) == true);
							if ((check) == true) {
								end = 0;
								// "last()-n" skips n matching children counting backwards from the
								// last one. A non-digit offset returns null.
								check = ((pos = predicate.IndexOf("-")) > ((-1))) == true;
								if ((check) == true) {
									offsetText = Pb.fE(predicate, pos + 1).Trim();
									check = ((IsNumeric(offsetText)) == true);
									if ((check) == true) {
										end = ParseNumber(offsetText);
									}
									else {
										return null;
									}
								}
								// This search runs whatever checkSelf says, but with checkSelf set
								// its result is replaced by this below.
								node = Qu();
								while (node != null) {
									check = ((node.Qt(step)) == true);
									if ((check) == true) {
										check = ((end == 0) == true);
										if ((check) == true) {
											break;
										}
										end = end - 1;
									}
									node = node.previous;
								}
							}
							else {
								// Bare "key=value" or "key" predicates use C; a bare key matches
								// any child that has that field at all.
								string key2 = "";
								string str2 = "";
								check = ((pos = predicate.IndexOf("=")) > 0) == true;
								if ((check) == true) {
									key2 = Pb.W(predicate, 0, pos).Trim();
									pos = pos + 1;
									end = predicate.Length - 1;
									delim = predicate[end];
									check = ((((delim == ('"')) || (((delim == '\'')))))) == true;
									if ((check) == true) {
										while ((predicate[pos] == delim)) {
											pos = pos + 1;
										}
									}
									delim = predicate[end];
									check = ((((delim == ('"')) || (((delim == '\'')))))) == true;
									if ((check) == true) {
										while ((predicate[end] == delim)) {
											end = end - 1;
										}
									}
									str2 = Pb.W(predicate, pos, end + 1).Trim();
								}
								else {
									key2 = predicate.Trim();
									str2 = "";
								}
								check = ((checkSelf) == false);
								if ((check) == true) {
									node = QJ();
									while (node != null) {
										check = ((node.Qt(step)) == true && ((node.C(key2, str2) == true))) == true;
										if ((check) == true) {
											break;
										}
										node = node.next;
									}
								}
								else {
									check = ((C(key2, str2)) == false);
									if ((check) == true) {
										return null;
									}
								}
							}
						}
					}
				}
				else {
					check = ((((checkSelf == false))) == true);
					if ((check) == true) {
						node = QJ();
						while (node != null) {
							check = ((node.Qt(step)) == true);
							if ((check) == true) {
								break;
							}
							node = node.next;
						}
					}
				}
			}
		}
		// Any self-test that reached this point has passed, so the node itself is the result.
		check = ((((checkSelf == true))) == true);
		if ((check) == true) {
			node = this;
		}
		// Further steps are resolved among the children of the found node, never against that node
		// itself.
		check = ((((path.T() == true)) && (((node != null))))) == true;
		if ((check) == true) {
			return node.n(path, false);
		}
		else return node;
	}
	/// <summary>
	/// The root, or a detached node, yields "".
	/// </summary>
	public virtual string v() {
		if ((parent != null)) {
			return parent.A(this);
		}
		else return "";
	}
	/// <summary>
	/// Counts siblings with the same QD up to and including child. For example, the third of the
	/// children X, Y, X gets "/X[2]". A child that is not in the list gets only the parent's path.
	/// </summary>
	protected internal string A(Ivz child) {
		string path = this.v();
		int index = 0;
		string name = child.QD();
		for (Ivz node = QJ(); node != null; node = node.G()) {
			bool check = ((Pb.fq(name, node.QD())) == true);
			if ((check) == true) {
				index = index + 1;
			}
			check = ((((node == child))) == true);
			if ((check) == true) {
				return path + "/" + name + "[" + index + "]";
			}
		}
		return path;
	}
	/// <summary>
	/// Returns true for an empty string.
	/// </summary>
	private static bool IsNumeric(string s) {
		int l = s.Length;
		int i = 0;
		while ((i < l)) {
			bool check = ((! (Char.IsDigit(s[i])))) == true;
			if ((check) == true) {
				return false;
			}
			i = i + 1;
		}
		return true;
	}
	private static int ParseNumber(string s) {
		int v = 0;
		int t = s.Length;
		int i = 0;
		while ((i < t)) {
			v = v * 10 + ((s[i]) - '0');
			i = i + 1;
		}
		return v;
	}
}
}
