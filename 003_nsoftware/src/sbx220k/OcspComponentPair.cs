/*
 * Bundles one bCH and one bCG object, set once in the constructor and held in protected fields.
 */
namespace sbx220k {
    using System.Windows.Forms;
    internal sealed class OcspComponentPair {
        #region Primary

        protected bCH Primary;
        #endregion

        #region Secondary

        protected bCG Secondary;
        #endregion

        #region .ctor
        /// <summary>
        /// Stores both arguments as given, with no null checks, so either field may hold null.
        /// </summary>
        public OcspComponentPair (bCH primary, bCG secondary){
            this.Primary = primary;
            this.Secondary = secondary;
        }
        #endregion
    }
}
