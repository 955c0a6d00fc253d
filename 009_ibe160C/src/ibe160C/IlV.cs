/*
 * Wraps one EdiSegment as a container node with type code 5 and name "TX". Its second name comes
 * from the segment's T().
 */
using System.IO.Compression;
namespace ibe160C {
internal sealed class Ilv : Ilb {
	private EdiSegment item;
	public Ilv(EdiSegment value) {
		item = value;
	}
	public override string QD() {
		return "TX";
	}
	public override string QM() {
		return item.T();
	}
	public override int QW() {
		return 5;
	}
	public override EdiSegment Qa() {
		return item;
	}
	public override EdiSegment Qz() {
		return item;
	}
}
}
