namespace nsoftware.core
{
	internal class ipw80w : ipw80a2
	{
		/// <summary>
		/// Cleanup mode codes for component objects; the three values must stay distinct.
		/// </summary>
		private static  int SUPPRESSFINALIZE = 0;
		private static  int WATCHGC = 1;
		private static  int NOFINALIZE = 2;

		static ipw80w()
		{
		}

		//***
		//*** Constructors
		//***

		public ipw80w(_ObjTag objtag) : base(objtag)
		{ //*** Call the super with the objtag
		}
	}
}
