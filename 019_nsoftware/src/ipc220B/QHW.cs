/*
 * Writes a finished XML signature into a document while the document's nodes pass through Fw. E
 * stores the signer, key info, signature data and options, then runs the pass. The first node of
 * type 2 that matches the XPath triggers AppendSignatureElement, which computes the signature
 * value. For an empty or "/" XPath, the trigger is instead the first such node for which L()
 * returns 1. The Signature XML is then sent through Eb before or after that node. Eb and DX both
 * forward to the QHC given to E, so that component receives the output, and E throws if no node
 * matched.
 */
namespace ipc220B
{        
    /// <summary>
    /// Appends the Signature element to an XML document.
    /// </summary>
    internal sealed class QHW : QHj
    {
        /// <summary>
        /// Receives all output, because Eb and DX forward to it, so E must assign it before any
        /// node is handled.
        /// </summary>
        private QHC signer;
        private QHR signature;
        private jEW xpath = new jEW();
        private jGH keyInfo;
        /// <summary>
        /// Loaded in E from the caller's jEY and handed on to QHo.E when the signature value is
        /// computed.
        /// </summary>
        private jEY rawKey = new jEY();

        /// <summary>
        /// Set only by Fw when the insertion point is reached. Once true, a later matching node
        /// cannot insert a second Signature. E fails with code 608 while it is still false.
        /// </summary>
        private bool appended = false;
        private int position = 0; // 0, append to root; 1, append to the position of XPath
        private bool includeInnerNamespaces = false;
        private bool includeAncestorNamespaces = true;

        #region Constructors

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public QHW() : base(null, new object())
        {
            appended = false;
            includeInnerNamespaces = false;
            includeAncestorNamespaces = true;
            rawKey.a();
            position = 0;
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Builds the signature value and appends the Signature element at the given XPath.
        /// </summary>
        public void E(QHC component, string signatureXPath, int appendPosition, bool innerNamespaces, bool ancestorNamespaces, QHR signatureData, jGH KeyInfoElement, jEY RawSigKey)
        {
            signer = component;
            keyInfo = KeyInfoElement;
            signature = signatureData;
            appended = false;
            position = appendPosition;
            includeInnerNamespaces = innerNamespaces;
            includeAncestorNamespaces = ancestorNamespaces;
            rawKey.to(RawSigKey.p(), RawSigKey.U());

            G(signatureXPath);
            O(2);
            xpath.W(signatureXPath);

            ((QUz)this).I("Starting to append Signature XML element.");
            ((QUz)this).W(QQ("XPath: {0}", signatureXPath));
            this.QL(0, 0);
            W();
            this.QL(100, 0);
            ((QUz)this).I("Append of Signature XML element done.");

            // Only Fw sets appended, so reaching here with it false means no node met the
            // insertion test during the pass above.
            if (!appended)
            {
                throw new jAv(608, "Invalid SignatureXPath value.");
            }
        }
        #endregion

        #region Event responders
        protected internal override void Fw(int nNodeType, string strText, string strElement, string xmlns, string strAttrList)
        {
            int nSizeText = jAU.vA(strText).Length;
            Qm(nSizeText, 0);

            if (!appended)
            {
                // An empty XPath and "/" are treated alike: they use the L() == 1 test instead of
                // a navigator match.
                if (xpath.N() == 0 || xpath.U("/"))
                {
                    // empty xpath, append to the root
                    if (nNodeType == 2 && L() == 1)
                    {
                        appended = true;
                        ((QUz)this).W("XPath found, appending signature element.");
                        AppendSignatureElement();
                        ((QUz)this).W(QQ("Signature element: {0}", signature.H.Q()));
                        // In this case the Signature is always written before the matching node,
                        // which the base.Fw call at the end forwards afterwards.
                        Eb(0, signature.H.Q());
                    }
                }
                else if (nNodeType == 2)
                {
                    QUo nav = x();
                    if (nav.p())
                    {
                        appended = true;
                        ((QUz)this).W("XPath found, appending signature element.");
                        AppendSignatureElement();
                        ((QUz)this).W(QQ("Signature element: {0}", signature.H.Q()));

                        // The position comes from QHz's SignatureRelationship: 0 writes the
                        // Signature before the matched node is forwarded, and 1 writes it after.
                        if (position == 0)
                        {
                            Eb(0, signature.H.Q());
                            base.Fw(nNodeType, strText, strElement, xmlns, strAttrList);
                        }
                        else if (position == 1)
                        {
                            base.Fw(nNodeType, strText, strElement, xmlns, strAttrList);
                            Eb(0, signature.H.Q());
                        }
                        // Returns here so the node is not forwarded a second time by the base.Fw
                        // call below.
                        return;
                    }
                }
            }

            base.Fw(nNodeType, strText, strElement, xmlns, strAttrList);
        }

        /// <summary>
        /// Computes the signature value for the current Signature XML and stores it in
        /// signature.myv. When namespaces are in scope, the XML is wrapped in a doc element that
        /// redeclares each one with its value from Q(name, true). For example, a single entry
        /// xmlns:a yields &lt;doc xmlns:a="v" &gt; around the Signature, so prefixes used inside
        /// stay declared when QHo.E reads it.
        /// </summary>
        private void AppendSignatureElement()
        {
            jEz namespaces = new jEz();
            jEW sb = new jEW();
            QUo nav = x();

            this.QL(40, 0);
            // Collect namespaces defined in the ancestor.
            M(namespaces);
            // M and nav.T both add into the same list, so the wrapper carries names from both
            // sources.
            nav.T(namespaces);

            if (namespaces.f() > 0)
            {
                sb.Q("<doc ");
                for (int nIndex = 0; nIndex < namespaces.f(); nIndex++)
                {
                    string attrName = namespaces.wh(nIndex);
                    string attrValue = Q(attrName, true);

                    sb.Q(ty("{0}=\"{1}\" ", attrName, attrValue));
                }
                sb.Q(">");

                sb.Q(signature.H.Q());
                sb.Q("</doc>");
            }
            else
            {
                sb.Q(signature.H.Q());
            }

            jEW out0 = new jEW();

            QHo c = new QHo();

            QHb parent = ((QUz)this).Q();

            // The parent's Dk() value is saved, qg(false) applies only while QHo.E runs, and the
            // saved value is put back afterwards; a null parent skips both steps.
            bool parentPreserveWsOld = false;

            if (null != parent)
            {
                parentPreserveWsOld = parent.Dk();

                parent.qg(false);
            }
    
            c.Y(parent);
            c.E(sb.Q(), signature.X.Q(), includeInnerNamespaces, includeAncestorNamespaces, signature.l.Q(), keyInfo, rawKey, out0);
            // The value written into out0 becomes the signature value, and signature.I() then runs
            // with it in place.
            signature.myv.W(out0.Q());

            signature.I();
            this.QL(80, 0);

            if(parent != null)
            {
                parent.qg(parentPreserveWsOld);
            }
        }

        /// <summary>
        /// Finishes the base first and then the signer, so the signer's DX comes after everything
        /// written through Eb.
        /// </summary>
        protected internal override void DX()
        {
            base.DX();    
            signer.DX();
        }

        protected internal override void Eb(int nIndex, string strText)
        {
            signer.Eb(nIndex, strText);
        }
        #endregion
    }
}
