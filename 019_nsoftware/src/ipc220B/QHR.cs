using System;

namespace ipc220B {
    internal sealed class QHR : QUz {
        /// <summary>
        /// Scratch buffer shared by GetLocalName and BuildIndexedPath. Each call overwrites it, so
        /// its contents are valid only until the next call.
        /// </summary>
        jEW buffer = new jEW();
        public jEW myu = new jEW();
        public jEW X = new jEW();
        public jEW l = new jEW();
        public jEW myv = new jEW();
        public jEW H = new jEW();
        public bool A;
        public QkY myw = new QkY();
        public QHH u = new QHH();
        public jEW a = new jEW();

        public QHR() {
            nF();
        }

        public override void nF() {
            qk(false);
        }

        /// <summary>
        /// Restores the defaults C14N and RSA-SHA1 and clears the id, the value, the XML, the
        /// references and the prefix list. u keeps its state only when keepKeyInfo is true.
        /// </summary>
        public void qk(bool keepKeyInfo) {
            myu.a();
            X.W("C14N");
            l.W("RSA-SHA1");
            myv.a();
            H.a();
            myw.Clear();
            a.a();
            if (!keepKeyInfo) {
                u.nF();
            }
            A = false;
        }

        /// <summary>
        /// Order matters here: references are read before the method values are run through B and
        /// L, and the summary is written before the key info is parsed. The last argument passed to
        /// u.B is false only for HMAC-SHA1.
        /// </summary>
        public void L(QHU resolver, jGH cert) {
            jfD parser = new jfD(null, new object());
            W("Parsing signature element:");
            W(H.Q());
            parser.OO(true);
            parser.bo(H.Q());
            s(parser, "/Signature", "id", myu);
            s(parser, "/Signature/SignedInfo/CanonicalizationMethod", "Algorithm", X);
            s(parser, "/Signature/SignedInfo/CanonicalizationMethod/InclusiveNamespaces", "PrefixList", a);
            s(parser, "/Signature/SignedInfo/SignatureMethod", "Algorithm", l);
            tJ(parser, "/Signature/SignatureValue", myv);
            ParseReferences(parser);
            B(X.Q(), X);
            L(l.Q(), l);
            W("Finished parsing signature element:");
            W(Qo("SignatureId            =", myu.Q()));
            W(Qo("CanonicalizationMethod =", X.Q()));
            W(Qo("SignatureMethod        =", l.Q()));
            W(Qo("SignatureValue         =", myv.Q()));
            Q();
            u.B(resolver, parser, H.Q(), "/Signature", cert, !QUz.V(l.Q(), "HMAC-SHA1"));
        }

