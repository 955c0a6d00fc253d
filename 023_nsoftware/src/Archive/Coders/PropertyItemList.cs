/*
 * A typed view over ObjectList that casts each stored item to SlotRange.
 */
namespace Archive.Coders
{
	internal class PropertyItemList : ObjectList
	{
		public SlotRange GetProperty(int index)
		{
			return (SlotRange)_78A[index];
		}
		public PropertyItemList()
		{
		}
	}
}
