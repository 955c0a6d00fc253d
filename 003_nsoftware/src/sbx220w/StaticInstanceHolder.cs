/*
 * Holds a single static Qyx reference, which is null until assigned.
 */
namespace sbx220w
{
	internal sealed class StaticInstanceHolder
	{
		public static Qyx Instance = null;
	}
}
