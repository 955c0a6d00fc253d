/// <summary>
/// Hashes a string's UTF-16 chars with 32-bit FNV-1a, XOR then multiply, wrapping on overflow; a
/// null string hashes to 0.
/// </summary>
internal sealed class FnvHasher {
    static internal uint ComputeHash(string s) {
        unchecked {
            uint hash = 0;
            if (s != null) {
                hash = 2166136261U; // 32 bit offset_basis
                for (int i = 0; i < s.Length; i++) {
                    hash = unchecked((s[i] ^ hash) * 16777619U);
                }
            }
            return hash;
        }
    }
}
