using System.IO.Compression;
namespace ibe160C {
internal sealed class Ill : Ivz {
	private IlJ item;
	public Ill(IlJ value) {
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
	public override IlJ Qa() {
		return item;
	}
}
}
