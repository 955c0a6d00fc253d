using System;

namespace Core
{
    // Written from their callers (ComponentBase's byte-array settings, ValueUtilities' own date helpers): members of the
    // partial ValueUtilities absent from the first commit. Byte arrays are written as hex text; dates as the
    // day-count doubles (days since 1899-12-30) the date helpers' zero date assumes.
    public partial class ValueUtilities
    {
        public static string BytesToString(byte[] data, int start, int length)
        {
            if (data == null || length <= 0) return "";
            return BitConverter.ToString(data, start, length).Replace("-", "");
        }

        public static string BytesToHex(byte[] data, int start, int length)
        {
            return BytesToString(data, start, length);
        }

        /// <summary>Hex text (whitespace ignored) to bytes; raises FormatException on anything else.</summary>
        public static byte[] StringToBytes(string value)
        {
            string s = (value ?? "").Replace(" ", "").Replace("\t", "").Replace("\r", "").Replace("\n", "");
            if (s.Length % 2 != 0) throw new FormatException("Odd number of hex digits");
            byte[] result = new byte[s.Length / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
            return result;
        }

        public static DateTime DoubleToDateTime(double value)
        {
            return DateTime.FromOADate(value);
        }

        public static double DateTimeToDouble(DateTime value)
        {
            return value.ToOADate();
        }
    }
}
