using System;

namespace CadesSigning
{
	/// <summary>
	/// This class represents a collection of <see cref="AttributeItem">TElSAMLAttribute</see> objects.
	/// </summary>
	public class AttributeCollection : KeyListBase, System.Collections.IList
	{
		/// <summary>
		/// Lets the base list create an empty list of this same type when it copies.
		/// </summary>
		public override KeyListBase CreateList()
		{
			KeyListBase Result;
			Result = new AttributeCollection();
			return Result;
		}

		/// <summary>
		/// Each new item in this list is an AttributeItem, which is the type the indexer casts to.
		/// </summary>
		public override SettingsItem CreateItem()
		{
			SettingsItem Result;
			Result = new AttributeItem();
			return Result;
		}

		/// <summary>
		/// Returns a <see cref="AttributeItem">SAML attribute</see> object specified by an index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Attributes")]
		public AttributeItem this[int Index] { get {
			return GetAttribute(Index);
		} }
		
		/// <summary>
		/// Returns a <see cref="AttributeItem">SAML attribute</see> object specified by an index.
		/// </summary>
		public AttributeItem GetAttribute(int Index)
		{
			AttributeItem Result;
			// The cast throws if the stored item is not an AttributeItem.
			Result = (AttributeItem)_tXc(Index);
			return Result;
		}


		/// <summary>
		/// This is the default constructor for this class.
		/// </summary>
		public AttributeCollection() : base()
		{
		}

		public override void ReleaseResources() { base.ReleaseResources(); } 

		/// <summary>
		/// Copies the contents of a specified TElSAMLAttributes object into the current one.
		/// </summary>
		/// <param name="Source">The object whose contents are to be copied</param>
		public override void CopyFrom(KeyListBase Source) { 
			// Only another AttributeCollection may be copied into this one; the base then copies
			// the items.
			if (!(Source is AttributeCollection))
				ErrorUtils._OIc();
			base.CopyFrom(Source);
		}
	}
}
