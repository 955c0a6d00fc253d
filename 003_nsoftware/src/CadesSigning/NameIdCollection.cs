using System;

namespace CadesSigning
{
	/// <summary>
	/// This class represents SAML sub status codes.
	/// </summary>
	public class NameIdCollection : KeyListBase, System.Collections.IList
	{
		/// <summary>
		/// Lets the base list create an empty list of this same type when it copies.
		/// </summary>
		public override KeyListBase CreateList()
		{
			KeyListBase Result;
			Result = new NameIdCollection();
			return Result;
		}

		/// <summary>
		/// Each new item is a NameIdItem, which is the type the indexer casts to.
		/// </summary>
		public override SettingsItem CreateItem()
		{
			SettingsItem Result;
			Result = new NameIdItem();
			return Result;
		}

		/// <summary>
		/// Provides access to status codes.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("NameIds")]
		public NameIdItem this[int Index] { get {
			return GetNameId(Index);
		} }
		
		/// <summary>
		/// Provides access to status code from the collection.
		/// </summary>
		/// <param name="Index">The index of the status code.</param>
		/// <returns><see cref="NameIdItem"></see>All of the fields in the result are ready-only.</returns>
		public NameIdItem GetNameId(int Index)
		{
			NameIdItem Result;
			// The cast throws if the stored item is not a NameIdItem.
			Result = (NameIdItem)_tXc(Index);
			return Result;
		}


		/// <summary>
		/// The default constructor.
		/// </summary>
		public NameIdCollection() : base()
		{
		}

		public override void ReleaseResources() { base.ReleaseResources(); } 

		/// <summary>
		/// Copies the contents of a SAML Status Codes collection to this collection,
		/// </summary>
		/// <param name="Source">The status code collection to copy from.</param>
		public override void CopyFrom(KeyListBase Source) { 
			// Only another NameIdCollection may be copied into this one; the base then copies the
			// items.
			if (!(Source is NameIdCollection))
				ErrorUtils._OIc();
			base.CopyFrom(Source);
		}
	}
}
