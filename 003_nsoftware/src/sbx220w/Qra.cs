/*
 * List type whose Lq makes Qrv items and whose Lc makes another Qra.
 */
using System.Collections;


#pragma warning disable 0219
#pragma warning disable 0168


namespace sbx220w {
public class Qra : zm, IList {

	public Qra() : base() {
	}

	public override void Lu() {
		base.Lu();
	}

	public override zm Lc() {
		return new Qra();
	}

	public override zs Lq() {
		return new Qrv();
	}

}


}
