/*
 * Declares an empty class JVX, marked only with an ai attribute naming XMLDataType.
 */
namespace velsaNo {
    [ai("XMLDataType")]
    public class JVX {
    }
}
