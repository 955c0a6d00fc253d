/*
 * Declares an empty class JVc, marked only with an ai attribute naming XMLTextType.
 */
namespace velsaNo {
    [ai("XMLTextType")]
    public class JVc {
    }
}
