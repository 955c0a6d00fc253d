namespace braranex
{
    #region Imports


    #endregion

    #region OWL

    /// <summary>
    /// This is a factory class for transaction objects.
    /// </summary>
    internal sealed class OWL : Lz
    {
        #region Constructor/Destructor

        /// <summary>
        /// Creates a new <see cref="OWL"/> instance.
        /// </summary>
        internal OWL()
        {
        }

        #endregion

        #region Methods

        public void b()
        {
        }

        /// <summary>
        /// Each call returns a new, empty transaction with no schema attached; the caller must bind
        /// one through Q() or v().
        /// </summary>
        public OWN e()
        {
            return new OWN();
        }

        #endregion
    }

    #endregion
}
