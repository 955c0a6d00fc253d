namespace ibe160C
{
	//Holds the delimiters, type, occurrence limits, key and name of a loop.
	internal sealed class IJz : uK 
	{
		private char _delimiter; // delimiter of the group
		private char releaseChar;
		private int type; // group/element
		private int minOccurs; // minimum number of ocurrences of the groupn
		private int maxOccurs; // max number of ocurrences of the group
		private int loopKey = 0; // unique key identifying this as a loop
		
		private string name = ""; // name of the loop

		//constructor 
		public IJz() 
		{
			this.type = 0;
			this.minOccurs = 1;
			this.maxOccurs = -1;
			this.loopKey = -1;
            _delimiter = '\0';
            releaseChar = '\0';
		}

		public char T()
		{
			return _delimiter;
		}

		public void b(char value) 
		{
			_delimiter = value;
		}

		public char b() 
		{
			return releaseChar;
		}

        public void S(char value) 
		{
			releaseChar = value;
		}

        public string C()
		{
			return name;
		}

        public void n(string value) 
		{
			name = value;
		}

        public int m()
		{
			return type;
		}

        public void T(int value) 
		{
			type = value;
		}

        public int P()
		{
			return maxOccurs;
		}

        public void F(int value)
		{
			maxOccurs = value;
		}

        public int S()
		{
			return loopKey;
		}

        public void y(int value) 
		{
			loopKey = value;
		}

        public int F()
		{
			return minOccurs;
		}

        public void o(int value) 
		{
			minOccurs = value;
		}
	}
}
