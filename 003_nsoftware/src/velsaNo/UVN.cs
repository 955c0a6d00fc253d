/*
 * Holds one UVx and one UVU, both set together by the constructor.
 */
namespace velsaNo
{
	internal sealed class UVN 
	{
		protected UVx first;
		protected UVU second;

		/// <summary>
		/// Arguments are stored as given, with no null checks.
		/// </summary>
		public UVN(UVx firstPart, UVU secondPart)
		{
			first = firstPart;
			second = secondPart;
		}
	} 
}
