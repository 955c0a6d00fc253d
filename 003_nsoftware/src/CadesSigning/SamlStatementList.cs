/*
 * A typed list over KeyListBase whose items are IdpEntryData objects. CreateList and CreateItem
 * tell the base class which list and item types to build. GetStatement and the get-only indexer
 * cast the base GetItem result to IdpEntryData. CopyFrom calls RaiseInvalidCast for a source of
 * another list type, then defers to the base copy.
 */
using System.Runtime.CompilerServices;
using System.Collections;


namespace CadesSigning
{
	public  class SamlStatementList : KeyListBase, System.Collections.IList
	{
			
		public override CadesSigning.KeyListBase CreateList()
		{
			CadesSigning.KeyListBase result = default(CadesSigning.KeyListBase);
			result = new CadesSigning.SamlStatementList();
			return result;
		}
		
		public override CadesSigning.SettingsItem CreateItem()
		{
			CadesSigning.SettingsItem result = default(CadesSigning.SettingsItem);
			result = new CadesSigning.IdpEntryData();
			return result;
		}
		
		public CadesSigning.IdpEntryData GetStatement(int index)
		{
			CadesSigning.IdpEntryData result = default(CadesSigning.IdpEntryData);
			result = (CadesSigning.IdpEntryData)(this.GetItem(index));
			return result;
		}
		
		/// <summary>
		/// IndexerName exposes the indexer as "Statements", and new hides the base indexer with a
		/// typed, read-only one.
		/// </summary>
		[IndexerName("Statements")]
		public new CadesSigning.IdpEntryData this[int index]
		{
			get
			{
				return this.GetStatement(index);
			}
		}
		
		public SamlStatementList()
		{
		}
		
		/// <summary>
		/// Clears an object's data and releases all resources allocated by it.
		/// </summary>
		public override void ReleaseResources()
		{
			base.ReleaseResources();
		}
		
		public override void CopyFrom(CadesSigning.KeyListBase source)
		{
			if (!(source is CadesSigning.SamlStatementList))
				CadesSigning.ErrorUtils.RaiseInvalidCast();
			base.CopyFrom(source);
		}
	}
}
