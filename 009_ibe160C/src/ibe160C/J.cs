namespace ibe160C {
    // Node identifier the components report for Config("NodeID").
    internal sealed class J {
        public static string m() {
            return System.Environment.MachineName;
        }
    }
}
