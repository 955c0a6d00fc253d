/*
 * Declares an empty class whose only content is an ai attribute.
 */
namespace velsaNo {
	[ai("ArchiveTypeEnum")]
	public class Jsb {
	}

}
