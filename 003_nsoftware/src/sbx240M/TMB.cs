/*
 * Typed list of TML items: factory overrides create matching lists and items, and indexed reads
 * cast to TML.
 */
namespace sbx240M {
using System.Collections;

[Jc("PDFSignatureList", "PDFSignature")]
public class TMB : kk , System.Collections.IList {

	public override Je xb() {
		return new TMB();
	}

	public override Ja xQ() {
		return new TML();
	}

	public TML S(int a) {
		TMB list = this;
		return (TML)list.J(a);
	}

	public TMB() {
	}

	public override void xg() {
		base.xg();
	}

	public override void ib(Je a) {
		// Arguments that are not TMB trigger Jx.C before base handling.
		if( !( a is TMB )) { Jx.C(); }
		base.ib(a);
	}

}
}
