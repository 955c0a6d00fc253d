/*
 * List of QrH items, made by Lq; R returns the item at index as QrH, or null if it is another
 * type.
 */
using System.Collections;


#pragma warning disable 0219
#pragma warning disable 0168


namespace sbx220w {
public class Qrp : zm, IList {

	protected internal QrH R(int index) {
		Qrp self = this;
		return self.E(index) as QrH;
	}

	public Qrp() : base() {
	}

	public override void Lu() {
		base.Lu();
	}

	public override zs Lq() {
		return new QrH();
	}

	public override zm Lc() {
		return new Qrp();
	}

}


}
