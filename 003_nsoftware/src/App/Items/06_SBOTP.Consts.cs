/*
 * Integer log level constants, running from Off at 0 upwards.
 */
namespace App.Items
{
	public class LogLevels
	{
		public const int Off = 0;
		public const int Low = 1;
		public const int Medium = 2;
		public const int High = 3;
		public const int Highest = 3;
	}
}
