/*
 * Typed list whose CreateNew and CreateItem make the base list produce TElMailSecuritySettingsList
 * and TElMailSecuritySettings objects.
 */
namespace SecureBlackbox
{
public class TElMailSecuritySettingsList : TmpSBList, System.Collections.IList
{
	public override TmpSBList CreateNew()
	{
		return new TElMailSecuritySettingsList();
	}

	public override TmpSBItem CreateItem()
	{
		return new TElMailSecuritySettings();
	}

	public TElMailSecuritySettingsList()
	{
	}

	public override void Dispose()
	{
		base.Dispose();
	}
}  // class TElMailSecuritySettingsList
} // namespace body
