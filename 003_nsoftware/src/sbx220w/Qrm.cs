/*
 * List type whose Lq makes Qrs items and whose Lc makes another Qrm.
 */
using System.Collections;


#pragma warning disable 0219
#pragma warning disable 0168


namespace sbx220w {
public class Qrm : zm, IList {

	public Qrm() : base() {
	}

	public override void Lu() {
		base.Lu();
	}

	public override zs Lq() {
		return new Qrs();
	}

	public override zm Lc() {
		return new Qrm();
	}

}


}
