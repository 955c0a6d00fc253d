/*
 * Static feature queries that all return false; IsDefault returns default(bool), which is false,
 * and SetFlag does nothing.
 */
namespace Core {
    public class FeatureFlags {
        public static bool IsSupported() {
            bool result = false;
            return result;
        }
        
        public static bool IsAvailable() {
            bool result = false;
            return result;
        }
        
        public static bool IsDefault() {
            bool result = default;
            return result;
        }
        
        public static bool IsLegacy() {
            bool result = false;
            return result;
        }
        
        public static void SetFlag(bool value) {
        }
    }
}
