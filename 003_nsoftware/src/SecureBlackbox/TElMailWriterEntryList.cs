/*
 * Typed list whose CreateNew and CreateItem make the base list produce TElMailWriterEntryList and
 * TElMailWriterEntry objects.
 */
namespace SecureBlackbox
{
public class TElMailWriterEntryList : TmpSBList, System.Collections.IList
{
	public override TmpSBList CreateNew()
	{
		return new TElMailWriterEntryList();
	}

	public override TmpSBItem CreateItem()
	{
		return new TElMailWriterEntry();
	}

	public TElMailWriterEntryList()
	{
	}

	public override void Dispose()
	{
		base.Dispose();
	}
}  // class TElMailWriterEntryList
} // namespace body
