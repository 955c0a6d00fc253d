/*
 * Keeps two component instances together, stored as given by its constructor.
 */
namespace sbx220v
{
	internal sealed class ComponentPair{ protected dSt Primary;
		protected dSC Secondary;

		public ComponentPair(dSt primaryInstance, dSC secondaryInstance) {
			Primary = primaryInstance;
			Secondary = secondaryInstance;
		}
	}
}
