using System.IO.Compression;
namespace ibe160C {
internal sealed class IlA : Ilb {
	private IlJ item;
	public IlA(IlJ value) {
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
	public override IlJ Qa() {
		return item;
	}
	public override IlJ Qz() {
		return item;
	}
}
}
