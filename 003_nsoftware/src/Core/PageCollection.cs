namespace Core
{
	/// <summary>
	/// Generic ordered collection of PDFPage.
	/// </summary>
	public class PageCollection: ObjectCollection, System.Collections.IList
	{
		/// <summary>
		/// Creates a new collection with items of a default type 
		/// </summary>
		public override ObjectCollection CreateInstance()
		{
			// Returns the concrete subclass so base-class copying produces a PageCollection rather
			// than a generic collection.
			ObjectCollection res = new PageCollection();
			return res;
		}

		/// <summary>
		/// Creates a new item of a default type 
		/// </summary>
		public override CloneableItem CreateItem()
		{
			// The default item type is PDFPageInfo, which PDFPageList.Wrap expects to find.
			CloneableItem res = new PDFPageInfo();
			return res;
		}

		/// <summary>
		/// Gets an item at the specified index
		/// </summary>
		public PDFPageInfo GetPage(int index)
		{
			
			// Throws InvalidCastException if the stored item is not a PDFPageInfo.
			PDFPageInfo res = (PDFPageInfo)(this.GetItem(index)); return res;

		}

		public PageCollection() {}

		/// <summary>
		/// Releases managed resources
		/// </summary>
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		
		/// <summary>
		/// Assigns a content of other collection to this one
		/// </summary>
		/// <param name="source">other collection</param>
		public override void CopyFrom(ObjectCollection source)
		{
			// Rejects sources of other collection types before the base copy runs, keeping every
			// item a PDFPageInfo.
			if (!(source is PageCollection)) ValueUtilities.ThrowInvalidObjectType();
			 base.CopyFrom(source);
		}
		
		/// <summary>
		/// Gets an item at the specified index
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("PageItem")]
		public PDFPageInfo this[int index] {get {return (this.GetPage(index));}}

	} // end class PageCollection

} // end namespace
