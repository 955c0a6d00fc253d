/*
 * A plain holder of one string, one flag and one byte array.
 */
namespace sbx200N
{
	internal sealed class nOs
	{
		public string D;

		public bool j;

		public byte[] N;

		public nOs()
		{
		}
	}
}
