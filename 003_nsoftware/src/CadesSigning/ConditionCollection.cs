using System;

namespace CadesSigning
{
	/// <summary>
	/// This is a collection of <see cref="ConditionItem">TElSAMLSession</see> objects.
	/// </summary>
	public class ConditionCollection : KeyListBase, System.Collections.IList
	{
		/// <summary>
		/// Lets the base list create an empty list of this same type when it copies.
		/// </summary>
		public override KeyListBase CreateList()
		{
			KeyListBase Result;
			Result = new ConditionCollection();
			return Result;
		}

		/// <summary>
		/// Each new item is a ConditionItem, which is the type the indexer casts to.
		/// </summary>
		public override SettingsItem CreateItem()
		{
			SettingsItem Result;
			Result = new ConditionItem();
			return Result;
		}

		/// <summary>
		/// Returns a <see cref="ConditionItem">SAML Session</see> object specified by an index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Conditions")]
		public ConditionItem this[int Index] { get {
			return GetCondition(Index);
		} }
		
		/// <summary>
		/// Returns a <see cref="ConditionItem">SAML Session</see> object specified by an index.
		/// </summary>
		public ConditionItem GetCondition(int Index)
		{
			ConditionItem Result;
			// The cast throws if the stored item is not a ConditionItem.
			Result = (ConditionItem)_tXc(Index);
			return Result;
		}


		/// <summary>
		/// This is the default constructor for this class.
		/// </summary>
		public ConditionCollection() : base()
		{
		}

		public override void ReleaseResources() { base.ReleaseResources(); } 

		/// <summary>
		/// Copies the contents of a specified TElSAMLSessions object into the current one.
		/// </summary>
		/// <param name="Source">The object whose contents are to be copied</param>
		public override void CopyFrom(KeyListBase Source) { 
			// Only another ConditionCollection may be copied into this one; the base then copies
			// the items.
			if (!(Source is ConditionCollection))
				ErrorUtils._OIc();
			base.CopyFrom(Source);
		}
	}
}
