/*
 * Wraps one EdiSegment as a container node with type code 3 and name "IX". Its second name comes
 * from the segment's T().
 */
using System.IO.Compression;
namespace ibe160C {
internal sealed class IlA : Ilb {
	private EdiSegment item;
	public IlA(EdiSegment value) {
		item = value;
	}
	public override string QD() {
		return "IX";
	}
	public override string QM() {
		return item.T();
	}
	public override int QW() {
		return 3;
	}
	public override EdiSegment Qa() {
		return item;
	}
	public override EdiSegment Qz() {
		return item;
	}
}
}
