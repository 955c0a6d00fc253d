/*
 * Holds two byte buffers with their sizes and a ulong array; Release passes all three arrays to
 * the SBUtils release helpers.
 */
namespace sbx220v
{
	internal struct OaepPssState
	{
		internal byte[] BufferA;

		internal byte[] BufferB;

		internal int SizeA;

		internal int SizeB;

		internal ulong[] Words;

		internal void Release()
		{
			SBUtils.__Global.ReleaseArrays(ref BufferA, ref BufferB);
			SBUtils.__Global.ReleaseArray(ref Words);
		}
	}
}
