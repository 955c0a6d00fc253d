/*
 * Root container with type code 6, empty names and no segment. Its name test accepts only the
 * exact string "root".
 */
using System;
using System.IO.Compression;
namespace ibe160C {
internal sealed class IlI : Ilb {
	public override string QD() {
		return "";
	}
	public override string QM() {
		return "";
	}
	public override int QW() {
		return 6;
	}
	public override EdiSegment Qa() {
		return null;
	}
	public override bool Qt(string name) {
		return "root".Equals(name);
	}
}
}
