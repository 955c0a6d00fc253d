using System;

namespace CadesSigning
{
	/// <summary>
	/// The is a collection of <see cref="AssertionData">SAML Subcode</see> objects.
	/// </summary>
	public class StatementCollection : KeyListBase, System.Collections.IList
	{
		/// <summary>
		/// Lets the base list create an empty list of this same type when it copies.
		/// </summary>
		public override KeyListBase CreateList()
		{
			KeyListBase Result;
			Result = new StatementCollection();
			return Result;
		}

		/// <summary>
		/// Each new item is an AssertionData, which is the type the indexer casts to.
		/// </summary>
		public override SettingsItem CreateItem()
		{
			SettingsItem Result;
			Result = new AssertionData();
			return Result;
		}

		/// <summary>
		/// Returns a <see cref="AssertionData">SAML Subcode</see> object specified by an index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Statements")]
		public AssertionData this[int Index] { get {
			return GetStatement(Index);
		} }
		
		/// <summary>
		/// Returns a <see cref="AssertionData">SAML subcode</see> object specified by an index.
		/// </summary>
		public AssertionData GetStatement(int Index)
		{
			AssertionData Result;
			// The cast throws if the stored item is not an AssertionData.
			Result = (AssertionData)_tXc(Index);
			return Result;
		}


		/// <summary>
		/// This is the default constructor for this class.
		/// </summary>
		public StatementCollection() : base()
		{
		}

		public override void ReleaseResources() { base.ReleaseResources(); } 

		/// <summary>
		/// Copies the contents of a specified TElSAMLSubStatusCodes object into the current one.
		/// </summary>
		/// <param name="Source">The object whose contents are to be copied</param>
		public override void CopyFrom(KeyListBase Source) { 
			// Only another StatementCollection may be copied into this one; the base then copies
			// the items.
			if (!(Source is StatementCollection))
				ErrorUtils._OIc();
			base.CopyFrom(Source);
		}
	}
}
