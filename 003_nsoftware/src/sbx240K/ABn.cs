/*
 * Typed list of ABk items over fM: BC creates items, Bd creates lists, and Bf and Bz cast the
 * entry Bh returns.
 */
using SBUtils;
using System.Collections;
using System.Runtime.CompilerServices;

namespace sbx240k
{

	public class ABn : fM, IList
	{

		protected internal ABk Bf(int index) {
			return (ABk) this.Bh(index);
		}

		public override fM Bd() => new ABn();
		public override fh BC() => new ABk();
		public ABn() {
		}

		public override void BV() => base.BV();

		[SpecialName] public ABk Bz(int index) {
			return this.Bf(index);
		}

	}

}
