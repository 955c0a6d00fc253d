/*
 * Leaf node with type code 1 that wraps one EdiSegment. Both its names come from the segment, and
 * it holds no children.
 */
using System.IO.Compression;
namespace ibe160C {
internal sealed class Ill : Ivz {
	private EdiSegment item;
	public Ill(EdiSegment value) {
		item = value;
	}
	public override string QD() {
		return item.x();
	}
	public override string QM() {
		return item.T();
	}
	public override int QW() {
		return 1;
	}
	public override EdiSegment Qa() {
		return item;
	}
}
}
