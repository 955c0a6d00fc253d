namespace ibe160C {
    // Byte constants of the MIME code.
    internal static class uO {
        /// <summary>No bytes.</summary>
        public static readonly byte[] r = new byte[0];

        /// <summary>A line end.</summary>
        public static readonly byte[] a = new byte[] { 13, 10 };

        /// <summary>An empty line after a line end: the end of a header block.</summary>
        public static readonly byte[] x = new byte[] { 13, 10, 13, 10 };
    }
}
