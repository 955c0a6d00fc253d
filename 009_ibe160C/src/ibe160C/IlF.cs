using System.IO.Compression;
namespace ibe160C {
internal sealed class Ilf : Ilb {
	private IlJ item;
	public Ilf(IlJ value) {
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
	public override IlJ Qa() {
		return item;
	}
	public override IlJ Qz() {
		return item;
	}
}
}
