/*
 * Typed collection of CrlEntryInfo items backing OCSPManager2.Entries. The base collection creates
 * new lists and items through CreateInstance and CreateItem, and GetEntry and the Entry indexer
 * cast stored items back to CrlEntryInfo.
 */
namespace Core
{
[ClassInfoAttribute("CRLEntryInfoList", "CRLEntryInfo")]
public class OcspEntryList : ObjectCollection, System.Collections.IList
{
	public override ObjectCollection CreateInstance()
	{
		ObjectCollection list = new OcspEntryList();
		return list;
	}

	public override CloneableItem CreateItem()
	{
		CloneableItem item = new CrlEntryInfo();
		return item;
	}

	public CrlEntryInfo GetEntry(int index)
	{
		CrlEntryInfo entry = (CrlEntryInfo)GetItem(index);
		return entry;
	}

	public OcspEntryList() : base()
	{
	}

	public override void DisposeManaged()
	{
		base.DisposeManaged();
	}

	/// <summary>
	/// Copying is allowed only from another OcspEntryList; any other collection type throws before
	/// the base copy runs.
	/// </summary>
	public override void CopyFrom(ObjectCollection source)
	{
		if (!(source is OcspEntryList))
		{
			ValueUtilities.ThrowInvalidObjectType();
		}
		base.CopyFrom(source);
	}

	[System.Runtime.CompilerServices.IndexerName("Entry")]
	public CrlEntryInfo this[int index]
	{
		get
		{
			return GetEntry(index);
		}
	}
}
}
