/*
 * Base type for elements; HasComponent returns false unless overridden, as DataElement does to
 * look up components by name.
 */
using braranex;
namespace braranex
{
	internal class ElementBase : Lz
	{
		public virtual bool HasComponent(string name)
		{
			return false;
		}
		public ElementBase()
		{
		}
	}
}
