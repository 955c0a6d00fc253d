/*
 * Stores one extra exclusion rule as filled in by the parser's text-section factory: its kind,
 * three pairs of bounds and five identifiers. Only setters are shown, and each one overwrites a
 * single field without any check.
 */
namespace ibe160C
{
	//IBEValidatorExtraExclusion object. sets the extra exclusion information such as groupings
	//triggering exlusions, elements triggering exclusions etc
	internal sealed class ICI : uK 
	{
		private int exclType = 0; // 0 - element exclusion, 1 - group exclusion
		/// <summary>
		/// Each bound stays -1 until its setter is called.
		/// </summary>
		private int minX = -1;
		private int maxX = -1;
		private int minY = -1;
		private int maxY = -1;
		private int minZ = -1;
		private int maxZ = -1;
		private string idRoot = "";
		private string setID = "";
		private string segID = "";
		private string loopXID = "";
		private string excludedID = "";
		private string loopYID = "";

		//Set Properties
		public void T(int value) 
		{
			exclType = value;
		}

		public void K(string value) 
		{
			idRoot = value;
		}

		public void v(int value) 
		{
			minX = value;
		}

		public void P(int value) 
		{
			maxX = value;
		}

		public void q(int value) 
		{
			minY = value;
		}

		public void n(string value) 
		{
			setID = value;
		}

		public void S(int value) 
		{
			maxY = value;
		}

		public void w(int value) 
		{
			minZ = value;
		}

		public void d(string value) 
		{
			loopXID = value;
		}

		public void A(string value) 
		{
			segID = value;
		}

		public void C(string value) 
		{
			excludedID = value;
		}

		public void j(int value) 
		{
			maxZ = value;
		}

		public void o(string value) 
		{
			loopYID = value;
		}
	}
}
