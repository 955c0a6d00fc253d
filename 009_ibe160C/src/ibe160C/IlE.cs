/*
 * Named container with type code 2, whose name is set at construction. Qz returns the segment of
 * its first child; the child is cast to Ill, so any other child type throws.
 */
using System.IO.Compression;
namespace ibe160C {
internal sealed class IlE : Ilb {
	internal static char[] ko;
	public string F = "";
	public IlE(string name) {
		F = name;
	}
	public override string QD() {
		return F;
	}
	public override string QM() {
		return "";
	}
	public override int QW() {
		return 2;
	}
	public override EdiSegment Qz() {
		Ill child = (Ill)(QJ());
		return child != null ? child.Qa() : null;
	}
}
}
