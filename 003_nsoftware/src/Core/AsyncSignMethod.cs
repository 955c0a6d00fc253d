/*
 * Named integer codes for a synchronous or asynchronous signing method.
 */
namespace Core
{
    [ClassName("AsyncSignMethod")]
	public class AsyncSignMethod /* enum */
	{
		public const int
			Synchronous = 0,
			Asynchronous = 1;
	}
}
