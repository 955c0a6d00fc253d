/*
 * A typed view over ObjectList that casts each stored item to OutputBuffer.
 */
namespace Archive.Coders
{
	internal class OutputBufferList : ObjectList
	{
		public OutputBuffer GetBuffer(int index)
		{
			return (OutputBuffer)_78A[index];
		}
		public OutputBufferList()
		{
		}
	}
}
