/*
 * A typed list over KeyListBase whose items are SamlAttributeData objects. CreateList and
 * CreateItem tell the base class which list and item types to build. GetReference and the get-only
 * indexer cast the base GetItem result to SamlAttributeData. CopyFrom calls RaiseInvalidCast for a
 * source of another list type, then defers to the base copy.
 */
using System.Runtime.CompilerServices;
using System.Collections;


namespace CadesSigning
{
	public  class SamlReferenceList : KeyListBase, System.Collections.IList
	{

		public override CadesSigning.KeyListBase CreateList()
		{
			CadesSigning.KeyListBase result = default(CadesSigning.KeyListBase);
			result = new CadesSigning.SamlReferenceList();
			return result;
		}
		
		public override CadesSigning.SettingsItem CreateItem()
		{
			CadesSigning.SettingsItem result = default(CadesSigning.SettingsItem);
			result = new CadesSigning.SamlAttributeData();
			return result;
		}
		
		public CadesSigning.SamlAttributeData GetReference(int index)
		{
			CadesSigning.SamlAttributeData result = default(CadesSigning.SamlAttributeData);
			result = (CadesSigning.SamlAttributeData)(this.GetItem(index));
			return result;
		}
		
		/// <summary>
		/// IndexerName exposes the indexer as "References", and new hides the base indexer with a
		/// typed, read-only one.
		/// </summary>
		[IndexerName("References")]
		public new CadesSigning.SamlAttributeData this[int index]
		{
			get
			{
				return this.GetReference(index);
			}
		}
		
		public SamlReferenceList()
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
			if (!(source is CadesSigning.SamlReferenceList))
				CadesSigning.ErrorUtils.RaiseInvalidCast();
			base.CopyFrom(source);
		}
	}
}
