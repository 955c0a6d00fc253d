/*
 * Empty class with a default constructor, marked by aQ("ArchiveEncryptionType").
 */
namespace sbx240K
{
	[aQ("ArchiveEncryptionType")]
	public class ArchiveEncryptionTypeTag
	{
		public ArchiveEncryptionTypeTag()
		{
		}
	}
}
