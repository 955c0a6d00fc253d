namespace nsoftware.IPWorksEncrypt {
	/// <summary>The components' view of the engine's signature references (the list itself, not a copy).</summary>
	public class XMLSigReferenceList {
		private readonly System.Collections.IList list;
		internal XMLSigReferenceList(System.Collections.IList list, bool readOnly) { this.list = list; }
		/// <summary>The number of references.</summary>
		public int Count { get { return list.Count; } }
	}
}
