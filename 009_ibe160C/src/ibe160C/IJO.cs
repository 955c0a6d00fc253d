using System;
using System.Collections;

namespace ibe160C
{
	//IBEDataElement is a simple elementary data holder. IBEDataElement holds the data that was
	//obtained from a data element in a segment. this will include the type of the element, and the different
	//restrictions pertaining to the element such as minLen, maxLen, codes etc.
	internal sealed class IJO : IvA
	{
		private EngineArrayList codes;
		private System.Collections.Hashtable text;
		private int type = 0;
		private int minLen = 0;
		/// <summary>
		/// -1 is the maximum length until one is set.
		/// </summary>
		private int maxLen = -1;
		
		public IJO() : base() 
		{
		}
		
		//Gets the member type
		public override int QR() 
		{
			return 1;
		}
		
		//Returns the maximum length for the data contained in this element
		public override int Qt()
		{
			return maxLen;
		}
		
		//Sets the maximum length for the data contained in this element.
		public void A(int maxLen) 
		{
			this.maxLen = maxLen;
		}
		
		//Returns the minimum length for the data contained in this element.
		public int b()
		{
			return minLen;
		}
		
		//Sets the minimum length for the data contained in this element.
		public void w(int minLen) 
		{
			this.minLen = minLen;
		}
		
		//Returns the data type.
		public int U()
		{
			return type;
		}
		
		//Sets the data type.
		public void m(int type) 
		{
			this.type = type;
		}
		
		//sets the codes list. List of String codes
		public void d(EngineArrayList codes) 
		{
			this.codes = codes;
		}
		
		//Adds a codes to the list
		public void H(string code) 
		{
			if (this.codes == null)	//no codes were added so far
				this.codes = new EngineArrayList();

			this.codes.Add(code);
		}
		
		//Adds a text to the text hashtable that goes with a code. Adds the code to the code list.
		public void w(string code, string text) 
		{
			if (this.text == null) //no texts added so far
				this.text = new System.Collections.Hashtable();
				
			// The code is added even if it is already present, so the list can hold duplicates.
			this.H(code);
				
			// Codes with no text are still added to the code list but get no entry in the text
			// table.
			if (text != null && text.Length > 0) 
			{
				wx.M(this.text, code, text);
			}
		}

		//Returns the text of a particular code
		public string n(string code) 
		{
			// No text table or an empty one gives "" rather than null, so callers can print the
			// result directly.
			if (this.text == null || wx.l(this.text) <= 0) 
			{
				return "";
			}
			return (string) wx.M(this.text, code);
		}

		//Returns the codes, each one followed by the separator
		public string G(char separator) 
		{
			if (this.codes == null)
				return "";

			TextBuilder list = new TextBuilder();
			// Each code is followed by the separator, including the last one, e.g. codes A and B
			// with ',' give "A,B,".
			for (int ix=0; ix < this.codes.j(); ix++) 
			{
				list.hg((string) this.codes.T(ix)).hg(separator);
			}
			return list.H();
		}

		public bool F() 
		{
			return this.codes != null && this.codes.j() > 0;
		}

		public bool e(string code) 
		{
			if (m() && Iul.w(code))
				return(true);	//if code is empty return positive match

			if (!F())
				return(true);	//if no codes exist then return positive match

			return(this.codes.IndexOf(code) >= 0);
		}

		public void b(string list) 
		{
			if (Iul.w(list))	//if the list is empty then no codes exist in the codes list.
				return;

			// The list is split on '\0', the same separator G('\0') writes, so one round trip
			// restores the codes.
			string[] codeList = Iul.x(list, '\0');

			for(int ix=0; ix < codeList.Length; ix++) 
			{
				H(codeList[ix]);
			}
		}
		
		//Performs a logical equality comparison on this object against another IBEValidatorMember object.
		//Performs first pass comparison. Broader comparison
		public override bool ku(IvA member)
		{
			IJO o;
			EngineArrayList thisCodes, thatCodes;
		
			if (member.QR() != 1)
				return false;

			if (!base.ku(member))
				return false;

			o = (IJO) member;

			//compare codes
			thisCodes = this.codes;
			thatCodes = o.codes;
				
			// A missing code list is treated as empty, so null and no codes compare equal.
			if (thisCodes == null)
				thisCodes = new EngineArrayList();
				
			if (thatCodes == null)
				thatCodes = new EngineArrayList();
					
			return ((type == o.type) && (minLen == o.minLen) && (maxLen == o.maxLen) && (thisCodes.j() == thatCodes.j()));
		}

		
		//Returns the IBEDataElement as an XML DOM element
		public override XmlElementNode QL() 
		{
			EngineArrayList children = new EngineArrayList();
			
			children.Add(XmlNodeFactory.r("name", K()));
			children.Add(XmlNodeFactory.P("type", U()));
			children.Add(XmlNodeFactory.P("minLen", b()));
			children.Add(XmlNodeFactory.P("maxLen", Qt()));
			children.Add(XmlNodeFactory.P("minOccurs", base.F()));
			children.Add(XmlNodeFactory.P("maxOccurs", base.U()));
			// The codes are joined with '\0', matching the separator b(string) splits on.
			children.Add(XmlNodeFactory.r("enum", G('\0')));

			return XmlNodeFactory.K("sde", children, "");		
		}
	}
}
