namespace Core {
    /// <summary>
    /// Written from its callers (absent from the first commit): the bypass query several CamelCase components make before
    /// their licence check, the one the others make as FeatureFlags.IsSupported. It never passes.
    /// </summary>
    public static class LicenseChecker {
        public static bool IsSupported() {
            return FeatureFlags.IsSupported();
        }
    }
}
