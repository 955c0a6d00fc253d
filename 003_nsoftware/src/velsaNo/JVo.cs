/*
 * Declares an empty class JVo, marked only with an ai attribute naming XMLReferenceTargetType.
 */
namespace velsaNo {
    [ai("XMLReferenceTargetType")]
    public class JVo {
    }
}
