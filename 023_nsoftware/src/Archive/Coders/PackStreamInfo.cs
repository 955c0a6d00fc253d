/*
 * Byte range and stored checksum of one packed stream.
 */
namespace Archive.Coders
{
	internal class PackStreamInfo
	{
		internal long Offset;
		internal long Size;
		internal int Crc;
		public PackStreamInfo()
		{

		}
	}
}
