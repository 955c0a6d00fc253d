/*
 * Keeps an IDQ and an IEO together, both assigned in the constructor.
 */
namespace talvilin
{
	internal sealed class ComponentPair
	{
		protected IDQ primary;
		protected IEO secondary;

		public ComponentPair(IDQ primary, IEO secondary)
		{
			this.primary = primary;
			this.secondary = secondary;
		}
	}
}
