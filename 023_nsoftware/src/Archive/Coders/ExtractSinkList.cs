/*
 * A typed view over ObjectList that casts each stored item to IInputStream.
 */
namespace Archive.Coders
{
	internal class ExtractSinkList : ObjectList
	{
		public IInputStream GetSink(int index)
		{
			return (IInputStream)_78A[index];
		}
		public ExtractSinkList()
		{
		}
	}
}
