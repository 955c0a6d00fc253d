namespace melnoLor {
    using melnoLor;

    /// <summary>
    ///  An entry holding a name, a byte value and a flag.
    /// </summary>
    internal sealed class ListEntry : RoY
    {
        /// <summary>
        /// Empty defaults mean an entry made with the parameterless constructor returns a non-null
        /// name and value.
        /// </summary>
        private string name = "";
        private byte[] value = new byte[0];
        private bool flag = false;

        /// <summary>
        ///  Creates a new ListEntry.
        /// </summary>
        public ListEntry() { }

        /// <summary>
        ///  Creates a new ListEntry with the given values.
        /// </summary>
        public ListEntry(string name, byte[] value, bool flag)
        {
        this.name = name;
        // The array is stored as passed, not through Roz.k as in SetValue.
        this.value = value;
        this.flag = flag;
        }

        #pragma warning disable 1591
        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// This returns the stored array itself, so caller changes show here and in any shallow
        /// copy made by Clone.
        /// </summary>
        public byte[] GetValue()
        {
            return value;
        }

        public bool GetFlag()
        {
            return flag;
        }
        #pragma warning restore 1591

        #pragma warning disable 1591

        public void SetValue(byte[] newValue)
        {
        value = Roz.k(newValue);
        }

        public void SetFlag(bool newFlag)
        {
        flag = newFlag;
        }

        public void SetName(string newName)
        {
        name = newName;
        }

        #pragma warning restore 1591

        #region Runtime Methods

        /// <summary>
        ///  Clones this ListEntry.
        /// </summary>
        public override object Clone() { return MemberwiseClone(); }



        #endregion
    }
}
