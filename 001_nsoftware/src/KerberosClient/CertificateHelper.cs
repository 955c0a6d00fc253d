/*
 * Converts certificate keys into .NET RSAParameters and DSAParameters, or into local EC and EdDSA
 * parameter objects, and from those into XML key values or PKCS#8 structures. It also wraps base64
 * and PEM encoding, password-based encryption of key bytes, and the check of whether a certificate
 * chain is trusted. Each Export method takes the private and public key objects from a Certificate
 * and drops any half the certificate cannot supply. It then passes the pair to a Build method that
 * fills only the fields present. Trust checking picks a path by platform: native evaluation, the
 * system root store, or CA files named in a semicolon-separated list. Store reads and file reads
 * are cached in SharedStateInstance under a name or a path, so later calls reuse lists built
 * earlier.
 */
namespace KerberosClient {
    internal partial class CertificateHelper {
        /// <summary>
        /// Several of these ids also act as sizes or codes further down: AesBlockSize sets a
        /// 16-byte key length, CurveBrainpoolP512T1 a 24-byte 3DES key length, and
        /// CurveBrainpoolP384T1 and CurveBrainpoolP512T1 are the time-type codes. Changing a value
        /// here changes that behaviour too.
        /// </summary>
        public const int KeyTypeAny = 99;
        public const int KeyType0 = 0;
        public const int KeyType1 = 1;
        public const int KeyType2 = 2;
        public const int KeyType3 = 3;
        public const int KeyType4 = 4;
        public const int KeyType5 = 5;
        public const int KeyType6 = 6;
        public const int KeyType7 = 7;
        public const int KeyType8 = 8;
        public const int KeyType9 = 9;
        /// <summary>
        /// CurveBrainpoolP192R1 (12) is also the string tag that GetAsn1String tests, so it is not
        /// only a curve id.
        /// </summary>
        public const int CurveSecp256k1 = 10;
        public const int CurveBrainpoolP160R1 = 11;
        public const int CurveBrainpoolP192R1 = 12;
        public const int CurveBrainpoolP224R1 = 13;
        public const int BrainpoolP256Curve = 14;
        public const int CurveBrainpoolP320R1 = 15;
        public const int AesBlockSize = 16;
        public const int BrainpoolP512Curve = 17;
        public const int CurveBrainpoolP160T1 = 18;
        public const int CurveBrainpoolP192T1 = 19;
        public const int CurveBrainpoolP224T1 = 20;
        public const int BcfksHeaderlessFormat = 21;
        public const int BcfksFormat = 22;
        public const int CurveBrainpoolP384T1 = 23;
        public const int CurveBrainpoolP512T1 = 24;
        public const int ResultUnknown = -1;
        public const int Result0 = 0;
        public const int Result1 = 1;
        public const int Result2 = 2;
        public const int Result3 = 3;
        public const int Result4 = 4;
        public const int ByteMask = 0xFF;
        public const int FlagOff = 0;
        public const int FlagOn = 1;
        public const int Option1 = 1;
        public const int Option2 = 2;
        public const int Option4 = 4;
        public const int Option8 = 8;
        /// <summary>
        /// Public key algorithm names as they are written in SSH key blobs.
        /// </summary>
        public const string EcdsaP256KeyType = "ecdsa-sha2-nistp256";
        public const string EcdsaP384KeyType = "ecdsa-sha2-nistp384";
        public const string EcdsaP521KeyType = "ecdsa-sha2-nistp521";
        public const string SshRsaName = "ssh-rsa";
        public const string SshDssName = "ssh-dss";
        public const string SshEd25519Name = "ssh-ed25519";
        public const string SshEd448Name = "ssh-ed448";
        /// <summary>
        /// Marker string that opens the OpenSSH private key format.
        /// </summary>
        public const string OpenSshKeyMagic = "openssh-key-v1";
        /// <summary>
        /// Semicolon-separated, so the value can be passed as the path list that
        /// LoadCertificateFiles splits on ";".
        /// </summary>
        public const string CaBundlePaths = "/etc/ssl/ca-bundle.pem;" +
            "/etc/pki/tls/certs/ca-bundle.crt;" +
            "/etc/ssl/certs/ca-certificates.crt;" +
            "/etc/pki/tls/cacert.pem";
        private const int ParseState0 = 0;
        private const int ParseState1 = 1;
        private const int ParseState2 = 2;
        private const int ParseState3 = 3;
        private const int ParseState4 = 4;
        private const int ParseState5 = 5;
        private const int ParseFinalState = 100;
        /// <summary>
        /// Returns true only for the eleven ids compared below. Every other value gives false,
        /// including ids declared above but not listed; for example 99 or 16 gives true, while 1 or
        /// 3 gives false.
        /// </summary>
        public static bool
        IsKnownKeyType(int e) {
            return (
                        (e == KeyTypeAny) ||
                        (e == BcfksHeaderlessFormat) ||
                        (e == KeyType4) ||
                        (e == CurveBrainpoolP160T1) ||
                        (e == CurveBrainpoolP160R1) ||
                        (e == KeyType6) ||
                        (e == KeyType2) ||
                        (e == BrainpoolP256Curve) ||
                        (e == KeyType8) ||
                        (e == CurveBrainpoolP224R1) ||
                        (e == AesBlockSize)
                    );
        }
        public static DateFormatter
        BuildSshPacket(int e,
                string o)           // message
        {
            // e is used only in the equality test against 23, so every other value passes false as
            // the flag to _O5D.
            return DateFormatter._O5D(o, (e == CurveBrainpoolP384T1))._9sE();
        }
        public static SshBlob
        DecodeBlob( string e ) {
            // No check is made on e here. The text is base64-decoded first and the bytes are then
            // loaded into the new blob with _cZc.
            SshBlob o = new SshBlob();
            o._cZc(Base64Codec._k0E(e));
            return o;
        }
        public static string // String
        EncodeBlob(   SshBlob e ) {
            // Same as EncodeBlobWithOptions with the option set to false.
            return EncodeBlobWithOptions(e, false);
        }
        public static string // String
        EncodeBlobWithOptions(   SshBlob e,
                bool o) { // trailingCSF
            // The blob is serialized by _dnc, and o goes to the third codec argument while the
            // second is fixed at false.
            return Base64Codec._m0c(   e._dnc(), false, o);
        }
        public static string
        EncodeBytes(   byte[] e,  // byte[]
                bool o) { // trailingCSF
            // Unlike the blob variant above, o goes to the second codec argument and the third is
            // fixed at false.
            return Base64Codec._m0c(e, o, false);
        }
        // Overloaded
        public static string
        EncodeBlobBase64(   SshBlob e,
                bool o) { // trailingCFS
            // Same argument order as EncodeBytes, applied to the blob's serialized bytes. It
            // differs from EncodeBlobWithOptions only in which codec flag o sets.
            return Base64Codec._m0c(   e._dnc(), o, false);
        }
        private static string // String
        GetAsn1String(   DsaAlgorithmParamsAsn e ) {
            // Tag 30 is decoded as UTF-16 big-endian text.
            if (e._Uvh == 30) {
                return TextUtil._tfd(e._px, "UTF-16BE");
            }
            // Tag 12 is compared through the constant CurveBrainpoolP192R1 and decoded with _duH;
            // any other tag falls through to _YE.
            if (e._Uvh == CurveBrainpoolP192R1) {
                return TextUtil._duH(e._px);
            }
            return TextUtil._YE(e._px);
        }
        public static string
        FormatUtcTime(    System.DateTime e,   // date
                int[] o) {          // time type
            // Two-digit-year form, built with the invariant culture so that local calendars and
            // digits cannot change it. The DateTime is not converted to UTC here, so the trailing
            // Z is only accurate if the caller passes a UTC value.
            string @as = e.ToString("yyMMddHHmmss",
                System.Globalization.DateTimeFormatInfo.InvariantInfo)
                + "Z";
            // Four-digit-year form. Both forms are built on every call, but only one is returned;
            // for hour 13, minute 5, second 9 both end in 130509Z.
            string by = e.ToString("yyyyMMddHHmmss",
                System.Globalization.DateTimeFormatInfo.InvariantInfo)
                + "Z";
            // o must be non-null with at least one element, because the chosen type code is
            // written to o[0]. Earlier years get code 23 with the short form, and later years get
            // code 24 with the long form.
            if (e.Year < 2050) {
                o[0] = CurveBrainpoolP384T1;
                return @as;
            }
            else {
                o[0] = CurveBrainpoolP512T1;
                return by;
            }
        }
        public static object // Object
        ExportRsaKey(   Certificate e ) { // Certificate
            // Same as ExportRsaKeyWithOptions with publicOnly set to false, so the private half is
            // kept whenever the certificate has one.
            return ExportRsaKeyWithOptions(e, false);
        }
        public static object // Object
        ExportRsaKeyWithOptions(   Certificate e,  // Certificate
                bool o) { // publicOnly
            // obtain para from virtual key or key
            IRsaKey @as = o ?
                null : (IRsaKey)(object)e.GetPrivateKeyObject();
            // The key handle is cast without a type test, so a handle holding another key type
            // throws InvalidCastException instead of returning null.
            IDsaKey by = (IDsaKey)(object)e.GetKeyHandle();
            // A certificate with an empty base64 encoding is treated as having no public key, so
            // only the private half, if any, is exported.
            if (e.GetBase64Certificate().Length <= 0) {
                by = null;
            }
            // Without a private key, only the modulus and exponent reach the result; if both
            // halves end up null, BuildRsaParameters returns null.
            if (!e.HasPrivateKey()) {
                @as = null;
            }
            return BuildRsaParameters(@as, by);
        }
        public static object
        BuildRsaParameters(   IRsaKey e,  // privKey
                IDsaKey o) { // pubKey
            // Callers such as ToXmlKeyValue rely on this null to tell "no key" apart from a filled
            // structure.
            if (e == null && o == null) {
                return null;
            }
            // convert to dotnet parameters
            System.Security.Cryptography.RSAParameters @as;
            @as = new System.Security.Cryptography.RSAParameters();
            // Public values are written first, so a private key present afterwards overwrites the
            // modulus with its own value.
            if (o != null) {
                @as.Modulus = ToBytes(o._sbd());
                @as.Exponent = ToBytes(o._bEd());
            }
            if (e != null) {
                @as.Modulus = ToBytes(e._sbd());
                @as.D = ToBytes(e._r5d());
                // Only the RsaFullKeyAsn form supplies the exponent and the CRT values. Any other
                // private key type contributes just the modulus and D, leaving P, Q, DP, DQ and
                // InverseQ null, and AppendXmlElement later skips null arrays.
                if ((object)e is RsaFullKeyAsn) {
                    RsaFullKeyAsn by = (RsaFullKeyAsn)(object)e;
                    @as.Exponent = ToBytes(by._kGD());
                    @as.P = ToBytes(by._Owb());
                    @as.Q = ToBytes(by._slF());
                    @as.DP = ToBytes(by._geB());
                    @as.DQ = ToBytes(by._M9c());
                    @as.InverseQ = ToBytes(by._gOD());
                }
            }
            return @as;
        }
        public static object
        ExportDsaKey(   Certificate e ) { // Certificate
            // obtain para from virtual key or key
            DsaPrivateKey o = (DsaPrivateKey)(object)e.GetPrivateKeyObject();
            // Same pattern as the RSA export, but there is no public-only option: the private half
            // is dropped only when HasPrivateKey is false.
            IConnectionHost @as = (IConnectionHost)(object)e.GetKeyHandle();
            if (e.GetBase64Certificate().Length <= 0) {
                @as = null;
            }
            if (!e.HasPrivateKey()) {
                o = null;
            }
            return BuildDsaParameters(o, @as);
        }
        public static object
        BuildDsaParameters(   DsaPrivateKey e,  // privKey
                IConnectionHost o) { // pubKey
            if (e == null && o == null) {
                return null;
            }
            // convert to dotnet parameters
            System.Security.Cryptography.DSAParameters @as;
            @as = new System.Security.Cryptography.DSAParameters();
            // The private key's domain is assigned after the public key's, so when both are
            // present P, Q and G come from the private side.
            DsaDomain by = null;
            if (o != null) {
                // The public value Y is taken from GetSession on the public key object.
                @as.Y = ToBytes(o.GetSession());
                by = o._k8D();
            }
            if (e != null) {
                @as.X = ToBytes(e._ISd());
                by = e._k8D();
            }
            // If _k8D returns null, P, Q and G stay null and only Y or X is exported.
            if (by != null) {
                @as.P = ToBytes(by._RQh());
                @as.G = ToBytes(by._XrD());
                @as.Q = ToBytes(by._cj());
            }
            return @as;
        }
        public static object
        ExportEcKey(   Certificate e ) { // Certificate
            // Same as ExportEcKeyWithOptions with publicOnly set to false.
            return ExportEcKeyWithOptions(e, false);
        }
        public static object
        ExportEcKeyWithOptions(   Certificate e,  // Certificate
                bool o) { // public only
            EcPrivateKey @as = o ?
                null : (EcPrivateKey)(object)e.GetPrivateKeyObject();
            // Cast without a type test, as in the RSA export.
            EcdsaKey by = (EcdsaKey)(object)e.GetKeyHandle();
            if (e.GetBase64Certificate().Length <= 0) {
                by = null;
            }
            if (!e.HasPrivateKey()) {
                @as = null;
            }
            return BuildEcParameters(@as, by);
        }
        public static object
        BuildEcParameters(   EcPrivateKey e,  // privKey
                EcdsaKey o) { // pubKey
            if (e == null && o == null) {
                return null;
            }
            // convert to dotnet parameters
            EcParams @as = new EcParams();
            EcCurveData by = null;
            // -1 means the curve is not yet resolved. The private key's curve is looked up first,
            // and the public key's curve is consulted only if that lookup left -1.
            int ce = -1;
            if (e != null) {
                by = e._Xjb();
                ce = EcCurveHelper._8BB(by);
                // The private scalar is passed through _ezA together with _2UE of the resolved
                // curve id.
                @as._xHb = EcParams._ezA(
                    ToBytes(e._ptb()),
                    EcParams._2UE(ce));
            }
            if (o != null) {
                by = o._Xjb();
                if (ce == -1) {
                    ce = EcCurveHelper._8BB(by);
                }
                // Both public point coordinates go through the same _ezA call as the private
                // scalar, using the curve id resolved so far.
                @as._zk = EcParams._ezA(
                    ToBytes(o._hyA()._mlE()),
                    EcParams._2UE(ce));
                @as._crc = EcParams._ezA(
                    ToBytes(o._hyA()._44b()),
                    EcParams._2UE(ce));
            }
            // An unresolved curve throws only when a curve object was actually obtained. If both
            // halves gave no curve object, the result keeps its default curve id.
            if (by != null) {
                if (ce == -1) {
                    // Error 280 with this wording is shared with BuildEdParameters.
                    throw new MailException(280,
                        "Error decoding key: Unsupported EC algorithm.");
                }
                @as._rlI = ce;
            }
            return @as;
        }
        public static object
        ExportEdKey(   Certificate e ) { // Certificate
            // obtain para from virtual key or key
            DhKey o = (DhKey)(object)e.GetPrivateKeyObject();
            // The private key object is cast to DhKey and the handle to EdKey, each without a type
            // test.
            EdKey @as = (EdKey)(object)e.GetKeyHandle();
            if (e.GetBase64Certificate().Length <= 0) {
                @as = null;
            }
            if (!e.HasPrivateKey()) {
                o = null;
            }
            return BuildEdParameters(o, @as);
        }
        public static object
        BuildEdParameters(   DhKey e,  // privKey
                EdKey o) { // pubKey
            if (e == null && o == null) {
                return null;
            }
            // convert to dotnet parameters
            EcParams @as = new EcParams();
            EdCurveId by = null;
            // As in the EC builder, the private key's curve id takes precedence. Here, however, an
            // unresolved id throws even when no curve object was obtained.
            int ce = -1;
            if (e != null) {
                by = e._5AE();
                ce = by._iPg();
                // The private bytes are stored in _arF as returned, with no resizing. ToPkcs8Ec
                // later reads _arF, and _W4C for the public bytes.
                @as._arF = e._tpA();
            }
            if (o != null) {
                by = o._Z1g();
                if (ce == -1) {
                    ce = by._iPg();
                }
                // The public key bytes are stored as returned; ToPkcs8Ec reads them only when _vDg
                // holds.
                @as._W4C = o._QGC();
            }
            if (ce == -1) {
                throw new MailException(280,
                    "Error decoding key: Unsupported EdDSA algorithm.");
            }
            @as._rlI = ce;
            return @as;
        }
        public static string
        ToXmlKeyValue(   Certificate e,  // Certificate
                bool o) { // includePrivateKey
            // A null certificate, an algorithm id other than 1 or 2, or an export that returns
            // null all yield an empty string rather than an exception.
            if (e == null) {
                return "";
            }
            if (e.GetKeyAlgorithmId() == 1) {
                // The full export is used, so the private fields are available whenever o asks
                // RsaToXml to include them.
                object @as = ExportRsaKey(e);
                if (@as == null) {
                    return "";
                }
                return RsaToXml((
                    System.Security.Cryptography.RSAParameters)@as,
                    o);
            }
            if (e.GetKeyAlgorithmId() == 2) {
                object by = ExportDsaKey(e);
                if (by == null) {
                    return "";
                }
                return DsaToXml((
                    System.Security.Cryptography.DSAParameters)by,
                    o);
            }
            return "";
        }
        public static string
        RsaToXml(   System.Security.Cryptography.RSAParameters e, // parameters
                bool o) {  // includePrivateKey
            IPWorks.KeyChecks.TextBuffer @as = new IPWorks.KeyChecks.TextBuffer();
            // The parameters are passed by ref to _TyD before any element is written, so the
            // serialized values are whatever the local copy holds after that call.
            SecureRandomSource._TyD(ref e);
            @as._WRA("<RSAKeyValue>");
            AppendXmlElement(@as, "Modulus", e.Modulus);
            AppendXmlElement(@as, "Exponent", e.Exponent);
            // Private fields are written only when o is true, in the order P, Q, DP, DQ, InverseQ,
            // D. Missing fields are skipped, so a public-only export gives just Modulus and
            // Exponent.
            if (o) {
            AppendXmlElement(@as, "P", e.P);
            AppendXmlElement(@as, "Q", e.Q);
            AppendXmlElement(@as, "DP", e.DP);
            AppendXmlElement(@as, "DQ", e.DQ);
            AppendXmlElement(@as, "InverseQ", e.InverseQ);
            AppendXmlElement(@as, "D", e.D);
            }
            @as._WRA("</RSAKeyValue>");
            return @as._PAB();
        }
        public static string
        DsaToXml(   System.Security.Cryptography.DSAParameters e, // parameters
                bool o) {  // includePrivateKey
            // _BiB runs before the buffer is created, but, as with RSA, it precedes every element
            // that is written.
            SecureRandomSource._BiB(ref e);
            IPWorks.KeyChecks.TextBuffer @as = new IPWorks.KeyChecks.TextBuffer();
            @as._WRA("<DSAKeyValue>");
            AppendXmlElement(@as, "P", e.P);
            AppendXmlElement(@as, "Q", e.Q);
            AppendXmlElement(@as, "G", e.G);
            AppendXmlElement(@as, "Y", e.Y);
            // J is written whenever it is non-empty, whatever o is; X is the only field that
            // depends on o.
            AppendXmlElement(@as, "J", e.J);
            if (o) {
                AppendXmlElement(@as, "X", e.X);
            }
            @as._WRA("</DSAKeyValue>");
            return @as._PAB();
        }
        private static void
        AppendXmlElement(   IPWorks.KeyChecks.TextBuffer e, // sb
                string o, // name
                byte[] @as) { // value
            // A null or zero-length value writes nothing at all, not even an empty element. The
            // text comes from _kdd and then _m7f applied to the bytes.
            if (@as != null && @as.Length != 0) {
                e._WRA("<" + o + ">");
                e._WRA(TextUtil._m7f(
                    TextUtil._kdd(@as, false)));
                e._WRA("</" + o + ">");
            }
        }
        private static byte[]
        ToBytes(AsnInteger e) {
            // used to convert bigints for dotnet support
            if (e == null) {
                // A null integer gives a null array, which leaves the matching parameter field
                // unset and later unwritten.
                return null;
            }
            return e._y4i();
        }
        private static System.Collections.Generic.List<
            Certificate> ReadCertificateStore(   string e,     // storeName
            System.Security.Cryptography.X509Certificates.StoreLocation o) { // location
            System.Security.Cryptography.X509Certificates.X509Store @as = null;
                System.Collections.Generic.List<
                    Certificate> by = new
                    System.Collections.Generic.List<
                    Certificate>();
            try {
                // Any exception, from opening the store or from reading an entry, ends the loop.
                // What was gathered so far is returned, so the list may be partial or empty but is
                // never null.
                @as = new System.Security.Cryptography.X509Certificates.X509Store(e, o);
                @as.Open(
                    System.Security.Cryptography.X509Certificates.
                    OpenFlags.ReadOnly);
                foreach (
                    System.Security.Cryptography.X509Certificates.X509Certificate2
                    @ey in @as.Certificates)
                {
                    by.Add(new
                        Certificate(@ey.RawData));
                }
            }
            catch (System.Exception) {
                // ignore
            }
            finally {
                // Close runs after a failure too; the null check covers a failure inside the
                // X509Store constructor.
                if (@as != null) {
                    @as.Close();
                }
            }
            return by;
        }
        public static System.Collections.Generic.List<
            Certificate> GetWindowsIntermediateCas( bool e ) { // getAll
            // The list is cached under a key that depends on getAll, so each getAll value keeps
            // its own list of whether LocalMachine entries are present. An empty list is
            // cached too.
            string @as = e ? "WINDOWS_INTERMEDIATE_CAS_ALL" : "WINDOWS_INTERMEDIATE_CAS";
            System.Collections.Generic.List<
                Certificate> o = SharedStateInstance._Cnc(
                @as);
            if (o != null) {
                return o;
            }
            o = new
                System.Collections.Generic.List<
                Certificate>();
            // When _sZg is true, no store is read. CurrentUser entries come first, and
            // LocalMachine entries are added only for e true, so with e true a certificate held in
            // both stores appears twice.
            if (!PlatformInfo._sZg()) {
                o.AddRange(
                    ReadCertificateStore("CA", System.Security.Cryptography.X509Certificates.StoreLocation.
                    CurrentUser));
                if (e) {
                    o.AddRange(
                        ReadCertificateStore("CA", System.Security.Cryptography.X509Certificates.StoreLocation
                        .LocalMachine));
                }
            }
            SharedStateInstance._BME(
                @as,
                o);
            return o;
        }
        public static System.Collections.Generic.List<
            Certificate> GetWindowsTrustedRootCas( bool e ) { // getAll
            // Same caching rule as the intermediate list: each getAll value has its own entry.
            string @as = e ? "WINDOWS_TRUSTED_ROOT_CAS_ALL" : "WINDOWS_TRUSTED_ROOT_CAS";
            System.Collections.Generic.List<
                Certificate> o = SharedStateInstance._Cnc(
                @as);
            if (o != null) {
                return o;
            }
            o = new
                System.Collections.Generic.List<
                Certificate>();
            // Same order as the intermediate list: CurrentUser roots first, then LocalMachine
            // roots when e is true, with no removal of duplicates.
            if (!PlatformInfo._sZg()) {
                o.AddRange(ReadCertificateStore("Root",
                    System.Security.Cryptography.X509Certificates.StoreLocation
                    .CurrentUser));
                if (e) {
                o.AddRange(
                    ReadCertificateStore("Root", System.Security.Cryptography.X509Certificates.StoreLocation
                    .LocalMachine));
                }
            }
            SharedStateInstance._BME(
                @as,
                o);
            return o;
        }
        public static System.Collections.Generic.List<
            Certificate> LoadCertificateFiles(
            string e) { // filename
            // The whole body runs under a lock on SharedStateInstance, so the per-file cache check
            // and fill cannot interleave between threads.
            lock (SharedStateInstance) {
            System.Collections.Generic.List<
                Certificate> by = new
                    System.Collections.Generic.List<
                    Certificate>();
            // The path list is split on semicolons, for example CaBundlePaths gives four paths;
            // the two flags are passed to _mlh unchanged.
            string[] ce = TextUtil._mlh(e, ";",
                true, false);
            // The full list of paths is handed to _jGC before any file is read.
            SharedStateInstance._jGC(ce);
            for (int dn = 0; dn < ce.Length;
                dn++)
            {
                string @do = ce[dn];
                System.IO.FileInfo
                    id = new
                    System.IO.FileInfo(@do);
                // When _6TA does not report the link target as empty, the target string replaces
                // the path. That string is then used for the _9Yc check, for loading and as the
                // cache key, and a relative target is used as it stands.
                if (!TextUtil._6TA(
                    id.LinkTarget)) {
                    @do = id.LinkTarget;
                }
                IPWorks.KeyChecks.FilePath sc = new
                    IPWorks.KeyChecks.FilePath(@do);
                // Paths for which _9Yc does not hold are skipped without any error.
                if (sc._9Yc()) {
                    System.Collections.Generic.List<
                        Certificate>
                        @if = SharedStateInstance
                        ._Cnc(@do);
                    // A cached list is reused as it is, so a file is parsed only the first time it
                    // is seen under this path.
                    if (@if != null) {
                        by.AddRange(
                            @if);
                    }
                    else {
                        @if = new
                            System.Collections.Generic.List<
                            Certificate>();
                        // Any failure while loading or converting drops this file without caching
                        // it, so a later call tries the file again. Certificates already gathered
                        // from other files are kept.
                        try {
                            CertificateStore
                            @or = new
                                CertificateStore();
                            @or.LoadEncoded(
                                @do);
                            IPWorks.KeyChecks
                                .ObjectList
                                @in =
                                @or.GetCertificates
                                ();
                            for (int iq = 0;
                                iq <
                                @in._s1f();
                                iq++)
                            {
                                // Each list entry is cast to CertificateHandle, and the bytes from
                                // _gnA on its _euD certificate build a fresh Certificate.
                                ChainCertificate
                                    @is
                                    =
                                    ((
                                    CertificateHandle
                                    )
                                    @in
                                    ._jOc
                                    (iq))
                                    ._euD;
                                @if.Add
                                    (new
                                    Certificate(
                                    @is
                                    ._gnA
                                    ()));
                            }
                            // The list is cached before it is appended, so the cache holds exactly
                            // what this call contributed for that file.
                            SharedStateInstance
                                ._BME
                                (@do,
                                @if);
                            by
                                .AddRange
                                (@if);
                        }
                        catch (System
                            .Exception
                            ) {
                        }
                    }
                }
            }
            return by;
            }
        }
        internal static int // int
        EvaluateClientTrust(   byte[][] e ) { // certificates
            // The status code from the native trust evaluation is returned unchanged;
            // IsTrustedChain treats 1 and 4 as trusted.
            return nsoftware.Sys.Internal.Public.CFLib.ClientTrustEvaluate(e);
        }
        internal static bool // boolean
        IsCfAvailable() {
            return nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
        }
        public static bool
        IsTrustedChain(   Certificate[] e,    // certificates
                bool o,          // selfSigned
                bool @as,        // browserCADefaults
                string by,       // intermedPath
                int[] ce,        // result
                int[] dn) {      // validationStatus
            // When null is passed, a fresh one-element array is used, so the caller gets no result
            // code back but the return value still reflects it.
            if (ce == null) {
                ce = new int[1];
            }
            // assume validation error
            ce[0] = 32;
            if (PlatformInfo._7Be()) {
                // For a self-signed chain, native _waE is called on the first certificate's handle
                // and writes both result and status. ce[0] is reset to 0 first, so only _waE can
                // mark a failure.
                if (o) {
                    if (dn == null) {
                        dn = new int[1];
                    }
                    ce[0] = 0;
                    _waE(e[0].GetNativeHandle(),
                            ref ce[0],
                            ref dn[0]);
                }
                else {
                    // Otherwise only the last certificate, taken as the root, is compared with the
                    // root list; @as decides whether LocalMachine roots are included.
                    System.Collections.Generic.
                        List<Certificate>
                        @do = GetWindowsTrustedRootCas(@as);
                    CheckRootCertificate(
                            e[e.Length - 1].GetRawCertBytes(),
                            @do,
                            ce);
               }
            }
            else if (PlatformInfo._sZg()) {
                // If the native library is unavailable, ce[0] stays 32 and the chain is reported
                // as untrusted.
                if (IsCfAvailable()) {
                    byte[][] id = new
                        byte[e.Length][];
                    for (int @in =
                            0; @in < e.Length;
                            @in++) {
                        id[@in] =
                                e[@in]
                                .GetRawCertBytes();
                    }
                    int @if = EvaluateClientTrust(id);
                    // Codes 1 and 4 become 0; any other code passes through, for example 5 gives
                    // ce[0] = 5 and a false return.
                    ce[0] = (@if == 1 ||
                                @if == 4) ?
                            0 : @if;
                }
            }
            // Raw Unix
            else if (System.Environment.OSVersion.Platform ==
                System.PlatformID.Unix &&
                !TextUtil._6TA(by)) {
                System.Collections.Generic.
                    List<Certificate> iq =
                    LoadCertificateFiles(by);
                // The files are loaded through the shared cache, so repeated checks against the
                // same path list do not reread them.
                CheckRootCertificate(e[e.Length - 1].GetRawCertBytes(), iq, ce);
            }
            // Only an exact 0 counts as trusted; any other leftover bit makes the result false.
            return (ce[0] ==
                0);
        }
        public static void
        CheckRootCertificate(   byte[] e,  // certificate
                System.Collections.Generic
                .List<Certificate> o, // certs
                int[] @as) {      // protectedResult
            // The first pass looks for a byte-identical certificate. A match clears only bit 32
            // and keeps the others, so a value of 40 would become 8 and IsTrustedChain would still
            // return false.
            for (int ce = 0; ce < o.Count; ce++) {
                byte[] dn = o[ce].GetRawCertBytes();
                if (ByteBuffer.ArrayEquals(
                    e,
                    dn)) {
                    // Found direct match
                    @as[0] &= ~32;
                    return;
                }
            }
            // The second pass runs only when no exact match exists. It tries each entry whose
            // subject equals the certificate's issuer, in list order.
            Certificate by = new
                Certificate(e);
            for (int @do = 0; @do < o.Count;
                @do++) {
                if (by.GetIssuer()
                    .Equals(o[@do].GetSubject
                    ())) {
                    bool id = false;
                    try {
                        id = VerifyCertificate(e,
                            o[@do]
                            .GetRawCertBytes());
                    }
                    catch (System
                        .Exception) {
                        // ignore
                    }
                    // A verification that throws counts as a failure, and the loop goes on to the
                    // next candidate. If no candidate verifies, @as[0] is left unchanged.
                    if (id) {
                        @as[0] &= ~32;
                        return;
                    }
                }
            }
        }
        public static byte[]
        ReadFileBytes(   string e)  // fileName
        { // getBytes
            IPWorks.KeyChecks.FileInputStream o = null;
            try {
                o = new
                    IPWorks.KeyChecks.FileInputStream(e);
            }
            catch (System.IO.IOException) {
                // Failing to open the file becomes error 303, while failures during reading use
                // 305.
                string dn = "Could not open file (" + e +
                    ").";
                throw new
                    MailException(303,
                    dn);
            }
            // verify file size
            IPWorks.KeyChecks.FilePath
                @is = new
                IPWorks.KeyChecks
                .FilePath(e);
            // The buffer size is fixed from the file's length at the time of this call, cast to
            // int.
            byte[] @as = new
                byte[(int)
                (@is
                ._LAe)];
            int by = 0;
            int ce = 0;
            try {
                // Each read asks only for the space left in the buffer. The loop stops when the
                // buffer is full or when _f3f returns 0 or less.
                while ((by = o._f3f(@as, ce,
                    @as.Length - ce)) > 0
                    && ce < @as.Length) {
                    ce += by;
                }
            }
            catch (System.IO.IOException) {
                throw new
                    MailException(305,
                    "Could not read file " +
                    "contents (" + e + ").");
            }
            finally {
                // The stream is closed whether reading succeeded or failed, and a close error is
                // ignored so it cannot replace the read error.
                try {
                    o._YZc();
                }
                catch (System.IO
                    .IOException) {
                    // ignore
                }
            }
            // A file that ended early leaves ce below the length and becomes error 305 with an EOF
            // message. Bytes beyond the original length are never read.
            if (ce < @as.Length) {
                string @do = "Could not read file " +
                    "contents: " +
                    "Reached unexpected EOF (" +
                    e + ").";
                throw new
                    MailException(305,
                    @do);
            }
            return @as;
        }
        public static string DecryptPemData( string e /* digest */, byte[] o /* bytes */ ) {
            // Null or empty input gives an empty string, as does a null result from _iMH.
            if (o == null || o.Length == 0) {
                return "";
            }
            // If _iMH throws, the exception is swallowed and @as keeps this initial value, which
            // is then encoded in place of the result.
            byte[] @as = PlatformInfo._XJD;
            try {
                @as = CertificateSigner._iMH(e, o);
                if (@as == null) {
                    return "";
                }
            }
            catch (System.Exception) {
                // ignore
            }
            return TextUtil._YE(TextUtil._73G(8,
                @as,
                0,
                @as.Length));
        }
        protected internal static byte[] UnwrapPkcs( byte[] e /*cert*/ ) {
            IPWorks.KeyChecks.ObjectList o = new IPWorks.KeyChecks.ObjectList();
            IPWorks.KeyChecks.ObjectList @as = new IPWorks.KeyChecks.ObjectList();
            IPWorks.KeyChecks.ObjectList by = new IPWorks.KeyChecks.ObjectList();
            // The bytes are turned into text and handed to ParsePemBlocks with three empty lists.
            // On success, the first entry of the third list is returned; otherwise the input array
            // comes back unchanged.
            if (ParsePemBlocks(TextUtil._m7f(e), o, @as, by)) {
                return (byte[])by[0];
            }
            return e;
        }
        public static byte[] EnsureLeadingZero( byte[] e ) {
            // When _z2D does not hold for e, the array produced by _vMf(1, e) is returned instead;
            // otherwise the same array is returned.
            if (!TextUtil._z2D(e)) {
                e = TextUtil._vMf(1, e);
            }
            return e;
        }
        // Overloaded.
        public static byte[]
        EncryptPrivateKey(   byte[] e,       /*encrypted*/
                string o,       /* password */
                string @as,      /* alg      */
                byte[] by,      /* iv       */
                bool ce) {      /* encrypt  */
            // Passes a null KDF name, zero iterations and a null IV override.
            return EncryptPrivateKeyWithParams(e, o, @as, by, ce,
                null, 0, null);
        }
        public static byte[] EncryptPrivateKeyWithParams( byte[] e /* bytes */, string o /* password */, 
            string @as /* alg */, byte[] by /* iv */, bool ce /* encrypt */, 
            string dn /* kdfAlg */, int @do /* iter */, byte[] id /* salt */ ) {
            // A null algorithm, or one equal to none by _Ifb, returns the bytes untouched and
            // skips all key derivation.
            if (@as != null && !TextUtil._Ifb(@as, "none")) {
                CertificateSigner @if = new CertificateSigner();
                byte[] @in = null;
                byte[] iq = null;
                string @is = "";
                int on = 0;
                bool @or = false;   // RC2-CBC, DES-CBC require special handling
                System.Security.Cryptography.PaddingMode
                    pi =
                    System.Security.Cryptography.PaddingMode
                    .None;
                // The three 3DES names are compared with exact, case-sensitive Equals, while the
                // other algorithms go through _Ifb. All three use a 24-byte key.
                if (@as.Equals("DES-EDE3-CBC")
                    || @as
                    .Equals("3des-cbc") ||
                    @as
                    .Equals("DES-EDE3-CFB"))
                {
                    @is = "3des";
                    on = CurveBrainpoolP512T1;
                    // Of the 3DES names, only DES-EDE3-CBC gets PKCS7 padding; 3des-cbc and
                    // DES-EDE3-CFB keep PaddingMode.None.
                    if (@as.Equals
                        ("DES-EDE3" +
                    "-CBC")) {
                    pi =
                    System.Security.Cryptography.PaddingMode
                    .PKCS7
                    ;
                    }
                }
                else if (TextUtil._Ifb(@as,
                    "AES-128-CBC")) {
                    @is = "aes";
                    on = AesBlockSize;
                    pi =
                    System.Security.Cryptography.PaddingMode
                    .PKCS7
                    ;
                }
                else if (TextUtil._Ifb(@as,
                    "AES-256-CBC")) {
                    @is = "aes";
                    on = 32;
                    pi =
                    System.Security.Cryptography.PaddingMode
                    .PKCS7
                    ;
                }
                else if (TextUtil._Ifb(@as,
                "DES-CBC") || TextUtil
                .
                _Ifb(@as, "RC2-CBC"))
                {
                    // DES and RC2 derive 16 bytes. The @or flag set below makes the first 8 bytes
                    // the key and the last 8 the IV.
                    @is = TextUtil._Ifb
                        (@as,
                        "DES-CBC")
                        ? "des"
                        :
                        "rc2";
                    on = AesBlockSize;
                    pi =
                    System.Security.Cryptography.PaddingMode
                    .PKCS7;
                    @or = true;
                } else {
                    // Any other name fails with error 271 before any key material is derived.
                    string sc =
                        "Cannot " +
                        "open " +
                        "certificate" +
                        " store" +
                        ": " +
                        "Unknown " +
                        "algorithm " +
                        "identifier " +
                        "\"" +
                        "" +
                        @as +
                        "" +
                        "\".";
                    throw new
                    MailException(271,
                        sc);
                }
                // The key buffer is sized to the chosen length, so each derivation fills exactly
                // that many bytes.
                @in = new byte[on];
                if (ce) {
                    // When ce is true, an 8-byte zero array serves as the IV unless it is
                    // overridden below.
                    iq = new byte[8];
                }
                try {
                    byte[] si = by;
                    byte[] add;
                    // A KDF name containing hmac uses _CjA with the password bytes, the whole IV
                    // as salt, the iteration count and the key length. Any other name uses the
                    // legacy deriver, which is refused with error 9999 when _vl is set.
                    if (!TextUtil._6TA(dn) && dn.Contains("hmac")) {
                        @in = CertificateSigner._CjA(dn, TextUtil._f9D(o), si, @do, @in.Length);
                    } else {
                        if (PlatformInfo._vl) {
                            throw new MailException(9999, "PBKDF1 is not supported in FIPS mode");
                        }
                        // The legacy deriver is given at most 8 bytes of salt, so a 16-byte AES IV
                        // contributes only its first 8 bytes.
                        if (by != null && by.Length > 8) {
                            si = TextUtil._xV(by, 0, 8);
                        }
                        PbeKeyDeriver an = new PbeKeyDeriver();
                        if (dn != null) {
                            an._SOe(dn);
                        }
                        an._ssG(o);
                        an._mSf(si);
                        an._mzE(@do, @in, null, ce);
                    }
                    // Precedence of the IV: zeros when ce is true, the given IV otherwise. A
                    // non-empty id overrides both, and for DES and RC2 the derived bytes override
                    // everything.
                    add = ce ? iq : by;
                    if (id != null && id.Length != 0) {
                        add = id;
                    }
                    if (@or) {
                        add = TextUtil._xV(@in,
                            8, 8);
                        @in = TextUtil._xV(
                            @in, 0, 8);
                    }
                    // Cipher setup and the transform run inside one lock on SyncRoot, so _cRg
                    // works with exactly the state _LmE set. The mode is CFB for names ending in
                    // CFB and CBC otherwise.
                    lock (SyncRoot) {
                        @if._LmE(@is, @in,
                            add,
                            true,
                            @as.EndsWith(
                            "CFB", System.StringComparison
                            .Ordinal) ?
                            System.Security.Cryptography.CipherMode
                            .CFB
                            : System.Security.Cryptography.CipherMode
                            .CBC, pi);
                        e = @if._cRg(e, 0,
                            e.Length,
                            true);
                    }
                }
                catch (System.Exception from) {
                // Error 9999 is rethrown as it is, so the refusal stays distinguishable. Every
                // other failure is wrapped as 271, with the inner message and the inner exception
                // kept.
                if (from is MailException && ((
                    MailException)from)
                    .
                    ErrorCode
                    () ==
                9999) {
                    throw (
                        MailException)
                        from;
                }
                string @get =
                    "Cannot " +
                    "open " +
                    "certificate" +
                    " store" +
                    ": " +
                    "Could " +
                    "not " +
                    "decrypt " +
                    "data " +
                    "(" +
                    MailException.
                    GetMessage(
                    from) +
                    ").";
                throw new
                    MailException(from,
                    271,
                    @get
                    );
                }
            }
            return e;
        }
        public static byte[]
        Encrypt3Des(   byte[] e,       /*bytes*/
                string o,       /* password */
                byte[] @as,      /* iv       */
                bool by) {      /* encrypt  */
            // Any failure here, including during key derivation, becomes error 271 with the inner
            // message.
            try {
                CertificateSigner @in = new CertificateSigner();
                // The algorithm is fixed: a 24-byte 3DES key from the legacy deriver with 0
                // iterations, and CBC mode with PKCS7 padding.
                byte[] ce = new byte[CurveBrainpoolP512T1];
                PbeKeyDeriver dn = new PbeKeyDeriver();
                dn._ssG(o);
                // Only the first 8 bytes of a longer IV are used as salt; a shorter or null IV is
                // passed as it is.
                if (@as != null &&
                    @as.Length > 8) {
                    dn._mSf(TextUtil._xV(@as,
                        0, 8));
                } else {
                    dn._mSf(@as);
                }
                dn._mzE(0, ce, null, by);
                // When by is true, the cipher runs with an 8-byte zero IV rather than the given
                // one.
                byte[] @do = by ?
                    new byte[8] : @as;
                @in._LmE("3des", ce, @do,
                    false,
                    System.Security.Cryptography.CipherMode
                    .CBC,
                    System.Security.Cryptography.PaddingMode
                    .PKCS7);
                e = @in._17f(e, 0, e.
                    Length, true);
            }
            catch (System.Exception cx) {
                string @if = "Could" +
                    " not encrypt" +
                    " data " +
                    "(" + MailException.
                    GetMessage(cx) + ").";
                throw new
                    MailException(271,
                    @if);
            }
            return e;
        }
        public static byte[]
        EncodePemEncrypted(   byte[] e,  /* bytes */
                string o,  /* label */
                string @as) { /* password */
            // encrypt data with 3des-cbc
            byte[] by =
                    CertificateSigner._1Ec(8);
            byte[] dn = Encrypt3Des(e,
                @as, by, false);
            // The IV is written into the DEK-Info header, so a reader can derive the same key and
            // IV from it and the password.
            string ce =
                "Proc-Type: " +
                "4,ENCRYPTED\r\n" +
                "DEK-Info: " +
                "DES-EDE3-CBC," +
                TextUtil._m7f(
                    TextUtil
                    ._OZf(8, by, true))
                + "\r\n\r\n";
            // The ciphertext, the label, the constants 5 and 64, and the header text are all
            // handed to _F2 to build the output.
            return TextUtil._F2(dn, o, 5,
                64,
                ce);
        }
        private static PrivateKeyInfoAsn
        ToPkcs8Rsa(   System.Security.Cryptography.RSAParameters e) { // params
            //private key info
            RsaPrivateKeyAsn o = new RsaPrivateKeyAsn();
            o._x7E._BtC = 0;    // version
            // Each integer goes through EnsurePositiveInteger. All eight are taken from e, so a
            // public-only export passes null for the private fields.
            o._m6A._px = EnsurePositiveInteger(e.Modulus);
            o._wSe._px = EnsurePositiveInteger(e.Exponent);
            o._Fbf._px = EnsurePositiveInteger(e.D);
            o._2Kg._px = EnsurePositiveInteger(e.P);
            o._2yG._px = EnsurePositiveInteger(e.Q);
            o._hSD._px = EnsurePositiveInteger(e.DP);
            o._DRh._px = EnsurePositiveInteger(e.DQ);
            o._uxh._px = EnsurePositiveInteger(e.InverseQ);
            // The inner RSAPrivateKey is serialized by _dnc into the private key field below,
            // while the outer structure carries the RSA algorithm OID.
            o._4qG._bmb = false;    // absent
            // PrivateKeyInfo
            return new PrivateKeyInfoAsn
                {
                    _unh =
                    {
                        _BtC = 0
                    },
                    _73e =
                    {
                        _azG =
                        {
                            _5Kb = "1.2.840.113549.1.1.1"
                        }
                    },
                    _33A =
                    {
                        _px = o._dnc()
                    },
                    _BYh =
                    {
                        _bmb = true
                    }
                };
        }
        private static PrivateKeyInfoAsn ToPkcs8Dsa(
            System.Security.Cryptography.DSAParameters e) { // params
            // private key info
            DsaParametersAsn o = new DsaParametersAsn();
            // Unlike the RSA case, G, P and Q go into the algorithm parameters (_S4H), and only X
            // is encoded as the private key.
            o._7Gf._px = EnsurePositiveInteger(e.G);
            o._9PA._px = EnsurePositiveInteger(e.P);
            o._wbG._px = EnsurePositiveInteger(e.Q);
            // privateKey as OCTET STRING
            DsaPrivateKeyAsn @as = new DsaPrivateKeyAsn();
            @as._px = EnsurePositiveInteger(e.X);
            // PrivateKeyInfo
            return new PrivateKeyInfoAsn
                {
                    _unh =
                    {
                        _BtC = 0
                    },
                    _73e =
                    {
                        _azG =
                        {
                            _5Kb =
                            "1.2.840.10040.4.1"
                        },
                        _S4H = o
                    },
                    _33A =
                    {
                        _px = @as._dnc()
                    },
                    _BYh =
                    {
                        _bmb = true
                    }
                };
        }
        private static PrivateKeyInfoAsn
        ToPkcs8Ec(   EcParams e) { // params
            // private key info
            PrivateKeyInfoAsn o = new PrivateKeyInfoAsn();
            // PrivateKeyInfo.version
            o._unh._BtC = 0;
            // When _pBE, _UVb or _J2B holds, the curve OID from _QYF is itself the algorithm, with
            // no parameters, and _arF is wrapped directly as the private key.
            if (e._pBE() ||
                e._UVb() ||
                e._J2B()) { // curve25519, ed25519, ed448
                // privateKey as ASN.1 OCTET STRING
                Asn1Detector @as = new Asn1Detector();
                @as._kpB(e._arF);
                o._33A._px = @as._oqD();
                o._73e._azG._5Kb =
                    e._QYF();
                o._73e._S4H._bmb = false;
                o._BYh._bmb = false;
                // When _vDg holds, the version becomes 1 and the public bytes _W4C are added to
                // _wPe under tag 129. Otherwise the version stays 0.
                if (e._vDg()) {
                    o._unh._BtC = 1;
                    Asn1Detector by = new Asn1Detector();
                    by._mYg(e._W4C, 129);
                    o._wPe = by._oqD();
                }
            } else {
                // Create ECPrivateKey
                Asn1Detector ce = new Asn1Detector();
                // sequence
                ce._lRD();
                // version = 1
                ce._cEf(1);
                // privateKey
                byte[] dn = EcParams
                    ._ezA(e._xHb,
                    EcParams._2UE(e._o3D
                    ()));
                ce._mYg(dn,
                    4);
                // public key
                byte[] @do = e._8S(
                    false);
                ce._iW(
                    161);
                ce._Vzd(@do,
                    3);
                // restore
                ce._gUB();
                // _gUB and _hwD are both called before _oqD reads the encoded bytes.
                ce._hwD();
                // privateKeyInfo
                // set private key as OCTET STRING
                o._33A._px = ce._oqD();
                // algId
                ObjectIdentifier id = new
                    ObjectIdentifier();
                // EC curve
                id._5Kb = e._QYF();
                // Here the algorithm OID is fixed and the curve OID becomes its parameter, the
                // reverse of the first branch.
                o._73e._azG._5Kb =
                    "1.2.840.10045.2.1";
                o._73e._S4H = id;
                o._BYh._bmb = true;
            }
            return o;
        }
        public static byte[]
        CreateKeyPackage(   string e,   /* tostring */
                int o,      /* dn value tag */
                string @as, /* toformat */
                int by,     /* hash alg */
                int ce,     /* mgf hash alg */
                Certificate dn,    /* privatekey */
                CertificateData @do,   /* request */
                IPWorks.KeyChecks.ObjectList id,   /* attrs */
                int @if,    /* length salt */
                string @in, /* provider */
                string iq,  /* key type */
                string @is, /* pass */
                string on)  /* kdfAlg */
        { // signAndFormat
            // With no key type given, the type is chosen from the certificate's key algorithm
            // first and then from the request's, defaulting to RSA. EC maps to ECDSA_P256 and
            // EdDSA to Ed25519, whatever the actual curve.
            if (TextUtil._6TA(iq)) {
                iq = "RSA";
                if (dn != null && dn.GetKeyAlgorithm()
                    .Equals("X957_DSA")) {
                    iq = "DSA";
                }
                else if (dn != null && dn.GetKeyAlgorithm()
                    .Equals("IdEcPublicKey")) {
                    iq = "ECDSA_P256";
                }
                else if (dn != null && dn.GetKeyAlgorithm()
                    .Equals("EdDSA")) {
                    iq = "Ed25519";
                }
                else if (@do != null && @do._jzg()
                    .Equals("X957_DSA")) {
                    iq = "DSA";
                }
                else if (@do != null && @do._jzg()
                    .Equals("IdEcPublicKey")) {
                    iq = "ECDSA_P256";
                }
                else if (@do != null && @do._jzg()
                    .Equals("EdDSA")) {
                    iq = "Ed25519";
                }
            }
            else if (TextUtil._Ifb(iq, "X957_DSA"))
            {
                // A given X957_DSA is renamed DSA; any other given name is passed on unchanged.
                iq = "DSA";
            }
            // sign
            CryptoKey @or = CreateKeyByAlgorithm(iq, @if);
            // The same key instance, made from the type and the salt length @if, is used to sign
            // in IssueCertificate and is passed again to BuildPfx with the output format, password
            // and KDF name.
            return BuildPfx(
                    IssueCertificate(@or, e, o,
                    by, ce, dn,
                    id, @in),
                    @as, @or, dn, @is, on);
        }
    }
}
