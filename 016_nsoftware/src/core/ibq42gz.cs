namespace nsoftware.core
{
	/// <summary>
	/// internal use only
	/// </summary>
	internal class ibq42gz
	{
		public const int a = 25;
		public const int b = 8;
		public const int c = 4;
		public static ibq42eg[] d;
	    public ibq42gz() {
	    }
	}
}
