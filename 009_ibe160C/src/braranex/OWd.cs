namespace braranex
{
    #region Imports


    #endregion

    #region OWd

    /// <summary>
    /// Defines a class of resources.
    /// </summary>
    internal sealed class OWd : ORb
    {
        #region Constructor/Destructor

        /// <summary>
        /// Creates a new <see cref="OWd"/> instance.
        /// </summary>
        public OWd() : base("", "X12", "edi.dat")
        {
        }
        /// <summary>
        /// Every constructor passes the same "edi.dat" file name to the base; only the data source
        /// and version vary.
        /// </summary>
        public OWd(byte[] data, string version) : base(data, version, "edi.dat")
        {
        }
        public OWd(string source, string version) : base(source, version, "edi.dat")
        {
        }

        #endregion
    }

    #endregion
}
