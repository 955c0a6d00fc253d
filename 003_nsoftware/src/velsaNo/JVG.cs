/*
 * Declares an empty class JVG, marked only with an ai attribute naming XMLKeyTransportMethod.
 */
namespace velsaNo {
    [ai("XMLKeyTransportMethod")]
    public class JVG {
    }
}
