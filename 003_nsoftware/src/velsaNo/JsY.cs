/*
 * Declares an empty class whose only content is an ai attribute.
 */
namespace velsaNo {
	[ai("FileDataSource")]
	public class JsY {
	}

}
