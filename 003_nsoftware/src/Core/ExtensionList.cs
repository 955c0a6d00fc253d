/*
 * Collection whose CreateInstance and CreateItem overrides give the base ObjectCollection new
 * ExtensionList and ServerConfigurator objects. CopyFrom rejects any source that is not an
 * ExtensionList through ValueUtilities.ThrowInvalidObjectType before the base copy runs.
 */
using System.Collections;
namespace Core {

#pragma warning disable 1591

public class ExtensionList : ObjectCollection, IList
{
	public override ObjectCollection CreateInstance()
	{
		ObjectCollection result;
		result = new ExtensionList();
		return result;
	} // CreateInstance

	public override CloneableItem CreateItem()
	{
		CloneableItem result;
		result = new ServerConfigurator();
		return result;
	} // CreateItem

	public ExtensionList()
	{
	} // ExtensionList

	public override void DisposeManaged()
	{
		base.DisposeManaged();
	} // DisposeManaged

	public override void CopyFrom(ObjectCollection source)
	{
		if (!(source is ExtensionList))
		{
			ValueUtilities.ThrowInvalidObjectType();
		}
		base.CopyFrom(source);
	} // CopyFrom


} // ExtensionList


#pragma warning restore 1591

} // namespace Core
