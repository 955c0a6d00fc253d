namespace FtpClient {
    /// <summary>
    /// Groups two integer constants visible only inside this assembly.
    /// </summary>
    internal class StatusCodes {
        internal const int ValueZero = 0;
        internal const int ValueOne = 1;
    }
}
