/*
 * QvC holds one signature reference as text fields (target element, URI, digest method, digest
 * value, transform list and transform parameters) plus its own canonicalizer. G with a source
 * resets the canonicalizer and sets it up from the transform list. G with text then receives
 * document text, and on the final call it stores the resulting digest. QHY makes these calls for
 * every reference of a signature.
 */
using System;

namespace ipc220B
{
    internal sealed class QvC : ICloneable
    {
        private jEW element = new jEW();
        private jEW uri = new jEW();
        private jEW digestMethod = new jEW();
        private jEW digestValue = new jEW();
        private jEW transforms = new jEW();
        private bool skip;
        private jEW transformParameters = new jEW();
        private QHi canonicalizer = new QHi();

        /// <summary>
        /// d runs first, so transformParameters stays empty and skip false unless set later, as
        /// Clone does.
        /// </summary>
        public QvC(string xmlElement,
                    string uriValue,
                    string algorithm,
                    string digest,
                    string xform)
        {
            this.d();
            this.element.W(xmlElement);
            uri.W(uriValue);
            this.digestMethod.W(algorithm);
            digestValue.W(digest);
            this.transforms.W(xform);
        }


        public QvC()
        {
            this.d();
        }

        /// <summary>
        /// Defaults: element "/", digest method SHA1 and transform C14N, with URI, digest value and
        /// parameters emptied.
        /// </summary>
        public void d()
        {
            this.element.W("/");
            uri.a();
            this.digestMethod.W("SHA1");
            digestValue.a();
            this.transforms.W("C14N");
            this.transformParameters.a();

            skip = false;
        }

        /// <summary>
        /// The transform text and parameter text are each passed with "," into two lists read at
        /// the same index, so parameter entry i goes with transform entry i.
        /// </summary>
        public void G(QHb source, bool sign, bool includeInnerNamespaces, bool includeAncestorNamespaces)
        {
            jEz transformList = new jEz();
            jEz parsedTransforms = new jEz();

            canonicalizer.nF();
            canonicalizer.Y(source);
            canonicalizer.L(0L);
            canonicalizer.d(c());

            canonicalizer.tP(V(), ",", transformList);
            canonicalizer.th(r(), ",", parsedTransforms);

            bool bNormalizeFound = false;
            bool trueHasEnveloped = false;

            for (int nIndex = 0; nIndex < transformList.f(); nIndex++)
            {
                // ENVELOPED adds no transform step. When signing, it registers Signature with the
                // canonicalizer in the noted mode; when verifying, it only sets the flag.
                if (QUz.V("ENVELOPED", transformList.wh(nIndex)))
                {
                    trueHasEnveloped = true;

                    if (sign)
                    {
                        canonicalizer.I("Signature", 1 /*XPATH_NODE_EXCEPT*/);
                    }
                    continue;
                }

                // Any later transform clears the flag, so it ends true only when ENVELOPED is
                // last: "C14N,ENVELOPED" sets it, while "ENVELOPED,C14N" does not.
                trueHasEnveloped = false;

                bNormalizeFound = true;

                canonicalizer.W(transformList.wh(nIndex), L(),
                    includeInnerNamespaces, includeAncestorNamespaces, parsedTransforms.wh(nIndex));
            }

            if (trueHasEnveloped)
            {
                includeInnerNamespaces = true;
            }

            // A C14N step is always added after the listed ones, with inner namespaces forced on
            // when ENVELOPED came last.
            canonicalizer.W("C14N", "", includeInnerNamespaces, includeAncestorNamespaces, "");


            // When the list held only ENVELOPED entries or nothing, the element is registered with
            // the noted null mode.
            if (!bNormalizeFound)
                canonicalizer.I(L(), 0 /*XPATH_NULL*/);
        }

        public void G(string text, bool final)
        {
            canonicalizer.Q(text, final);
            // The digest is written only on the final call and only when canonicalizer.L() is
            // above 0. Otherwise the earlier value stays, which QHY empties beforehand.
            if (final)
            {
                if (canonicalizer.L() > 0L)
                {
                    M(((QHT)canonicalizer).L());
                }
            }
        }

        public string L()
        {
            return this.element.Q();
        }

        public string x()
        {
            return uri.Q();
        }

        public string c()
        {
            return this.digestMethod.Q();
        }

        public string M()
        {
            return digestValue.Q();
        }

        public string V()
        {
            // this method returns transform text
            return this.transforms.Q();
        }

        public string r()
        {
            return this.transformParameters.Q();
        }

        public bool N()
        {
            return skip;
        }

        public void G(string value)
        {
            this.element.W(value);
        }

        public void O(string value)
        {
            uri.W(value);
        }

        public void p(string value)
        {
            this.digestMethod.W(value);
        }

        public void M(string value)
        {
            digestValue.W(value);
        }

        public void Y(string value)
        {
            // this method sets transform text
            this.transforms.W(value);
        }

        public void I(string value)
        {
            this.transformParameters.W(value);
        }

        #region ICloneable Members

        /// <summary>
        /// Copies every text field, including the parameters. The copy gets a new canonicalizer,
        /// and its skip starts false through d.
        /// </summary>
        public object Clone()
        {
            QvC thisCopyX = new QvC(this.element.Q(), uri.Q(),
                                             this.digestMethod.Q(), digestValue.Q(),
                                            this.transforms.Q());
            thisCopyX.I(r());
            return thisCopyX;
        }

        #endregion
    }
}
