namespace ibe160C {
    // Byte and string helpers of the engines.
    internal static class Pb {
        /// <summary>Copy of length bytes of data from offset.</summary>
        public static byte[] o(byte[] data, int offset, int length) {
            byte[] copy = new byte[length];
            System.Array.Copy(data, offset, copy, 0, length);
            return copy;
        }

        /// <summary>Hex text of the bytes.</summary>
        public static string DB(byte[] data) {
            return System.BitConverter.ToString(data).Replace("-", "");
        }

        /// <summary>Whether both arrays hold the same bytes.</summary>
        public static bool fx(byte[] a, byte[] b) {
            if (a == null || b == null) return a == b;
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
            return true;
        }
    }
}
