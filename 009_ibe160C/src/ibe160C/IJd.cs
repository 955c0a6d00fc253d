namespace ibe160C
{
	//IBEDataSegmentInfo is a holder of the SDE information as specified in the SEG note.
	internal sealed class IJd : uK 
	{
		/// <summary>
		/// The name is the key in the validator's sdInfoList table, so it must be unique among
		/// entries.
		/// </summary>
		private string _name = "0"; // name/index of the element or composite
		private string _type = ""; // group/element
		private int _minOccurs;
		private int _maxOccurs;

		//constructor 
		public IJd() 
		{
			_name = "0";
			_minOccurs = 0;
			_maxOccurs = 0;
		}
		
		public IJd(string name, string type, int minOccurs, int maxOccurs) 
		{
			this._name = name;
			this._type = type;
			this._minOccurs = minOccurs;
			this._maxOccurs = maxOccurs;
		}
		
		public string b() 
		{
			return _name;
		}

		public string U()
		{
			return _type;
		}

		public int F()
		{
			return _minOccurs;
		}

		public int K()
		{
			return _maxOccurs;
		}
	}
}
