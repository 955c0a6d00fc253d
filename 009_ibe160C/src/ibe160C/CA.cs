namespace ibe160C {
    // Clock texts of the logs, and a point in time (the current one unless given) in the forms
    // OFTP dates take.
    internal sealed class CA {
        private System.DateTime time;

        public CA() : this(System.DateTime.Now) {
        }

        public CA(System.DateTime time) {
            this.time = time;
        }

        /// <summary>The local time in the .NET format given; "" gives the full date and time.</summary>
        public static string K(string format) {
            return System.DateTime.Now.ToString(string.IsNullOrEmpty(format) ? "yyyy-MM-dd HH:mm:ss" : format);
        }

        /// <summary>A time from its compact form yyyyMMddHHmmss with up to four digits of the second's fraction (UTC when utc is set, else local).</summary>
        public static System.DateTime L(string text, bool utc) {
            string digits = (text ?? "").Trim();
            System.DateTime value = System.DateTime.ParseExact(digits.Substring(0, 14), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
            if (digits.Length > 14) value = value.AddTicks(long.Parse(digits.Substring(14).PadRight(7, '0').Substring(0, 7)));
            return System.DateTime.SpecifyKind(value, utc ? System.DateTimeKind.Utc : System.DateTimeKind.Local);
        }

        /// <summary>The time in the .NET format given; "" gives the compact form yyyyMMddHHmmssffff.</summary>
        public string l(string format) {
            return time.ToString(string.IsNullOrEmpty(format) ? "yyyyMMddHHmmssffff" : format, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The milliseconds of the current second, three digits.</summary>
        public string H() {
            return System.DateTime.Now.Millisecond.ToString("000");
        }
    }
}
