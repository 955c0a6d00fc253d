/*
 * Builds a list of JVa namespace entries on the ac base. xy creates a new JVz and xg a new JVa, f
 * casts item c(index) to JVa, and Ep copies only from another JVz.
 */
namespace velsaNo {
    using System.Collections;
    using System.Runtime.CompilerServices;

    /// <summary>A list of XML namespaces.</summary>
    [ad("XMLNamespaceList", "XMLNamespace")]
    public class JVz : ac, IList {
        #region Methods
        public override ac xy() => new JVz();

        public override aw xg() => new JVa();

        public JVa f(int index) {
            return (JVa)c(index);
        }
        #endregion
        #region Constructors

        public JVz() {
        }
        #endregion
        #region Destructors

        public override void xC() => base.xC();
        #endregion

        #region Other Methods

        public override void Ep(ac source) {
            // A source of any other ac type goes to aT.c before the base copy.
            if (!(source is JVz)) aT.c();
            base.Ep(source);
        }
        #endregion
    }
}
