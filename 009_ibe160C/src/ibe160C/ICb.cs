using System;

namespace ibe160C
{
	//IBEValidator object. This object will be populated when a form of validation information is given.
	//holds rule lists. also knows of the type of rules being used.
	internal sealed class ICb : uK 
	{
		private string envelopeVersionString = ""; //envelope version string (eg X12 - 002002)
		private System.Collections.Hashtable transSetLoops = new System.Collections.Hashtable();
		private System.Collections.Hashtable transSetRules = new System.Collections.Hashtable();
		private System.Collections.Hashtable segRules = new System.Collections.Hashtable();
		private System.Collections.Hashtable sdInfoList = new System.Collections.Hashtable();
		private System.Collections.Hashtable deValueList = new System.Collections.Hashtable();
		private EngineArrayList exclusions = new EngineArrayList();
		private int envType = 0; // 0 = X12, 1 = EDIFACT
		private string dictVersionNumber;

		public ICb() 
		{
			envType = 0;
		}

		//Sets the envelope version string
		public void T(string value) 
		{
			envelopeVersionString = value;
		}

		//Returns the envelope type
		public int pa() 
		{
			return envType;
		}

		//Sets the envelope type from the standard's agency code
		public void b(string value) 
		{
			// Only "X" or "UN" in any case change the type; any other value leaves the previous
			// type.
			value = value.ToUpper();
			if (value.Equals("X"))
				envType = 0;
			else if (value.Equals("UN"))
				envType = 1;
		}

		//Returns the dictionary version number
		public string pz() 
		{
			return dictVersionNumber;
		}

		//Sets the dictionary version number
		public void C(string value) 
		{
			string[] parts = Iul.x(value, ' ');
			// Because the type is read here, b(string) must run before this method.
			dictVersionNumber = parts[0] + (envType == 0 ? parts[1].Substring(0, 2) : parts[1]);
		}

		//TranSetLoops table
		public System.Collections.Hashtable Vs()
		{
			return transSetLoops;
		}

		public void m(EdiLoop tSLI) 
		{
			// wx.M stores the value under its name, so whether a later entry with the same name
			// replaces an earlier one depends on wx.M.
			wx.M(transSetLoops, tSLI.o(), tSLI);
		}

		//TranSetRules table member referenced by runtime
		public void P(EdiContainer tSMI) 
		{
			wx.M(transSetRules, tSMI.b(), tSMI);
		}

		public EdiContainer S(string tSN) 
		{
			return (EdiContainer) wx.M(transSetRules, tSN);
		}

		//SegRules table
		public void F(IJS segRule) 
		{
			wx.M(segRules, segRule.o(), segRule);
		}

		public IJS H(string segName) 
		{
			return (IJS) wx.M(segRules, segName);
		}

		//SDInfoList table (contains IBEDataSegmentInfo objects)
		public void r(IJd sdInfo) 
		{
			wx.M(sdInfoList, sdInfo.b(), sdInfo);
		}

		public IJd n(string ptrName) 
		{
			return (IJd) wx.M(sdInfoList, ptrName);
		}

		//DEValues table
		public void v(IJK deValue) 
		{
			wx.M(deValueList, deValue.o(), deValue);
		}

		public IJK o(string name) 
		{
			return (IJK) wx.M(deValueList, name);
		}

		//ExtraExclusions List (contains IBEValidatorExtraExclusion objects)
		public void XT(ICI exclusion) 
		{
			exclusions.Add(exclusion);
		}
	}
}
