/*
 * Processing state constants Level0 to Level6, with values 0 to 6.
 */
namespace App.Items
{
	public class ProcessingStates
	{
		public const int Level0 = 0;
		public const int Level1 = 1;
		public const int Level2 = 2;
		public const int Level3 = 3;
		public const int Level4 = 4;
		public const int Level5 = 5;
		public const int Level6 = 6;
	}
}
