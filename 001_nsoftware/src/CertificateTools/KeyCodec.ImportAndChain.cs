/*
 * Turns key material between PEM or DER encodings and a KeyStore, exports a loaded
 * CertificateBundle in many formats, and assembles certificate chains. The PEM importers pick a
 * key type from the PEM label, or from the algorithm OID for the generic labels. They then hand
 * the decoded bytes to ReadPublicKeyData or ReadPrivateKeyData, which fill the matching RsaKey,
 * DsaKey, EcdsaKey or EdDsaKey member of the KeyStore. ExportCertificate dispatches on a format
 * string and sometimes calls itself again with a concrete format. The chain helpers share
 * AppendChainLinks, which walks from a certificate through a candidate pool, verifying each link
 * with VerifyCertificate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Asn1Support;

namespace CertificateTools {
  internal partial class KeyCodec {

    /// <summary>
    /// The label checks run in this order because "RSA PUBLIC KEY" and the other specific labels
    /// also contain "PUBLIC KEY". Testing the generic label first would route them to the OID path.
    /// The text goes through _eXH and then _KND with the matched label to get the bytes that are
    /// parsed below. KeyType is set before ReadPublicKeyData because that method branches on it.
    /// </summary>
    public static void ImportPublicKeyPem(KeyStore key, string pem){
      byte[] data = null;
      bool isPkcs8 = false;
      if (pem.Contains("RSA PUBLIC")) {
        data = StringUtil._KND(StringUtil._eXH(pem), "RSA PUBLIC KEY");
        key.KeyType = 1;
      }else if (pem.Contains("DSA PUBLIC")) {
        data = StringUtil._KND(StringUtil._eXH(pem), "DSA PUBLIC KEY");
        key.KeyType = 2;
      }else if (pem.Contains("EC PUBLIC")) {
        data = StringUtil._KND(StringUtil._eXH(pem), "EC PUBLIC KEY");
        key.KeyType = 3;
      }else if (pem.Contains("PUBLIC KEY")) {
        // The generic label means a SubjectPublicKeyInfo wrapper, so the key type has to come from
        // the algorithm OID inside it. An OID outside the four groups below is rejected with 271
        // before any decoding.
        isPkcs8 = true;
        data = StringUtil._KND(StringUtil._eXH(pem), "PUBLIC KEY");
        string oid = KeyCodec.ReadPublicKeyOid(data);
        if (oid.Equals("1.2.840.113549.1.1.1") || oid.Equals("1.2.840.113549.1.1.10")) { // RSA encryption/RSASSA-PSS
          key.KeyType = 1;
        }else if (oid.Equals("1.2.840.10040.4.1")) {
          key.KeyType = 2;
        }else if (oid.Equals("1.2.840.10045.2.1")) {
          key.KeyType = 3;
        }else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113") || oid.Equals("1.3.101.110") || oid.Equals("1.3.101.111")) { // Ed25519/Ed448/X25519/X448
          key.KeyType = 4;
        }else{
          string message = "Unknown algorithm OID: " + oid;
          throw new NativeException(271,  message);
        }
      }else{
        throw new NativeException(271,  "Unknown key format.");
      }
      KeyCodec.ReadPublicKeyData(key,  data,  isPkcs8);
    }

    /// <summary>
    /// The caller chooses the key type. Whether the bytes are the wrapped form is inferred:
    /// ReadPublicKeyOid returns an empty string when it finds no leading algorithm identifier, and
    /// that result, passed through _jEb, sets isPkcs8.
    /// </summary>
    public static void ImportPublicKeyData(KeyStore key, int keyType, byte[] data){
      key.KeyType = keyType;
      KeyCodec.ReadPublicKeyData(key,  data,  !(StringUtil._jEb(KeyCodec.ReadPublicKeyOid(data))));
    }
    /// <summary>
    /// Any exception raised while decoding is caught, including the 280 thrown for an unknown
    /// KeyType. It is turned into a message by NativeException._9NG and rethrown as 280 "Error
    /// decoding key: ...". Callers therefore only ever see that one code from here.
    /// </summary>
    private static void ReadPublicKeyData(KeyStore key, byte[] data, bool isPkcs8){
      string error = "";
      try{
        DerWriter reader = new DerWriter(data);
        reader._ciD();
        if (key.KeyType == 1) {
          // rsa
          if (isPkcs8) {
            string oid = KeyCodec.ReadPublicKeyOid(data);
            if (!"1.2.840.113549.1.1.1".Equals(oid) && /* rsaEncryption */ !"1.2.840.113549.1.1.10".Equals(oid)) { /* RSASSA-PSS */
              throw new System.Exception("Invalid PKCS8 RSA key data.");
            }
            // In the wrapped form, the second element of the SubjectPublicKeyInfo carries the
            // inner RSA public key. It is re-parsed with a fresh DerWriter so that Modulus and
            // Exponent can be read at positions 0 and 1, exactly as in the unwrapped branch.
            reader = new DerWriter(reader._eFD(1)._ufC());
            reader._ciD();
          }
          key.RsaKey.Modulus = reader._eFD(0)._WKg();
          key.RsaKey.Exponent = reader._eFD(1)._WKg();
        }else if (key.KeyType == 2) {
          // dsa
          if (isPkcs8) {
            if (!"1.2.840.10040.4.1".Equals(KeyCodec.ReadPublicKeyOid(data))){  // DSA 
              throw new System.Exception("Invalid PKCS8 DSA key data");
            }
            // For wrapped DSA, P, Q and G come from the parameters next to the algorithm OID. Y is
            // read from a separate DER value held in the second top-level element.
            key.DsaKey.P = reader._eFD(0)._eFD(1)._eFD(0)._WKg();
            key.DsaKey.Q = reader._eFD(0)._eFD(1)._eFD(1)._WKg();
            key.DsaKey.G = reader._eFD(0)._eFD(1)._eFD(2)._WKg();
            reader = new DerWriter(reader._eFD(1)._ufC());
            reader._ciD();
            key.DsaKey.Y = reader._WKg();
          }else {
            key.DsaKey.P = reader._eFD(0)._WKg();
            key.DsaKey.Q = reader._eFD(1)._WKg();
            key.DsaKey.G = reader._eFD(2)._WKg();
            key.DsaKey.Y = reader._eFD(3)._WKg();
          }
        }else if (key.KeyType == 3) {
          // ecc
          if (!"1.2.840.10045.2.1".Equals(KeyCodec.ReadPublicKeyOid(data))){ // ECC
            throw new System.Exception("Invalid PKCS8 ECC key data");
          }
          // The EC parameters are either a SEQUENCE of explicit domain parameters or a named-curve
          // OID. A SEQUENCE is decoded by ReadEcPrivateKey and mapped to a curve through
          // CurveRegistry._Uei. Anything else is handed to _OVE as an OID string.
          if (reader._eFD(0)._eFD(1)._ibD() == 48 /*SEQ*/){
            EcDomainParameters domain = KeyCodec.ReadEcPrivateKey(reader._eFD(0)._eFD(1)._WKg());
            key.EcdsaKey._FdD = CurveRegistry._Uei(domain);
          }else {
            key.EcdsaKey._OVE(reader._eFD(0)._eFD(1)._mvi());
          }
          key.EcdsaKey._8EI(reader._eFD(1)._ufC());
        }else if (key.KeyType == 4) {
          // eddsa or montgomery
          key.EdDsaKey._OVE(reader._eFD(0)._eFD(0)._mvi());
          key.EdDsaKey._iVf = reader._eFD(1)._ufC();
        }else{
          throw new NativeException(280,  "Unknown key type.");
        }
      }catch(System.Exception ex){
        error = NativeException._9NG(ex);
      }
      if (!(StringUtil._jEb(error))){
        throw new NativeException(280,  "Error decoding key: " + error);
      }
    }

    /// <summary>
    /// This mirrors ImportPublicKeyPem for private keys. The specific "RSA/DSA/EC PRIVATE" labels
    /// are tested before the generic "PRIVATE KEY", which all of them also contain.
    /// </summary>
    public static void ImportPrivateKeyPem(KeyStore key, string pem){
      byte[] data = null;
      bool isPkcs8 = false;
      if (pem.Contains("RSA PRIVATE")) {
        data = StringUtil._KND(StringUtil._eXH(pem), "RSA PRIVATE KEY");
        key.KeyType = 1;
      }else if (pem.Contains("DSA PRIVATE")) {
        data = StringUtil._KND(StringUtil._eXH(pem), "DSA PRIVATE KEY");
        key.KeyType = 2;
      }else if (pem.Contains("EC PRIVATE")) {
        data = StringUtil._KND(StringUtil._eXH(pem), "EC PRIVATE KEY");
        key.KeyType = 3;
      }else if (pem.Contains("PRIVATE KEY")) {
        isPkcs8 = true;
        data = StringUtil._KND(StringUtil._eXH(pem), "PRIVATE KEY");
        string oid = KeyCodec.ReadPrivateKeyOid(data);
        if (oid.Equals("1.2.840.113549.1.1.1") || oid.Equals("1.2.840.113549.1.1.10")) { // RSA encryption/RSASSA-PSS
          key.KeyType = 1;
        }else if (oid.Equals("1.2.840.10040.4.1")) {
          key.KeyType = 2;
        }else if (oid.Equals("1.2.840.10045.2.1")) {
          key.KeyType = 3;
        }else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113") || oid.Equals("1.3.101.110") || oid.Equals("1.3.101.111")) { // Ed25519/Ed448/X25519/X448
          key.KeyType = 4;
        }else{
          string message = "Unknown algorithm OID: " + oid;
          throw new NativeException(271,  message);
        }
      }else{
        throw new NativeException(271,  "Unknown key format.");
      }
      KeyCodec.ReadPrivateKeyData(key,  data,  isPkcs8);
    }

    /// <summary>
    /// isPkcs8 is true exactly when ReadPrivateKeyOid finds the version INTEGER followed by an
    /// algorithm SEQUENCE that _jEb accepts. Otherwise the bytes are read as the traditional
    /// per-algorithm layout.
    /// </summary>
    public static void ImportPrivateKeyData(KeyStore key, int keyType, byte[] data){
      key.KeyType = keyType;
      KeyCodec.ReadPrivateKeyData(key,  data,  !(StringUtil._jEb(KeyCodec.ReadPrivateKeyOid(data))));
    }

    /// <summary>
    /// Error handling matches ReadPublicKeyData: every failure, including an unknown KeyType, comes
    /// out as NativeException 280 with the decoder's message appended.
    /// </summary>
    private static void ReadPrivateKeyData(KeyStore key, byte[] data, bool isPkcs8){
      string error = "";
      try{
        DerWriter reader = new DerWriter(data);
        reader._ciD();
        if (key.KeyType == 1) {
          if (isPkcs8) {
            string oid = KeyCodec.ReadPrivateKeyOid(data);
            if (!"1.2.840.113549.1.1.1".Equals(oid) && /* rsaEncryption */ !"1.2.840.113549.1.1.10".Equals(oid)) { /* RSASSA-PSS */
              throw new System.Exception("Invalid PKCS8 RSA key data");
            }
            // The wrapped RSA key sits in the third element of the PrivateKeyInfo. It is re-parsed
            // so that the same positions, 1 to 8, apply in both branches; position 0 is the
            // version field of the PKCS#1 layout.
            reader = new DerWriter(reader._eFD(2)._WKg());
            reader._ciD(); 
            key.RsaKey.Modulus = reader._eFD(1)._WKg();
            key.RsaKey.Exponent = reader._eFD(2)._WKg();
            key.RsaKey.D = reader._eFD(3)._WKg();
            key.RsaKey.P = reader._eFD(4)._WKg();
            key.RsaKey.Q = reader._eFD(5)._WKg();
            key.RsaKey.DP = reader._eFD(6)._WKg();
            key.RsaKey.DQ = reader._eFD(7)._WKg();
            key.RsaKey.InverseQ = reader._eFD(8)._WKg();
          }else{
            key.RsaKey.Modulus = reader._eFD(1)._WKg();
            key.RsaKey.Exponent = reader._eFD(2)._WKg();
            key.RsaKey.D = reader._eFD(3)._WKg();
            key.RsaKey.P = reader._eFD(4)._WKg();
            key.RsaKey.Q = reader._eFD(5)._WKg();
            key.RsaKey.DP = reader._eFD(6)._WKg();
            key.RsaKey.DQ = reader._eFD(7)._WKg();
            key.RsaKey.InverseQ = reader._eFD(8)._WKg();
          }
          // DP, DQ and InverseQ read above are overwritten here with values recomputed from D, P
          // and Q. What ends up stored depends on those three fields, not on the CRT fields in the
          // file.
          KeyCodec.FillCrtParameters(key);
        }else if (key.KeyType == 2) {
          if (isPkcs8) {
            if (!"1.2.840.10040.4.1".Equals(KeyCodec.ReadPrivateKeyOid(data))){ // DSA
              throw new System.Exception("Invalid PKCS8 DSA key data");
            }
            // Wrapped DSA takes P, Q and G from the algorithm parameters. X is read from a DER
            // value nested in the third element. The traditional branch instead reads P, Q, G, Y
            // and X from positions 1 to 5.
            key.DsaKey.P = reader._eFD(1)._eFD(1)._eFD(0)._WKg();
            key.DsaKey.Q = reader._eFD(1)._eFD(1)._eFD(1)._WKg();
            key.DsaKey.G = reader._eFD(1)._eFD(1)._eFD(2)._WKg();
            reader = new DerWriter(reader._eFD(2)._WKg());
            reader._ciD();
            key.DsaKey.X = reader._WKg();
          }else {
            key.DsaKey.P = reader._eFD(1)._WKg();
            key.DsaKey.Q = reader._eFD(2)._WKg();
            key.DsaKey.G = reader._eFD(3)._WKg();
            key.DsaKey.Y = reader._eFD(4)._WKg();
            key.DsaKey.X = reader._eFD(5)._WKg();
          }
        }else if (key.KeyType == 3) {
          if (isPkcs8) {
            if (!"1.2.840.10045.2.1".Equals(KeyCodec.ReadPrivateKeyOid(data))){ // ECC
              throw new System.Exception("Invalid PKCS8 ECC key data");
            }
            if (reader._eFD(1)._eFD(1)._ibD() == 48 /*SEQ*/){
              EcDomainParameters domain = KeyCodec.ReadEcPrivateKey(reader._eFD(1)._eFD(1)._WKg());
              key.EcdsaKey._FdD = CurveRegistry._Uei(domain);
            }else {
              key.EcdsaKey._OVE(reader._eFD(1)._eFD(1)._mvi());
            }
            // After reading the curve from the wrapper, the reader moves into the third element,
            // the inner EC private key structure. From here on, the same code handles both the
            // wrapped and the traditional "EC PRIVATE KEY" input.
            reader = reader._eFD(2)._pQD();
            reader._ciD();
          }
          key.EcdsaKey._tnF = reader._eFD(1)._WKg();
          DerWriter curveParams = null, publicKey = null;
          // The inner structure has optional tagged curve parameters and public key after the
          // version and private value. With four elements both are present. With three elements,
          // only one is, and the tag bits of the third element decide which one it is.
          if (reader._45I() == 4) {
            curveParams = reader._eFD(2)._eFD(0);
            publicKey = reader._eFD(3)._eFD(0);
          }else if (reader._45I() == 3) {
            if ((reader._eFD(2)._ibD() & 32) == 32 && (reader._eFD(2)._ibD() & CurveBrainpoolP320R1) == 0) {
              curveParams = reader._eFD(2)._eFD(0);
            }
            if ((reader._eFD(2)._ibD() & 32) == 32 && (reader._eFD(2)._ibD() & CurveBrainpoolP320R1) == 1) {
              publicKey = reader._eFD(2)._eFD(0);
            }
          }
          // Explicit curve parameters found here are decoded through ReadEcPrivateKey and
          // CurveRegistry._Uei. Any other value is treated as an OID via _OVE. This can replace a
          // curve already set from the wrapper.
          if (curveParams != null) {
            if ((curveParams._ibD() & BlockSize) == BlockSize) {
              EcDomainParameters domain = KeyCodec.ReadEcPrivateKey(curveParams._WKg());
              key.EcdsaKey._FdD = CurveRegistry._Uei(domain);
            }else {
              key.EcdsaKey._OVE(curveParams._mvi());
            }
          }
          // If no public key element was found, _dvd is called instead of _8EI.
          if (publicKey != null) {
            key.EcdsaKey._8EI(publicKey._ufC());
          }else {
            key.EcdsaKey._dvd();
          }
        }else if (key.KeyType == 4) {
          key.EdDsaKey._OVE(reader._eFD(1)._eFD(0)._mvi());
          // The private key field holds a further DER value, so it is parsed again with _xQc
          // before _XvG is read.
          DerWriter privateKeyReader = new DerWriter(reader._eFD(2)._WKg());
          privateKeyReader._xQc();
          key.EdDsaKey._XvG = privateKeyReader._WKg();
          // Elements after the private key are optional. The loop skips constructed ones, such as
          // [0] attributes, and keeps a primitive context-specific [1] value as _iVf. If there are
          // several, the last match wins.
          for (int index = 3; reader._45I() > index; index++) {
            if ((reader._eFD(index)._ibD() & 32) != 32 && (reader._eFD(index)._ibD() & 129) == 129) { // [1]
              key.EdDsaKey._iVf = reader._eFD(index)._WKg();
            }
          }
          key.EdDsaKey._dvd();
        }else{
          throw new NativeException(280,  "Unknown key type.");
        }
      }catch(System.Exception ex){
        error = NativeException._9NG(ex);
      }
      if (!(StringUtil._jEb(error))){
        throw new NativeException(280,  "Error decoding key: " + error);
      }
    }
    /// <summary>
    /// The only test is whether "PRIVATE KEY" appears anywhere in the text. Everything else,
    /// including public-key PEM, goes to ParseEncodedPrivateKey. The parsed object's parameters are
    /// then copied into key.
    /// </summary>
    public static void ImportKeyPairPem(KeyStore key, string pem){
      AsymmetricKeyBase parsed = null;
      if (pem.Contains("PRIVATE KEY")) {
        parsed = KeyCodec.ParsePemPrivateKey(pem);
      }else {
        parsed = KeyCodec.ParseEncodedPrivateKey(pem);
      }
      KeyCodec.CopyKeyParameters(key,  parsed);
    }
    /// <summary>
    /// Only these four traditional headers are sent to ImportKeyPairPem; PKCS#8 and all other text
    /// goes to ImportPrivateKeyText. An "RSA PUBLIC KEY" header ends up in ParseEncodedPrivateKey,
    /// because ImportKeyPairPem does not find "PRIVATE KEY" in it.
    /// </summary>
    public static void ImportKeyAuto(KeyStore key, string pem){
      if (pem.Contains("BEGIN RSA PRIVATE KEY") || pem.Contains("BEGIN RSA PUBLIC KEY") || pem.Contains("BEGIN DSA PRIVATE KEY") || pem.Contains("BEGIN EC PRIVATE KEY")) {
        KeyCodec.ImportKeyPairPem(key,  pem);
      }else {
        KeyCodec.ImportPrivateKeyText(key,  pem);
      }
    }
    /// <summary>
    /// Round-trips arbitrary private key text through a throwaway KeyStore and re-exports it with
    /// the "PKCS1" format of ExportByFormat.
    /// </summary>
    public static string ConvertToPkcs1Pem(string pem){
      KeyStore key = new KeyStore();
      KeyCodec.ImportPrivateKeyText(key,  pem);
      return KeyCodec.ExportByFormat(key,  "PKCS1");
    }
    /// <summary>
    /// Imports the key text, builds a PuTTY-style private key protected with the given password and
    /// comment, and returns it converted to a string by _TDH.
    /// </summary>
    public static string ConvertToEncryptedKey(string pem, string password, string comment) {
      KeyStore key = new KeyStore();
      KeyCodec.ImportPrivateKeyText(key, pem);
      return StringUtil._TDH(BuildPuttyPrivateKey(key, password, comment));
    }
    /// <summary>
    /// Runs only when D, P and Q are all non-null and non-empty; otherwise DP, DQ and InverseQ are
    /// left as they were. Each value is built with BigIntValue and written back through _gBg.
    /// </summary>
    public static void FillCrtParameters(KeyStore key) {
      if(key.RsaKey.D != null && key.RsaKey.D.Length > 0 && key.RsaKey.P != null && key.RsaKey.P.Length > 0 && key.RsaKey.Q != null && key.RsaKey.Q.Length > 0){
        BigIntValue d = new BigIntValue(1,  key.RsaKey.D);
        BigIntValue p = new BigIntValue(1,  key.RsaKey.P);
        BigIntValue q = new BigIntValue(1,  key.RsaKey.Q);
        key.RsaKey.DP = d._NlJ(p._00f(BigIntValue._nEb))._gBg();
        key.RsaKey.DQ = d._NlJ(q._00f(BigIntValue._nEb))._gBg();
        key.RsaKey.InverseQ = q._7rD(p)._gBg();
      }
    }

    /// <summary>
    /// Each branch either returns or throws, except "Auto", "PFX/PKCS12" and "XML": when none of
    /// their inner cases match, they fall through to the final "Unsupported export format" 292. For
    /// example, "Auto" on a bundle without a certificate, certificate bytes or a key ends there.
    /// </summary>
    public static byte[] ExportCertificate(CertificateBundle bundle, string format, bool includePrivateKey, string password, System.Collections.Hashtable config, string pkcs12Param1, string pkcs12Param2) {
      if (bundle._ojC()) {
        throw new NativeException(288,  "A valid certificate must be loaded before exporting.");
      }
      // A PKCS#11-backed bundle can still export its certificate, but any request that includes
      // the private key is refused up front, before the format is examined.
      if (includePrivateKey && bundle._tGb()) {
        throw new NativeException(288,  "Cannot export PKCS#11 certificate's private key");
      }
      // The "Comment" config entry defaults to an empty string and is used by the SSH and PPK
      // exports below.
      string comment = ThreadWaiter._d4g(config, "Comment") == null ? "": (string)ThreadWaiter._d4g(config, "Comment");
      if (StringUtil._8pC(format, "Auto")) {
        // "Auto" prefers PKCS#12 when the bundle has both a certificate and a private key is
        // wanted. Otherwise it emits the certificate as PEM when certificate bytes exist, and only
        // then falls back to PKCS#8 for a key-only bundle.
        if (bundle._z4() && includePrivateKey) {
          return BuildPkcs12(bundle._JYA()._CSh._JoI, password, bundle._6TE(), null, pkcs12Param1, pkcs12Param2);
        }else if (bundle._2si().Length > 0) {
          return StringUtil._eBc(bundle._2si(), "CERTIFICATE");
        }else if(bundle._7hH()){
          // A key-only bundle asked for its private key must satisfy _p3g, or the export throws
          // 288. Without the private key, the unprotected PKCS#8 form is returned and the password
          // is ignored.
          return includePrivateKey ? (bundle._p3g() ? StringUtil._eXH(ExportPkcs8Protected(bundle._6TE(), password)) : throw new NativeException(288,  "Cannot export public key to PKCS8 private key format.")) : StringUtil._eXH(ExportPkcs8Unprotected(bundle._6TE()));
        }
      }else if (StringUtil._8pC(format, "PFX") || StringUtil._8pC(format, "PKCS12")) {
        if (bundle._z4()) {
          return BuildPkcs12(bundle._JYA()._CSh._JoI, password, bundle._6TE(), null, pkcs12Param1, pkcs12Param2);
        }else if(bundle._7hH()){
          // PKCS#12 needs a certificate, so a key-only bundle gets a self-signed one built with
          // the "FakeCertSubject" config value. The key is included only if it actually has a
          // private part.
          string fakeSubject = (string)ThreadWaiter._d4g(config, "FakeCertSubject");
          CertificateStructure fakeCert = KeyCodec.CreateSelfSignedCertificate(bundle._6TE(), fakeSubject);
          return BuildPkcs12(fakeCert, password, bundle._6TE().HasPrivateKey() ? bundle._6TE() : null, null, pkcs12Param1, pkcs12Param2);
        }else if(bundle._HKD()){
          return BuildPkcs12(bundle._JYA()._CSh._JoI, password, null, null, pkcs12Param1, pkcs12Param2);
        }
      }else if (StringUtil._8pC(format, "P7B")) {
        // When _J2d holds, the stored bytes from _WQb are returned as they are. Otherwise a new
        // container is built around the single certificate encoding from _2si.
        if (bundle._J2d()) {
          return bundle._WQb();
        }else if (bundle._7hH()) {
          throw new NativeException(288,  "Cannot export key to P7B format.");
        }else{
          DerWriter2 container = SystemStore._uIb();
          SystemStore._d8(container, bundle._2si());
          return container._Jkd();
        }
      }else if (StringUtil._8pC(format, "X509")) {
        if (bundle._7hH()) {
          throw new NativeException(288,  "Cannot export key to X509 format.");
        }else {
          return StringUtil._eBc(bundle._2si(), "CERTIFICATE");
        }
      }else if (StringUtil._8pC(format, "XML")) {
        // XML holds either the certificate, when no private key is requested and certificate bytes
        // exist, or an RSA or DSA key value. EC and EdDSA keys cannot be written here and throw
        // 288.
        if (!includePrivateKey && bundle._2si().Length > 0) {
          return StringUtil._eXH("<X509Data><X509Certificate>" + StringUtil._TDH(StringUtil._nwB(bundle._2si())) + "</X509Certificate></X509Data>");
        }else if(bundle._6TE() != null){
          if (includePrivateKey && !bundle._p3g()) 
            throw new NativeException(288,  "Cannot export public key to XML private key format.");
          if (bundle._Ooe()) {
            return StringUtil._eXH(KeyCodec.RsaToXml(includePrivateKey ? bundle._M3e() : bundle._4Pg(), includePrivateKey));
          }else if(bundle._kFh()){
            return StringUtil._eXH(KeyCodec.DsaToXml(includePrivateKey ? bundle._hJG() : bundle._ThH(), includePrivateKey));
          }else{
            throw new NativeException(288,  "Cannot export ECDSA key or EdDSA key to XML format.");
          }
        }
      }else if (StringUtil._8pC(format, "PKCS8")) {
        if (bundle._6TE() == null) {
          throw new NativeException(288,  "Cannot export certificate to PKCS8 format.");
        }
        return includePrivateKey ? (bundle._p3g() ? StringUtil._eXH(ExportPkcs8Protected(bundle._6TE(), password)) : throw new NativeException(288,  "Cannot export public key to PKCS8 private key format.")) : StringUtil._eXH(ExportPkcs8Unprotected(bundle._6TE()));
      }else if (StringUtil._8pC(format, "PEM")) {
        // "PEM" re-enters ExportCertificate with a concrete format. Private export uses "PKCS1"
        // for RSA or DSA keys and "PKCS8" for others. Public export prefers "X509" when _JYA is
        // set, then the key format, and throws 292 if there is neither.
        return includePrivateKey ? KeyCodec.ExportCertificate(bundle, (bundle._6TE() != null && (bundle._6TE().IsRsa() || bundle._6TE().IsDsa())) ? "PKCS1" : "PKCS8", true, password, config, pkcs12Param1, pkcs12Param2) : 
          ((bundle._JYA() != null) ? KeyCodec.ExportCertificate(bundle, "X509", false, password, config, pkcs12Param1, pkcs12Param2) : ((bundle._6TE() != null) ? KeyCodec.ExportCertificate(bundle, (bundle._6TE().IsRsa() || bundle._6TE().IsDsa()) ? "PKCS1" : "PKCS8", false, password, config, pkcs12Param1, pkcs12Param2) : throw new NativeException(292,  "Unsupported export format: " + format)));
      }else if (StringUtil._8pC(format, "PKCS1")) {
        if (bundle._6TE() == null) {
          throw new NativeException(288,  "Cannot export certificate to PKCS1 format.");
        }
        return includePrivateKey ? (bundle._p3g() ? StringUtil._eXH(KeyCodec.ExportPkcs1Protected(bundle._6TE(), password)) : throw new NativeException(288,  "Cannot export public key to PKCS1/PEM private key format.")) : StringUtil._eXH(KeyCodec.ExportPkcs1Unprotected(bundle._6TE()));
      }else if (format.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("openssh",  StringComparison.Ordinal)) {
        if (bundle._6TE() == null) {
          throw new NativeException(288,  "Cannot export certificate to OpenSSH format.");
        }
        if (includePrivateKey) {
          if (!bundle._p3g()) {
            throw new NativeException(288,  "Cannot export public key to OpenSSHPrivateKey format.");
          }
          string keyComment = ThreadWaiter._d4g(bundle._6TE().Properties, "comment") == null ? "": (string)ThreadWaiter._d4g(bundle._6TE().Properties, "comment");
          return StringUtil._eXH(KeyCodec.ExportOpenSshPrivateKey(bundle._6TE(), password, keyComment));
        }else {
          string[] parts = StringUtil._uvI(format, "|", true);
          // The text after "|" sets the line length: "OpenSSH|64" gives 64, and a plain "OpenSSH"
          // gives 72. A non-numeric suffix makes Int32.Parse throw FormatException.
          int lineLength = parts.Length > 1 ? Int32.Parse(parts[1]) : 72;
          return StringUtil._eXH(KeyCodec.ToSshPublicKey(bundle._6TE(), false, lineLength, comment));
        }
      }else if (format.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("ssh2publickey",  StringComparison.Ordinal)) {
        if (bundle._6TE() == null) {
          throw new NativeException(288,  "Cannot export certificate to SSH2PublicKey format.");
        }
        // This is the same "|" line-length convention as the OpenSSH branch, with the second
        // ToSshPublicKey argument set to true.
        string[] parts = StringUtil._uvI(format, "|", true);
        int lineLength = parts.Length > 1 ? Int32.Parse(parts[1]) : 72;
        return StringUtil._eXH(KeyCodec.ToSshPublicKey(bundle._6TE(), true, lineLength, comment));
      }else if (format.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("ssh2privatekey",  StringComparison.Ordinal)) {
      	if (bundle._6TE() == null) {
      		throw new NativeException(288,  "Cannot export certificate to SSH2PublicKey format.");
      	}
        // The private SSH2 export always passes the password, and it does not check
        // includePrivateKey or _p3g here.
        string[] parts = StringUtil._uvI(format, "|", true);
        int lineLength = parts.Length > 1 ? Int32.Parse(parts[1]) : 72;
        return StringUtil._eXH(KeyCodec.ExportSshPrivateKey(bundle._6TE(), lineLength, comment, password));
      }else if (StringUtil._8pC(format, "JWK")) {
        if (bundle._6TE() == null) {
          throw new NativeException(288,  "Cannot export certificate to JWK format.");
        }
        // The key's Properties are replaced with the "CertAttrs" config entry before export. This
        // changes the bundle's key object, not a copy.
        bundle._6TE().Properties = (System.Collections.Hashtable)ThreadWaiter._d4g(config, "CertAttrs");
        if (includePrivateKey && !bundle._p3g()) 
          throw new NativeException(288,  "Cannot export public key to JWK private key format.");
        return StringUtil._eXH(KeyCodec.ToJwk(bundle._6TE(), includePrivateKey));
      }else if (StringUtil._8pC(format, "PPK")) {
        if (bundle._6TE() == null) {
          throw new NativeException(288,  "Cannot export certificate to PPK format.");
        }
        // PPK always writes a private key, so includePrivateKey is not consulted; only _p3g is
        // required.
        if (!bundle._p3g()) 
          throw new NativeException(288,  "Cannot export public key to PPK format.");
        return KeyCodec.BuildPuttyPrivateKey(bundle._6TE(),  password,  comment);
      }
      throw new NativeException(292,  "Unsupported export format: " + format);
    }
    /// <summary>
    /// Algorithm names are matched with _8pC, and the families are chosen by uppercase prefix:
    /// "ECDSA", then "ED", then "X". "ECDSA_..." never reaches the "ED" test because the ECDSA
    /// branch is taken first. A name in a known family but with an unlisted curve throws
    /// CryptographicException.
    /// </summary>
    public static KeyStore CreateKeyFromAlgorithm(string algorithm, int keySize){
      KeyStore key = new KeyStore();
      if(StringUtil._8pC(algorithm, "RSA")) {    
        RSAParameters rsaParams = CryptoFacade.GenerateRsaParameters(keySize);
        key.KeyType = 1;
        key.RsaKey = rsaParams;
      }else if(StringUtil._8pC(algorithm, "DSA")) {
        DSAParameters dsaParams = CryptoFacade.GenerateDsaParameters(keySize);
        key.KeyType = 2;
        key.DsaKey = dsaParams;
      }else if(algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("ECDSA",  StringComparison.Ordinal)) {
        int curve;
        if (StringUtil._8pC(algorithm, "ECDSA_P256")) {
          curve = 0;
        }else if (StringUtil._8pC(algorithm, "ECDSA_P384")) {
          curve = 1;
        }else if (StringUtil._8pC(algorithm, "ECDSA_P521")) {
          curve = 2;
        }else if (StringUtil._8pC(algorithm, "ECDSA_secp256k1")) {
          curve = KeyCodec.CurveSecp256k1;
        }else if (StringUtil._8pC(algorithm, "ECDSA_secp224k1")) {
          curve = 9;
        }else if (StringUtil._8pC(algorithm, "ECDSA_secp192k1")) {
          curve = 8;
        }else if (StringUtil._8pC(algorithm, "ECDSA_secp160k1")) {
          curve = 7;
        }else if (StringUtil._8pC(algorithm, "ECDSA_BRAINPOOLP160R1")) {
          curve = KeyCodec.CurveBrainpoolP160R1;
        }else if (StringUtil._8pC(algorithm, "ECDSA_BRAINPOOLP192R1")) {
          curve = KeyCodec.CurveBrainpoolP192R1;
        }else if (StringUtil._8pC(algorithm, "ECDSA_BRAINPOOLP224R1")) {
          curve = KeyCodec.CurveBrainpoolP224R1;
        }else if (StringUtil._8pC(algorithm, "ECDSA_BRAINPOOLP256R1")) {
          curve = KeyCodec.BP256CurveId;
        }else if (StringUtil._8pC(algorithm, "ECDSA_BRAINPOOLP320R1")) {
          curve = KeyCodec.CurveBrainpoolP320R1;
        }else if (StringUtil._8pC(algorithm, "ECDSA_BRAINPOOLP384R1")) {
          curve = KeyCodec.BlockSize;
        }else if (StringUtil._8pC(algorithm, "ECDSA_BRAINPOOLP512R1")) {
          curve = KeyCodec.BP512CurveId;
        }else if (StringUtil._8pC(algorithm, "ECDSA_BRAINPOOLP160T1")) {
          curve = KeyCodec.CurveBrainpoolP160T1;
        }else if (StringUtil._8pC(algorithm, "ECDSA_BRAINPOOLP192T1")) {
          curve = KeyCodec.CurveBrainpoolP192T1;
        }else if (StringUtil._8pC(algorithm, "ECDSA_BRAINPOOLP224T1")) {
          curve = KeyCodec.CurveBrainpoolP224T1;
        }else if (StringUtil._8pC(algorithm, "ECDSA_BRAINPOOLP256T1")) {
          curve = KeyCodec.BcfksFileFormat;
        }else if (StringUtil._8pC(algorithm, "ECDSA_BRAINPOOLP320T1")) {
          curve = KeyCodec.BcfksFormat;
        }else if (StringUtil._8pC(algorithm, "ECDSA_BRAINPOOLP384T1")) {
          curve = KeyCodec.CurveBrainpoolP384T1;
        }else if (StringUtil._8pC(algorithm, "ECDSA_BRAINPOOLP512T1")) {
          curve = KeyCodec.ByteShift3;
        }else {
          throw new CryptographicException("Unsupported public key algorithm.");
        }
        // ECDSA curves are also generated through GenerateEdDsaKey, using the curve index chosen
        // above; only the stored KeyType and target field differ.
        CurveParameters ecKey = CryptoFacade.GenerateEdDsaKey(curve);
        key.KeyType = 3;
        key.EcdsaKey = ecKey;
      }else if(algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("ED",  StringComparison.Ordinal)) {
        int curve;
        if (StringUtil._8pC(algorithm, "Ed25519")) {
          curve = 3;
        }else if (StringUtil._8pC(algorithm, "Ed448")) {
          curve = 4;
        }else {
          throw new CryptographicException("Unsupported public key algorithm.");
        }
        CurveParameters edKey = CryptoFacade.GenerateEdDsaKey(curve);
        key.KeyType = 4;
        key.EdDsaKey = edKey;
      }else if(algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("X",  StringComparison.Ordinal)) { // montgomery
        int curve;
        if (StringUtil._8pC(algorithm, "X25519")) {
          curve = 5;
        }else if (StringUtil._8pC(algorithm, "X448")) {
          curve = 6;
        }else {
          throw new CryptographicException("Unsupported public key algorithm.");
        }
        CurveParameters montgomeryKey = CryptoFacade.GenerateEdDsaKey(curve);
        key.KeyType = 4;
        key.EdDsaKey = montgomeryKey;
      }else {
        throw new System.Security.Cryptography.CryptographicException("Unsupported public key algorithm.");
      }
      return key;
    }

    /// <summary>
    /// Removes at most one leading zero byte: {0x00, 0x80, 0x01} becomes {0x80, 0x01}, and {0x00,
    /// 0x00, 0x01} keeps its second zero. An empty array throws IndexOutOfRangeException on
    /// data[0].
    /// </summary>
    private static byte[] StripLeadingZero(byte[] data) {
      if (data[0] == 0) {
        return StringUtil._cQj(data, 1, data.Length - 1);
      }
      return data;
    }

    /// <summary>
    /// Expects the SubjectPublicKeyInfo shape: an outer SEQUENCE whose first element is a SEQUENCE
    /// starting with an OID. Any other shape, or any exception while parsing, yields an empty
    /// string, and callers use that empty result to mean "not the wrapped form".
    /// </summary>
    public static string ReadPublicKeyOid(byte[] data) {
      try{
        DerWriter reader = new DerWriter(data);
        reader._xQc();
        if (reader._45I() > 0 && reader._eFD(0)._MIg == 48/* SEQ */){
          reader._eFD(0)._xQc();
          if (reader._eFD(0)._45I() > 0 && reader._eFD(0)._eFD(0)._MIg == 6 /* OID */){
            return reader._eFD(0)._eFD(0)._mvi();
          }
        }
      }catch(System.Exception){}
      return "";
    }
    /// <summary>
    /// Expects the PrivateKeyInfo shape: at least two elements, an INTEGER version, then a SEQUENCE
    /// starting with an OID. Like ReadPublicKeyOid, it returns an empty string instead of throwing.
    /// </summary>
    public static string ReadPrivateKeyOid(byte[] data){
      try{
        DerWriter reader = new DerWriter(data);
        reader._xQc();
        if (reader._45I() >= 2 && reader._eFD(0)._MIg == 2 /* INT*/ && reader._eFD(1)._MIg == 48/* SEQ */){
          reader._eFD(1)._xQc();
          if (reader._eFD(1)._45I() > 0 && reader._eFD(1)._eFD(0)._MIg == 6 /* OID */){
            return reader._eFD(1)._eFD(0)._mvi();
          }
        }
      }catch(System.Exception){}
      return "";
    }
    /// <summary>
    /// Uses the same OID-to-type mapping as the PEM importers, but returns 0 for an unknown OID
    /// instead of throwing.
    /// </summary>
    public static int GetKeyTypeFromOid(string oid){
      int keyType = 0;
      if (oid.Equals("1.2.840.113549.1.1.1") || oid.Equals("1.2.840.113549.1.1.10")) { // RSA encryption/RSASSA-PSS
        keyType = 1;
      }else if (oid.Equals("1.2.840.10040.4.1")) {
        keyType = 2;
      }else if (oid.Equals("1.2.840.10045.2.1")) {
        keyType = 3;
      }else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113")) { // Ed25519/Ed448
        keyType = 4;
      }else if (oid.Equals("1.3.101.110") || oid.Equals("1.3.101.111")) { // X25519/X448
        keyType = 4;
      }else{
        keyType = 0;
      }
      return keyType;
    }
    /// <summary>
    /// Certificates are emitted in reverse of their order in the parsed list, each from GetKeyBytes
    /// through _JH and followed by CRLF. An empty list gives an empty string.
    /// </summary>
    public static string ExportPemChain(byte[] data) {
      StringBuilder result = new StringBuilder();
      CertificateList list = new CertificateList();
      list._ysi(data);
      Asn1Support.ObjectList certs = list._tKj;
      for (int index = certs.Count - 1; index >= 0; index--) {
        CertificateStructure structure = (CertificateStructure)certs[index];
        Certificate2 cert = new Certificate2(structure._Jkd());
        result.Append(StringUtil._JH(cert.GetKeyBytes()) + "\r\n");
      }
      return result.ToString();
    }
    /// <summary>
    /// The chain starts with cert, and each store certificate that verifies against the current end
    /// is added through _LdE(candidate, 0) and becomes the new end. Setting index to -1 restarts
    /// the scan from the first store entry after every successful link. Candidates whose encoding
    /// _zOC matches current's are skipped. A CryptographicException ends the search and keeps what
    /// was gathered.
    /// </summary>
    public static byte[] BuildCertificateChain(Certificate2 cert) {
      CertificateList list = new CertificateList();
      Certificate2[] storeChain = cert.GetStoreChain();
      Asn1Support.ObjectList chain = new Asn1Support.ObjectList();
      chain.Add(cert);
      Certificate2 current = cert;
      for (int index = 0; index < storeChain.Length; index++) {
        Certificate2 candidate = storeChain[index];
        if (!(StringUtil._zOC(current.GetCertificateBytes(), candidate.GetCertificateBytes()))) {
          try{
            if (KeyCodec.VerifyCertificate(current.GetCertificateBytes(), candidate.GetCertificateBytes())) {
              chain._LdE(candidate, 0);
              current = candidate;
              index = -1;
            }
          }catch(System.Security.Cryptography.CryptographicException){
            break;
          }
        }
      }
      // Each certificate in the final chain order is re-parsed from its encoding into a
      // CertificateStructure, and the list is encoded once with _Jkd.
      for (int position = 0; position < chain.Count; position++) {
        Certificate2 item = (Certificate2)chain[position];
        CertificateStructure structure = new CertificateStructure();
        structure._ysi(item.GetCertificateBytes());
        list._tKj.Add(structure);
      }
      return list._Jkd();
    }
    /// <summary>
    /// cert is always added first, even when the pool is empty. The walk stops at a certificate for
    /// which MatchesSelf is true, or when no remaining candidate links to the current one.
    /// </summary>
    public static void AppendChainLinks(Certificate2 cert, System.Collections.Generic.List<Certificate2> pool, Asn1Support.ObjectList chain) {
      chain.Add(cert);
      if (pool == null || pool.Count == 0) {
        return;
      }
      List<Certificate2> candidates = new List<Certificate2>();
      // The pool is copied so the caller's list is untouched. Each matched candidate is removed
      // from the copy, so no certificate is used twice and the loop ends after at most pool.Count
      // links.
      candidates.AddRange(pool);
      Certificate2 current = cert;
      while(true) {
        if (current.MatchesSelf()) { // if reach the self-signed certificate
          break;
        }
        int index;
        for (index = 0; index < candidates.Count; index++) {
          Certificate2 candidate = candidates[index];
          try{
            // A candidate links when its GetIdentifier equals current's GetDistinguishedName and
            // VerifyCertificate accepts the pair. Both checks must pass.
            if (KeyCodec.DistinguishedNameEquals(candidate.GetIdentifier(), current.GetDistinguishedName()) && KeyCodec.VerifyCertificate(current.GetCertificateBytes(), candidate.GetCertificateBytes())) {
              current = candidate;
              chain.Add(candidate);
              break;
            }
          }catch(System.Security.Cryptography.CryptographicException){
            // This break leaves index below candidates.Count, so the candidate whose check threw
            // is removed below and the walk continues with the same current certificate.
            break;
          }
        }
        if (index >= candidates.Count) { // no candidate found
          break;
        }else {
          candidates.RemoveAt(index);
        }
      }
    }
    /// <summary>
    /// chain must be non-empty because its last element is read first. links[0] is that last
    /// certificate, so only entries from index 1 are appended. The result is true only if at least
    /// one was added.
    /// </summary>
    public static bool ExtendChainFromPool(System.Collections.Generic.List<Certificate2> chain, System.Collections.Generic.List<Certificate2> pool) {
      Certificate2 last = chain[chain.Count - 1];
      if (pool == null || pool.Count == 0 || last.MatchesSelf()) {
        return false;
      }
      ObjectList links = new ObjectList();
      AppendChainLinks(last, pool, links);
      if (links.Count > 1) {
        for (int index = 1; index < links.Count; index++) {
          chain.Add((Certificate2)links[index]);
        }
        return true;
      }
      return false;
    }
    /// <summary>
    /// First it tries to extend the chain's end through the anchors. If that adds nothing, it looks
    /// from the end of the chain backward for a certificate equal to some anchor by identifier,
    /// distinguished name and public key parameters, and cuts off everything after it. For example,
    /// [leaf, inter, other] with inter among the anchors becomes [leaf, inter] and returns true.
    /// </summary>
    public static bool ExtendChainToTrustAnchor(System.Collections.Generic.List<Certificate2> chain, System.Collections.Generic.List<Certificate2> anchors) {
      if (anchors.Count == 0) {
        return false;
      }
      Certificate2 last = chain[chain.Count - 1];
      ObjectList links = new ObjectList();
      AppendChainLinks(last, anchors, links);
      if (links.Count > 1) {
        for (int index = 1; index < links.Count; index++) {
          chain.Add((Certificate2)links[index]);
        }
        return true;
      }
      for (int chainIndex = chain.Count - 1; chainIndex >= 0; chainIndex--) {
        Certificate2 chainCert = chain[chainIndex];
        for (int anchorIndex = 0; anchorIndex < anchors.Count; anchorIndex++) {
          Certificate2 anchor = anchors[anchorIndex];
          if (KeyCodec.DistinguishedNameEquals(chainCert.GetIdentifier(), anchor.GetIdentifier()) && KeyCodec.DistinguishedNameEquals(chainCert.GetDistinguishedName(), anchor.GetDistinguishedName()) && chainCert.GetPublicKeyParameters().Equals(anchor.GetPublicKeyParameters())) {
            for (int removeIndex = chain.Count - 1; removeIndex > chainIndex; removeIndex--) {
              chain.RemoveAt(removeIndex);
            }
            return true;
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Two certificates count as the same when their public key parameters, identifiers and
    /// distinguished names all match; the encoded bytes are not compared.
    /// </summary>
    public static bool IsSameCertificate(Certificate2 first, Certificate2 second) {
      return (first.GetPublicKeyParameters().Equals(second.GetPublicKeyParameters()) && KeyCodec.DistinguishedNameEquals(first.GetIdentifier(), second.GetIdentifier()) && KeyCodec.DistinguishedNameEquals(first.GetDistinguishedName(), second.GetDistinguishedName()));
    }
    /// <summary>
    /// Odd-length input gets a leading "0", so "abc" and "0abc" compare equal. When the padded
    /// strings differ, for example in letter case, both are decoded with _ZTi and compared through
    /// BytesEqual.
    /// </summary>
    public static bool HexValuesEqual(string first, string second) {
      if (first.Length % 2 != 0){
        first = "0" + first;
      }
      if (second.Length % 2 != 0){
        second = "0" + second;
      }
      if(first.Equals(second)){
        return true;
      }
      return BytesEqual(StringUtil._ZTi(first), StringUtil._ZTi(second));
    }

    /// <summary>
    /// Two nulls are equal and a single null is unequal. Otherwise both arrays are wrapped as
    /// BigIntValue with sign 1, and the comparison is done on those values instead of byte by byte.
    /// </summary>
    public static bool BytesEqual(byte[] first, byte[] second) {
      if (first == null && second == null) {
        return true;
      }else if(first == null || second == null) {
        return false;
      }
      BigIntValue firstValue = new BigIntValue(1,  first);
      BigIntValue secondValue = new BigIntValue(1,  second);
      return firstValue.Equals(secondValue);
    }
  }
}
