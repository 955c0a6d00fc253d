/*
 * Empty class with a default constructor, marked by aQ("ArchiveTypeEnum").
 */
namespace sbx240K
{
	[aQ("ArchiveTypeEnum")]
	public class ArchiveTypeTag
	{
		public ArchiveTypeTag()
		{
		}
	}
}
