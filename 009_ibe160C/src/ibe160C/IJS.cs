namespace ibe160C
{
	//IBEDataSegment object. Contains a list of members and composite names to simulate a structure.
	//holds a grouping of data elements and composite elements.
	internal sealed class IJS : uK
	{
		/// <summary>
		/// The segment name defaults to "" when the default constructor is used.
		/// </summary>
		private string segName = "";
		private EngineArrayList elemList = new EngineArrayList();
		private EngineArrayList parents = new EngineArrayList();
        private EngineArrayList members = new EngineArrayList();

		/// <summary>IBEDataSegment default constructor</summary>
		public IJS() : base() 
		{
		}

		/// <summary>IBEDataSegment constructor with a particular segment name.</summary>
		/// <param name="name">Name of the segment.</param>
		public IJS(string name) : base() 
		{
			this.segName = name;
		}

		/// <summary>Returns the name of the segment.</summary>
		public string o() 
		{
			return segName;
		}

		/// <summary>Returns the element list of the segment</summary>
		public EngineArrayList x() 
		{
			return elemList;
		}
		
        /// <summary>Returns the list of members appended to the segment</summary>
        public EngineArrayList S()
        {
            return members;
        }

        /// <summary>Returns the list of composite names in the segment</summary>
        public EngineArrayList F()
        {
            return parents;
        }

        /// <summary>Appends a member to the list of members in the IBEDataSegment</summary>
		public void U(EdiQualifier dataElem) 
		{
			members.Add(dataElem);
		}

        /// <summary>Appends a composite name to the list of composites in the IBEDataSegment</summary>
        public void m(string name) 
        {
            parents.Add(name);
        }
	}
}
