/*
 * Declares an empty class whose only content is an ai attribute.
 */
namespace velsaNo {
	[ai("ArchiveUserAction")]
	public class Jso {
	}

}
