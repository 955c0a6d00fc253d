using System;

namespace CadesSigning
{
	/// <summary>
	/// This class represents a collection of <see cref="SamlAuthzDecisionQuery">TElSAMLIDPEntry</see> objects.
	/// </summary>
	public class IdpEntryCollection : KeyListBase, System.Collections.IList
	{
		/// <summary>
		/// Lets the base list create an empty list of this same type when it copies.
		/// </summary>
		public override KeyListBase CreateList()
		{
			KeyListBase Result;
			Result = new IdpEntryCollection();
			return Result;
		}

		/// <summary>
		/// Items in this list are SamlAuthzDecisionQuery objects, not IdpEntryData; the indexer
		/// casts to the same type.
		/// </summary>
		public override SettingsItem CreateItem()
		{
			SettingsItem Result;
			Result = new SamlAuthzDecisionQuery();
			return Result;
		}

		/// <summary>
		/// Returns a <see cref="SamlAuthzDecisionQuery">SAML IDP Entry</see> object specified by an index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("IdpEntries")]
		public SamlAuthzDecisionQuery this[int Index] { get {
			return GetIdpEntry(Index);
		} }
		
		/// <summary>
		/// Returns a <see cref="SamlAuthzDecisionQuery">SAML IDP Entry</see> object specified by an index.
		/// </summary>
		public SamlAuthzDecisionQuery GetIdpEntry(int Index)
		{
			SamlAuthzDecisionQuery Result;
			// The cast throws if the stored item is not a SamlAuthzDecisionQuery.
			Result = (SamlAuthzDecisionQuery)_tXc(Index);
			return Result;
		}


		/// <summary>
		/// This is the default constructor for this class.
		/// </summary>
		public IdpEntryCollection() : base()
		{
		}

		public override void ReleaseResources() { base.ReleaseResources(); } 

		/// <summary>
		/// Copies the contents of a specified TElSAMLIDPList object into the current one.
		/// </summary>
		/// <param name="Source">The object whose contents are to be copied</param>
		public override void CopyFrom(KeyListBase Source) { 
			// Only another IdpEntryCollection may be copied into this one; the base then copies
			// the items.
			if (!(Source is IdpEntryCollection))
				ErrorUtils._OIc();
			base.CopyFrom(Source);
		}
	}
}
