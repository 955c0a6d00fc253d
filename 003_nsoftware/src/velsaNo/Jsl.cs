/*
 * Declares an empty class whose only content is an ai attribute.
 */
namespace velsaNo {
	[ai("ArchiveActionType")]
	public class Jsl {
	}

}
