/*
 * Pairs a PipeTransport with an integer position that starts at -1.
 */
namespace AeadCipher
{
	internal class SlotRecord
	{
		public PipeTransport Value;
		public int Position = -1;
	}
}
