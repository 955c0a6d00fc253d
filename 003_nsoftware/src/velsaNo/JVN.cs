/*
 * Declares an empty class JVN, marked only with an ai attribute naming XMLCanonicalizationMethod.
 */
namespace velsaNo {
    [ai("XMLCanonicalizationMethod")]
    public class JVN {
    }
}
