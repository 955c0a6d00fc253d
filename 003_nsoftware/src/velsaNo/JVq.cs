/*
 * Declares an empty class JVq, marked only with an ai attribute naming XAdESUpgradeKinds.
 */
namespace velsaNo {
    [ai("XAdESUpgradeKinds")]
    public class JVq {
    }
}
