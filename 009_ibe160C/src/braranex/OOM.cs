/*
 * Gives its AO base a null parent; mC() returns a new ORf(false, this).
 */
namespace braranex {
	internal sealed class OOM : AO {

		public OOM(object context) : base(null, context) {
		}

		protected internal override sk mC() {
			return new ORf(false, this);
		}
	}
}
