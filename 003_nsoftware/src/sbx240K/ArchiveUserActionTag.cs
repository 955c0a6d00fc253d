/*
 * Empty class with a default constructor, marked by aQ("ArchiveUserAction").
 */
namespace sbx240K
{
	[aQ("ArchiveUserAction")]
	public class ArchiveUserActionTag
	{
		public ArchiveUserActionTag()
		{
		}
	}
}