        /// <summary>
        /// Rebuilds the signature XML into H. Each reference's transforms are converted by U in
        /// place and its digest method by j. Its URI gets a leading # unless its N() is true, and
        /// an empty URI gives URI="".
        /// </summary>
        public void I() {
            jEW xml = new jEW();
            jEW idAttribute = new jEW();
            jEW canonicalizationUri = new jEW();
            jEW signatureMethodUri = new jEW();
            jEW keyInfo = new jEW();
            if (myu.N() > 0) {
                idAttribute.W(QQ("Id=\"{0}\"", myu.Q()));
            }
            H(X.Q(), canonicalizationUri);
            K(l.Q(), signatureMethodUri);
            u.T(keyInfo, (myv.N() > 0));
            xml.Q(ty("<ds:Signature {0}xmlns:ds=\"{1}\">", idAttribute.Q(), "http://www.w3.org/2000/09/xmldsig#"));
            xml.Q("<ds:SignedInfo>");
            xml.Q(QQ("<ds:CanonicalizationMethod Algorithm=\"{0}\"></ds:CanonicalizationMethod>", canonicalizationUri.Q()));
            xml.Q(QQ("<ds:SignatureMethod Algorithm=\"{0}\"></ds:SignatureMethod>", signatureMethodUri.Q()));
            for (int i = 0; i < myw.Count; i++) {
                QvC reference = (QvC)myw[i];
                jEz transforms = new jEz();
                jEz prefixLists = new jEz();
                jEW digestUri = new jEW();
                tP(reference.V(), ",", transforms);
                th(reference.r(), ",", prefixLists);
                int t = 0;
                while (t < transforms.f()) {
                    jEW transformUri = new jEW();
                    U(transforms.wh(t), transformUri);
                    transforms.tm(t, transformUri.Q());
                    t++;
                }
                j(reference.c(), digestUri);
                if (K(reference.x()) > 0) {
                    if (reference.N()) {
                        xml.Q(QQ("<ds:Reference URI=\"{0}\">", reference.x()));
                    } else {
                        xml.Q(QQ("<ds:Reference URI=\"#{0}\">", reference.x()));
                    }
                } else {
                    xml.Q("<ds:Reference URI=\"\">");
                }
                xml.Q("<ds:Transforms>");
                // Enveloped-signature is written once here when A is false and then skipped in the
                // loop below, so a listed copy never appears twice.
                if (!A) {
                    xml.Q(QQ("<ds:Transform Algorithm=\"{0}\"></ds:Transform>", "http://www.w3.org/2000/09/xmldsig#enveloped-signature"));
                }
                for (int j = 0; j < transforms.f(); j++) {
                    if (QUz.V(transforms.wh(j), "http://www.w3.org/2000/09/xmldsig#enveloped-signature")) {
                        continue;
                    }
                    xml.Q(QQ("<ds:Transform Algorithm=\"{0}\">", transforms.wh(j)));
                    // Prefix lists are paired with transforms by position only when both lists
                    // have the same count; ParseReferences stores one entry per transform,
                    // possibly empty, to keep that pairing. An entry that is empty after Y() adds
                    // no InclusiveNamespaces child.
                    if (transforms.f() == prefixLists.f()) {
                        jEW prefixList = new jEW();
                        prefixList.W(prefixLists.wh(j));
                        prefixList.Y();
                        if (prefixList.N() > 0) {
                            xml.Q(QQ("<ec:InclusiveNamespaces xmlns:ec=\"http://www.w3.org/2001/10/xml-exc-c14n#\" PrefixList=\"{0}\"/>", prefixLists.wh(j)));
                        }
                    }
                    xml.Q("</ds:Transform>");
                }
                xml.Q("</ds:Transforms>");
                xml.Q(QQ("<ds:DigestMethod Algorithm=\"{0}\"></ds:DigestMethod>", digestUri.Q()));
                xml.Q(QQ("<ds:DigestValue>{0}</ds:DigestValue>", reference.M()));
                xml.Q("</ds:Reference>");
            }
            xml.Q("</ds:SignedInfo>");
            xml.Q(QQ("<ds:SignatureValue>{0}</ds:SignatureValue>", myv.Q()));
            xml.Q(keyInfo.Q());
            xml.Q("</ds:Signature>");
            H.W(xml.Q());
            // With A set, the two B calls receive the ds namespace declaration and the ds prefix,
            // each paired with its unprefixed form.
            if (A) {
                H.B("xmlns:ds", "xmlns");
                H.B("ds:", "");
            }
        }

        /// <summary>
        /// Writes the reference count and then each reference's fields; L calls it after parsing.
        /// </summary>
        public void Q() {
            W(QN("{0} references in the signature:", myw.Count));
            for (int i = 0; i < myw.Count; i++) {
                QvC reference = (QvC)myw[i];
                W(QN("Reference {0}:", i));
                W(Qo("XMLElement      =", reference.L()));
                W(Qo("URI             =", reference.x()));
                W(Qo("DigestAlgorithm =", reference.c()));
                W(Qo("DigestValue     =", reference.M()));
                W(Qo("Transforms      =", reference.V()));
            }
        }

