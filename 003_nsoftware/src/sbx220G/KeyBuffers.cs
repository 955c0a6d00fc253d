/*
 * Holds two byte arrays, a ulong array and two ints; Release frees all three arrays.
 */
namespace sbx220G
{
	using SBUtils;
	internal struct KeyBuffers
	{
		internal byte[] data;
		internal byte[] extraData;
  internal int firstValue;
    internal int secondValue;
		internal ulong[] words;
    internal void Release()
    {
      SBUtils.__Global.ReleaseArrays(ref data, ref extraData);
      SBUtils.__Global.ReleaseArray(ref words);
    }
	}
}
