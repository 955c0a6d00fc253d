/*
 * Empty class with a default constructor, marked by aQ("ArchiveActionType").
 */
namespace sbx240K
{
	[aQ("ArchiveActionType")]
	public class ArchiveActionTypeTag
	{
		public ArchiveActionTypeTag()
		{
		}
	}
}
