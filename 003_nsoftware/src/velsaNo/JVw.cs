/*
 * Declares an empty class JVw, marked only with an ai attribute naming XMLSignatureMethodType.
 */
namespace velsaNo {
    [ai("XMLSignatureMethodType")]
    public class JVw {
    }
}
