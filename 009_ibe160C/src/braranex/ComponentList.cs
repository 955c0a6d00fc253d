/*
 * Holds the ComponentValue entries of one DataElement repetition in an fL, casting entries back to
 * ComponentValue on read; Insert places an item at a given index.
 */
using braranex;
namespace braranex
{
	internal sealed class ComponentList : Lz
	{
		private fL items = new fL();
		public ComponentList()
		{
		}
		public int GetCount()
		{
			return items.e();
		}
		public void Add(ComponentValue item)
		{
			items.Add(item);
			return;
		}
		public ComponentValue Get(int index)
		{
			return (ComponentValue)items.d(index);
		}
		public void Insert(ComponentValue item, int index)
		{
			items.v(item, index);
			return;
		}
	}
}
