/*
 * A typed view over ObjectList that casts each stored item to IOutputStream.
 */
namespace Archive.Coders
{
	internal class CoderStatusList : ObjectList
	{
		public IOutputStream GetStatus(int index)
		{
			return (IOutputStream)_78A[index];
		}
		public CoderStatusList()
		{
		}
	}
}
