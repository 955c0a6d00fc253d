namespace App.OfficeEncryption
{
    /// <summary>
    /// Handlers that catch Core.SecureBlackboxErrorBase also catch this error, since it derives from it.
    /// </summary>
    public class RuntimeError : Core.SecureBlackboxErrorBase
    {
        /// <summary>
        /// Every constructor passes its arguments unchanged to the base.
        /// </summary>
        public RuntimeError(System.Exception innerException, int errorCode, string message) : base(innerException, errorCode, message)
        {
        }

        public RuntimeError(int errorCode, string message) : base(errorCode, message)
        {
        }

        public RuntimeError(string message) : base(message)
        {
        }

        public RuntimeError(System.Exception innerException, string message) : base(innerException, message)
        {
        }

        public RuntimeError(System.Exception innerException) : base(innerException)
        {
        }
    }
}
