namespace ibe160C {
    // Clock texts of the logs.
    internal sealed class CA {
        /// <summary>The local time in the .NET format given; "" gives the full date and time.</summary>
        public static string K(string format) {
            return System.DateTime.Now.ToString(string.IsNullOrEmpty(format) ? "yyyy-MM-dd HH:mm:ss" : format);
        }

        /// <summary>The local time in the .NET format given; "" gives the full date and time.</summary>
        public string l(string format) {
            return K(format);
        }

        /// <summary>The milliseconds of the current second, three digits.</summary>
        public string H() {
            return System.DateTime.Now.Millisecond.ToString("000");
        }
    }
}
