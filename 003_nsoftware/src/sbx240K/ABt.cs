/*
 * Typed list of ABG items over fM: BC and Bd create items and lists, and H casts the entry from
 * Bh.
 */
using SBUtils;
using System.Collections;

namespace sbx240k
{

	public class ABt : fM, IList
	{

		protected internal ABG H(int index) {
			return (ABG) this.Bh(index);
		}

		public override fM Bd() => new ABt();
		public override fh BC() => new ABG();
		public ABt() {
		}

		public override void BV() => base.BV();
	}

}
