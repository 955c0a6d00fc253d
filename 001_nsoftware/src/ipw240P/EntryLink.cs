/*
 * Holds one Atom link's title, href and rel as set by the constructor, with getters only; Clone
 * makes a member-wise copy, which is enough because every field is a string.
 */
namespace ipw240P {
	internal sealed class EntryLink : euQ {
        private string title;
        private string href;
        private string rel;

		public EntryLink() {}
		public EntryLink(string linkTitle, string linkHref, string linkRel) { title = linkTitle; href = linkHref; rel = linkRel; }


        public string GetHref()
        {
            return href;
		}
		public string GetTitle()
		{
			return title;
		}
		
		public string GetRel()
		{
			return rel;
		}
		


		public override object Clone() {
			return this.MemberwiseClone();
		}

	}
}
