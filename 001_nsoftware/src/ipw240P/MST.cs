/*
 * A bare subclass of eMS that only passes parent and context to its base.
 */
namespace ipw240P {

	internal sealed class MST : eMS {
		public MST (object parent, object context) : base (parent, context) {

		}

	}
}
