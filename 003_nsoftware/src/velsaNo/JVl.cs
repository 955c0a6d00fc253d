/*
 * Declares an empty class JVl, marked only with an ai attribute naming XMLKeyEncryptionType.
 */
namespace velsaNo {
    [ai("XMLKeyEncryptionType")]
    public class JVl {
    }
}
