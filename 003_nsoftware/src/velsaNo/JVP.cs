/*
 * Declares an empty class JVP, marked only with an ai attribute naming XMLSignatureType.
 */
namespace velsaNo {
    [ai("XMLSignatureType")]
    public class JVP {
    }
}
