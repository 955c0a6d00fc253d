namespace ibe160C {
    // Big integer (serial numbers) over System.Numerics.BigInteger.
    internal sealed class EA {
        private System.Numerics.BigInteger value;

        /// <summary>From big-endian two's-complement bytes.</summary>
        public EA(byte[] bigEndian) {
            byte[] little = (byte[])bigEndian.Clone();
            System.Array.Reverse(little);
            value = new System.Numerics.BigInteger(little);
        }

        /// <summary>From a sign (1, 0, -1) and big-endian magnitude bytes.</summary>
        public EA(int sign, byte[] magnitude) {
            byte[] little = new byte[magnitude.Length + 1];
            for (int i = 0; i < magnitude.Length; i++) little[i] = magnitude[magnitude.Length - 1 - i];
            value = new System.Numerics.BigInteger(little);
            if (sign < 0) value = -value;
            if (sign == 0) value = System.Numerics.BigInteger.Zero;
        }

        /// <summary>Big-endian two's-complement bytes, shortest form.</summary>
        public byte[] N() {
            byte[] bytes = value.ToByteArray();
            System.Array.Reverse(bytes);
            return bytes;
        }

        /// <summary>The number written in the radix (10 or 16).</summary>
        public string HL(int radix) {
            if (radix != 16) return value.ToString();
            if (value.IsZero) return "0";
            string hex = System.Numerics.BigInteger.Abs(value).ToString("x").TrimStart('0');
            return (value.Sign < 0 ? "-" : "") + hex;
        }

        public override string ToString() {
            return value.ToString();
        }
    }
}
