/*
 * Holds one flag, Done, which starts out false.
 */
namespace TlsHandshake
{
	internal class FlushState
	{
		public bool Done = false;
		
		public FlushState()
		{
		}
	}
}
