/*
 * A named list of code/description pairs kept in two parallel lists. AddCode and AddDescription
 * must be called in pairs so that index i of each list matches, and GetCount counts codes only.
 */
namespace braranex {
    internal sealed class QualifierTable : Lz {
	
        private dk name = new dk();
		private dR codes = new dR();
		private dR descriptions = new dR();

		public QualifierTable()
		{
		}

		public string GetName()
		{
			return name.h();
		}

		public void SetName(string value)
		{
			name.d(value);
		}

		public string GetDescription(int index)
		{
			return descriptions.c(index);
		}

		public void AddDescription(string value)
		{
			descriptions.d(value);
		}

		public string GetCode(int index)
		{
			return codes.c(index);
		}

		public void AddCode(string value)
		{
			codes.d(value);
		}

		public int GetCount()
		{
			return codes.j();
		}
    }
}
