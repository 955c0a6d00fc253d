/*
 * Declares an empty class JVb, marked only with an ai attribute naming XAdESCompatibilityErrors.
 */
namespace velsaNo {
    [ai("XAdESCompatibilityErrors")]
    public class JVb {
    }
}
