/*
 * A typed view over ObjectList that casts each stored item to Coder.
 */
namespace Archive.Coders
{
	internal class CoderList : ObjectList
	{
		public Coder GetCoder(int index)
		{
			return (Coder)_78A[index];
		}
		public CoderList()
		{
		}
	}
}
