namespace ibe160C
{
	//IBEDataComposite class is the holder for the Composite Element data. This class holds the values from the
	//IBEValidatorCompElem objects that are contained in the Value Notes section of the IBEValidatorSegment object.
	//This is a composite object that contains many BDataElements.
	internal sealed class IJK : uK
	{
		private string name;
		private EngineArrayList placeholders = new EngineArrayList();
		private EngineArrayList names = null;
		private EngineArrayList dataElems = new EngineArrayList();
		
		public IJK(string name) : base() 
		{
			this.name = name; //set group name from the SEG/CMP notes section
		}
		
		//Returns the name of the group
		public string o() 
		{
			return name;
		}

		//Sets the name of the element at a particular position in the list
		public void e(string name) 
		{
			// Adding a placeholder drops the cached name list, so j() rebuilds it on the next
			// call.
			placeholders.Add(name);
			this.names = null;
		}

		//Returns list of names of the elements in their positions
		public EngineArrayList j() 
		{
			if (this.names == null) 
			{
				this.names = new EngineArrayList();
				for (int ix=0; ix < placeholders.j(); ix++) 
				{
					string pho = (string) placeholders.T(ix);

					// A placeholder that EdiUtils.x recognises is expanded into several names, and any
					// other placeholder is kept as it is.
					if (EdiUtils.x(pho)) 
					{
						EdiUtils.x(pho, this.names);
					}
					else 
					{
						this.names.Add(pho);
					}
				}
			}
			return this.names;
		}

		public void o(IJr member) 
		{
			if (member != null) 
			{
				member.w(this);		//set the member's parent
				this.dataElems.Add(member);
			}
		}

		//returns the member list
		public EngineArrayList v() 
		{
			return dataElems;
		}

		/// <summary>
		/// Finds the member whose position equals ix, scanning every member; returns null if none
		/// matches.
		/// </summary>
		public IJr U(int ix) 
		{
			for (int i=0; i < dataElems.j(); i++) //just mathod of iteration, order not important
			{
				IJr elem = (IJr) dataElems.T(i);
				if (elem.w() == ix) //this is the corresponding SDE for this position
				{
					return elem;
				}
			}
			return null;
		}
		
	}
	/// <summary>
	/// Holds one loop's match data, which IJr.W compares against a segment id, a code, a position,
	/// a length and an index.
	/// </summary>
	internal sealed class IJt : uK
	{
		public string s = "";
		public int b = 0;
		public int I = 0;
		public int A = 0;
		public int f = 0;
		public string c = "";
		
		public IJt() 
		{
		}
	}
}
