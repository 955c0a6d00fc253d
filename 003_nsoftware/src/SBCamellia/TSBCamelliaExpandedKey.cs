/*
 * Holds the expanded key as three jagged uint arrays, each row allocated separately.
 */
namespace SBCamellia
{
	public struct TSBCamelliaExpandedKey
	{
		public uint[][] K;
		public uint[][] KE;
		public uint[][] KW;
	}
}
