/*
 * Converts between the setting strings and numbers a caller supplies and the objects of the XML
 * signature library. It picks a signing certificate and turns its key type and a hash code into a
 * signature method number. It also maps small enumerations and comma-separated option lists to
 * short codes and back, and reads or writes indexed properties of data-object formats, commitment
 * types, qualifying-property references, objects and manifests. On the document side, y binds each
 * reference to a node: it reads or writes element IDs with a and c, and finds targets with w and
 * X, which build a prefix map through D before trying XPath. The JVz namespace list passed in is
 * the shared state: D reads it for XPath, and e, through ResolvePrefix, passes any prefix it
 * invents to that same list.
 */
namespace velsaNo {
    using System;
    using SBCustomCertStorage;
    using SBX509;
    using SBXMLAdES;
    using SBXMLCore;
    using SBXMLDefs;
    using SBXMLSOAPCore;
    using SBXMLSec;
    using SBXMLSig;
    using SBXMLUtils;
    using SBXMLWSSCore;
    using Str = System.String;

    /// <summary>
    /// Holds only static members and no fields, so nothing carries over between calls except what
    /// callers pass in, most notably the JVz namespace list that several helpers read and
    /// ResolvePrefix passes new entries to.
    /// </summary>
    public class JiH {
        /// <summary>
        /// Chooses the certificate whose key decides the signature method and hands it to q with
        /// the hash code. With useFirst it takes entry 0 if the storage has any entry. Otherwise it
        /// takes the first entry, scanning from index 0, whose PrivateKeyExists is true. If no
        /// entry qualifies, cert stays null and q receives null.
        /// </summary>
        public static short D(TElCustomCertStorage storage, int hashAlgorithm, bool usePss, bool useFirst) {
            TElX509Certificate cert = null;
            if (useFirst) {
                if (storage.Count > 0) {
                    cert = storage[0];
                }
            } else {
                // Loop pattern used throughout this class: last starts at Count - 1, the body is
                // skipped when 0 > last, and otherwise last is bumped to Count and index runs
                // until it equals Count. Each index 0..Count-1 is visited once, and an empty
                // collection runs nothing.
                int last = (storage.Count - 1);
                int index = 0;
                if (index <= last) {
                    last++;
                    do {
                        if (storage[index].PrivateKeyExists) {
                            cert = storage[index];
                            break;
                        }
                        index++;
                    }
                    while (index != last);
                }
            }
            return JiH.q(cert, hashAlgorithm, usePss);
        }

        /// <summary>
        /// Maps the certificate's key material class and a numeric hash code to a short signature
        /// method code. RSA has two parallel tables over the same eight hash codes, one for PSS and
        /// one without. DSA accepts two hash codes, EC accepts seven, and the two GOST key types
        /// ignore the hash. Example: an RSA key with hash 28932 yields 3, or 23 when usePss is
        /// true.
        /// </summary>
        public static short q(TElX509Certificate cert, int hashAlgorithm, bool usePss) {
            short result =  0;
            // Runs before any KeyMaterial access. It uses the same code and message as the final
            // else branch, which covers key material of any class not listed here.
            if (!zq.ka(cert)) {
                aT.Ed((0x2600005), "Unsupported key type");
            }
            if (cert.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial) {
                if (usePss) {
                    // PSS table: the same hash codes as the non-PSS switch below but different
                    // results, so supporting another hash for RSA means adding a case to both
                    // switches.
                    switch (hashAlgorithm) {
                        case  28929: {
                            result = 21;
                            break;
                        }

                        case  28930: {
                            result = 20;
                            break;
                        }

                        case  28932: {
                            result = 23;
                            break;
                        }

                        case  28933: {
                            result = 24;
                            break;
                        }

                        case  28934: {
                            result = 25;
                            break;
                        }

                        case  28935: {
                            result = 22;
                            break;
                        }

                        case  28937: {
                            result = 26;
                            break;
                        }

                        case  28941: {
                            result = 27;
                            break;
                        }

                        default: {
                            aT.Ed((0x2600004), "Unsupported hash algorithm");
                            break;
                        }
                    }
                } else {
                    // Non-PSS table. The results are not in hash-code order (28935 gives 10, 28937
                    // gives 6), so each pair must be read case by case.
                    switch (hashAlgorithm) {
                        case  28929: {
                            result = 2;
                            break;
                        }

                        case  28930: {
                            result = 1;
                            break;
                        }

                        case  28932: {
                            result = 3;
                            break;
                        }

                        case  28933: {
                            result = 4;
                            break;
                        }

                        case  28934: {
                            result = 5;
                            break;
                        }

                        case  28935: {
                            result = 10;
                            break;
                        }

                        case  28937: {
                            result = 6;
                            break;
                        }

                        case  28941: {
                            result = 11;
                            break;
                        }

                        default: {
                            aT.Ed((0x2600004), "Unsupported hash algorithm");
                            break;
                        }
                    }
                }
            } else if (cert.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial) {
                // DSA accepts only these two hash codes. 28929 maps to 0, the same value result
                // was initialised with.
                if (hashAlgorithm == 28932) {
                    result = 12;
                } else if (hashAlgorithm == 28929) {
                    result = 0;
                } else {
                    aT.Ed((0x2600004), "Unsupported hash algorithm");
                }
            } else if (cert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial) {
                // EC accepts the RSA hash codes except 28930. Cases are listed in a different
                // order from the RSA switches, but matching is by value, so the order has no
                // effect.
                switch (hashAlgorithm) {
                    case  28929: {
                        result = 7;
                        break;
                    }

                    case  28935: {
                        result = 13;
                        break;
                    }

                    case  28932: {
                        result = 14;
                        break;
                    }

                    case  28933: {
                        result = 15;
                        break;
                    }

                    case  28934: {
                        result = 16;
                        break;
                    }

                    case  28937: {
                        result = 17;
                        break;
                    }

                    case  28941: {
                        result = 18;
                        break;
                    }

                    default: {
                        aT.Ed((0x2600004), "Unsupported hash algorithm");
                        break;
                    }
                }
            } else if (cert.KeyMaterial is SBPublicKeyCrypto.TElGOST94KeyMaterial) {
                // Both GOST classes map to fixed codes, whatever hashAlgorithm and usePss hold.
                result = 8;
            } else if (cert.KeyMaterial is SBPublicKeyCrypto.TElGOST2001KeyMaterial) {
                result = 9;
            } else {
                aT.Ed((0x2600005), "Unsupported key type");
            }
            return result;
        }

        /// <summary>
        /// Turns a method code 0..7 into an id, passes it to JfV.kc and returns that result. Code 3
        /// shares the default branch, so 3 and every value outside 0..7 give the result for id
        /// 28679.
        /// </summary>
        public static Str K(short method) {
            int id;
            switch (method) {
                case  0: {
                    id = 28675;
                    break;
                }

                case  1: {
                    id = 28677;
                    break;
                }

                case  2: {
                    id = 28678;
                    break;
                }

                case  4: {
                    id = 28697;
                    break;
                }

                case  5: {
                    id = 28698;
                    break;
                }

                case  6: {
                    id = 28699;
                    break;
                }

                case  7: {
                    id = 28704;
                    break;
                }

                case  3:
                default: {
                    id = 28679;
                    break;
                }
            }
            return JfV.kc(id);
        }

        /// <summary>
        /// Reverses K: the id JfV.kQ returns for the URI is mapped back to 0..7 through the same
        /// eight id pairs. Any other id gives 3, which matches K's default. Example: a URI whose id
        /// is 28697 gives 4, and K(4) asks JfV.kc for 28697.
        /// </summary>
        public static short q(Str uri) {
            switch (JfV.kQ(uri)) {
                case  28675: {
                    return 0;
                }

                case  28677: {
                    return 1;
                }

                case  28678: {
                    return 2;
                }

                case  28679: {
                    return 3;
                }

                case  28697: {
                    return 4;
                }

                case  28698: {
                    return 5;
                }

                case  28699: {
                    return 6;
                }

                case  28704: {
                    return 7;
                }
            }
            return 3;
        }

        /// <summary>
        /// Passes 0..7 through unchanged as an int and turns any other value into 0. M is the
        /// strict counterpart that does not accept out-of-range input.
        /// </summary>
        public static int R(short value) {
            switch (value) {
                case (short) (0): {
                    return 0;
                }

                case (short) (1): {
                    return 1;
                }

                case (short) (2): {
                    return 2;
                }

                case (short) (3): {
                    return 3;
                }

                case (short) (4): {
                    return 4;
                }

                case (short) (5): {
                    return 5;
                }

                case (short) (6): {
                    return 6;
                }

                case (short) (7): {
                    return 7;
                }
            }
            return 0;
        }

        /// <summary>
        /// Converts an int 0..7 back to short unchanged. Any other value reaches aT.Ed with the
        /// canonicalization message while result still holds 0.
        /// </summary>
        public static short M(int value) {
            short result = (short) 0;
            switch (value) {
                case 0: {
                    result = (short) 0;
                    break;
                }

                case 1: {
                    result = (short) 1;
                    break;
                }

                case 2: {
                    result = (short) 2;
                    break;
                }

                case 3: {
                    result = (short) 3;
                    break;
                }

                case 4: {
                    result = (short) 4;
                    break;
                }

                case 5: {
                    result = (short) 5;
                    break;
                }

                case 6: {
                    result = (short) 6;
                    break;
                }

                case 7: {
                    result = (short) 7;
                    break;
                }

                default: {
                    aT.Ed((0x100004), "Unsupported canonicalization method");
                    break;
                }
            }
            return result;
        }

        public static int s(short value) {
            switch (value) {
                case (short) (1): {
                    return 1;
                }

                case (short) (2): {
                    return 2;
                }
            }
            return 4;
        }

        public static short I(int value) {
            switch (value) {
                case 1: {
                    return (short) (1);
                }

                case 2: {
                    return (short) (2);
                }
            }
            return (short) (4);
        }

        /// <summary>
        /// Identity on versions 1..4; any other value gives 0.
        /// </summary>
        public static int Y(short version) {
            switch (version) {
                case (short) (1): {
                    return 1;
                }

                case (short) (2): {
                    return 2;
                }

                case (short) (3): {
                    return 3;
                }

                case (short) (4): {
                    return 4;
                }
            }
            return 0;
        }

