/*
 * Wraps one EdiSegment as a container node with type code 4 and name "FG". Its second name comes
 * from the segment's T().
 */
using System.IO.Compression;
namespace ibe160C {
internal sealed class Ilf : Ilb {
	private EdiSegment item;
	public Ilf(EdiSegment value) {
		item = value;
	}
	public override string QD() {
		return "FG";
	}
	public override string QM() {
		return item.T();
	}
	public override int QW() {
		return 4;
	}
	public override EdiSegment Qa() {
		return item;
	}
	public override EdiSegment Qz() {
		return item;
	}
}
}
