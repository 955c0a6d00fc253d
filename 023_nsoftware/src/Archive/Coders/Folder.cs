/*
 * A Folder holds one chain of coders as parsed by ArchiveParser: coder descriptors, bind pairs
 * linking coder outputs to inputs, and the input indices fed from packed data. ReadDatabase then
 * adds the pack stream ranges, the file indices and the stream count, and PrepareFolderCoders
 * fills Coders.
 */
namespace Archive.Coders
{
	internal class Folder
	{
		/// <summary>
		/// Set to the folder's unpacked stream count by ReadDatabase, and to 1 for a packed header.
		/// </summary>
		internal int NumOutStreams;
		internal bool HasCrc;
		internal int UnpackCrc;
		internal CoderList Coders = new CoderList();
		internal PropertyList Substreams = new PropertyList();
		internal PropertyItemList Properties = new PropertyItemList();

		internal IndexList FileIndices = new IndexList();
		internal LongList UnpackSizes = new LongList();
		internal CoderDescriptorList CoderDescriptors = new CoderDescriptorList();
		internal BindPairList BindPairs = new BindPairList();
		internal IndexList PackStreams = new IndexList();
		internal int GetNumInStreams()
		{
			int rc = 0;
			for (int i = 0; i < CoderDescriptors._CnA(); i++)
			{
				rc += CoderDescriptors._D1(i).NumOutStreams;
			}
			return rc;
		}
		internal int FindBindPairForInStream(int index)
		{
			for (int i = 0; i < BindPairs._CnA(); i++)
			{
				if (BindPairs._iDA(i).InIndex == index)
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Returns the size of the highest-indexed output that no bind pair consumes, which is the
		/// folder's final output. Example: sizes [1000, 1200] with a bind pair on output 0 return
		/// 1200. An empty list returns 0.
		/// </summary>
		internal long GetUnpackSize()
		{
			if (UnpackSizes._xF())
			{
				return 0;
			}
			for (int i = UnpackSizes._CnA() - 1;i >= 0;i--)
			{
				if (FindBindPairForOutStream(i) < 0)
				{
					return UnpackSizes._qb(i);
				}
			}
			return 0;
		}
		internal int FindBindPairForOutStream(int index)
		{
			for (int i = 0; i < BindPairs._CnA(); i++)
			{
				if (BindPairs._iDA(i).OutIndex == index)
				{
					return i;
				}
			}
			return -1;
		}
		internal bool UsesAes()
		{
			// Returns true when any coder descriptor has method id 0x06F10701.
			if (CoderDescriptors != null && CoderDescriptors._CnA() > 0)
			{
				int count = CoderDescriptors._CnA();
				for (int i = 0;i < count; i++)
				{
					if (CoderDescriptors._D1(i).MethodId == 0x06F10701)
					{
						return true;
					}
				}
			}
			return false;
		}
		public Folder()
		{

		}
	}
}
