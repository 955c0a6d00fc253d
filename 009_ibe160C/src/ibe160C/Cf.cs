namespace ibe160C {
    // Message-Id maker of the AS1 engine.
    internal static class Cf {
        /// <summary>A part unique to this message: time, engine and a random number.</summary>
        public static string o(object engine) {
            return System.DateTime.UtcNow.Ticks.ToString("x") + "." + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(engine).ToString("x") + "." + new System.Random().Next().ToString("x");
        }

        /// <summary>The Message-Id: the unique part @ the domain of the sender's address (the host name when it has none).</summary>
        public static string K(string unique, string from) {
            int at = (from ?? "").LastIndexOf('@');
            return unique + "@" + (at >= 0 ? from.Substring(at + 1).Trim('>', ' ') : System.Net.Dns.GetHostName());
        }
    }
}