        /// <summary>
        /// Walks every child of SignedInfo by position, skips any whose local name is not
        /// Reference, and builds a QvC for each one. Children are addressed by 1-based indexed
        /// paths, so child i is read at index i + 1.
        /// </summary>
        private void ParseReferences(jfD parser) {
            string signedInfoPath = "/Signature/SignedInfo";
            if (parser.OJ(signedInfoPath)) {
                parser.Oq(signedInfoPath);
                int childCount = parser.TT();
                int i = 0;
                while (i < childCount) {
                    // Re-selected on each pass, because the Transforms walk below selects other
                    // paths on the same parser.
                    parser.Oq(signedInfoPath);
                    if (!QUz.V(GetLocalName(parser, i), "Reference")) {
                        i++;
                        continue;
                    }
                    QvC reference = new QvC();
                    jEW referencePath = new jEW();
                    jEW uri = new jEW();
                    jEW digestMethod = new jEW();
                    jEW digestValue = new jEW();
                    jEW transforms = new jEW();
                    jEW prefixLists = new jEW();
                    jEW transform = new jEW();
                    jEW prefixList = new jEW();
                    referencePath.W(BuildIndexedPath(signedInfoPath, "/", i));
                    s(parser, referencePath.Q(), "URI", uri);
                    s(parser, Qo(referencePath.Q(), "/DigestMethod"), "Algorithm", digestMethod);
                    tJ(parser, Qo(referencePath.Q(), "/DigestValue"), digestValue);
                    r(digestMethod.Q(), digestMethod);
                    string transformsPath = Qo(referencePath.Q(), "/Transforms");
                    if (parser.OJ(transformsPath)) {
                        parser.Oq(transformsPath);
                        int transformCount = parser.TT();
                        int j = 0;
                        while (j < transformCount) {
                            parser.Oq(Qo(referencePath.Q(), "/Transforms"));
                            if (!QUz.V(GetLocalName(parser, j), "Transform")) {
                                j++;
                                continue;
                            }
                            jEW transformPath = new jEW();
                            transformPath.W(BuildIndexedPath(referencePath.Q(), "/Transforms/", j));
                            parser.Oq(transformPath.Q());
                            s(parser, transformPath.Q(), "Algorithm", transform);
                            Q(transform.Q(), transform);
                            if (j > 0) {
                                transforms.Q(",");
                                prefixLists.Q(",");
                            }
                            transforms.Q(transform.Q());
                            transformPath.Q("/InclusiveNamespaces");
                            // Cleared before each read, so a Transform without InclusiveNamespaces
                            // contributes an empty entry instead of repeating the previous
                            // transform's list.
                            prefixList.a();
                            s(parser, transformPath.Q(), "PrefixList", prefixList);
                            prefixLists.Q(prefixList.Q());
                            j++;
                        }
                    }
                    reference.O(uri.Q());
                    reference.p(digestMethod.Q());
                    reference.M(digestValue.Q());
                    reference.Y(transforms.Q());
                    reference.I(prefixLists.Q());
                    myw.Add(reference);
                    i++;
                }
            }
        }

        /// <summary>
        /// Reads the name of the child at index under the parser's current selection, and when a
        /// colon is found keeps only what follows it, so prefixed and unprefixed names compare
        /// alike.
        /// </summary>
        private string GetLocalName(jfD parser, int index) {
            jfm node = (jfm)parser.c()[index];
            buffer.W(node.L());
            int colon = buffer.QL(":");
            if (colon >= 0) buffer.O(colon + 1);
            return buffer.Q();
        }

        /// <summary>
        /// Pieces together basePath, separator, "[", index + 1 and "]". For basePath
        /// "/Signature/SignedInfo", separator "/" and index 2, the parts are
        /// "/Signature/SignedInfo", "/", "[", 3 and "]".
        /// </summary>
        private string BuildIndexedPath(string basePath, string separator, int index) {
            buffer.W(basePath);
            buffer.Q(separator);
            buffer.Q("[");
            buffer.L(index + 1);
            buffer.Q("]");
            return buffer.Q();
        }
    }
}
