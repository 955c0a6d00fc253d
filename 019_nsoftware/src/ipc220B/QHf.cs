/*
 * Gathers the text of every Signature element in the XML digital signature namespace during a
 * document pass. B resets state, runs the pass and copies the collected strings into the caller's
 * list. Capture starts at a type 1 node matching Signature, whose start tag is rebuilt from
 * navigator data rather than copied. Each later node's text is then appended until a type 2 node
 * matching Signature, whose text completes and stores the capture.
 */
namespace ipc220B
{        
    /// <summary>
    /// Collects the signature elements of an XML document.
    /// </summary>
    internal sealed class QHf : QHj
    {
        private bool inSignature;          // if currently processing a Signature
        private jEz signatureElements;     // collection for storing signature elements.
        private jEW elementBuffer;         // buffer for normalized signature element

        #region Constructors

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public QHf() : base(null, new object())
        {
            this.signatureElements = new jEz();
            elementBuffer = new jEW();
        }

        #endregion
      
        #region Public methods
        /// <summary>
        /// Find signature elements.
        /// </summary>
        /// <param name="sigArray"></param>
        public void B(jEz sigArray)
        {
            ((QUz)this).I("Finding all signature elements.");
            // Buffer, result list and flag are all reset, so a second call carries nothing over
            // from an earlier pass.
            elementBuffer.a();
            signatureElements.L();

            inSignature = false;

            // The caller's list is emptied before the pass, so on return it holds only this
            // document's results, in the order they were closed.
            sigArray.L();
            this.QL(0, 0);
            W();
            this.QL(100, 0);

            ((QUz)this).I(QN("{0} signature elements found.", signatureElements.f()));

            for (int nIndex = 0; nIndex < signatureElements.f(); nIndex++)
            {
                sigArray.wl(signatureElements.wh(nIndex));
                ((QUz)this).W(QN("Signarue {0}:", nIndex));
                ((QUz)this).W(signatureElements.wh(nIndex));
            }
            ((QUz)this).I("Finished finding signature elements.");
        }
        #endregion

        #region Event handler overrides

        protected internal override void Fw(int nNodeType, string strText, string strElement, string xmlns, string strAttrList)
        {
            int wide = jAU.vA(strText).Length;
            Qm(wide, 0);

            // The closing test comes before the inSignature test, so the first closing Signature
            // node always ends the capture, even if a nested Signature start appeared inside it.
            if ((nNodeType == 2) &&
                            W(xmlns, "Signature", "http://www.w3.org/2000/09/xmldsig#"))
            {
                inSignature = false;
                elementBuffer.Q(strText);
                signatureElements.wl(elementBuffer.Q());
                elementBuffer.a();
            }
            else if (inSignature)
            {
                // Inside a Signature, node text is kept verbatim; a nested type 1 Signature node
                // also lands here and is not rebuilt.
                elementBuffer.Q(strText);
            }
            else if (nNodeType == 1)
            {
                if (W(xmlns, "Signature", "http://www.w3.org/2000/09/xmldsig#"))
                {
                    inSignature = true;
                    jEW buf = new jEW();
                    ((QUz)this).W("Found Signature element, starting to normalize");
                    // The start tag is replaced by one rebuilt from navigator data, so the stored
                    // text carries the attributes and namespace declarations gathered by
                    // AppendStartTag.
                    AppendStartTag(xmlns, buf);
                    elementBuffer.Q(buf.Q());
                    ((QUz)this).W("Normalize succeeded.");
                    ((QUz)this).e(QQ("Signature value with ancestor namespace: {0}", buf.Q()));
                }
            }
        }

        /// <summary>
        /// Builds "&lt;" + ns + attributes + "&gt;" from three name lists, each paired index by
        /// index with a value list. Any lookup that fails stores "", so each value list always
        /// matches its name list in length. The output order is the nav.T names, then the M names,
        /// then the nav.Q names.
        /// </summary>
        private void AppendStartTag(string ns, jEW outBuf)
        {
            jEz prefixes = new jEz();
            jEz prefixToNsMap = new jEz();
            jEz attrNames = new jEz();
            jEz nsToPrefixMap = new jEz();
            jEz attrValues = new jEz();
            jEz storage = new jEz();

            QUo nav = x();
            nav.Q(prefixes);
            nav.T(attrNames);
            M(attrValues);

            for (int i = 0; i < attrValues.f(); i++)
            {
                storage.wl(Q(attrValues.wh(i), false));
            }

            jEW tmpAttrValue = new jEW();
            for (int nIndex = 0; nIndex < prefixes.f(); nIndex++)
            {
                tmpAttrValue.a();
                if(nav.N(prefixes.wh(nIndex), tmpAttrValue))
                {
                    prefixToNsMap.wl(tmpAttrValue.Q());
                }
                else
                {
                    prefixToNsMap.wl("");
                }
            }

            for (int nIndex = 0; nIndex < attrNames.f(); nIndex++)
            {
                tmpAttrValue.a();
                if (nav.L(attrNames.wh(nIndex), tmpAttrValue))
                {
                    nsToPrefixMap.wl(tmpAttrValue.Q());
                }
                else 
                {
                    nsToPrefixMap.wl("");
                }
            }

            outBuf.Q("<");
            outBuf.Q(ns);

            WriteAttributes(attrNames, nsToPrefixMap, outBuf);
            WriteAttributes(attrValues, storage, outBuf);
            WriteAttributes(prefixes, prefixToNsMap, outBuf);

            outBuf.Q(">");
        }

        /// <summary>
        /// Writes each pair as a space then name="value", skipping names that QUz.V matches to "".
        /// For example, names [a, "", b] with values [1, x, 2] give  a="1" b="2".
        /// </summary>
        private void WriteAttributes(jEz names, jEz values, jEW buf)
        {
            for (int nIndex = 0; nIndex < names.f(); nIndex++)
            {
                if (QUz.V(names.wh(nIndex),""))
                {
                    continue;
                }
                buf.Q(" ");
                buf.Q(names.wh(nIndex));
                buf.Q("=\"");
                buf.Q(values.wh(nIndex));
                buf.Q("\"");
            }
        }

        #endregion
    }
}
