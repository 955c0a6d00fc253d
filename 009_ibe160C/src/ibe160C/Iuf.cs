namespace ibe160C {
    // Attaches the description of an element definition when descriptions are kept.
    internal static class Iuf {
        /// <summary>Sets the description of the element (kind 0: segment element, 1: component).</summary>
        public static void P(int kind, IJO element, string description) {
            if (element != null) element.i(description);
        }
    }
}
