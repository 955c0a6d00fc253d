/*
 * Links one coder input index to one coder output index within a folder.
 */
namespace Archive.Coders
{
	internal class BindPair
	{
		internal int InIndex;
		internal int OutIndex;
		public BindPair()
		{

		}
	}
}
