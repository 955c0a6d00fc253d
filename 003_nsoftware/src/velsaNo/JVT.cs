/*
 * Declares an empty class JVT, marked only with an ai attribute naming XAdESVersionEnum.
 */
namespace velsaNo {
    [ai("XAdESVersionEnum")]
    public class JVT {
    }
}
