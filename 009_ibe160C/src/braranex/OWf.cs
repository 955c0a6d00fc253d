namespace braranex
{
    #region Imports


    #endregion

    #region OWf

    /// <summary>
    /// This identifies a query option.
    /// </summary>
    internal sealed class OWf : Lz
    {
        #region Attributes

        /// <summary>
        /// The name of the option.
        /// </summary>
        private string name = "";

        /// <summary>
        /// The option value.
        /// </summary>
        private string value = "";

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Creates a new <see cref="OWf"/> instance.
        /// </summary>
        public OWf()
        {
        }

        /// <summary>
        /// Creates a new <see cref="OWf"/> instance.
        /// </summary>
        /// <param name="optionName">The name of the option.</param>
        /// <param name="optionValue">The option value.</param>
        public OWf(string optionName, string optionValue)
        {
            // Both values are stored as given, so nulls passed here replace the empty-string
            // defaults.
            name = optionName;
            value = optionValue;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the name of the option.
        /// </summary>
        public string P()
        {
            return name;
        }

        /// <summary>
        /// Gets the value of the option.
        /// </summary>
        public string b()
        {
            return value;
        }

        /// <summary>
        /// Sets the name of the option.
        /// </summary>
        /// <param name="optionName">The name of the option.</param>
        public void k(string optionName)
        {
            name = optionName;
        }

        /// <summary>
        /// Sets the value of the option.
        /// </summary>
        /// <param name="optionValue">The value of the option.</param>
        public void P(string optionValue)
        {
            value = optionValue;
        }

        #endregion
    }

    #endregion
}