        /// <summary>
        /// Identity on 1..4 like Y. Other values reach aT.Ed with the XAdES version message, and
        /// unlike Y the result held at that point is 3, not 0.
        /// </summary>
        public static short X(int version) {
            short result = (short) 3;
            switch (version) {
                case 1: {
                    result = (short) 1;
                    break;
                }

                case 2: {
                    result = (short) 2;
                    break;
                }

                case 3: {
                    result = (short) 3;
                    break;
                }

                case 4: {
                    result = (short) 4;
                    break;
                }

                default: {
                    aT.Ed((0x100004), "Unsupported XAdES version");
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Maps form codes 1..16 onto another numbering. Forms 1 and 2 both give 6, and unlisted
        /// forms give 0. U reverses the mapping and uses the version to tell the shared value
        /// apart.
        /// </summary>
        public static int t(short form) {
            switch (form) {
                case (short) (1):
                case (short) (2): {
                    return 6;
                }

                case (short) (3): {
                    return 7;
                }

                case (short) (4): {
                    return 8;
                }

                case (short) (5): {
                    return 9;
                }

                case (short) (6): {
                    return 10;
                }

                case (short) (7): {
                    return 13;
                }

                case (short) (8): {
                    return 16;
                }

                case (short) (9): {
                    return 17;
                }

                case (short) (10): {
                    return 18;
                }

                case (short) (11): {
                    return 19;
                }

                case (short) (12): {
                    return 20;
                }

                case (short) (13): {
                    return 21;
                }

                case (short) (14): {
                    return 24;
                }

                case (short) (15): {
                    return 25;
                }

                case (short) (16): {
                    return 28;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reverse of t, with extra inputs. Trace: t(2) = 6, then U(6, 2) = 2 but U(6, 1) = 1; t(3)
        /// = 7, then U(7, 3) = 3 but U(7, 1) = 1. Inputs 2 to 5 are accepted as well. Inputs 29 to
        /// 32 give 10, 11, 15 and 16, the same results as 18, 19, 25 and 28. Any form not listed,
        /// including the 0 that t returns for unknown forms, reaches aT.Ed while result holds 2.
        /// </summary>
        public static short U(int form, int version) {
            short result = (short) 2;
            switch (form) {
                case 2: {
                    result = (short) 3;
                    break;
                }

                case 3: {
                    result = (short) 4;
                    break;
                }

                case 4: {
                    result = (short) 7;
                    break;
                }

                case 5: {
                    result = (short) 8;
                    break;
                }

                // Version 1 collapses forms 6 and 7 to 1. Any other version keeps them apart as 2
                // and 3.
                case 6: {
                    if (version == 1) {
                        result = (short) 1;
                    } else {
                        result = (short) 2;
                    }
                    break;
                }

                case 7: {
                    if (version == 1) {
                        result = (short) 1;
                    } else {
                        result = (short) 3;
                    }
                    break;
                }

                case 8: {
                    result = (short) 4;
                    break;
                }

                case 9: {
                    result = (short) 5;
                    break;
                }

                case 10: {
                    result = (short) 6;
                    break;
                }

                case 13: {
                    result = (short) 7;
                    break;
                }

                case 16: {
                    result = (short) 8;
                    break;
                }

                case 17: {
                    result = (short) 9;
                    break;
                }

                case 18: {
                    result = (short) 10;
                    break;
                }

                case 19: {
                    result = (short) 11;
                    break;
                }

                case 20: {
                    result = (short) 12;
                    break;
                }

                case 21: {
                    result = (short) 13;
                    break;
                }

                case 24: {
                    result = (short) 14;
                    break;
                }

                case 25: {
                    result = (short) 15;
                    break;
                }

                case 28: {
                    result = (short) 16;
                    break;
                }

                case 29: {
                    result = (short) 10;
                    break;
                }

                case 30: {
                    result = (short) 11;
                    break;
                }

                case 31: {
                    result = (short) 15;
                    break;
                }

                case 32: {
                    result = (short) 16;
                    break;
                }

                default: {
                    aT.Ed((0x100004), "Unsupported XAdES form");
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Maps 1..5 to 10..14 and 6 to 7. Every other input, 0 included, gives 0.
        /// </summary>
        public static int n(int value) {
            switch (value) {
                case (1): {
                    return (10);
                }

                case (2): {
                    return (11);
                }

                case (3): {
                    return (12);
                }

                case (4): {
                    return (13);
                }

                case (5): {
                    return (14);
                }

                case (6): {
                    return (7);
                }
            }
            return 0;
        }

        /// <summary>
        /// Parses a comma-separated list of certificate reference kinds into OR-ed bits:
        /// certificate 8, issuerserial 1, subjectname 4, ski 2, crl 16. Text the aT.a test accepts,
        /// or the word none, gives 0. An unknown item throws aY inside the try, and the catch turns
        /// it into defaultValue, so one bad item discards the whole list. Example:
        /// "certificate,ski" gives 10, while "certificate,foo" gives defaultValue.
        /// </summary>
        public static short X(string value, short defaultValue) {
            string text = aT.qh(aT.b(value));
            short result;
            if ((!aT.a(text) ? SBStrUtils.__Global.StringEquals(text, "none", true) : true)) {
                result = (short) 0;
                return result;
            }
            result = (short) 0;
            try {
                while (true) {
                    if (aT.a(text)) {
                        break;
                    }
                    // If pos is not below aT.f(), the part before pos becomes the item and the
                    // text after pos is kept for the next pass. Otherwise the whole remaining text
                    // is the last item and text is emptied, which ends the loop at the next check.
                    int pos = aT.EZ(text, ",");
                    string item;
                    if (!(pos < aT.f())) {
                        item = aT.b(aT.p(text, aT.f(), (pos - aT.f())));
                        text = aT.b(aT.xJ(text, (pos + 1)));
                    } else {
                        item = text;
                        text = "";
                    }
                    if (SBStrUtils.__Global.StringEquals(item, "certificate", true)) {
                        result = (short) (result | 8);
                    } else if (SBStrUtils.__Global.StringEquals(item, "issuerserial", true)) {
                        result = (short) (result | 1);
                    } else if (SBStrUtils.__Global.StringEquals(item, "subjectname", true)) {
                        result = (short) (result | 4);
                    } else if (SBStrUtils.__Global.StringEquals(item, "ski", true)) {
                        result = (short) (result | 2);
                    } else if (item == "crl") {
                        result = (short) (result | 16);
                    } else {
                        // Caught by the catch below, so it never leaves this method; the caller
                        // gets defaultValue instead.
                        throw new aY((0x100004), "Invalid value");
                    }
                }
            } catch (Exception ) {
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Writes flags back as names for X(string, short). Names appear in the fixed order
        /// certificate, issuerserial, subjectname, ski, crl, joined by commas, whatever their bit
        /// values. Flags 10 (8 | 2) give "certificate,ski". Flags 0 give an empty string, not
        /// "none", and bits outside the five are ignored.
        /// </summary>
        public static Str e(short flags) {
            Str result = "";
            if (((8 & flags) > 0)) {
                result = "certificate";
            }
            if (((1 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "issuerserial");
            }
            if (((4 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "subjectname");
            }
            if (((2 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "ski");
            }
            if (((16 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "crl");
            }
            return result;
        }

        /// <summary>
        /// Copies each JiU reference description into refList and binds the new reference to its
        /// target in document. A reference with no URI but an element path gets a URI built from
        /// that element's ID, and the ID is created when allowed. A reference with a URI but
        /// nothing bound is resolved to the root, the raw data or an element found by ID.
        /// Afterwards the reference may receive an ID of its own.
        /// </summary>
        public static void y(JiJ references, TElXMLReferenceList refList, TElXMLDOMDocument document, byte[] data, JVz namespaces, Str idName, Str idNamespace, Str uriPrefix) {
            if (!zq.ka(references)) {
                return;
            }
            int last = (references.get_Count() - 1);
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    JiU item = references.L(index);
                    item.qK(namespaces);
                    // Every change below goes to the entry refList holds at refIndex, read back
                    // right after Add, not to item.aa_.
                    int refIndex = refList.Add(item.aa_.Clone());
                    TElXMLReference reference = refList[refIndex];
                    TElXMLDOMElement element;
                    Str id;
                    // Path branch, taken when the aT.a test holds for the reference URI but not
                    // for item.sy(). The path is resolved with w, so it may be an XPath over D's
                    // prefixes or a '#id' reference.
                    if ((aT.a(reference.URI) && !aT.a(item.sy()))) {
                        element = JiH.w(document, item.sy(), namespaces);
                        if (!zq.ka(element)) {
                            aT.Ed((0x2600008), ("XML element not found: " + item.sy()));
                        }
                        // An element directly under the document is the root, so its URI is
                        // uriPrefix alone with no '#' part. With an empty uriPrefix that is the
                        // empty URI, which XML Signature reads as the whole document.
                        if (((object) (element.ParentNode) is TElXMLDOMDocument)) {
                            id = "";
                        } else {
                            id = JiH.a(element, idName, idNamespace);
                            // The element has no ID yet. If a uriPrefix is set this is reported at
                            // once. Otherwise item.sW() supplies the ID, or, when item.si() holds,
                            // a random "id-" value is made. Without either, aT.Ed is called.
                            if ((id ?? "").Length <= 0) {
                                if ((uriPrefix ?? "").Length > 0) {
                                    aT.Ed((0x2600009), ("XML element has no ID: " + item.sy()));
                                }
                                if (!aT.a(item.sW())) {
                                    id = item.sW();
                                } else if (item.si()) {
                                    id = ("id-" + aT.qj(((long) SBRandom.__Global.SBRndGenerate(2147483647u))));
                                } else {
                                    aT.Ed((0x2600009), ("XML element has no ID: " + item.sy()));
                                }
                                // c writes the bare ID onto the element using the same idName and
                                // idNamespace rules that a just read with, so a later read finds
                                // it.
                                JiH.c(element, id, idName, idNamespace);
                            }
                            // The '#' is added only after c has stored the bare value. The
                            // attribute holds, for example, id-12345 while the URI becomes
                            // uriPrefix + "#id-12345".
                            id = ("#" + id);
                        }
                        reference.URI = (uriPrefix + id);
                        reference.URINode = element;
                    } else if (((!zq.ka(reference.URINode) && !zq.ka(reference.URINodes) && !zq.ka(reference.URIStream) && ((reference.URIData ?? new byte[]{}).Length == 0)) && reference.HasURI)) {
                        // A leading uriPrefix is removed. aT.p receives the offset aT.f() plus the
                        // prefix length and the URI length minus the prefix length. For prefix
                        // "doc.xml" and URI "doc.xml#a1" those are the start and length of "#a1".
                        if ((!aT.a(uriPrefix) ? (!aT.a(reference.URI) ? SBStrUtils.__Global.StringStartsWith(reference.URI, uriPrefix) : false) : false)) {
                            id = aT.p(reference.URI, (aT.f() + (uriPrefix ?? "").Length), ((reference.URI ?? "").Length - (uriPrefix ?? "").Length));
                        } else {
                            id = reference.URI;
                        }
                        // An empty remainder means the whole document. The root element is bound,
                        // or, when the document has no root, the raw data passed to CloneArray.
                        if (((id ?? "").Length == 0)) {
                            if (zq.ka(document.DocumentElement)) {
                                reference.URINode = document.DocumentElement;
                            } else {
                                reference.URIData = SBBufferUtils.__Global.CloneArray(data);
                            }
                        } else {
                            Str localId;
                            // Lookup order for a local '#id': first the configured idName and
                            // idNamespace, then FindElementById's default attributes, then its '*'
                            // form. A URI that ExtractIdFromLocalURI rejects leaves URINode unset.
                            if (SBXMLUtils.__Global.ExtractIdFromLocalURI(id, out localId)) {
                                reference.URINode = SBXMLUtils.__Global.FindElementById(document.DocumentElement, localId, idName, idNamespace);
                                if (!zq.ka(reference.URINode)) {
                                    reference.URINode = SBXMLUtils.__Global.FindElementById(document.DocumentElement, localId);
                                    if (!zq.ka(reference.URINode)) {
                                        reference.URINode = SBXMLUtils.__Global.FindElementById(document.DocumentElement, localId, "*");
                                    }
                                }
                            }
                        }
                    }
                    // When item.sP() holds and the reference has no ID: if the aT.a test holds for
                    // item.sa(), "Reference-" plus a random number is passed to item.aX. The
                    // reference then takes item.sa(), so the item and the reference end with the
                    // same value.
                    if ((item.sP() && aT.a(reference.ID))) {
                        if (aT.a(item.sa())) {
                            item.aX(("Reference-" + aT.qj(((long) SBRandom.__Global.SBRndGenerate(2147483647u)))));
                        }
                        reference.ID = item.sa();
                    }
                    index++;
                }
                while (index != last);
            }
        }

        /// <summary>
        /// Reads an element's ID attribute using the scheme chosen by idName and idNamespace,
        /// although the element's own namespace can override that choice. Order: no idName and no
        /// idNamespace, or an element in the XML Signature namespace, uses GetElementId. Next come
        /// SOAP-SEC and then the WS-Security utility namespace. Only then is there a manual
        /// attribute scan, which falls back to GetElementId when nothing matches. c writes by the
        /// same rules, so the two must change together.
        /// </summary>
        public static Str a(TElXMLDOMElement element, Str idName, Str idNamespace) {
            if (!zq.ka(element)) {
                throw new EElXMLError((0xB100B), "No XML element available.");
            }
            Str result;
            if (((aT.a(idName) && aT.a(idNamespace)) || (element.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#"))) {
                result = SBXMLUtils.__Global.GetElementId(element);
                return result;
            }
            // SOAP-SEC is chosen when idName is unset or matches "Id" under StringEquals with its
            // flag set, and idNamespace is the SOAP-SEC namespace. It is also chosen whenever the
            // element itself lives in that namespace, whatever idName says.
            if ((((!aT.a(idName) ? SBStrUtils.__Global.StringEquals(idName, "Id", true) : true) && (idNamespace == "http://schemas.xmlsoap.org/soap/security/2000-12")) || (element.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12"))) {
                result = SBXMLSOAPCore.__Global.SOAPSecGetElementId(element);
                return result;
            }
            if ((((!aT.a(idName) ? SBStrUtils.__Global.StringEquals(idName, "Id", true) : true) && (idNamespace == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd")) || (element.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"))) {
                result = SBXMLWSSCore.__Global.WSUGetElementId(element);
                return result;
            }
            result = "";
            // Only the local part of idName is compared, so "wsu:Id" is matched as "Id".
            Str localName = SBXMLCore.__Global.XMLGetLocalName(idName);
            int last = (element.Attributes.Count - 1);
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    TElXMLDOMNode attr = element.Attributes.get_ItemDefault(index);
                    // An attribute (DOM node type 2) matches when its local name equals that local
                    // part. If the local part is empty or matches "Id", the names Id, ID and id
                    // are all accepted. In both cases the attribute's namespace must equal
                    // idNamespace exactly. Example: idName "Ref" with idNamespace "urn:x" finds
                    // Ref only in urn:x, never an unqualified Ref.
                    if (((attr.NodeType == 2) && ((!SBStrUtils.__Global.StringIsEmpty(localName) && attr.LocalName == localName) || ((SBStrUtils.__Global.StringIsEmpty(localName) || SBStrUtils.__Global.StringEquals(localName, "Id", true)) && ((attr.LocalName == "Id") || ((attr.LocalName == "ID") || (attr.LocalName == "id")))))) && attr.NamespaceURI == idNamespace) {
                        result = attr.NodeValue;
                        return result;
                    }
                    index++;
                }
                while (index != last);
            }
            return SBXMLUtils.__Global.GetElementId(element);
        }

        /// <summary>
        /// Writes an ID using exactly the branch order of a. Existing matching attributes are
        /// overwritten in place, and a new attribute is created only when the scan finds none.
        /// </summary>
        public static void c(TElXMLDOMElement element, Str id, Str idName, Str idNamespace) {
            if (!zq.ka(element)) {
                throw new EElXMLError((0xB100B), "No XML element available.");
            }
            if (((aT.a(idName) && aT.a(idNamespace)) || (element.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#"))) {
                SBXMLUtils.__Global.SetElementId(element, id);
                return;
            }
            if ((((!aT.a(idName) ? SBStrUtils.__Global.StringEquals(idName, "Id", true) : true) && (idNamespace == "http://schemas.xmlsoap.org/soap/security/2000-12")) || (element.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12"))) {
                SBXMLSOAPCore.__Global.SOAPSecSetElementId(element, id);
                return;
            }
            if ((((!aT.a(idName) ? SBStrUtils.__Global.StringEquals(idName, "Id", true) : true) && (idNamespace == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd")) || (element.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"))) {
                SBXMLWSSCore.__Global.WSUSetElementId(element, id);
                return;
            }
            Str localName = SBXMLCore.__Global.XMLGetLocalName(idName);
            int last = (element.Attributes.Count - 1);
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    TElXMLDOMNode attr = element.Attributes.get_ItemDefault(index);
                    if (((attr.NodeType == 2) && ((!SBStrUtils.__Global.StringIsEmpty(localName) && attr.LocalName == localName) || ((SBStrUtils.__Global.StringIsEmpty(localName) || SBStrUtils.__Global.StringEquals(localName, "Id", true)) && ((attr.LocalName == "Id") || ((attr.LocalName == "ID") || (attr.LocalName == "id")))))) && attr.NamespaceURI == idNamespace) {
                        attr.NodeValue = id;
                        return;
                    }
                    index++;
                }
                while (index != last);
            }
            // Creating the attribute: an empty local part writes x:Id in idNamespace; no
            // idNamespace writes idName unqualified; an unprefixed idName gets the "x:" prefix;
            // otherwise idName is used as given. Example: "Ref" with "urn:x" adds x:Ref, and
            // "p:Ref" with "urn:x" adds p:Ref.
            if (SBStrUtils.__Global.StringIsEmpty(localName)) {
                element.SetAttributeNS(idNamespace, "x:Id", id);
            } else if (SBStrUtils.__Global.StringIsEmpty(idNamespace)) {
                element.SetAttributeNS("", idName, id);
            } else if (SBStrUtils.__Global.StringIsEmpty(SBXMLCore.__Global.XMLGetPrefix(idName))) {
                element.SetAttributeNS(idNamespace, ("x:" + localName), id);
            } else {
                element.SetAttributeNS(idNamespace, idName, id);
            }
        }

        public static TElXMLNamespaceMap D(JVz namespaces) {
            TElXMLNamespaceMap map = new TElXMLNamespaceMap();
            try {
                if (zq.ka(namespaces)) {
                    int last = (namespaces.get_Count() - 1);
                    int index = 0;
                    if (index <= last) {
                        last++;
                        do {
                            JVa entry = ((JVa) (namespaces.get_Item(index)));
                            map.AddNamespace(entry.I(), entry.Y());
                            index++;
                        }
                        while (index != last);
                    }
                }
                // The fixed prefixes pass false as the third argument, except the two wssev
                // entries. ds and dsig share one URI, as do SOAP-ENV and soapv11, and env and
                // soapv12, so paths may use either spelling.
                map.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema", false);
                map.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance", false);
                map.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#", false);
                map.AddNamespace("dsig", "http://www.w3.org/2000/09/xmldsig#", false);
                map.AddNamespace("dsig11", "http://www.w3.org/2009/xmldsig11#", false);
                map.AddNamespace("dsig2", "http://www.w3.org/2010/xmldsig2#", false);
                map.AddNamespace("xenc", "http://www.w3.org/2001/04/xmlenc#", false);
                map.AddNamespace("xenc11", "http://www.w3.org/2009/xmlenc11#", false);
                map.AddNamespace("xadesv111", "http://uri.etsi.org/01903/v1.1.1#", false);
                map.AddNamespace("xadesv122", "http://uri.etsi.org/01903/v1.2.2#", false);
                map.AddNamespace("xadesv132", "http://uri.etsi.org/01903/v1.3.2#", false);
                map.AddNamespace("xadesv141", "http://uri.etsi.org/01903/v1.4.1#", false);
                map.AddNamespace("h3", "http://www.ebics.org/H003", false);
                map.AddNamespace("h4", "urn:org:ebics:H004", false);
                map.AddNamespace("h5", "urn:org:ebics:H005", false);
                map.AddNamespace("SOAP-ENV", "http://schemas.xmlsoap.org/soap/envelope/", false);
                map.AddNamespace("env", SBXMLDefs.__Global.xmlSOAPEnvelopeNamespace_v1_2.DefaultVersion, false);
                map.AddNamespace("soapv11", "http://schemas.xmlsoap.org/soap/envelope/", false);
                map.AddNamespace("soapv12", SBXMLDefs.__Global.xmlSOAPEnvelopeNamespace_v1_2.DefaultVersion, false);
                map.AddNamespace("SOAP-SEC", "http://schemas.xmlsoap.org/soap/security/2000-12", false);
                map.AddNamespace("wssev10", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
                map.AddNamespace("wssev11", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd");
                map.AddNamespace("wsu", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", false);
            } catch (Exception ) {
                object tmp = map;
                aT.j(ref tmp);
                map = (TElXMLNamespaceMap) tmp;
                throw;
            }
            return map;
        }

        /// <summary>
        /// Resolves a path with X and keeps the result only if it is an element node (DOM type 1).
        /// Attribute, text and other hits give null, which y reports as an element not found.
        /// </summary>
        public static TElXMLDOMElement w(TElXMLDOMDocument document, Str path, JVz namespaces) {
            TElXMLDOMNode node = JiH.X(document, path, namespaces);
            if ((zq.ka(node) ? (node.NodeType == 1) : false)) {
                return node as TElXMLDOMElement;
            }
            return null;
        }

        /// <summary>
        /// Resolution order: no document gives null; a path the aT.a test accepts gives the root
        /// element; a local '#id' goes to FindElementById, first with default attributes and then
        /// '*'; anything else is tried as XPath with D's map. XPath errors are swallowed and a null
        /// hit falls through, so FindNode(path, true) is the last resort for any expression
        /// SelectFirstNode cannot handle.
        /// </summary>
        public static TElXMLDOMNode X(TElXMLDOMDocument document, Str path, JVz namespaces) {
            TElXMLDOMNode node;
            if (!zq.ka(document)) {
                node = null;
                return node;
            }
            if (aT.a(path)) {
                node = document.DocumentElement;
                return node;
            }
            Str id;
            if (SBXMLUtils.__Global.ExtractIdFromLocalURI(path, out id)) {
                node = SBXMLUtils.__Global.FindElementById(document.DocumentElement, id);
                if (!zq.ka(node)) {
                    node = SBXMLUtils.__Global.FindElementById(document.DocumentElement, id, "*");
                }
                return node;
            }
            // The outer try keeps an invalid XPath expression, or a failure inside D, from
            // escaping. The inner finally passes the map to aT.j whether or not a node was found,
            // including on the early return.
            try {
                TElXMLNamespaceMap map = JiH.D(namespaces);
                try {
                    node = document.SelectFirstNode(path, map);
                    if (zq.ka(node)) {
                        return node;
                    }
                } finally {
                    object tmp = map;
                    aT.j(ref tmp);
                    map = (TElXMLNamespaceMap) tmp;
                }
            } catch (Exception ) {
            }
            return document.FindNode(path, true);
        }

        /// <summary>
        /// Node-set version of X, with the same order of attempts and the same quiet fallback to
        /// FindNode. The '#id' path and the root path always build a new set, even when it stays
        /// empty.
        /// </summary>
        public static TElXMLNodeSet I(TElXMLDOMDocument document, Str path, JVz namespaces) {
            TElXMLNodeSet result = null;
            TElXMLDOMElement element;
            if (aT.a(path)) {
                result = new TElXMLNodeSet(false);
                element = document.DocumentElement;
                if (zq.ka(element)) {
                    result.Add(element);
                }
                return result;
            }
            Str id;
            if (SBXMLUtils.__Global.ExtractIdFromLocalURI(path, out id)) {
                result = new TElXMLNodeSet(false);
                element = SBXMLUtils.__Global.FindElementById(document.DocumentElement, id);
                if (!zq.ka(element)) {
                    element = SBXMLUtils.__Global.FindElementById(document.DocumentElement, id, "*");
                }
                if (zq.ka(element)) {
                    result.Add(element);
                }
                return result;
            }
            try {
                TElXMLNamespaceMap map = JiH.D(namespaces);
                try {
                    result = document.SelectNodes(path, map);
                    // An empty XPath result is kept rather than thrown away, so a hit from
                    // FindNode below is added to that same set.
                    if (result.Count > 0) {
                        return result;
                    }
                } finally {
                    object tmp = map;
                    aT.j(ref tmp);
                    map = (TElXMLNamespaceMap) tmp;
                }
            } catch (Exception ) {
            }
            TElXMLDOMNode found = document.FindNode(path, true);
            // If SelectNodes or D threw, result still holds the null it started with. The zq.ka
            // check decides whether a fresh set is made before FindNode's hit is added.
            if (!zq.ka(result)) {
                result = new TElXMLNodeSet(false);
            }
            if (zq.ka(found)) {
                result.Add(found);
            }
            return result;
        }

        /// <summary>
        /// Collects every ds:Signature and every AuthSignature element from the three EBICS
        /// namespaces (H003, H004, H005), at any depth, with one XPath union. The map is local and
        /// goes to aT.j after the query, even if SelectNodes throws.
        /// </summary>
        public static TElXMLNodeSet P(TElXMLDOMDocument document) {
            TElXMLNamespaceMap map = new TElXMLNamespaceMap();
            try {
                map.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
                map.AddNamespace("h3", "http://www.ebics.org/H003");
                map.AddNamespace("h4", "urn:org:ebics:H004");
                map.AddNamespace("h5", "urn:org:ebics:H005");
                return document.SelectNodes("//ds:Signature | //h3:AuthSignature | //h4:AuthSignature | //h5:AuthSignature", map);
            } finally {
                object tmp = map;
                aT.j(ref tmp);
                map = (TElXMLNamespaceMap) tmp;
            }
        }

        /// <summary>
        /// Builds an absolute, positional XPath for an element by recursing up to the root. Each
        /// step is a qualified name, with [n] added only when the parent has other element children
        /// with the same local name and namespace; n counts those before the element, plus one.
        /// Example: the second of two b elements under root a gives "/a/b[2]", and an only child
        /// gives "/a/b". Invented prefixes such as x1 exist only in the namespaces list, so the
        /// path needs that list to evaluate.
        /// </summary>
        public static Str e(TElXMLDOMElement element, JVz namespaces) {
            Str path = "";
            if (!zq.ka(element)) return path;
            if (zq.ka(element.ParentNode)) {
                if (((object) (element.ParentNode) is TElXMLDOMElement)) {
                    path = (JiH.e(element.ParentNode as TElXMLDOMElement, namespaces) + "/");
                } else if (((object) (element.ParentNode) is TElXMLDOMDocument)) {
                    path = "/";
                }
                int position = 1;
                bool hasSiblings = false;
                bool passed = false;
                // All siblings are scanned, not only earlier ones, because a later sibling with
                // the same name also forces the [n] suffix, even on the first such element
                // ("/a/b[1]").
                TElXMLDOMNode sibling = element.ParentNode.FirstChild;
                while (true) {
                    if (!zq.ka(sibling)) {
                        break;
                    }
                    if (((sibling.NodeType == 1 ? sibling.LocalName == element.LocalName : false) && sibling.NamespaceURI == element.NamespaceURI)) {
                        if (((object) sibling == (object) element)) {
                            passed = true;
                        } else {
                            hasSiblings = true;
                            if (!passed) {
                                position++;
                            }
                        }
                    }
                    sibling = sibling.NextSibling;
                }
                // GetQualifiedName is called once per level, after the parent's path is built, so
                // prefixes are resolved top-down and an ancestor's new prefix is already known
                // when its children look it up.
                path = (path + JiH.GetQualifiedName(element, namespaces));
                if (hasSiblings) {
                    path = (((path + "[") + aT.qC(position)) + "]");
                }
            } else {
                // A detached element with no parent gives just its qualified name, with no leading
                // slash.
                path = JiH.GetQualifiedName(element, namespaces);
            }
            return path;
        }

        /// <summary>
        /// Qualifier 2 and 3 become the two OID names, and any other value, 1 included, becomes an
        /// empty string. FF maps back and turns any other text, the empty string included, into 1.
        /// So FF(FK(q)) returns q for 2 and 3, and 1 otherwise.
        /// </summary>
        public static Str FK(short qualifier) {
            if (qualifier == 2) {
                return "OIDAsURN";
            } else if (qualifier == 3) {
                return "OIDAsURI";
            } else {
                return "";
            }
        }

        public static short FF(Str value) {
            if (SBStrUtils.__Global.StringEquals(value, "OIDAsURN", true)) {
                return 2;
            } else if (SBStrUtils.__Global.StringEquals(value, "OIDAsURI", true)) {
                return 3;
            } else {
                return 1;
            }
        }

        /// <summary>
        /// Concatenates the OuterXML of each item's Value with no separator. Items whose Value
        /// fails the zq.ka test are skipped, and an empty list gives an empty string. G feeds this
        /// same text to n to rebuild the list.
        /// </summary>
        public static Str Fg(TElXMLAnyTypeList list) {
            Str xml = "";
            int last = (list.Count - 1);
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    TElXMLAnyType item = list[index];
                    if (zq.ka(item.Value)) {
                        xml = (xml + item.Value.OuterXML);
                    }
                    index++;
                }
                while (index != last);
            }
            return xml;
        }

        /// <summary>
        /// Rebuilds list from XML text. Every parsed top-level element whose local name is
        /// elementName becomes one item, holding a deep clone of the node inside a template.Clone()
        /// result. The last match takes template itself and template is set to null, so the
        /// caller's object ends up in the list. If nothing matches, template gets a "temp" element
        /// whose InnerXML is the whole xml and becomes the only item.
        /// </summary>
        public static void n(Str xml, TElXMLDOMDocument document, TElXMLAnyTypeList list, TElXMLAnyType template, Str elementName) {
            TElXMLAnyType item = null;
            int count = 0;
            list.Clear();
            TElXMLDOMNodeList nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(xml, document);
            object tmp;
            if (zq.ka(nodes)) {
                try {
                    int last = (nodes.Length - 1);
                    int index = 0;
                    if (index <= last) {
                        last++;
                        do {
                            TElXMLDOMNode node = nodes.get_ItemDefault(index);
                            // The first pass only counts matches, so the second pass knows which
                            // match is last and can give it template instead of a clone. Example:
                            // with three matching elements, Clone() is called twice and template
                            // becomes the third item.
                            if ((node.NodeType == 1 ? node.LocalName == elementName : false)) {
                                count++;
                            }
                            index++;
                        }
                        while (index != last);
                    }
                    if (count > 0) {
                        last = (nodes.Length - 1);
                        index = 0;
                        if (index <= last) {
                            last++;
                            do {
                                TElXMLDOMNode node = nodes.get_ItemDefault(index);
                                if ((node.NodeType == 1 ? node.LocalName == elementName : false)) {
                                    count--;
                                    if (count > 0) {
                                        item = ((TElXMLAnyType) (template.Clone()));
                                    } else {
                                        item = template;
                                        template = null;
                                    }
                                    try {
                                        item.Value = node.CloneNode(true);
                                        list.Add(item);
                                    } catch (Exception ) {
                                        tmp = item;
                                        aT.j(ref tmp);
                                        item = (TElXMLAnyType) tmp;
                                        tmp = template;
                                        aT.j(ref tmp);
                                        template = (TElXMLAnyType) tmp;
                                        throw;
                                    }
                                }
                                index++;
                            }
                            while (index != last);
                        }
                        // Returning here still runs the finally, which passes the parsed node list
                        // to aT.j.
                        return;
                    }
                } finally {
                    tmp = nodes;
                    aT.j(ref tmp);
                    nodes = (TElXMLDOMNodeList) tmp;
                }
            }
            // Reached when parsing gave no node list or no element with the wanted name. The node
            // list has already gone to aT.j in the finally above.
            try {
                item = template;
                template = null;
                item.Value = document.CreateElement("temp");
                (item.Value as TElXMLDOMElement).InnerXML = xml;
                list.Add(item);
            } catch (Exception ) {
                tmp = item;
                aT.j(ref tmp);
                item = (TElXMLAnyType) tmp;
                throw;
            }
        }

        /// <summary>
        /// Routes a config property name to h and B: true for any name that starts with
        /// DataObjectFormat.
        /// </summary>
        public static bool Fq(Str name) {
            return SBStrUtils.__Global.StringStartsWith(name, "DataObjectFormat", true);
        }

        /// <summary>
        /// Reads one DataObjectFormat property. When aT.s(name) holds, the base name and index come
        /// from aT.X and aT.h; otherwise the whole name is used with index 0. The Count name
        /// ignores the index, and every other name needs 0 &lt;= index &lt; list.Count. aY
        /// exceptions pass through unchanged; any other exception goes to zq.f with the
        /// invalid-value code.
        /// </summary>
        public static Str h(TElXMLDataObjectFormatList list, Str name) {
            Str result = default;
            try {
                Str propName;
                int index;
                if (aT.s(name)) {
                    propName = aT.X(name);
                    index = aT.h(name);
                } else {
                    propName = name;
                    index = 0;
                }
                if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatCount", true)) {
                    result = aT.qC(list.Count);
                    return result;
                }
                // Reading needs an existing entry. B also accepts index == Count, to append one.
                if (((index < 0) ? true : (index >= list.Count))) {
                    aT.Ed((0x100004), "Property index out of bound");
                }
                TElXMLDataObjectFormat format = list[index];
                if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatObjectReference", true)) {
                    result = format.ObjectReference;
                } else if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatMimeType", true)) {
                    result = format.MimeType;
                } else if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatEncoding", true)) {
                    result = format.Encoding;
                } else if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatDescription", true)) {
                    result = format.Description;
                } else if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatObjectIdentifier", true)) {
                    result = format.ObjectIdentifier.Identifier;
                } else if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatObjectIdentifierDescription", true)) {
                    result = format.ObjectIdentifier.Description;
                } else if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatObjectIdentifierDocumentationReferences", true)) {
                    result = aT.b(format.ObjectIdentifier.DocumentationReferences.Text);
                } else if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatObjectIdentifierQualifier", true)) {
                    // The qualifier is returned as OIDAsURN, OIDAsURI or an empty string through
                    // FK.
                    result = JiH.FK(format.ObjectIdentifier.IdentifierQualifier);
                } else {
                    aT.R(("Unknown config property name: " + name));
                }
            } catch (aY ) {
                throw;
            } catch (Exception ex) {
                zq.f(ex, (0x100004), "Invalid value");
            }
            return result;
        }

        /// <summary>
        /// Writes one DataObjectFormat property, splitting name and index the same way as h, with
        /// the same error handling. Unlike h it can grow the list by one and shrink it through the
        /// Count name.
        /// </summary>
        public static void B(TElXMLDataObjectFormatList list, Str name, Str value) {
            try {
                Str propName;
                int index;
                if (aT.s(name)) {
                    propName = aT.X(name);
                    index = aT.h(name);
                } else {
                    propName = name;
                    index = 0;
                }
                if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatCount", true)) {
                    // Setting the count only shrinks the list. Values from 0 to Count + 1 pass the
                    // check, then entries are deleted from the end until Count is no larger, and a
                    // larger value changes nothing. Example: with 5 entries, "2" deletes indices
                    // 4, 3 and 2; "6" keeps all 5; "7" fails the bound check.
                    int count = aT.qb(value);
                    if (((count < 0) ? true : (count > (list.Count + 1)))) {
                        aT.Ed((0x100004), "Property index out of bound");
                    }
                    // A count of 0 clears in one call; the loop below would reach the same empty
                    // list one entry at a time.
                    if (count == 0) {
                        list.Clear();
                    }
                    while (true) {
                        if (count >= list.Count) {
                            break;
                        }
                        list.Delete((list.Count - 1));
                    }
                    return;
                }
                // index == Count is allowed and first appends a new TElXMLDataObjectFormat(3).
                // This lets a caller fill a new entry by addressing the next free index; anything
                // further out is out of bounds.
                if (((index < 0) ? true : (index > list.Count))) {
                    aT.Ed((0x100004), "Property index out of bound");
                }
                if (index >= list.Count) {
                    list.Add(new TElXMLDataObjectFormat((short) (3)));
                }
                TElXMLDataObjectFormat format = list[index];
                if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatObjectReference", true)) {
                    format.ObjectReference = value;
                } else if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatMimeType", true)) {
                    format.MimeType = value;
                } else if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatEncoding", true)) {
                    format.Encoding = value;
                } else if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatDescription", true)) {
                    format.Description = value;
                } else if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatObjectIdentifier", true)) {
                    format.ObjectIdentifier.Identifier = value;
                } else if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatObjectIdentifierDescription", true)) {
                    format.ObjectIdentifier.Description = value;
                } else if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatObjectIdentifierDocumentationReferences", true)) {
                    format.ObjectIdentifier.DocumentationReferences.Text = value;
                } else if (SBStrUtils.__Global.StringEquals(propName, "DataObjectFormatObjectIdentifierQualifier", true)) {
                    // FF turns OIDAsURN and OIDAsURI into 2 and 3, and any other text into 1.
                    format.ObjectIdentifier.IdentifierQualifier = JiH.FF(value);
                } else {
                    aT.R(("Unknown config property name: " + name));
                }
            } catch (aY ) {
                throw;
            } catch (Exception ex) {
                zq.f(ex, (0x100004), "Invalid value");
            }
        }

        /// <summary>
        /// Routes names that start with CommitmentTypeIndication to f and G.
        /// </summary>
        public static bool FR(Str name) {
            return SBStrUtils.__Global.StringStartsWith(name, "CommitmentTypeIndication", true);
        }

        /// <summary>
        /// Reads a commitment type indication property, with the same name, index and error
        /// handling as h. AllSignedDataObjects is reported as "True" or "False", and QualifiersXML
        /// as the joined OuterXML text from Fg.
        /// </summary>
        public static Str f(TElXMLCommitmentTypeIndicationList list, Str name) {
            Str result = default;
            try {
                Str propName;
                int index;
                if (aT.s(name)) {
                    propName = aT.X(name);
                    index = aT.h(name);
                } else {
                    propName = name;
                    index = 0;
                }
                if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationCount", true)) {
                    result = aT.qC(list.Count);
                    return result;
                }
                if (((index < 0) ? true : (index >= list.Count))) {
                    aT.Ed((0x100004), "Property index out of bound");
                }
                TElXMLCommitmentTypeIndication indication = list[index];
                if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationAllSignedDataObjects", true)) {
                    if (indication.AllSignedDataObjects) {
                        result = "True";
                    } else {
                        result = "False";
                    }
                } else if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationObjectReference", true)) {
                    result = aT.b(indication.ObjectReference.Text);
                } else if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationIdentifier", true)) {
                    result = indication.CommitmentTypeId.Identifier;
                } else if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationIdentifierDescription", true)) {
                    result = indication.CommitmentTypeId.Description;
                } else if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationIdentifierDocumentationReferences", true)) {
                    result = aT.b(indication.CommitmentTypeId.DocumentationReferences.Text);
                } else if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationIdentifierQualifier", true)) {
                    result = JiH.FK(indication.CommitmentTypeId.IdentifierQualifier);
                } else if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationQualifiersXML", true)) {
                    result = JiH.Fg(indication.CommitmentTypeQualifiers);
                } else {
                    aT.R(("Unknown config property name: " + name));
                }
            } catch (aY ) {
                throw;
            } catch (Exception ex) {
                zq.f(ex, (0x100004), "Invalid value");
            }
            return result;
        }

        /// <summary>
        /// Writer for f, with the same count and index-append rules as B; new entries are
        /// TElXMLCommitmentTypeIndication(3). document is needed because the QualifiersXML text is
        /// parsed into nodes of that document by n.
        /// </summary>
        public static void G(TElXMLCommitmentTypeIndicationList list, TElXMLDOMDocument document, Str name, Str value) {
            try {
                Str propName;
                int index;
                if (aT.s(name)) {
                    propName = aT.X(name);
                    index = aT.h(name);
                } else {
                    propName = name;
                    index = 0;
                }
                if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationCount", true)) {
                    int count = aT.qb(value);
                    if (((count < 0) ? true : (count > (list.Count + 1)))) {
                        aT.Ed((0x100004), "Property index out of bound");
                    }
                    if (count == 0) {
                        list.Clear();
                    }
                    while (true) {
                        if (count >= list.Count) {
                            break;
                        }
                        list.Delete((list.Count - 1));
                    }
                    return;
                }
                if (((index < 0) ? true : (index > list.Count))) {
                    aT.Ed((0x100004), "Property index out of bound");
                }
                if (index >= list.Count) {
                    list.Add(new TElXMLCommitmentTypeIndication((short) (3)));
                }
                TElXMLCommitmentTypeIndication indication = list[index];
                if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationAllSignedDataObjects", true)) {
                    // The flag text goes through aT.qh and is compared with true, 1 and yes, or
                    // false, 0 and no. Any other value leaves AllSignedDataObjects unchanged
                    // instead of failing.
                    Str flag = aT.qh(value);
                    if (((flag == "true") || ((flag == "1") || (flag == "yes")))) {
                        indication.AllSignedDataObjects = true;
                    } else if (((flag == "false") || ((flag == "0") || (flag == "no")))) {
                        indication.AllSignedDataObjects = false;
                    }
                } else if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationObjectReference", true)) {
                    indication.ObjectReference.Text = value;
                } else if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationIdentifier", true)) {
                    indication.CommitmentTypeId.Identifier = value;
                } else if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationIdentifierDescription", true)) {
                    indication.CommitmentTypeId.Description = value;
                } else if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationIdentifierDocumentationReferences", true)) {
                    indication.CommitmentTypeId.DocumentationReferences.Text = value;
                } else if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationIdentifierQualifier", true)) {
                    indication.CommitmentTypeId.IdentifierQualifier = JiH.FF(value);
                } else if (SBStrUtils.__Global.StringEquals(propName, "CommitmentTypeIndicationQualifiersXML", true)) {
                    // The qualifier list is rebuilt from scratch. n clears it and fills it from
                    // CommitmentTypeQualifier elements, and the new
                    // TElXMLCommitmentTypeQualifier(3) serves as the template that becomes the
                    // last item.
                    JiH.n(value, document, indication.CommitmentTypeQualifiers, ((TElXMLAnyType) (new TElXMLCommitmentTypeQualifier((short) (3)))), "CommitmentTypeQualifier");
                } else {
                    aT.R(("Unknown config property name: " + name));
                }
            } catch (aY ) {
                throw;
            } catch (Exception ex) {
                zq.f(ex, (0x100004), "Invalid value");
            }
        }

        /// <summary>
        /// Routes names that start with QualifyingPropertiesReference to v and t.
        /// </summary>
        public static bool FA(Str name) {
            return SBStrUtils.__Global.StringStartsWith(name, "QualifyingPropertiesReference", true);
        }

        /// <summary>
        /// Reads the ID or URI of one qualifying properties reference, with the same index bounds
        /// and error handling as h.
        /// </summary>
        public static Str v(TElXMLQualifyingPropertiesReferenceList list, Str name) {
            Str result = default;
            try {
                Str propName;
                int index;
                if (aT.s(name)) {
                    propName = aT.X(name);
                    index = aT.h(name);
                } else {
                    propName = name;
                    index = 0;
                }
                if (SBStrUtils.__Global.StringEquals(propName, "QualifyingPropertiesReferenceCount", true)) {
                    result = aT.qC(list.Count);
                    return result;
                }
                if (((index < 0) ? true : (index >= list.Count))) {
                    aT.Ed((0x100004), "Property index out of bound");
                }
                TElXMLQualifyingPropertiesReference reference = list[index];
                if (SBStrUtils.__Global.StringEquals(propName, "QualifyingPropertiesReferenceID", true)) {
                    result = reference.ID;
                } else if (SBStrUtils.__Global.StringEquals(propName, "QualifyingPropertiesReferenceURI", true)) {
                    result = reference.URI;
                } else {
                    aT.R(("Unknown config property name: " + name));
                }
            } catch (aY ) {
                throw;
            } catch (Exception ex) {
                zq.f(ex, (0x100004), "Invalid value");
            }
            return result;
        }

        /// <summary>
        /// Writes the ID or URI of a qualifying properties reference. Count and index rules are
        /// those of B, and new entries are TElXMLQualifyingPropertiesReference(3).
        /// </summary>
        public static void t(TElXMLQualifyingPropertiesReferenceList list, Str name, Str value) {
            try {
                Str propName;
                int index;
                if (aT.s(name)) {
                    propName = aT.X(name);
                    index = aT.h(name);
                } else {
                    propName = name;
                    index = 0;
                }
                if (SBStrUtils.__Global.StringEquals(propName, "QualifyingPropertiesReferenceCount", true)) {
                    int count = aT.qb(value);
                    if (((count < 0) ? true : (count > (list.Count + 1)))) {
                        aT.Ed((0x100004), "Property index out of bound");
                    }
                    if (count == 0) {
                        list.Clear();
                    }
                    while (true) {
                        if (count >= list.Count) {
                            break;
                        }
                        list.Delete((list.Count - 1));
                    }
                    return;
                }
                if (((index < 0) ? true : (index > list.Count))) {
                    aT.Ed((0x100004), "Property index out of bound");
                }
                if (index >= list.Count) {
                    list.Add(new TElXMLQualifyingPropertiesReference((short) (3)));
                }
                TElXMLQualifyingPropertiesReference reference = list[index];
                if (SBStrUtils.__Global.StringEquals(propName, "QualifyingPropertiesReferenceID", true)) {
                    reference.ID = value;
                } else if (SBStrUtils.__Global.StringEquals(propName, "QualifyingPropertiesReferenceURI", true)) {
                    reference.URI = value;
                } else {
                    aT.R(("Unknown config property name: " + name));
                }
            } catch (aY ) {
                throw;
            } catch (Exception ex) {
                zq.f(ex, (0x100004), "Invalid value");
            }
        }

        /// <summary>
        /// True for Object, ObjectSignatureProperties, ObjectSignatureProperty and Manifest names,
        /// the four groups c handles.
        /// </summary>
        public static bool FV(Str name) {
            return (SBStrUtils.__Global.StringStartsWith(name, "Object", true) ? true : (SBStrUtils.__Global.StringStartsWith(name, "ObjectSignatureProperties", true) ? true : (SBStrUtils.__Global.StringStartsWith(name, "ObjectSignatureProperty", true) ? true : SBStrUtils.__Global.StringStartsWith(name, "Manifest", true))));
        }

        /// <summary>
        /// Reads properties of Object elements and of the SignatureProperties, SignatureProperty
        /// and Manifest items in their DataList. Those last three are numbered across all objects
        /// in order, not per object, and each has an extra name that reports the owning index. A
        /// name matching none of the four prefixes returns the empty string set before the checks.
        /// </summary>
        public static Str c(TElXMLObjectList objects, Str name) {
            Str propName;
            int index;
            Str result = default;
            try {
                if (aT.s(name)) {
                    propName = aT.X(name);
                    index = aT.h(name);
                } else {
                    propName = name;
                    index = 0;
                }
                result = "";
                int count;
                int lastObject;
                int objIndex;
                TElXMLObject obj;
                int lastData;
                int dataIndex;
                TElXMLSignatureProperties props;
                int ownerIndex;
                // Prefixes are checked from longest to shortest: ObjectSignatureProperties before
                // ObjectSignatureProperty, and both before Object, since each shorter prefix also
                // matches the longer names. The prefix test uses the full name, while the
                // comparisons use propName.
                if (SBStrUtils.__Global.StringStartsWith(name, "ObjectSignatureProperties", true)) {
                    if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertiesCount", true)) {
                        count = 0;
                        lastObject = (objects.Count - 1);
                        objIndex = 0;
                        if (objIndex <= lastObject) {
                            lastObject++;
                            do {
                                obj = objects.get_ObjectsDefault(objIndex);
                                lastData = (obj.DataList.Count - 1);
                                dataIndex = 0;
                                if (dataIndex <= lastData) {
                                    lastData++;
                                    do {
                                        if (obj.DataList[dataIndex] is TElXMLSignatureProperties) {
                                            count++;
                                        }
                                        dataIndex++;
                                    }
                                    while (dataIndex != lastData);
                                }
                                objIndex++;
                            }
                            while (objIndex != lastObject);
                        }
                        result = aT.qC(count);
                        return result;
                    }
                    // Only the lower bound is checked here. An index past the last
                    // SignatureProperties leaves props unset, which the check after the scan
                    // reports.
                    if (index < 0) {
                        aT.Ed((0x100004), "Property index out of bound");
                    }
                    props = null;
                    count = 0;
                    ownerIndex = 0;
                    lastObject = (objects.Count - 1);
                    objIndex = 0;
                    if (objIndex <= lastObject) {
                        lastObject++;
                        do {
                            obj = objects.get_ObjectsDefault(objIndex);
                            lastData = (obj.DataList.Count - 1);
                            dataIndex = 0;
                            if (dataIndex <= lastData) {
                                lastData++;
                                do {
                                    if (obj.DataList[dataIndex] is TElXMLSignatureProperties) {
                                        // count numbers SignatureProperties across objects. With
                                        // one in object 0 and two in object 1, index 2 is the
                                        // second one in object 1, and ownerIndex becomes 1.
                                        if (count == index) {
                                            ownerIndex = objIndex;
                                            props = (((object) obj.DataList[dataIndex])) as TElXMLSignatureProperties;
                                            break;
                                        }
                                        count++;
                                    }
                                    dataIndex++;
                                }
                                while (dataIndex != lastData);
                            }
                            // The inner break leaves only the DataList loop; this check stops the
                            // object loop once a match is found.
                            if (zq.ka(props)) {
                                break;
                            }
                            objIndex++;
                        }
                        while (objIndex != lastObject);
                    }
                    if (!zq.ka(props)) {
                        aT.Ed((0x100004), "Property index out of bound");
                    }
                    if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertiesXML", true)) {
                        result = props.XMLElement.InnerXML;
                    } else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertiesID", true)) {
                        result = props.ID;
                    } else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertiesObjectIndex", true)) {
                        result = aT.qC(ownerIndex);
                    } else {
                        aT.R(("Unknown config property name: " + name));
                    }
                    return result;
                }
                if (SBStrUtils.__Global.StringStartsWith(name, "ObjectSignatureProperty", true)) {
                    if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyCount", true)) {
                        count = 0;
                        lastObject = (objects.Count - 1);
                        objIndex = 0;
                        if (objIndex <= lastObject) {
                            lastObject++;
                            do {
                                obj = objects.get_ObjectsDefault(objIndex);
                                lastData = (obj.DataList.Count - 1);
                                dataIndex = 0;
                                if (dataIndex <= lastData) {
                                    lastData++;
                                    do {
                                        if (obj.DataList[dataIndex] is TElXMLSignatureProperties) {
                                            props = (((object) obj.DataList[dataIndex])) as TElXMLSignatureProperties;
                                            // The property count adds up each SignatureProperties'
                                            // Count, so it counts single properties, not sets.
                                            count = (count + props.Count);
                                        }
                                        dataIndex++;
                                    }
                                    while (dataIndex != lastData);
                                }
                                objIndex++;
                            }
                            while (objIndex != lastObject);
                        }
                        result = aT.qC(count);
                        return result;
                    }
                    if (index < 0) {
                        aT.Ed((0x100004), "Property index out of bound");
                    }
                    TElXMLProperty prop = null;
                    count = 0;
                    int propsIndex = 0;
                    lastObject = (objects.Count - 1);
                    objIndex = 0;
                    if (objIndex <= lastObject) {
                        lastObject++;
                        do {
                            obj = objects.get_ObjectsDefault(objIndex);
                            lastData = (obj.DataList.Count - 1);
                            dataIndex = 0;
                            if (dataIndex <= lastData) {
                                lastData++;
                                do {
                                    if (obj.DataList[dataIndex] is TElXMLSignatureProperties) {
                                        props = (((object) obj.DataList[dataIndex])) as TElXMLSignatureProperties;
                                        // Finds the set that holds global property number index.
                                        // With sets of 2 and 3, index 3 skips the first set (count
                                        // becomes 2, propsIndex 1) and takes property 3 - 2 = 1 of
                                        // the second. propsIndex numbers the sets the same way the
                                        // SignatureProperties branch does, so it can be used as
                                        // that branch's index.
                                        if ((count + props.Count) > index) {
                                            prop = props.get_PropertiesDefault((index - count));
                                            break;
                                        }
                                        count = (count + props.Count);
                                        propsIndex++;
                                    }
                                    dataIndex++;
                                }
                                while (dataIndex != lastData);
                            }
                            if (zq.ka(prop)) {
                                break;
                            }
                            objIndex++;
                        }
                        while (objIndex != lastObject);
                    }
                    if (!zq.ka(prop)) {
                        aT.Ed((0x100004), "Property index out of bound");
                    }
                    if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyXML", true)) {
                        result = prop.PropertyNode.InnerXML;
                    } else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyID", true)) {
                        result = prop.ID;
                    } else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyTarget", true)) {
                        result = prop.Target;
                    } else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyPropertiesIndex", true)) {
                        result = aT.qC(propsIndex);
                    } else {
                        aT.R(("Unknown config property name: " + name));
                    }
                    return result;
                }
                // Plain Object names index objects directly, and ObjectCount returns objects.Count
                // without checking the index.
                if (SBStrUtils.__Global.StringStartsWith(name, "Object", true)) {
                    if (SBStrUtils.__Global.StringEquals(propName, "ObjectCount", true)) {
                        result = aT.qC(objects.Count);
                    } else {
                        if (((index < 0) ? true : (index >= objects.Count))) {
                            aT.Ed((0x100004), "Property index out of bound");
                        }
                        obj = objects.get_ObjectsDefault(index);
                        if (SBStrUtils.__Global.StringEquals(propName, "ObjectXML", true)) {
                            result = obj.XMLElement.InnerXML;
                        } else if (SBStrUtils.__Global.StringEquals(propName, "ObjectID", true)) {
                            result = obj.ID;
                        } else if (SBStrUtils.__Global.StringEquals(propName, "ObjectEncoding", true)) {
                            result = obj.Encoding;
                        } else if (SBStrUtils.__Global.StringEquals(propName, "ObjectMimeType", true)) {
                            result = obj.MimeType;
                        } else {
                            aT.R(("Unknown config property name: " + name));
                        }
                    }
                    return result;
                }
                if (SBStrUtils.__Global.StringStartsWith(name, "Manifest", true)) {
                    if (SBStrUtils.__Global.StringEquals(propName, "ManifestCount", true)) {
                        count = 0;
                        lastObject = (objects.Count - 1);
                        objIndex = 0;
                        if (objIndex <= lastObject) {
                            lastObject++;
                            do {
                                obj = objects.get_ObjectsDefault(objIndex);
                                lastData = (obj.DataList.Count - 1);
                                dataIndex = 0;
                                if (dataIndex <= lastData) {
                                    lastData++;
                                    do {
                                        if (obj.DataList[dataIndex] is TElXMLManifest) {
                                            count++;
                                        }
                                        dataIndex++;
                                    }
                                    while (dataIndex != lastData);
                                }
                                objIndex++;
                            }
                            while (objIndex != lastObject);
                        }
                        result = aT.qC(count);
                        return result;
                    }
                    // Manifests use the same global numbering and lookup as SignatureProperties,
                    // over TElXMLManifest entries, and ManifestObjectIndex returns the owning
                    // object's index.
                    if (index < 0) {
                        aT.Ed((0x100004), "Property index out of bound");
                    }
                    TElXMLManifest manifest = null;
                    count = 0;
                    ownerIndex = 0;
                    lastObject = (objects.Count - 1);
                    objIndex = 0;
                    if (objIndex <= lastObject) {
                        lastObject++;
                        do {
                            obj = objects.get_ObjectsDefault(objIndex);
                            lastData = (obj.DataList.Count - 1);
                            dataIndex = 0;
                            if (dataIndex <= lastData) {
                                lastData++;
                                do {
                                    if (obj.DataList[dataIndex] is TElXMLManifest) {
                                        if (count == index) {
                                            ownerIndex = objIndex;
                                            manifest = (((object) obj.DataList[dataIndex])) as TElXMLManifest;
                                            break;
                                        }
                                        count++;
                                    }
                                    dataIndex++;
                                }
                                while (dataIndex != lastData);
                            }
                            if (zq.ka(manifest)) {
                                break;
                            }
                            objIndex++;
                        }
                        while (objIndex != lastObject);
                    }
                    if (!zq.ka(manifest)) {
                        aT.Ed((0x100004), "Property index out of bound");
                    }
                    if (SBStrUtils.__Global.StringEquals(propName, "ManifestXML", true)) {
                        result = manifest.XMLElement.InnerXML;
                    } else if (SBStrUtils.__Global.StringEquals(propName, "ManifestID", true)) {
                        result = manifest.ID;
                    } else if (SBStrUtils.__Global.StringEquals(propName, "ManifestObjectIndex", true)) {
                        result = aT.qC(ownerIndex);
                    } else {
                        aT.R(("Unknown config property name: " + name));
                    }
                    return result;
                }
            } catch (aY ) {
                throw;
            } catch (Exception ex) {
                zq.f(ex, (0x100004), "Invalid value");
            }
            return result;
        }

        /// <summary>
        /// Replaces the content of the element's KeyInfo child with keyInfoXml, while empty
        /// placeholders keep existing content. Old children are first moved aside. A parsed element
        /// with no child elements, blank text and a known key-info name pulls back the first
        /// remaining old child with that local name. Every other parsed node is appended as a deep
        /// clone. Old children not pulled back stay in oldKeyInfo, which goes to aT.j.
        /// </summary>
        public static void P(TElXMLDOMElement element, Str keyInfoXml) {
            if (!zq.ka(element)) {
                throw new EElXMLError((0xB100B), "No XML element available.");
            }
            TElXMLDOMDocument document = element.OwnerDocument;
            TElXMLDOMElement keyInfo = SBXMLSec.__Global.FindChildElementSig(element, "KeyInfo");
            TElXMLDOMNode node;
            // No KeyInfo child yet: if the aT.a test accepts keyInfoXml there is nothing to do.
            // Otherwise a KeyInfo in the XML Signature namespace is placed right after
            // EncryptionMethod, or else after SignatureValue, or appended last.
            if (!zq.ka(keyInfo)) {
                if (aT.a(keyInfoXml)) {
                    return;
                }
                keyInfo = document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "KeyInfo");
                node = SBXMLSec.__Global.FindChildElementEnc(element, "EncryptionMethod");
                if (!zq.ka(node)) {
                    node = SBXMLSec.__Global.FindChildElementSig(element, "SignatureValue");
                }
                if (zq.ka(node)) {
                    // The anchor's next sibling is the insert point, so KeyInfo lands directly
                    // after the anchor. When the anchor is the last child, the zq.ka check sends
                    // KeyInfo to AppendChild.
                    node = node.NextSibling;
                }
                if (zq.ka(node)) {
                    element.InsertBefore(keyInfo, node);
                } else {
                    element.AppendChild(((TElXMLDOMNode) keyInfo));
                }
            }
            TElXMLDOMNodeList nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(keyInfoXml, document);
            // A shallow clone of KeyInfo holds the old children. They are detached from the front,
            // one at a time, until keyInfo is empty.
            TElXMLDOMElement oldKeyInfo = ((TElXMLDOMElement) (keyInfo.CloneNode(false)));
            try {
                while (true) {
                    if (!zq.ka(keyInfo.FirstChild)) {
                        break;
                    }
                    oldKeyInfo.AppendChild(keyInfo.DetachChild(keyInfo.FirstChild));
                }
                if (zq.ka(nodes)) {
                    TElXMLDOMNodeList children = null;
                    node = nodes.GetFirstNode();
                    while (true) {
                        if (!zq.ka(node)) {
                            break;
                        }
                        // If the XML is wrapped in its own KeyInfo element, that element's
                        // children are used; otherwise the top-level parsed nodes are.
                        if (((node.NodeType == 1) ? (node.LocalName == "KeyInfo") : false)) {
                            children = node.ChildNodes;
                            break;
                        }
                        node = nodes.GetNextNode(node);
                    }
                    if (!zq.ka(children)) {
                        children = nodes;
                    }
                    node = children.GetFirstNode();
                    while (true) {
                        if (!zq.ka(node)) {
                            break;
                        }
                        // Placeholder test: an element with no child elements (FX), blank trimmed
                        // text, and one of nine key-info names. Example: the old KeyInfo holds
                        // KeyName and X509Data, and the input is
                        // "<X509Data/><KeyName>k2</KeyName>". The old X509Data moves back, a clone
                        // of the new KeyName follows, and the old KeyName is left behind. Two
                        // placeholders with the same name pull back successive old children,
                        // because each child pulled back is detached.
                        if ((((node.NodeType == 1) && !JiH.FX(node as TElXMLDOMElement) && SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim((node as TElXMLDOMElement).TextContent))) && (SBStrUtils.__Global.StringEquals(node.LocalName, "KeyName") || (SBStrUtils.__Global.StringEquals(node.LocalName, "KeyValue") || (SBStrUtils.__Global.StringEquals(node.LocalName, "X509Data") || (SBStrUtils.__Global.StringEquals(node.LocalName, "PGPData") || (SBStrUtils.__Global.StringEquals(node.LocalName, "RetrievalMethod") || (SBStrUtils.__Global.StringEquals(node.LocalName, "AgreementMethod") || (SBStrUtils.__Global.StringEquals(node.LocalName, "DerivedKey") || (SBStrUtils.__Global.StringEquals(node.LocalName, "EncryptedKey") || SBStrUtils.__Global.StringEquals(node.LocalName, "SecurityTokenReference"))))))))))) {
                            if (zq.ka(oldKeyInfo)) {
                                TElXMLDOMNode existing = oldKeyInfo.FirstChild;
                                while (true) {
                                    if (!zq.ka(existing)) {
                                        break;
                                    }
                                    if (((existing.NodeType == 1) ? existing.LocalName == node.LocalName : false)) {
                                        break;
                                    }
                                    existing = existing.NextSibling;
                                }
                                // A placeholder with no old counterpart adds nothing; the empty
                                // element itself is not copied.
                                if (zq.ka(existing)) {
                                    keyInfo.AppendChild(oldKeyInfo.DetachChild(existing));
                                }
                            }
                        } else {
                            keyInfo.AppendChild(node.CloneNode(true));
                        }
                        node = children.GetNextNode(node);
                    }
                }
            } finally {
                // The parsed list and the holding element go to aT.j on every path. When
                // zq.ka(nodes) was false, the loop above was skipped and keyInfo keeps no
                // children.
                object tmp = nodes;
                aT.j(ref tmp);
                nodes = (TElXMLDOMNodeList) tmp;
                tmp = oldKeyInfo;
                aT.j(ref tmp);
                oldKeyInfo = ((TElXMLDOMElement) tmp);
            }
        }

        /// <summary>
        /// Parses SigAndRefs and RefsOnly into one code. Text the aT.a test accepts, or none, gives
        /// 3; sigandrefs alone gives 2, refsonly alone 1, and both in any order 0. Trace for
        /// "refsonly,sigandrefs": 3, then 1, then 0. An unknown item gives defaultValue through the
        /// catch.
        /// </summary>
        public static short s(Str value, short defaultValue) {
            Str text = aT.qh(aT.b(value));
            short result = (short) 3;
            if ((!aT.a(text) ? SBStrUtils.__Global.StringEquals(text, "none", true) : true)) {
                return result;
            }
            try {
                while (true) {
                    if (aT.a(text)) {
                        break;
                    }
                    int pos = aT.EZ(text, ",");
                    Str item;
                    if (!(pos < aT.f())) {
                        item = aT.b(aT.p(text, aT.f(), (pos - aT.f())));
                        text = aT.b(aT.xJ(text, (pos + 1)));
                    } else {
                        item = text;
                        text = "";
                    }
                    if (SBStrUtils.__Global.StringEquals(item, "sigandrefs", true)) {
                        if (((result == 1) || (result == 0))) {
                            result = (short) 0;
                        } else {
                            result = (short) 2;
                        }
                    } else if (SBStrUtils.__Global.StringEquals(item, "refsonly", true)) {
                        if (((result == 2) || (result == 0))) {
                            result = (short) 0;
                        } else {
                            result = (short) 1;
                        }
                    } else {
                        throw new aY((0x100004), "Invalid value");
                    }
                }
            } catch (Exception ) {
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Writes codes back as names for s: 0 lists both names, and 3 or any other value gives an
        /// empty string.
        /// </summary>
        public static Str FM(short value) {
            if (value == 2) {
                return "SigAndRefs";
            } else if (value == 1) {
                return "RefsOnly";
            } else if (value == 0) {
                return "SigAndRefs,RefsOnly";
            } else {
                return "";
            }
        }

        /// <summary>
        /// Parses certificate, crl, ocsp, attrcertificate, attrcrl, attrocsp and responderidbyname
        /// into bits 1, 2, 4, 8, 16, 32 and 64. Example: "crl,ocsp" gives 6. Text the aT.a test
        /// accepts, or none, gives 0, and an unknown item gives defaultValue.
        /// </summary>
        public static short R(Str value, short defaultValue) {
            Str text = aT.qh(aT.b(value));
            short result = (short) 0;
            if ((!aT.a(text) ? SBStrUtils.__Global.StringEquals(text, "none", true) : true)) {
                return result;
            }
            try {
                while (true) {
                    if (aT.a(text)) {
                        break;
                    }
                    int pos = aT.EZ(text, ",");
                    Str item;
                    if (!(pos < aT.f())) {
                        item = aT.b(aT.p(text, aT.f(), (pos - aT.f())));
                        text = aT.b(aT.xJ(text, (pos + 1)));
                    } else {
                        item = text;
                        text = "";
                    }
                    if (SBStrUtils.__Global.StringEquals(item, "certificate", true)) {
                        result = (short) (result | 1);
                    } else if (SBStrUtils.__Global.StringEquals(item, "crl", true)) {
                        result = (short) (result | 2);
                    } else if (SBStrUtils.__Global.StringEquals(item, "ocsp", true)) {
                        result = (short) (result | 4);
                    } else if (SBStrUtils.__Global.StringEquals(item, "attrcertificate", true)) {
                        result = (short) (result | 8);
                    } else if (SBStrUtils.__Global.StringEquals(item, "attrcrl", true)) {
                        result = (short) (result | 16);
                    } else if (SBStrUtils.__Global.StringEquals(item, "attrocsp", true)) {
                        result = (short) (result | 32);
                    } else if (SBStrUtils.__Global.StringEquals(item, "responderidbyname", true)) {
                        result = (short) (result | 64);
                    } else {
                        throw new aY((0x100004), "Invalid value");
                    }
                }
            } catch (Exception ) {
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Writes the names in the bit order R uses, comma-joined. Example: flags 6 give
        /// "crl,ocsp", and flags 0 give an empty string.
        /// </summary>
        public static Str Fs(short flags) {
            Str result = "";
            if (((1 & flags) > 0)) {
                result = "certificate";
            }
            if (((2 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "crl");
            }
            if (((4 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "ocsp");
            }
            if (((8 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "attrcertificate");
            }
            if (((16 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "attrcrl");
            }
            if (((32 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "attrocsp");
            }
            if (((64 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "responderidbyname");
            }
            return result;
        }

        /// <summary>
        /// Like R, but the seventh word, allowduplication, sets three bits at once: 64, 128 and
        /// 256, 448 in total. Example: "certificate,allowduplication" gives 449.
        /// </summary>
        public static short Y(Str value, short defaultValue) {
            Str text = aT.qh(aT.b(value));
            short result = (short) 0;
            if ((!aT.a(text) ? SBStrUtils.__Global.StringEquals(text, "none", true) : true)) {
                return result;
            }
            try {
                while (true) {
                    if (aT.a(text)) {
                        break;
                    }
                    int pos = aT.EZ(text, ",");
                    Str item;
                    if (!(pos < aT.f())) {
                        item = aT.b(aT.p(text, aT.f(), (pos - aT.f())));
                        text = aT.b(aT.xJ(text, (pos + 1)));
                    } else {
                        item = text;
                        text = "";
                    }
                    if (SBStrUtils.__Global.StringEquals(item, "certificate", true)) {
                        result = (short) (result | 1);
                    } else if (SBStrUtils.__Global.StringEquals(item, "crl", true)) {
                        result = (short) (result | 2);
                    } else if (SBStrUtils.__Global.StringEquals(item, "ocsp", true)) {
                        result = (short) (result | 4);
                    } else if (SBStrUtils.__Global.StringEquals(item, "attrcertificate", true)) {
                        result = (short) (result | 8);
                    } else if (SBStrUtils.__Global.StringEquals(item, "attrcrl", true)) {
                        result = (short) (result | 16);
                    } else if (SBStrUtils.__Global.StringEquals(item, "attrocsp", true)) {
                        result = (short) (result | 32);
                    } else if (SBStrUtils.__Global.StringEquals(item, "allowduplication", true)) {
                        result = (short) (result | 64);
                        result = (short) (result | 128);
                        result = (short) (result | 256);
                    } else {
                        throw new aY((0x100004), "Invalid value");
                    }
                }
            } catch (Exception ) {
                result = defaultValue;
            }
            return result;
        }

        public static Str FI(short flags) {
            Str result = "";
            if (((1 & flags) > 0)) {
                result = "certificate";
            }
            if (((2 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "crl");
            }
            if (((4 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "ocsp");
            }
            if (((8 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "attrcertificate");
            }
            if (((16 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "attrcrl");
            }
            if (((32 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "attrocsp");
            }
            // The word is written only when all three duplication bits are set, so a value
            // carrying just 64 loses that bit on a round trip through FI and Y.
            if ((((64 & flags) > 0) && ((128 & flags) > 0)) && ((256 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "allowduplication");
            }
            return result;
        }

        /// <summary>
        /// Shorter variant: certificate 1, crl 2, ocsp 4, and allowduplication sets 8, 16 and 32
        /// (56 together). Example: "certificate,allowduplication" gives 57. Unknown items give
        /// defaultValue, as in the other parsers.
        /// </summary>
        public static short o(Str value, short defaultValue) {
            Str text = aT.qh(aT.b(value));
            short result = (short) 0;
            if ((!aT.a(text) ? SBStrUtils.__Global.StringEquals(text, "none", true) : true)) {
                return result;
            }
            try {
                while (true) {
                    if (aT.a(text)) {
                        break;
                    }
                    int pos = aT.EZ(text, ",");
                    Str item;
                    if (!(pos < aT.f())) {
                        item = aT.b(aT.p(text, aT.f(), (pos - aT.f())));
                        text = aT.b(aT.xJ(text, (pos + 1)));
                    } else {
                        item = text;
                        text = "";
                    }
                    if (SBStrUtils.__Global.StringEquals(item, "certificate", true)) {
                        result = (short) (result | 1);
                    } else if (SBStrUtils.__Global.StringEquals(item, "crl", true)) {
                        result = (short) (result | 2);
                    } else if (SBStrUtils.__Global.StringEquals(item, "ocsp", true)) {
                        result = (short) (result | 4);
                    } else if (SBStrUtils.__Global.StringEquals(item, "allowduplication", true)) {
                        result = (short) (result | 8);
                        result = (short) (result | 16);
                        result = (short) (result | 32);
                    } else {
                        throw new aY((0x100004), "Invalid value");
                    }
                }
            } catch (Exception ) {
                result = defaultValue;
            }
            return result;
        }

        public static Str Fl(short flags) {
            Str result = "";
            if (((1 & flags) > 0)) {
                result = "certificate";
            }
            if (((2 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "crl");
            }
            if (((4 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "ocsp");
            }
            // As in FI, allowduplication is written only when 8, 16 and 32 are all set.
            if ((((8 & flags) > 0) && ((16 & flags) > 0)) && ((32 & flags) > 0)) {
                if (!aT.a(result)) {
                    result = (result + ",");
                }
                result = (result + "allowduplication");
            }
            return result;
        }

        /// <summary>
        /// Turns ';' and ',' separators into spaces, so "ds;xs" becomes "ds xs" before aT.b. A
        /// result the aT.a test accepts becomes the token "#default", and the literal "#auto"
        /// becomes an empty string. Any other text passes through.
        /// </summary>
        public static Str FY(Str value) {
            Str result = aT.b(SBStrUtils.__Global.StringReplace(SBStrUtils.__Global.StringReplace(value, ";", " "), ",", " "));
            if (aT.a(result)) {
                result = "#default";
            }
            if (SBStrUtils.__Global.StringEquals(result, "#auto")) {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// True only when the element has at least one element child (node type 1). Text-only
        /// content, no children, or an element failing zq.ka give false. P uses this to tell empty
        /// placeholders from real content.
        /// </summary>
        public static bool FX(TElXMLDOMElement element) {
            bool hasChildElement = false;
            if (((zq.ka(element) ? !zq.ka(element.FirstChild) : true))) {
                return hasChildElement;
            }
            TElXMLDOMNode child = element.FirstChild;
            while (true) {
                if (!zq.ka(child)) {
                    break;
                }
                if ((child.NodeType == 1)) {
                    hasChildElement = true;
                    break;
                }
                child = child.NextSibling;
            }
            return hasChildElement;
        }

        /// <summary>
        /// Strips whitespace around markup in place, and recurses into child elements. A text node
        /// is trimmed on each side that touches the start or end of the parent, an element, or a
        /// processing instruction, and removed if nothing remains. Example: children "\n  ",
        /// &lt;a/&gt;, " x \n" become &lt;a/&gt; and "x". After a comment or other node type
        /// afterMarkup is false, so the next text keeps its leading whitespace.
        /// </summary>
        public static void Ft(TElXMLDOMNode parent) {
            TElXMLDOMNode child = parent.FirstChild;
            bool afterMarkup = true;
            while (true) {
                if (!zq.ka(child)) {
                    break;
                }
                // next is read before the current child may be removed, so removing it does not
                // break the walk.
                TElXMLDOMNode next = child.NextSibling;
                if ((child.NodeType == 3)) {
                    // A missing next sibling counts as markup, so text just before the parent's
                    // end is trimmed at its end.
                    bool beforeMarkup = ((((zq.ka(next) ? (next.NodeType == 1) : true)) || (next.NodeType == 7)));
                    TElXMLDOMText text = ((TElXMLDOMText) (child));
                    if (((afterMarkup || beforeMarkup))) {
                        Str trimmed;
                        if (((afterMarkup && beforeMarkup))) {
                            trimmed = SBStrUtils.__Global.StringTrim(text.Data);
                        } else if (afterMarkup) {
                            trimmed = SBStrUtils.__Global.StringTrimStart(text.Data);
                        } else {
                            trimmed = SBStrUtils.__Global.StringTrimEnd(text.Data);
                        }
                        if (aT.a(trimmed)) {
                            parent.RemoveChild(child);
                        } else {
                            text.NodeValue = trimmed;
                            // afterMarkup turns false only after a text node is kept. After an
                            // empty one is removed the flag is unchanged, so the following text is
                            // still trimmed at its start.
                            afterMarkup = false;
                        }
                    }
                } else if ((child.NodeType == 1)) {
                    JiH.Ft(child);
                    afterMarkup = true;
                } else if ((child.NodeType == 7)) {
                    afterMarkup = true;
                } else {
                    afterMarkup = false;
                }
                child = next;
            }
        }

        /// <summary>
        /// Maps seven date-time pattern strings to the library's formats, using exact comparisons.
        /// An unknown pattern reaches aT.Ed while result holds xdfFullDateTime.
        /// </summary>
        public static SBXMLUtils.TSBXMLDateTimeFormat FH(Str format) {
            SBXMLUtils.TSBXMLDateTimeFormat result;
            if (SBStrUtils.__Global.StringEquals(format, "YYYY-MM-DDThh:mm:ss.sssTZD")) {
                result = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime;
            } else if (SBStrUtils.__Global.StringEquals(format, "YYYY-MM-DDThh:mm:ss.sTZD")) {
                result = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
            } else if (SBStrUtils.__Global.StringEquals(format, "YYYY-MM-DD")) {
                result = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDate;
            } else if (SBStrUtils.__Global.StringEquals(format, "YYYY")) {
                result = SBXMLUtils.TSBXMLDateTimeFormat.xdfYear;
            } else if (SBStrUtils.__Global.StringEquals(format, "YYYY-MM")) {
                result = SBXMLUtils.TSBXMLDateTimeFormat.xdfYearMonth;
            } else if (SBStrUtils.__Global.StringEquals(format, "YYYY-MM-DDThh:mmTZD")) {
                result = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateHoursMinutes;
            } else if (SBStrUtils.__Global.StringEquals(format, "YYYY-MM-DDThh:mm:ssTZD")) {
                result = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
            } else {
                result = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime;
                aT.Ed((0x100004), "Invalid value");
            }
            return result;
        }

        /// <summary>
        /// Returns the Y() of the first entry whose I() equals prefix, or an empty string if none
        /// does. FindPrefix is the reverse search. Both stop at the first match, so a later
        /// duplicate entry is never returned.
        /// </summary>
        private static Str FindNamespace(Str prefix, JVz namespaces) {
            Str result = "";
            int last = (namespaces.get_Count() - 1);
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    JVa entry = namespaces.f(index);
                    if (SBStrUtils.__Global.StringEquals(entry.I(), prefix)) {
                        result = entry.Y();
                        return result;
                    }
                    index++;
                }
                while (index != last);
            }
            return result;
        }

        private static Str FindPrefix(Str namespaceUri, JVz namespaces) {
            Str result = "";
            int last = (namespaces.get_Count() - 1);
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    JVa entry = namespaces.f(index);
                    if (SBStrUtils.__Global.StringEquals(entry.Y(), namespaceUri)) {
                        result = entry.I();
                        return result;
                    }
                    index++;
                }
                while (index != last);
            }
            return result;
        }

        /// <summary>
        /// Picks a prefix so that e's paths can name an element. An element with no namespace gets
        /// none. Its own prefix is kept if the list maps it to the same URI, or if the list lacks
        /// it, in which case the pair is passed to namespaces.h. Otherwise an existing prefix for
        /// the URI is reused, or failing that the first free x1, x2, and so on. XPath 1.0 name
        /// tests without a prefix match only no-namespace elements, so default-namespace elements
        /// need one.
        /// </summary>
        private static Str ResolvePrefix(Str prefix, Str namespaceUri, JVz namespaces) {
            Str result = "";
            if (aT.a(namespaceUri)) {
                return result;
            }
            Str known;
            JVa entry;
            if (!aT.a(prefix)) {
                known = JiH.FindNamespace(prefix, namespaces);
                if (SBStrUtils.__Global.StringEquals(known, namespaceUri)) {
                    result = prefix;
                    return result;
                }
                if (aT.a(known)) {
                    result = prefix;
                    entry = new JVa(result, namespaceUri);
                    namespaces.h(entry);
                    return result;
                }
            }
            result = JiH.FindPrefix(namespaceUri, namespaces);
            if (!aT.a(result)) {
                return result;
            }
            // Example: a default-namespace element in urn:a, with urn:a not yet in the list and x1
            // already mapped. x1 is skipped, x2 is free, and x2 is paired with urn:a and returned.
            int number = 1;
            while (true) {
                if (aT.a(JiH.FindNamespace(("x" + aT.qC(number)), namespaces))) {
                    break;
                }
                number++;
            }
            result = ("x" + aT.qC(number));
            entry = new JVa(result, namespaceUri);
            namespaces.h(entry);
            return result;
        }

        /// <summary>
        /// Joins the resolved prefix and the local name, for example "x1:Order". An element with no
        /// namespace gives the bare local name. Prefix, URI and name are passed through
        /// XMLStringToString first.
        /// </summary>
        private static Str GetQualifiedName(TElXMLDOMElement element, JVz namespaces) {
            Str prefix = JiH.ResolvePrefix(SBXMLUtils.__Global.XMLStringToString(element.Prefix), SBXMLUtils.__Global.XMLStringToString(element.NamespaceURI), namespaces);
            Str name = SBXMLUtils.__Global.XMLStringToString(element.LocalName);
            if (!aT.a(prefix)) {
                name = ((prefix + ":") + name);
            }
            return name;
        }
    }
}
