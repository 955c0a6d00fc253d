/*
 * Holds a namespace prefix in S and a URI in V, each with a getter and a setter. ES copies from
 * another instance by reading through I() and Y(), which forward to L and q, and writing through
 * I(string) and K. xV gives the aw base a blank instance.
 */
namespace velsaNo {
    /// <summary>An XML namespace prefix and URI pair.</summary>
    [aJ("XMLNamespace", 1799, "")]
    public class JVa : aw {
        #region Fields
        /// <summary>The namespace prefix.</summary>
        public string S;
        /// <summary>The namespace URI.</summary>
        public string V;
        #endregion

        #region Methods
        public override aw xV() => new JVa();

        public override void ES(aw Src) {
            // A source of any type other than JVa goes to aT.c before the casts below.
            if (!(Src is JVa)) aT.c();
            I((Src as JVa).I());
            K((Src as JVa).Y());
        }
        #endregion

        #region Properties

        public string L() => S;
        public void I(string value) => S = value;

        public string q() => V;
        public void K(string value) => V = value;
        #endregion

        #region Constructors

        /// <summary>
        /// Both fields start as empty strings, not null, so the getters of a fresh instance return
        /// "".
        /// </summary>
        public JVa() {
            S = "";
            V = "";
        }

        public JVa(string XMLNamespacePrefix, string XMLNamespaceURI) {
            S = XMLNamespacePrefix;
            V = XMLNamespaceURI;
        }
        #endregion
        #region Indexers

        [System.Runtime.CompilerServices.SpecialName]
        public string I() {
            return L();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string Y() {
            return q();
        }
        #endregion
    }
}
