/*
 * A typed list over KeyListBase whose items are ConditionData objects. CreateList and CreateItem
 * tell the base class which list and item types to build. GetCondition and the get-only indexer
 * cast the base GetItem result to ConditionData. CopyFrom calls RaiseInvalidCast for a source of
 * another list type, then defers to the base copy.
 */
using System.Runtime.CompilerServices;
using System.Collections;


namespace CadesSigning
{
	public  class SamlConditionList : KeyListBase, System.Collections.IList
	{

		public override CadesSigning.KeyListBase CreateList()
		{
			CadesSigning.KeyListBase result = default(CadesSigning.KeyListBase);
			result = new CadesSigning.SamlConditionList();
			return result;
		}
		
		public override CadesSigning.SettingsItem CreateItem()
		{
			CadesSigning.SettingsItem result = default(CadesSigning.SettingsItem);
			result = new CadesSigning.ConditionData();
			return result;
		}
		
		public CadesSigning.ConditionData GetCondition(int index)
		{
			CadesSigning.ConditionData result = default(CadesSigning.ConditionData);
			result = (CadesSigning.ConditionData)(this.GetItem(index));
			return result;
		}
		
		/// <summary>
		/// IndexerName exposes the indexer as "Conditions" to languages that use a named property,
		/// and new hides the base indexer with a typed one.
		/// </summary>
		[IndexerName("Conditions")]
		public new CadesSigning.ConditionData this[int index]
		{
			get
			{
				return this.GetCondition(index);
			}
		}
		
		public SamlConditionList()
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
			if (!(source is CadesSigning.SamlConditionList))
				CadesSigning.ErrorUtils.RaiseInvalidCast();
			base.CopyFrom(source);
		}
	}
}
