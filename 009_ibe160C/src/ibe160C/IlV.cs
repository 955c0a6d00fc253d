using System.IO.Compression;
namespace ibe160C {
internal sealed class Ilv : Ilb {
	private IlJ item;
	public Ilv(IlJ value) {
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
	public override IlJ Qa() {
		return item;
	}
	public override IlJ Qz() {
		return item;
	}
}
}
