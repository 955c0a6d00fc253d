/*
 * Converts between text names and the numeric codes that KMIP attributes, algorithms, curves,
 * modes, paddings and operations use, and it also applies a settings object to a KMIP simple
 * server. Most name-to-code converters return a sentinel on unknown input: -1 for most, 0 for
 * e(string) and 1 for D. That lets X(string, string) chain them, trying one converter, then the
 * next, then a plain integer parse. X builds an attribute from a name and a value string, and it
 * decodes the value as XML, JSON or TTLV when the attribute type has no simple text form. Fg goes
 * the other way. q(server, ...) copies connection and TLS settings onto the server, calling e and
 * h to turn cipher suite and curve lists into per-entry switches.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace velsaNo
{
    /// <summary>
    /// Holds only static helpers and no state, so any method can be called alone and in any order.
    /// Several names are overloaded by parameter type: q(string) and q(server, ...), X(short) and
    /// X(string, string), e(string) and e(server, string). A change to one signature can silently
    /// bind calls to the other overload.
    /// </summary>
    public class JPq
    {
        /// <summary>
        /// Looks up a name for one of six algorithm codes by passing an internal id to JfV.kr. The
        /// pairs match q exactly: 4↔29697, 5↔29698, 26↔29701, 6↔29702, 13↔29703, 14↔29705. A new
        /// code must be added to both switches, or a name produced here will not map back.
        /// </summary>
        public static string K(int algorithm)
        {
            int id = 0;
            switch (algorithm)
            {
                case 4:
                    id = 29697;
                    break;
                case 5:
                    id = 29698;
                    break;
                case 26:
                    id = 29701;
                    break;
                case 6:
                    id = 29702;
                    break;
                case 13:
                    id = 29703;
                    break;
                case 14:
                    id = 29705;
                    break;
                // Any code outside the six still calls JfV.kr, with 32767, instead of returning
                // early. What comes back then depends on JfV.kr.
                default:
                    id = 32767;
                    break;
            }
            return JfV.kr(id);
        }

        /// <summary>
        /// Inverse of K. The name is turned into an id by JfV.kH, and only the six ids K produces
        /// are accepted. Anything else returns -1, which X(string, string) uses as the cue to try
        /// the next parser.
        /// </summary>
        public static int q(string name)
        {
            switch (JfV.kH(name))
            {
                case 29697:
                    return 4;
                case 29698:
                    return 5;
                case 29701:
                    return 26;
                case 29702:
                    return 6;
                case 29703:
                    return 13;
                case 29705:
                    return 14;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Looks up a name for an algorithm code plus key length by passing an id to JfV.kc. For
        /// codes 3, 17 and 25 the id depends on keyLength: 128, 192 and 256 each get their own id.
        /// The key length is ignored for all other codes.
        /// </summary>
        public static string U(int algorithm, int keyLength)
        {
            int id = 0;
            switch (algorithm)
            {
                case 1:
                    id = 28674;
                    break;
                case 2:
                    id = 28675;
                    break;
                // For code 3, a key length other than 128, 192 or 256 skips JfV.kc and returns the
                // literal "AES". R accepts that same literal, so the round trip still works. For
                // example, U(3, 0) gives "AES", and R("AES") gives 3.
                case 3:
                    if (keyLength == 128)
                        id = 28677;
                    else
                        if (keyLength == 192)
                            id = 28678;
                        else
                            if (keyLength == 256)
                                id = 28679;
                            else
                                return "AES";
                    break;
                case 21:
                    id = 28676;
                    break;
                case 22:
                    id = 28673;
                    break;
                case 19:
                    id = 28692;
                    break;
                case 16:
                    id = 28688;
                    break;
                // Unlike code 3, codes 17 and 25 fall back to a length-free id (28690 and 28689)
                // when the length is not 128, 192 or 256. R maps those ids back to the same code.
                case 17:
                    if (keyLength == 128)
                        id = 28697;
                    else
                        if (keyLength == 192)
                            id = 28698;
                        else
                            if (keyLength == 256)
                                id = 28699;
                            else
                                id = 28690;
                    break;
                case 25:
                    if (keyLength == 128)
                        id = 28694;
                    else
                        if (keyLength == 192)
                            id = 28695;
                        else
                            if (keyLength == 256)
                                id = 28696;
                            else
                                id = 28689;
                    break;
                // Unknown algorithm codes still reach JfV.kc, with 32767. The result is whatever
                // JfV.kc gives for that id.
                default:
                    id = 32767;
                    break;
            }
            return JfV.kc(id);
        }

        /// <summary>
        /// Inverse of U, using JfV.kQ to get the id. Every length variant of a family collapses to
        /// one code, so the key length is lost. For example, U(25, 192) gives the name for 28695,
        /// and R of that name returns 25, not 192.
        /// </summary>
        public static int R(string name)
        {
            switch (JfV.kQ(name))
            {
                case 28673:
                    return 22;
                case 28674:
                    return 1;
                case 28675:
                    return 2;
                case 28676:
                    return 21;
                // The three length-specific ids for code 3 all come back as 3. Code 3 has no
                // length-free id; the "AES" literal in the default branch plays that role.
                case 28677:
                case 28678:
                case 28679:
                    return 3;
                case 28688:
                    return 16;
                case 28689:
                case 28694:
                case 28695:
                case 28696:
                    return 25;
                case 28690:
                case 28697:
                case 28698:
                case 28699:
                    return 17;
                case 28692:
                    return 19;
                // Only names that JfV.kQ does not recognise reach this branch. The literal "AES"
                // produced by U's fallback is caught here so it maps back to 3; any other name
                // returns -1.
                default:
                    if (SBStrUtils.__Global.StringEquals(name, "AES", true))
                        return 3;
                    else
                        return -1;
            }
        }

        /// <summary>
        /// Maps a signature algorithm name to a numeric code through JfV.kY, then renumbers. Ids
        /// 1–3 pass through unchanged, but the rest are remapped. For example, 7 becomes 4, 5
        /// becomes 9, and 34 becomes 10. The output is a dense range from 1 to 16. Any id not
        /// listed, including 4, 6 and 12, yields -1.
        /// </summary>
        public static int M(string name)
        {
            switch (JfV.kY(name))
            {
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                    return 3;
                case 7:
                    return 4;
                case 8:
                    return 5;
                case 9:
                    return 6;
                case 10:
                    return 7;
                case 11:
                    return 8;
                case 5:
                    return 9;
                case 34:
                    return 10;
                case 35:
                    return 11;
                case 15:
                    return 12;
                case 17:
                    return 13;
                case 18:
                    return 14;
                case 19:
                    return 15;
                case 20:
                    return 16;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Turns a small ordinal into a single-bit value. Inputs 1–5 give 1, 2, 4, 8 and 16; 7
        /// gives 64, 8 gives 128, and 9 gives 32, out of order. Input 6 and anything else give 0,
        /// so callers can OR results together without setting a stray bit.
        /// </summary>
        public static int s(int value)
        {
            switch (value)
            {
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                    return 4;
                case 4:
                    return 8;
                case 5:
                    return 16;
                case 7:
                    return 64;
                case 8:
                    return 128;
                case 9:
                    return 32;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Accepts several spellings for each object type, such as "PrivateKey", "Private Key" and
        /// "PrivKey", all comparing through StringEquals with its third argument true. The returned
        /// codes skip 6. Unmatched names give -1, so X can then try a numeric parse.
        /// </summary>
        public static int I(string name)
        {
            if (SBStrUtils.__Global.StringEquals(name, "Certificate", true) || SBStrUtils.__Global.StringEquals(name, "Cert", true))
            {
                return 1;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SymmetricKey", true) || SBStrUtils.__Global.StringEquals(name, "Symmetric Key", true) || SBStrUtils.__Global.StringEquals(name, "SymKey", true))
            {
                return 2;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PublicKey", true) || SBStrUtils.__Global.StringEquals(name, "Public Key", true) || SBStrUtils.__Global.StringEquals(name, "PubKey", true))
            {
                return 3;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PrivateKey", true) || SBStrUtils.__Global.StringEquals(name, "Private Key", true) || SBStrUtils.__Global.StringEquals(name, "PrivKey", true))
            {
                return 4;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SplitKey", true) || SBStrUtils.__Global.StringEquals(name, "Split Key", true))
            {
                return 5;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SecretData", true) || SBStrUtils.__Global.StringEquals(name, "Secret Data", true))
            {
                return 7;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "Object", true))
            {
                return 8;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PGPKey", true) || SBStrUtils.__Global.StringEquals(name, "PGP Key", true))
            {
                return 9;
            }
            else
                return -1;
        }

        /// <summary>
        /// Maps the five state names to codes 1–5 in order. The -1 result for anything else lets
        /// X(string, string) fall back to parsing the value as an integer, so both "Active" and "2"
        /// set the same state.
        /// </summary>
        public static int Y(string name)
        {
            if (SBStrUtils.__Global.StringEquals(name, "PreActive", true))
                return 1;
            else if (SBStrUtils.__Global.StringEquals(name, "Active", true))
                return 2;
            else if (SBStrUtils.__Global.StringEquals(name, "Deactivated", true))
                return 3;
            else if (SBStrUtils.__Global.StringEquals(name, "Compromised", true))
                return 4;
            else if (SBStrUtils.__Global.StringEquals(name, "Destroyed", true))
                return 5;
            else
                return -1;
        }

        /// <summary>
        /// Spreads codes 1–5 onto bit values 1, 2, 4, 8 and 64, skipping 16 and 32. Any other input
        /// gives 0. t reverses this mapping exactly, so the two must be edited together.
        /// </summary>
        public static int X(short value)
        {
            switch (value)
            {
                case 2:
                    return 2;
                case 3:
                    return 4;
                case 4:
                    return 8;
                case 1:
                    return 1;
                case 5:
                    return 64;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Inverse of X(short): 1→1, 2→2, 4→3, 8→4, 64→5. Only a single matching bit is recognised.
        /// A combined value such as 6 (2|4) is not split into its parts and returns 0.
        /// </summary>
        public static short t(int value)
        {
            switch (value)
            {
                case 2:
                    return 2;
                case 4:
                    return 3;
                case 8:
                    return 4;
                case 1:
                    return 1;
                case 64:
                    return 5;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Passes 1 and 2 through unchanged and folds every other short value to 0.
        /// </summary>
        public static int n(short value)
        {
            switch (value)
            {
                case 1:
                    return 1;
                case 2:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Matches a block mode or key wrap name to codes 1–17. The CBC MAC entry accepts three
        /// spellings, with an underscore, a space or nothing. Unknown names return 0, not -1 as in
        /// the other name lookups, so a caller that tests for -1 will never see a miss from this
        /// method.
        /// </summary>
        public static int e(string mode)
        {
            if (SBStrUtils.__Global.StringEquals(mode, "CBC", true))
                return 1;
            else if (SBStrUtils.__Global.StringEquals(mode, "ECB", true))
                return 2;
            else if (SBStrUtils.__Global.StringEquals(mode, "PCBC", true))
                return 3;
            else if (SBStrUtils.__Global.StringEquals(mode, "CFB", true))
                return 4;
            else if (SBStrUtils.__Global.StringEquals(mode, "OFB", true))
                return 5;
            else if (SBStrUtils.__Global.StringEquals(mode, "CTR", true))
                return 6;
            else if (SBStrUtils.__Global.StringEquals(mode, "CMAC", true))
                return 7;
            else if (SBStrUtils.__Global.StringEquals(mode, "CCM", true))
                return 8;
            else if (SBStrUtils.__Global.StringEquals(mode, "GCM", true))
                return 9;
            else if (SBStrUtils.__Global.StringEquals(mode, "CBC_MAC", true) || SBStrUtils.__Global.StringEquals(mode, "CBC MAC", true) || SBStrUtils.__Global.StringEquals(mode, "CBCMAC", true))
                return 10;
            else if (SBStrUtils.__Global.StringEquals(mode, "XTS", true))
                return 11;
            else if (SBStrUtils.__Global.StringEquals(mode, "AESKEYWRAPPADDING", true))
                return 12;
            else if (SBStrUtils.__Global.StringEquals(mode, "NISTKEYWRAP", true))
                return 13;
            else if (SBStrUtils.__Global.StringEquals(mode, "X9102AESKW", true))
                return 14;
            else if (SBStrUtils.__Global.StringEquals(mode, "X9102TDKW", true))
                return 15;
            else if (SBStrUtils.__Global.StringEquals(mode, "X9102AKW1", true))
                return 16;
            else if (SBStrUtils.__Global.StringEquals(mode, "X9102AKW2", true))
                return 17;
            else
                return 0;
        }

        /// <summary>
        /// Maps padding names to codes 2–10. The default is 1, not a failure marker, so an empty,
        /// misspelled or unknown name is indistinguishable from whatever setting code 1 is.
        /// </summary>
        public static int D(string padding)
        {
            if (SBStrUtils.__Global.StringEquals(padding, "OAEP", true))
                return 2;
            else if (SBStrUtils.__Global.StringEquals(padding, "PKCS5", true))
                return 3;
            else if (SBStrUtils.__Global.StringEquals(padding, "SSL3", true))
                return 4;
            else if (SBStrUtils.__Global.StringEquals(padding, "ZEROS", true))
                return 5;
            else if (SBStrUtils.__Global.StringEquals(padding, "ANSIX923", true))
                return 6;
            else if (SBStrUtils.__Global.StringEquals(padding, "ISO10126", true))
                return 7;
            else if (SBStrUtils.__Global.StringEquals(padding, "PKCS1", true))
                return 8;
            else if (SBStrUtils.__Global.StringEquals(padding, "X931", true))
                return 9;
            else if (SBStrUtils.__Global.StringEquals(padding, "PSS", true))
                return 10;
            else
                return 1;
        }

        /// <summary>
        /// First tries the text as a dotted object identifier. If that gives no usable curve, it
        /// falls back to a long list of named curves, each matched either against an aT.qC value or
        /// against an uppercase plain name. The result is a curve code, or -1 when nothing matches.
        /// </summary>
        public static int P(string curveName)
        {
            int curve;
            try
            {
                // StrToOID parses curveName, GetCurveByOID finds the library's curve, and
                // KMIPEllipticCurve converts that to the KMIP numbering. A name that is not an
                // identifier will normally fail somewhere in this chain.
                curve = SBECCommon.__Global.GetCurveByOID(SBStrUtils.__Global.StrToOID(curveName));
                curve = SBKMIPCommon.__Global.KMIPEllipticCurve(curve);
            }
            catch (Exception)
            {
                // Any exception from the identifier path is swallowed and turned into -1. The name
                // list below is then tried instead of the error being reported.
                curve = -1;
            }
            // The else-if chain stops at its first match. Several NIST_ entries reuse an aT.qC key
            // already tested earlier (25099, 25102, 25103 and 25108–25121), and both entries give
            // the same code. For example, SECP384R1 and NIST_P384 both give 10, so only the plain
            // NIST_ name is new there. The plain names for codes 1 and 7 appear only as NIST_P192
            // and NIST_P256.
            if (curve == -1)
                if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25089), true) || SBStrUtils.__Global.StringEquals(curveName, "SECP112R1", true))
                    curve = 16;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25090), true) || SBStrUtils.__Global.StringEquals(curveName, "SECP112R2", true))
                    curve = 17;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25091), true) || SBStrUtils.__Global.StringEquals(curveName, "SECP128R1", true))
                    curve = 18;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25092), true) || SBStrUtils.__Global.StringEquals(curveName, "SECP128R2", true))
                    curve = 19;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25093), true) || SBStrUtils.__Global.StringEquals(curveName, "SECP160K1", true))
                    curve = 20;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25094), true) || SBStrUtils.__Global.StringEquals(curveName, "SECP160R1", true))
                    curve = 21;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25095), true) || SBStrUtils.__Global.StringEquals(curveName, "SECP160R2", true))
                    curve = 22;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25096), true) || SBStrUtils.__Global.StringEquals(curveName, "SECP192K1", true))
                    curve = 23;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25098), true) || SBStrUtils.__Global.StringEquals(curveName, "SECP224K1", true))
                    curve = 24;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25099), true) || SBStrUtils.__Global.StringEquals(curveName, "SECP224R1", true))
                    curve = 4;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25100), true) || SBStrUtils.__Global.StringEquals(curveName, "SECP256K1", true))
                    curve = 25;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25102), true) || SBStrUtils.__Global.StringEquals(curveName, "SECP384R1", true))
                    curve = 10;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25103), true) || SBStrUtils.__Global.StringEquals(curveName, "SECP521R1", true))
                    curve = 13;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25104), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT113R1", true))
                    curve = 26;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25105), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT113R2", true))
                    curve = 27;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25106), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT131R1", true))
                    curve = 28;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25107), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT131R2", true))
                    curve = 29;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25108), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT163K1", true))
                    curve = 2;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25109), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT163R1", true))
                    curve = 30;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25110), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT163R2", true))
                    curve = 3;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25111), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT193R1", true))
                    curve = 31;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25112), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT193R2", true))
                    curve = 32;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25113), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT233K1", true))
                    curve = 5;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25114), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT233R1", true))
                    curve = 6;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25115), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT239K1", true))
                    curve = 33;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25116), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT283K1", true))
                    curve = 8;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25117), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT283R1", true))
                    curve = 9;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25118), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT409K1", true))
                    curve = 11;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25119), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT409R1", true))
                    curve = 12;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25120), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT571K1", true))
                    curve = 14;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25121), true) || SBStrUtils.__Global.StringEquals(curveName, "SECT571R1", true))
                    curve = 15;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25122), true) || SBStrUtils.__Global.StringEquals(curveName, "PRIME192V2", true))
                    curve = 34;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25123), true) || SBStrUtils.__Global.StringEquals(curveName, "PRIME192V3", true))
                    curve = 35;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25124), true) || SBStrUtils.__Global.StringEquals(curveName, "PRIME239V1", true))
                    curve = 36;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25125), true) || SBStrUtils.__Global.StringEquals(curveName, "PRIME239V2", true))
                    curve = 37;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25126), true) || SBStrUtils.__Global.StringEquals(curveName, "PRIME239V3", true))
                    curve = 38;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25127), true) || SBStrUtils.__Global.StringEquals(curveName, "C2PNB163V1", true))
                    curve = 39;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25128), true) || SBStrUtils.__Global.StringEquals(curveName, "C2PNB163V2", true))
                    curve = 40;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25129), true) || SBStrUtils.__Global.StringEquals(curveName, "C2PNB163V3", true))
                    curve = 41;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25130), true) || SBStrUtils.__Global.StringEquals(curveName, "C2PNB176W1", true))
                    curve = 42;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25131), true) || SBStrUtils.__Global.StringEquals(curveName, "C2TNB191V1", true))
                    curve = 43;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25132), true) || SBStrUtils.__Global.StringEquals(curveName, "C2TNB191V2", true))
                    curve = 44;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25133), true) || SBStrUtils.__Global.StringEquals(curveName, "C2TNB191V3", true))
                    curve = 45;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25136), true) || SBStrUtils.__Global.StringEquals(curveName, "C2PNB208W1", true))
                    curve = 46;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25137), true) || SBStrUtils.__Global.StringEquals(curveName, "C2TNB239V1", true))
                    curve = 47;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25138), true) || SBStrUtils.__Global.StringEquals(curveName, "C2TNB239V2", true))
                    curve = 48;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25139), true) || SBStrUtils.__Global.StringEquals(curveName, "C2TNB239V3", true))
                    curve = 49;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25142), true) || SBStrUtils.__Global.StringEquals(curveName, "C2PNB272W1", true))
                    curve = 50;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25143), true) || SBStrUtils.__Global.StringEquals(curveName, "C2PNB304W1", true))
                    curve = 51;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25144), true) || SBStrUtils.__Global.StringEquals(curveName, "C2TNB359V1", true))
                    curve = 52;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25145), true) || SBStrUtils.__Global.StringEquals(curveName, "C2PNB368W1", true))
                    curve = 53;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25146), true) || SBStrUtils.__Global.StringEquals(curveName, "C2TNB431R1", true))
                    curve = 54;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25097), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_P192", true))
                    curve = 1;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25099), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_P224", true))
                    curve = 4;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25101), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_P256", true))
                    curve = 7;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25102), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_P384", true))
                    curve = 10;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25103), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_P521", true))
                    curve = 13;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25110), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_B163", true))
                    curve = 3;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25114), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_B233", true))
                    curve = 6;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25117), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_B283", true))
                    curve = 9;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25119), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_B409", true))
                    curve = 12;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25121), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_B571", true))
                    curve = 15;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25108), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_K163", true))
                    curve = 2;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25113), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_K233", true))
                    curve = 5;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25116), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_K283", true))
                    curve = 8;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25118), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_K409", true))
                    curve = 11;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25120), true) || SBStrUtils.__Global.StringEquals(curveName, "NIST_K571", true))
                    curve = 14;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25153), true) || SBStrUtils.__Global.StringEquals(curveName, "BRAINPOOLP160R1", true))
                    curve = 55;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25154), true) || SBStrUtils.__Global.StringEquals(curveName, "BRAINPOOLP160T1", true))
                    curve = 56;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25155), true) || SBStrUtils.__Global.StringEquals(curveName, "BRAINPOOLP192R1", true))
                    curve = 57;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25156), true) || SBStrUtils.__Global.StringEquals(curveName, "BRAINPOOLP192T1", true))
                    curve = 58;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25157), true) || SBStrUtils.__Global.StringEquals(curveName, "BRAINPOOLP224R1", true))
                    curve = 59;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25158), true) || SBStrUtils.__Global.StringEquals(curveName, "BRAINPOOLP224T1", true))
                    curve = 60;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25159), true) || SBStrUtils.__Global.StringEquals(curveName, "BRAINPOOLP256R1", true))
                    curve = 61;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25160), true) || SBStrUtils.__Global.StringEquals(curveName, "BRAINPOOLP256T1", true))
                    curve = 62;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25161), true) || SBStrUtils.__Global.StringEquals(curveName, "BRAINPOOLP320R1", true))
                    curve = 63;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25162), true) || SBStrUtils.__Global.StringEquals(curveName, "BRAINPOOLP320T1", true))
                    curve = 64;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25163), true) || SBStrUtils.__Global.StringEquals(curveName, "BRAINPOOLP384R1", true))
                    curve = 65;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25164), true) || SBStrUtils.__Global.StringEquals(curveName, "BRAINPOOLP384T1", true))
                    curve = 66;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25165), true) || SBStrUtils.__Global.StringEquals(curveName, "BRAINPOOLP512R1", true))
                    curve = 67;
                else if (SBStrUtils.__Global.StringEquals(curveName, aT.qC(25166), true) || SBStrUtils.__Global.StringEquals(curveName, "BRAINPOOLP512T1", true))
                    curve = 68;
            // Is still -1 when the identifier path failed and no name in the list matched.
            return curve;
        }

        /// <summary>
        /// Gives a readable label for an operation code from 1 to 41, suited to logging or display.
        /// Any other value, including 0 and negatives, gives "Unknown" rather than throwing.
        /// </summary>
        public static string FK(int operation)
        {
            switch (operation)
            {
                case 1:
                    return "Create";
                case 2:
                    return "Create keypair";
                case 3:
                    return "Register";
                case 4:
                    return "Re-key";
                case 5:
                    return "Derive key";
                case 6:
                    return "Certify";
                case 7:
                    return "Re-certify";
                case 8:
                    return "Locate";
                case 9:
                    return "Check";
                case 10:
                    return "Get";
                case 11:
                    return "Get attributes";
                case 12:
                    return "Get attribute list";
                case 13:
                    return "Add attribute";
                case 14:
                    return "Modify attribute";
                case 15:
                    return "Delete attribute";
                case 16:
                    return "Obtain lease";
                case 17:
                    return "Get usage allocation";
                case 18:
                    return "Activate";
                case 19:
                    return "Revoke";
                case 20:
                    return "Destroy";
                case 21:
                    return "Archive";
                case 22:
                    return "Recover";
                case 23:
                    return "Validate";
                case 24:
                    return "Query";
                case 25:
                    return "Cancel";
                case 26:
                    return "Pool";
                case 27:
                    return "Notify";
                case 28:
                    return "Put";
                case 29:
                    return "Re-key keypair";
                case 30:
                    return "Discover versions";
                case 31:
                    return "Encrypt";
                case 32:
                    return "Decrypt";
                case 33:
                    return "Sign";
                case 34:
                    return "Signature verify";
                case 35:
                    return "Mac";
                case 36:
                    return "Mac verify";
                case 37:
                    return "RNG retrieve";
                case 38:
                    return "RNG seed";
                case 39:
                    return "Hash";
                case 40:
                    return "Create split key";
                case 41:
                    return "Join split key";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Labels the four derivation method codes and returns "Unknown" for any other value.
        /// </summary>
        public static string FF(int method)
        {
            switch (method)
            {
                case 1:
                    return "PBKDF2";
                case 2:
                    return "Hash";
                case 3:
                    return "HMAC";
                case 4:
                    return "Encrypt";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Builds a KMIP attribute from its name and a text value. The factory picks the attribute
        /// class from the name; then the value is parsed according to that class. Typed enum
        /// attributes try the name converters above and then a plain integer. String, integer,
        /// date, boolean and custom attributes take the text directly. Any other class has the
        /// value decoded as an encoded node.
        /// </summary>
        public static SBKMIPAttributes.TElKMIPAttribute X(string name, string value)
        {
            // The factory is created here and handed to aT.j in the outer finally. An exception
            // thrown by CreateInstance is not caught in this method; it passes through that
            // finally to the caller.
            SBKMIPAttributes.TElKMIPAttributeFactory factory = new SBKMIPAttributes.TElKMIPAttributeFactory();
            bool needsDecode = false;
            SBKMIPAttributes.TElKMIPAttribute attribute = null;
            int code;
            object obj;
            try
            {
                needsDecode = false;
                // The concrete type returned for this name decides which of the branches below
                // applies. The is-tests run in a fixed order, so a type matched earlier wins over
                // a later base-type test.
                attribute = factory.CreateInstance(name);
                try
                {
                    if (attribute is SBKMIPAttributes.TElKMIPStateAttribute)
                    {
                        // A state value may be a name from Y or a number. For example,
                        // "Deactivated" gives 3 directly, while "3" gives -1 from Y and is then
                        // parsed as the integer 3.
                        code = Y(value);
                        if (code == -1)
                            code = SBStrUtils.__Global.StrToInt(value);
                        (attribute as SBKMIPAttributes.TElKMIPStateAttribute).Value = code;
                    }
                    else
                    {
                        if (attribute is SBKMIPAttributes.TElKMIPObjectTypeAttribute)
                        {
                            code = I(value);
                            if (code == -1)
                                code = SBStrUtils.__Global.StrToInt(value);
                            (attribute as SBKMIPAttributes.TElKMIPObjectTypeAttribute).Value = code;
                        }
                        else
                        {
                            if (attribute is SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute)
                            {
                                // Names are tried against R's table first and then K/q's table.
                                // Only when both return -1 is the text parsed as an integer, so an
                                // algorithm name that both tables know resolves through R.
                                code = R(value);
                                if (code == -1)
                                    code = q(value);
                                if (code == -1)
                                    code = SBStrUtils.__Global.StrToInt(value);
                                (attribute as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value = code;
                            }
                            else
                            {
                                if (attribute is SBKMIPAttributes.TElKMIPDigitalSignatureAlgorithmAttribute)
                                {
                                    code = M(value);
                                    if (code == -1)
                                        code = SBStrUtils.__Global.StrToInt(value);
                                    (attribute as SBKMIPAttributes.TElKMIPDigitalSignatureAlgorithmAttribute).Value = code;
                                }
                                else
                                {
                                    // String and custom attributes take the value text unchanged.
                                    // An integer attribute accepts only numeric text, with no name
                                    // lookup.
                                    if (attribute is SBKMIPAttributes.TElKMIPStringAttribute)
                                        (attribute as SBKMIPAttributes.TElKMIPStringAttribute).Value = value;
                                    else
                                    {
                                        if (attribute is SBKMIPAttributes.TElKMIPIntegerAttribute)
                                            (attribute as SBKMIPAttributes.TElKMIPIntegerAttribute).Value = SBStrUtils.__Global.StrToInt(value);
                                        else
                                        {
                                            // The date text is converted by aT.e. A failure there
                                            // lands in the catch below, like every other failure
                                            // in these branches.
                                            if (attribute is SBKMIPAttributes.TElKMIPDateTimeAttribute)
                                                (attribute as SBKMIPAttributes.TElKMIPDateTimeAttribute).Value = aT.e(value);
                                            else
                                            {
                                                if (attribute is SBKMIPAttributes.TElKMIPBooleanAttribute)
                                                {
                                                    // Only "true" or "1" set true, compared through
                                                    // StringEquals with its third argument true. Every
                                                    // other text, including "yes" and an empty string,
                                                    // sets false rather than failing.
                                                    if (SBStrUtils.__Global.StringEquals(value, "true", true) || SBStrUtils.__Global.StringEquals(value, "1", true))
                                                        (attribute as SBKMIPAttributes.TElKMIPBooleanAttribute).Value = true;
                                                    else
                                                        (attribute as SBKMIPAttributes.TElKMIPBooleanAttribute).Value = false;
                                                }
                                                else
                                                {
                                                    // needsDecode is set only here, for attribute
                                                    // classes not matched above. It is the single route
                                                    // into the node decoding further down.
                                                    if (attribute is SBKMIPAttributes.TElKMIPCustomAttribute)
                                                        (attribute as SBKMIPAttributes.TElKMIPCustomAttribute).Value = value;
                                                    else
                                                        needsDecode = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Catches any failure while setting a typed value, such as numeric parsing of
                    // text that is neither a known name nor a number. The attribute is passed
                    // through aT.j, and whatever aT.j leaves is returned. needsDecode is still
                    // false in this case, so decoding is not attempted afterwards.
                    obj = attribute;
                    aT.j(ref obj);
                    attribute = (SBKMIPAttributes.TElKMIPAttribute)obj;
                }

                // Decoding is tried with three formats in a fixed order: XML, then JSON, then
                // TTLV. The first one that returns without an exception stops the search. The same
                // node object is handed to each attempt in turn.
                if (needsDecode)
                {
                    bool decoded = false;
                    SBKMIPEncodingCommon.TElKMIPNode node = new SBKMIPEncodingCommon.TElKMIPNode();
                    try
                    {
                        // Each encoder is used for one Decode call and then passed through aT.j in
                        // its own finally. The same variable is then reused for the next format,
                        // so the finally must run before the next assignment.
                        SBKMIPMessageEncoding.TElKMIPEncoder encoder = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder();
                        try
                        {
                            try
                            {
                                // The value string is converted to bytes with BytesOfString before
                                // decoding. decoded is set only when Decode returns normally; an
                                // exception leaves it false, and the next format is tried.
                                encoder.Decode(SBUtils.__Global.BytesOfString(value), node);
                                decoded = true;
                            }
                            catch (Exception)
                            {
                            }
                        }
                        finally
                        {
                            obj = encoder;
                            aT.j(ref obj);
                            encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)obj;
                        }
                        // JSON is tried only if XML failed, which stops a later format from
                        // overwriting a node the XML decoder already filled.
                        if (!decoded)
                        {
                            encoder = new SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder();
                            try
                            {
                                try
                                {
                                    encoder.Decode(SBUtils.__Global.BytesOfString(value), node);
                                    decoded = true;
                                }
                                catch (Exception)
                                {
                                }
                            }
                            finally
                            {
                                obj = encoder;
                                aT.j(ref obj);
                                encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)obj;
                            }
                        }
                        // TTLV is the last attempt. If it also throws, decoded stays false and the
                        // else branch below handles the attribute.
                        if (!decoded)
                        {
                            encoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
                            try
                            {
                                try
                                {
                                    encoder.Decode(SBUtils.__Global.BytesOfString(value), node);
                                    decoded = true;
                                }
                                catch (Exception)
                                {
                                }
                            }
                            finally
                            {
                                obj = encoder;
                                aT.j(ref obj);
                                encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)obj;
                            }
                        }
                        if (decoded)
                        {
                            try
                            {
                                // The attribute reads its value from the decoded node. An
                                // exception here is caught, and the attribute is passed through
                                // aT.j, the same as when every decoder fails.
                                attribute.LoadFromNode(node);
                            }
                            catch (Exception)
                            {
                                obj = attribute;
                                aT.j(ref obj);
                                attribute = (SBKMIPAttributes.TElKMIPAttribute)obj;
                            }
                        }
                        else
                        {
                            // No format could decode the value, so the attribute goes through
                            // aT.j, and whatever that leaves is returned.
                            obj = attribute;
                            aT.j(ref obj);
                            attribute = (SBKMIPAttributes.TElKMIPAttribute)obj;
                        }

                    }
                    finally
                    {
                        // The node is passed to aT.j whether decoding succeeded or not. By then
                        // the attribute has already loaded from it.
                        obj = node;
                        aT.j(ref obj);
                        node = (SBKMIPEncodingCommon.TElKMIPNode)obj;
                    }
                }
            }
            finally
            {
                obj = factory;
                aT.j(ref obj);
                factory = (SBKMIPAttributes.TElKMIPAttributeFactory)obj;
            }

            // The result may be a typed attribute, or whatever aT.j left in the variable on a
            // failure path. Callers must be ready for either outcome.
            return attribute;
        }

        /// <summary>
        /// Reverse of X(string, string): renders an attribute's value as text. The is-tests are
        /// checked in a fixed order: string, integer, date, boolean, custom, and finally XML. Any
        /// class not listed is saved to a node and encoded as XML, which is the first format X
        /// tries when decoding.
        /// </summary>
        public static string Fg(SBKMIPAttributes.TElKMIPAttribute attribute)
        {
            string result = "";
            if (attribute is SBKMIPAttributes.TElKMIPStringAttribute)
                result = (attribute as SBKMIPAttributes.TElKMIPStringAttribute).Value;
            else
            {
                // Integer, date and boolean values are formatted by aT.qC, aT.U and aT.qX
                // respectively, so their text form depends on those helpers.
                if (attribute is SBKMIPAttributes.TElKMIPIntegerAttribute)
                    result = aT.qC((attribute as SBKMIPAttributes.TElKMIPIntegerAttribute).Value);
                else
                {
                    if (attribute is SBKMIPAttributes.TElKMIPDateTimeAttribute)
                        result = aT.U((attribute as SBKMIPAttributes.TElKMIPDateTimeAttribute).Value);
                    else
                    {
                        if (attribute is SBKMIPAttributes.TElKMIPBooleanAttribute)
                            result = aT.qX((attribute as SBKMIPAttributes.TElKMIPBooleanAttribute).Value);
                        else
                        {
                            if (attribute is SBKMIPAttributes.TElKMIPCustomAttribute)
                                result = (attribute as SBKMIPAttributes.TElKMIPCustomAttribute).Value;
                            else
                            {
                                // Both the node and the XML encoder are created before the try.
                                // The finally then releases both even if SaveToNode or Encode
                                // throws; the exception still propagates to the caller.
                                SBKMIPEncodingCommon.TElKMIPNode node = new SBKMIPEncodingCommon.TElKMIPNode();
                                SBKMIPMessageEncoding.TElKMIPEncoder encoder = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder();
                                try
                                {
                                    // SaveToNode is called with false as its second argument, and
                                    // the encoded bytes are turned back into a string with
                                    // StringOfBytes.
                                    attribute.SaveToNode(node, false);
                                    result = SBUtils.__Global.StringOfBytes(encoder.Encode(node));
                                }
                                finally
                                {
                                    object obj = node;
                                    aT.j(ref obj);
                                    node = (SBKMIPEncodingCommon.TElKMIPNode)obj;
                                    obj = encoder;
                                    aT.j(ref obj);
                                    encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)obj;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Turns codes 1–6 into bit values 1 to 32 and turns 7 into 256, skipping 64 and 128.
        /// Everything else gives 0.
        /// </summary>
        public static int Fq(int value)
        {
            switch (value)
            {
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                    return 4;
                case 4:
                    return 8;
                case 5:
                    return 16;
                case 6:
                    return 32;
                case 7:
                    return 256;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Applies a cipher suite list such as "A,-B;+C" to the server. Commas and semicolons both
        /// separate entries. A leading '-' disables an entry, and a leading '+' or no sign enables
        /// it. Each enabled suite that is named also gets a priority. The first enabled match gets
        /// 10000, the next 9999, and so on. For "A,-B,C", A gets 10000, B is switched off, and C
        /// gets 9999.
        /// </summary>
        public static void e(SBKMIPSimpleServer.TElKMIPSimpleServer server, string cipherSuites)
        {
            int priority = 10000;
            // Commas are rewritten to semicolons so that only one separator needs splitting. Both
            // styles, and a mix of them, therefore work.
            string item = SBStrUtils.__Global.StringReplace(cipherSuites, ",", ";");
            string[] items = SBStrUtils.__Global.StringSplit(item, ';', true);
            // A null split result gives an upper bound of -1, so the loop body never runs, and the
            // server is left unchanged.
            int uBound = (items != null ? (items.Length) : 0) - 1;
            for (int i = 0; i <= uBound; i++)
            {
                item = items[i];
                bool enable = true;
                // A '-' sign turns this entry into a disable. The sign is then stripped with
                // StringRemove(item, 0, 1), so the remaining text is compared as a bare suite
                // name.
                if (item[aT.f()] == '-')
                    enable = false;
                if (item[aT.f()] == '-' || item[aT.f()] == '+')
                    item = SBStrUtils.__Global.StringRemove(item, 0, 1);
                // "all" is tested with ==, an exact ordinal comparison, unlike the StringEquals
                // name matches below. It switches every index from 0 to 241 but assigns no
                // priorities. The name search below still runs for this entry.
                if (item == "all")
                {
                    for (short index = 0; index <= 241; index++)
                        server[index] = enable;
                }
                // Walks the 242 suite names in index order and stops at the first match. A name
                // that matches nothing is ignored without error, so a misspelled suite is simply
                // skipped.
                for (short suite = 0; suite <= 241; suite++)
                {
                    if (SBStrUtils.__Global.StringEquals(item, SBSSLConstants.__Global.SSLCipherSuiteNames[suite], true))
                    {
                        server[suite] = enable;
                        if (enable)
                        {
                            // Priority drops by one only for enabled matches. Earlier entries in
                            // the list end up with higher numbers, and a disabled entry uses up no
                            // priority value.
                            server.set_SSLCipherSuitePriorities(suite, priority);
                            priority--;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same list syntax as the cipher suite method: comma or semicolon separators, and '-' to
        /// disable or '+' to enable. It switches elliptic curves by number with set_ECCurves and
        /// assigns no priorities.
        /// </summary>
        public static void h(SBKMIPSimpleServer.TElKMIPSimpleServer server, string curves)
        {
            string item = SBStrUtils.__Global.StringReplace(curves, ",", ";");
            string[] items = SBStrUtils.__Global.StringSplit(item, ';', true);
            int uBound = (items != null ? (items.Length) : 0) - 1;
            for (int i = 0; i <= uBound; i++)
            {
                item = items[i];
                bool enable = true;
                if (item[aT.f()] == '-')
                    enable = false;
                if (item[aT.f()] == '-' || item[aT.f()] == '+')
                    item = SBStrUtils.__Global.StringRemove(item, 0, 1);
                // "all" again uses an exact == match and covers curve numbers 1 to 30.
                if (item == "all")
                {
                    for (int index = 1; index <= 30; index++)
                        server.set_ECCurves(index, enable);
                }
                // Curve numbers start at 1, but the names array starts at 0, so the name for curve
                // n is read at index n - 1. For example, curve 1 is compared with
                // SSLEllipticCurvesNames[0].
                for (int curve = 1; curve <= 30; curve++)
                {
                    if (SBStrUtils.__Global.StringEquals(item, SBSSLConstants.__Global.SSLEllipticCurvesNames[curve - 1], true))
                    {
                        server.set_ECCurves(curve, enable);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies general settings and TLS settings onto the server in one pass. ConfigureTLS runs
        /// first. The cipher suite and curve lists from e and h follow, and then versions, options,
        /// renegotiation mode, the TLS flag and client authentication.
        /// </summary>
        public static void q(SBKMIPSimpleServer.TElKMIPSimpleServer server, Xq settings, Xa tlsSettings)
        {
            server.Timeout = settings.kB();
            server.UseIPv6 = settings.uk();
            server.IncomingSpeedLimit = settings.uE();
            server.OutgoingSpeedLimit = settings.ux();
            // Appending "" turns a null host into an empty string. The host is assigned only when
            // the text is non-empty, so both null and "" leave the server's current Host as it is.
            if ((settings.kZ()+"").Length > 0)
                server.Host = settings.kZ();
            server.ConfigureTLS(tlsSettings.kP());
            // The cipher suite and curve lists are applied after ConfigureTLS. Their per-entry
            // switches and priorities are therefore the values set last.
            e(server, tlsSettings.kc());
            h(server, tlsSettings.kT());
            server.SSLVersions = tlsSettings.ka();
            server.SSLOptions = tlsSettings.kg();
            server.RenegotiationAttackPreventionMode = tlsSettings.kU();
            server.UseTLS = tlsSettings.kj();
            // A client authentication setting of 0 turns it off. A value of 1 requests a client
            // certificate. Any other value, including negatives or 2, requires one.
            if (tlsSettings.kW() == 0)
                server.SSLClientAuthentication = false;
            else
            {
                server.SSLClientAuthentication = true;
                if (tlsSettings.kW() == 1)
                    server.SSLAuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
                else
                    server.SSLAuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
            }
        }
    }
}
