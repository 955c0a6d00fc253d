/*
 * Declares an empty class JVY, marked only with an ai attribute naming XMLEncryptedDataType.
 */
namespace velsaNo {
    [ai("XMLEncryptedDataType")]
    public class JVY {
    }
}
