namespace Core
{
	/// <summary>
	/// Generic ordered collection of PDFSignature.
	/// </summary>
	[ClassInfo("PDFSignatureList","PDFSignature")]public class SignatureCollection2: ConfigEntryList, System.Collections.IList
	{
		/// <summary>
		/// Creates a new collection with items of a default type 
		/// </summary>
		public override ObjectCollection CreateInstance()
		{
			// Returns the concrete subclass so base-class copying produces a SignatureCollection2
			// rather than a generic collection.
			ObjectCollection res = new SignatureCollection2();
			return res;
		}

		/// <summary>
		/// Creates a new item of a default type 
		/// </summary>
		public override CloneableItem CreateItem()
		{
			// The default item type is PdfSignatureSettings, which PDFSignatureList.Wrap expects
			// to find.
			CloneableItem res = new PdfSignatureSettings();
			return res;
		}

		/// <summary>
		/// Gets an item at the specified index
		/// </summary>
		public PdfSignatureSettings GetSignature(int index)
		{
			
			// Throws InvalidCastException if the stored item is not a PdfSignatureSettings.
			PdfSignatureSettings res = (PdfSignatureSettings)(this.GetItem(index)); return res;

		}

		public SignatureCollection2() {}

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
			// item a PdfSignatureSettings.
			if (!(source is SignatureCollection2)) ValueUtilities.ThrowInvalidObjectType();
			 base.CopyFrom(source);
		}
		
		/// <summary>
		/// Gets an item at the specified index
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("SignatureItem")]
		public PdfSignatureSettings this[int index] {get {return (this.GetSignature(index));}}

	} // end class SignatureCollection2

} // end namespace
