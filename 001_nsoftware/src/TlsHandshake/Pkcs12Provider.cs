/*
 * Loads a PKCS #12 (PFX) store and serves its certificates and private keys through the
 * ManagedStore API. LoadStore keeps the password in _Gmh, the raw input in _iQI and the format in
 * _nZF. ParsePfx then walks the authenticated safe, decrypting encrypted content with
 * DecryptContent and passing each safe-contents blob to ParseSafeContents, which fills the
 * inherited _tuH certificate list and the private _privateKeys list. Lookups pick certificates
 * from _tuH by name or key bytes, and keys by localKeyID through FindKeyEntry; key accessors
 * decrypt or unwrap PKCS #8 data on demand and record the algorithm OID in _keyAlgorithmOid.
 * LoadStore must run first, since the lookups and accessors read the state it fills.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
  internal class Pkcs12Provider : ManagedStore
  {
    // Constructors to create an instance of this class with or without falling back
    // to the first private key.
    protected internal Pkcs12Provider() : base() { }
    /// <summary>
    /// When allowFallbackKey is true, FindKeyEntry returns the first loaded key whenever no
    /// localKeyID equals the requested alias, so ContainsAlias then reports true for any name once
    /// at least one key was loaded.
    /// </summary>
    protected internal Pkcs12Provider(bool allowFallbackKey) : base()
    {
      this.AllowFallbackKey = allowFallbackKey;
    }

    public bool AllowFallbackKey; // Whether the first private key is used when no alias matches.

    /// <summary>
    /// Algorithm OID of the most recently inspected private key; BuildPrivateKeyInfoFromPlain,
    /// GetKeyType and GetPrivateKey overwrite it, and GetPrivateKeyPem relies on the value its own
    /// build step has just written.
    /// </summary>
    private String _keyAlgorithmOid = "";
    /// <summary>
    /// KeyEntry objects in the order their bags appear in the file; index 0 is the entry
    /// FindKeyEntry falls back to and the only one GetKeyType inspects.
    /// </summary>
    private ObjectList _privateKeys = new ObjectList();

    /// <summary>
    /// Returns whatever LoadStore or SaveStore last placed in _iQI; in format 2 that is the value
    /// given as data, not the file contents it led to.
    /// </summary>
    public override byte[] GetStoreBytes()
    {
      return this._iQI;
    }

    /// <summary>
    /// The state is stored before any parsing, so an empty input, or an empty or unreadable file in
    /// format 2, returns early with the password and format set but no certificates or keys loaded.
    /// </summary>
    public override void LoadStore(int format, byte[] data, String password)
    {
      _Gmh = password;
      _iQI = StringUtil._cQH(data);
      _nZF = format;

      // Format 2 passes the bytes through StringUtil._JM to CertificateHelper.ReadFileBytes and
      // parses what comes back; SaveStore writes to the same target when the format is 2.
      if (_nZF == 2)
      {
        byte[] v0_fileData = CertificateHelper.ReadFileBytes(StringUtil._JM(data));
        if ((v0_fileData == null) || (v0_fileData.Length == 0))
        {
          return;
        }
        data = v0_fileData;
      }
      else if (data.Length == 0)
      {
        return;
      }

      // Input that fails the StringUtil._eUG check is converted with StringUtil._mrE before
      // parsing.
      if (!StringUtil._eUG(data))
      {
        data = StringUtil._mrE(1, data);
      }

      // Only MailException is caught here: one carrying code _Qei propagates as it is, and any
      // other is wrapped with a message that covers both a malformed store and a wrong password.
      try
      {
        this.ParsePfx(data);
      }
      catch (MailException iE)
      {
        if (iE.GetErrorCode() == _Qei)
        {
          throw iE;
        }
        throw new MailException(iE, "Cannot open certificate store: Invalid format or the " +
         "specified password is not correct.");
      }
    }

    /// <summary>
    /// Nothing is read unless the authenticated safe content is a BerOctetStream; otherwise the bag
    /// list stays empty and the store loads with no certificates or keys.
    /// </summary>
    private void ParsePfx(byte[] data)
    {
      Pkcs12Document v0_PKCS12Struct8 = new Pkcs12Document();
      v0_PKCS12Struct8._ndg(data);

      SafeBagCollector v0_PKCS12SafeBagList = new SafeBagCollector();
      if (v0_PKCS12Struct8._tkG._2qF._REf is BerOctetStream)
      {
        AsnParser v0_SequenceData = new AsnParser(((BerOctetStream)v0_PKCS12Struct8._tkG._2qF._REf)._aeh);
        v0_PKCS12SafeBagList._BGE(v0_SequenceData);
      }

      // Each entry holds either plain safe contents (_k8E) or encrypted ones (_bSA); both end up
      // in ParseSafeContents, the encrypted ones only after DecryptContent has used the parameters
      // in _i0i._Evg.
      for (int i = 0; i < v0_PKCS12SafeBagList._g3h.Count; i++)
      {
        DigestState2 v0_bag = v0_PKCS12SafeBagList._g3h[i];

        if (v0_bag._k8E != null)
        {
          // KeyBag
          ParseSafeContents(v0_bag._k8E);
        }
        else if (v0_bag._bSA != null)
        {
          // encryptedKeyBag
          EncryptedBag v0_encryptedKeyBag = v0_bag._bSA;

          byte[] v0_decryptedKeyBag = DecryptContent(v0_encryptedKeyBag._i0i._XYe._yoC(), v0_encryptedKeyBag._i0i._Evg);

          ParseSafeContents(v0_decryptedKeyBag);
        }
      }
    }

    /// <summary>
    /// Bags of any other type, and certificate bags whose type OID is not x509Certificate
    /// (1.2.840.113549.1.9.22.1), are skipped without error.
    /// </summary>
    private void ParseSafeContents(byte[] bag)
    {
      SafeContents v0_sequence = new SafeContents();
      v0_sequence._ndg(bag);

      for (int i = 0; i < v0_sequence._mjC(); i++)
      {
        SafeBagInfo v0_safeBag = (SafeBagInfo)v0_sequence._S5C(i);

        if (v0_safeBag._0dH._REf is CertBagAttribute)
        {
          CertBagAttribute v0_certBag = (CertBagAttribute)v0_safeBag._0dH._REf;

          if (v0_certBag._oNg._PII.Equals("1.2.840.113549.1.9.22.1"))
          {
            // x509Certificate
            ExtendedCertificateOrCertificate v0_certData = new ExtendedCertificateOrCertificate();
            v0_certData._ndg(((CertificateValue)v0_certBag._qPJ._REf)._aeh);

            CertificateEntry v0_cd = new CertificateEntry();
            // Certificates and key bags read localKeyID and friendlyName through the same helper,
            // so a certificate and its key carry identical Alias text when their localKeyID octets
            // are equal.
            v0_cd._dGj = this.GetAttributeValue(v0_safeBag._QQb._oOG, "1.2.840.113549.1.9.21"); // localKeyID
            v0_cd._T4f = this.GetAttributeValue(v0_safeBag._QQb._oOG, "1.2.840.113549.1.9.20");  // friendlyName
            v0_cd._xiH = v0_certData;

            this._tuH.Add(v0_cd);
          }
        }
        else if (v0_safeBag._0dH._REf is Pkcs8KeyBag)
        {
          // Pkcs8KeyBag entries go into PrivateKey and are later run through
          // DecryptPrivateKeyInfo; EncryptedKeyBag entries go into EncryptedKey and are later
          // parsed as a plain PrivateKeyInfo.
          Pkcs8KeyBag privateKey = (Pkcs8KeyBag)v0_safeBag._0dH._REf;

          KeyEntry v0_pkd = new KeyEntry();
          v0_pkd.Alias = this.GetAttributeValue(v0_safeBag._QQb._oOG, "1.2.840.113549.1.9.21"); // localKeyID
          v0_pkd.FriendlyName = this.GetAttributeValue(v0_safeBag._QQb._oOG, "1.2.840.113549.1.9.20"); // friendlyName
          v0_pkd.PrivateKey = privateKey;
          this._privateKeys.Add(v0_pkd);
        }
        else if (v0_safeBag._0dH._REf is EncryptedKeyBag)
        {
          EncryptedKeyBag v0_encPrivateKey = (EncryptedKeyBag)v0_safeBag._0dH._REf;

          KeyEntry v0_pkd = new KeyEntry();
          v0_pkd.Alias = this.GetAttributeValue(v0_safeBag._QQb._oOG, "1.2.840.113549.1.9.21"); // localKeyID
          v0_pkd.FriendlyName = this.GetAttributeValue(v0_safeBag._QQb._oOG, "1.2.840.113549.1.9.20"); // friendlyName
          v0_pkd.EncryptedKey = v0_encPrivateKey;
          this._privateKeys.Add(v0_pkd);
        }
      }
    }

    /// <summary>
    /// Only the first attribute whose OID matches and whose first value has the expected tag is
    /// used; if the OID matches but the tag does not, the search goes on, and "" is returned when
    /// nothing qualifies.
    /// </summary>
    private String GetAttributeValue(ObjectList attrs, String OID)
    {
      for (int i = 0; i < attrs.Count; i++)
      {
        AttributeEntry v0_attr = (AttributeEntry)attrs[i];
        if (v0_attr._l4._PII.Equals(OID))
        {
          AsnElement v0_attrValue = v0_attr._nEd._S5C(0);

          byte[] v0_value = v0_attrValue._aeh;

          // localKeyID is stored as an octet string.
          if (OID.Equals("1.2.840.113549.1.9.21") && (v0_attrValue._Nwh == 4))
          {
            // Tag 4 is the universal OCTET STRING tag; the raw bytes are rendered through
            // StringUtil._16c, and that text is what FindKeyEntry compares against.
            return StringUtil._16c(v0_value, 0, v0_value.Length).ToString() ?? "";
          }

          // FriendlyName is stored as a BMP-encoded string; we presume BigEndian since
          // we can't presume to rely on the BOM being included.
          else if (OID.Equals("1.2.840.113549.1.9.20") && (v0_attrValue._Nwh == 30))
          {
            // Tag 30 is BMPString. Trailing NUL characters are trimmed one at a time, so bytes 00
            // 41 00 42 00 00 decode to "AB\0" and are returned as "AB".
            String v0_value_str = StringUtil._wf(v0_value, "UTF-16BE");
            while ((v0_value_str.Length > 0) &&
                    (v0_value_str[v0_value_str.Length - 1] == '\0'))
            {
              v0_value_str = StringUtil._Cad(v0_value_str, 0, v0_value_str.Length - 1);
            }

            return v0_value_str;
          }
        }
      }

      return "";
    }

    /// <summary>
    /// Every certificate is visited and a later selection replaces an earlier one, so with "*" the
    /// last entry wins. An entry whose _WjB bytes equal certContent is selected even when its name
    /// does not match, but a later name match still replaces it. Returns "" when nothing is
    /// selected.
    /// </summary>
    public override String FindCertificateAlias(String certName, byte[] certContent)
    {
      CertificateEntry v0_certFound = null;
      for (int i = 0; i < this._tuH.Count; i++)
      {
        CertificateEntry v0_cd = (CertificateEntry)this._tuH[i];

        // If someone specifically asks for any, return the first entity in the list.
        if (certName.Equals("*"))
        {
          v0_certFound = v0_cd;
        }
        else if (CertificateHelper.NormalizeDistinguishedName(ManagedStore._CPG(v0_cd._xiH)).IndexOf(
                  CertificateHelper.NormalizeDistinguishedName(certName), System.StringComparison.Ordinal) > -1)
        {
          v0_certFound = v0_cd;
        }

        // If there is a matching Public Key, this overrides
        if (StringUtil._RHJ(certContent, this._WjB(v0_cd._xiH)))
        {
          v0_certFound = v0_cd;
        }
      }

      if (v0_certFound == null)
      {
        return "";
      }
      return ManagedStore._blc(v0_certFound._xiH);
    }

    // This function returns the decrypted content, retrying with the alternate empty
    // password when no password was given.
    private byte[] DecryptContent(byte[] val, EncryptionParameters v0_encInfo)
    {
      // With a real password the first failure propagates unchanged. With "" or "\0", a second
      // attempt uses the other spelling when the first threw or its output fails Asn1Node._BlC.
      // The retry result is kept only if it passes that check, so when both fail the check the
      // first output is returned, which may be null.
      byte[] v0_decryptedKeyBag = null;
      Exception v0_exception = null;

      try
      {
        v0_decryptedKeyBag = this.Decrypt(val, v0_encInfo);
      }
      catch (Exception iE)
      {
        // Remembered so that, if the retry also throws, the caller sees this earlier failure
        // rather than the retry's, wrapped in MailException when it is not already one.
        v0_exception = iE;

        if (!_Gmh.Equals("") && !_Gmh.Equals("\0"))
        {
          throw iE;
        }
      }

      if (_Gmh.Equals("")
          || _Gmh.Equals("\0"))
      {
        if ((v0_decryptedKeyBag == null) || !Asn1Node._BlC(v0_decryptedKeyBag))
        {
          String v0_originalPassword = _Gmh;
          try
          {
            _Gmh = (_Gmh.Equals("")) ? "\0" : "";
            byte[] v1_decryptedKeyBag = this.Decrypt(val, v0_encInfo);

            if (Asn1Node._BlC(v1_decryptedKeyBag))
            {
              v0_decryptedKeyBag = v1_decryptedKeyBag;
            }
          }
          catch (Exception iE)
          {
            if (v0_exception == null)
            {
              v0_exception = iE;
            }

            if (v0_exception is MailException)
            {
              throw (MailException)v0_exception;
            }

            throw new MailException(v0_exception);
          }
          finally
          {
            // The password is restored even when the retry throws, because later decryptions, such
            // as those for key bags, read _Gmh again.
            _Gmh = v0_originalPassword;
          }
        }
      }

      return v0_decryptedKeyBag;
    }

    /// <summary>
    /// Two families are handled: PBES2 (1.2.840.113549.1.5.13) with HMAC-SHA256 and AES-256-CBC,
    /// AES-128-CBC or DES-EDE3-CBC, and the PKCS #12 PBE schemes under 1.2.840.113549.1.12.1, which
    /// use SHA-1 key derivation with RC4, triple DES or RC2. Any other PBES2 PRF or cipher throws
    /// code 271.
    /// </summary>
    private byte[] Decrypt(byte[] val, EncryptionParameters v0_encInfo)
    {
      String v0_oid = v0_encInfo._alj;
      if (v0_oid.Equals("1.2.840.113549.1.5.13"))
      {
        Pbes2Parameters v0_pbes2 = (Pbes2Parameters)v0_encInfo._H4g;
        byte[] v0_salt = v0_pbes2._3Vi._4YF;
        int v0_itCount = v0_pbes2._3Vi._mJf;
        String v0_hmOID = v0_pbes2._3Vi._KVi._alj;
        String v0_encOID = v0_pbes2._gqF._alj;

        Asn1Node v0_asn1 = new Asn1Node(v0_pbes2._gqF._sb);
        // The cipher's parameters are read as a single value and used as the IV, passed to
        // EncryptWithCipher together with the salt, the value in v0_itCount and the password in
        // _Gmh.
        byte[] v0_iv = v0_asn1._ly();

        if (v0_hmOID.Equals("1.2.840.113549.2.9"))
        {
          v0_hmOID = "hmacsha256";
        }
        else
        {
          throw new MailException(271, "Cannot open certificate store: The specified hash algorithm " + "is not supported for PBES2, oid=" + v0_hmOID);
        }

        if (v0_encOID.Equals("2.16.840.1.101.3.4.1.42"))
        {
          v0_encOID = "AES-256-CBC";
        }
        else if (v0_encOID.Equals("2.16.840.1.101.3.4.1.2"))
        {
          v0_encOID = "AES-128-CBC";
        }
        else if (v0_encOID.Equals("1.2.840.113549.3.7"))
        {
          v0_encOID = "DES-EDE3-CBC";
        }
        else
        {
          throw new MailException(271, "Cannot open certificate store: The specified encryption " + "algorithm is not supported for PBES2, oid=" + v0_encOID);
        }

        return CertificateHelper.EncryptWithCipher(val, _Gmh, v0_encOID, v0_salt, false, v0_hmOID, v0_itCount, v0_iv);
      }
      else
      {
        // When LicenseChecker._8vh is set, every non-PBES2 OID is refused with code _Qei, which
        // LoadStore and the catch below rethrow without rewrapping.
        if (LicenseChecker._8vh)
        {
          throw new MailException(_Qei, "PBES1 algorithm " + v0_oid + " is not supported in FIPS mode.");
        }

        // Lengths are in bits and are divided by 8 for the byte count: 128 gives a 16-byte key, 40
        // gives 5 and 192 gives 24. An OID outside this list leaves the length at 0 and matches
        // none of the cipher names below.
        int v0_keyLength = 0;
        if (v0_oid.Equals("1.2.840.113549.1.12.1.1"))
        {
          v0_keyLength = 128;
        }
        else if (v0_oid.Equals("1.2.840.113549.1.12.1.2"))
        {
          v0_keyLength = 40;
        }
        else if (v0_oid.Equals("1.2.840.113549.1.12.1.3"))
        {
          v0_keyLength = 192;
        }
        else if (v0_oid.Equals("1.2.840.113549.1.12.1.4"))
        {
          v0_keyLength = 128;
        }
        else if (v0_oid.Equals("1.2.840.113549.1.12.1.5"))
        {
          v0_keyLength = 128;
        }
        else if (v0_oid.Equals("1.2.840.113549.1.12.1.6"))
        {
          v0_keyLength = 40;
        }

        PbeParameters v0_pbe1 = (PbeParameters)v0_encInfo._H4g;
        PasswordDeriver v0_kdf = new PasswordDeriver();
        v0_kdf._VOd(v0_pbe1._N5);

        v0_kdf._0d("SHA1");
        v0_kdf._2TG(_Gmh);

        try
        {
          byte[] v0_key = v0_kdf._XBe(v0_pbe1._loH, v0_keyLength / 8);
          byte[] v0_iv = v0_kdf._hjH(v0_pbe1._loH, 8);

          CryptoProvider v0_cipher = new CryptoProvider();
          String v0_alg = "";

          if (v0_oid.Equals("1.2.840.113549.1.12.1.1") ||
               v0_oid.Equals("1.2.840.113549.1.12.1.2"))
          {
            v0_alg = "rc4";
          }
          else if (v0_oid.Equals("1.2.840.113549.1.12.1.3") ||
                    v0_oid.Equals("1.2.840.113549.1.12.1.4"))
          {
            v0_alg = "tripledes";
          }
          else if (v0_oid.Equals("1.2.840.113549.1.12.1.5") ||
                   v0_oid.Equals("1.2.840.113549.1.12.1.6"))
          {
            v0_alg = "rc2";
          }
          else
          {
            return LicenseChecker.Empty;
          }

          // Every cipher name is set up with CBC and PKCS7 padding, and the whole buffer is
          // decrypted in one call with the derived key and the 8-byte IV.
          v0_cipher.InitializeSymmetric(v0_alg, v0_key, v0_iv, true, CipherMode.CBC,
                                        PaddingMode.PKCS7);
          return v0_cipher.DecryptSymmetric(val, 0, val.Length, true);
        }
        catch (Exception iE)
        {
          // Any failure other than a MailException with code _Qei is reported as code 271 with a
          // wrong-password message.
          if ((iE is MailException) && (((MailException)iE).GetErrorCode() == _Qei))
          {
            throw (MailException)iE;
          }

          throw new MailException(iE, 271, "Cannot open certificate store: The specified password " +
           "is not correct.");
        }
      }
    }

    /// <summary>
    /// Always throws with code _AQF, so the password of a loaded store cannot be changed through
    /// this method.
    /// </summary>
    public override void SetPassword(String desiredKey)
    {
      throw new MailException(_AQF, "Not implemented.");
    }

    /// <summary>
    /// The argument is compared with Alias, the localKeyID text, by exact ordinal equality, and the
    /// first match wins. Without a match, the first entry is returned only when AllowFallbackKey is
    /// set and a key exists; otherwise null.
    /// </summary>
    private KeyEntry FindKeyEntry(String certFriendlyName)
    {
      for (int i = 0; i < this._privateKeys.Count; i++)
      {
        KeyEntry v0_pkd = (KeyEntry)this._privateKeys[i];
        if (v0_pkd.Alias.Equals(certFriendlyName))
        {
          return v0_pkd;
        }
      }

      if (this.AllowFallbackKey && (this._privateKeys.Count > 0))
      {
        return (KeyEntry)this._privateKeys[0];
      }

      return null;
    }

    /// <summary>
    /// BuildPrivateKeyInfoFromPlain sets _keyAlgorithmOid as a side effect, which is why the OID
    /// test follows the build. RSA, DSA, EC, Ed25519 and Ed448 keys come out PEM-armoured under the
    /// PRIVATE KEY label, any other algorithm gives "", and every failure, including a missing key
    /// entry, ends as code 289.
    /// </summary>
    public override String GetPrivateKeyPem(String certFriendlyName)
    {
      KeyEntry v0_ppkd = this.FindKeyEntry(certFriendlyName);
      if (v0_ppkd == null)
      {
        throw new MailException(289, "Unable to parse private key");
      }

      try
      {
        // PrivateKey entries are decrypted first through BuildPrivateKeyInfo, while EncryptedKey
        // entries are serialized and rebuilt as they stand.
        byte[] v0_enc = v0_ppkd.PrivateKey != null ? this.BuildPrivateKeyInfo(v0_ppkd.PrivateKey._PTH()) : this.BuildPrivateKeyInfoFromPlain(v0_ppkd.EncryptedKey._PTH());

        if (this._keyAlgorithmOid.Equals("1.2.840.113549.1.1.1") ||
             this._keyAlgorithmOid.Equals("1.2.840.10040.4.1") ||
             this._keyAlgorithmOid.Equals("1.2.840.10045.2.1") ||
             this._keyAlgorithmOid.Equals("1.3.101.112") ||
             this._keyAlgorithmOid.Equals("1.3.101.113"))
        {
          return StringUtil._FXI(StringUtil._ONe(v0_enc, "PRIVATE KEY"));
        }
      }
      catch (Exception)
      {
        throw new MailException(289, "Unable to parse private key");
      }

      return "";
    }

    /// <summary>
    /// A null input skips decryption and passes null on to BuildPrivateKeyInfoFromPlain.
    /// </summary>
    private byte[] BuildPrivateKeyInfo(byte[] v0_ppk)
    {
      byte[] v0_pki = null;

      if (v0_ppk != null)
      {
        v0_pki = this.DecryptPrivateKeyInfo(v0_ppk);
      }
      return this.BuildPrivateKeyInfoFromPlain(v0_pki);
    }

    /// <summary>
    /// The key is re-emitted in a fresh PrivateKeyInfoDocument that keeps the private key octets:
    /// version 0 for RSA, DSA and EC, and version 1 for Ed25519 and Ed448. The DSA, EC and Edwards
    /// branches reuse the parsed algorithm identifier whole, while the RSA branch sets only its
    /// OID. Unrecognized algorithms return null.
    /// </summary>
    private byte[] BuildPrivateKeyInfoFromPlain(byte[] v0_pki)
    {
      PrivateKeyInfoDocument v0_pk = new PrivateKeyInfoDocument();
      v0_pk._ndg(v0_pki);

      this._keyAlgorithmOid = v0_pk._gdi._ibc._PII;

      if (this._keyAlgorithmOid.Equals("1.2.840.113549.1.1.1"))
      {
        byte[] v0_octets = StringUtil._cQH(v0_pk._YDh._aeh);
        v0_pk = new PrivateKeyInfoDocument();
        v0_pk._q2b._5pC = 0;
        v0_pk._gdi._ibc._PII = this._keyAlgorithmOid;
        v0_pk._YDh._aeh = v0_octets;

        return StringUtil._cQH(v0_pk._PTH());
      }
      else if (this._keyAlgorithmOid.Equals("1.2.840.10040.4.1"))
      {
        byte[] v0_octets = StringUtil._cQH(v0_pk._YDh._aeh);

        PrivateKeyInfoDocument v0_pkiWrapped = new PrivateKeyInfoDocument();
        v0_pkiWrapped._q2b._5pC = 0;
        v0_pkiWrapped._gdi = v0_pk._gdi;
        v0_pkiWrapped._YDh._aeh = v0_octets;

        return StringUtil._cQH(v0_pkiWrapped._PTH());
      }
      else if (this._keyAlgorithmOid.Equals("1.2.840.10045.2.1"))
      {
        byte[] v0_octets = StringUtil._cQH(v0_pk._YDh._aeh);

        PrivateKeyInfoDocument v0_pkiWrapped = new PrivateKeyInfoDocument();
        v0_pkiWrapped._q2b._5pC = 0;
        v0_pkiWrapped._gdi = v0_pk._gdi;
        v0_pkiWrapped._YDh._aeh = v0_octets;

        return StringUtil._cQH(v0_pkiWrapped._PTH());
      }
      else if (this._keyAlgorithmOid.Equals("1.3.101.112") || this._keyAlgorithmOid.Equals("1.3.101.113"))
      {
        byte[] v0_octets = StringUtil._cQH(v0_pk._YDh._aeh);

        PrivateKeyInfoDocument v0_pkiWrapped = new PrivateKeyInfoDocument();
        v0_pkiWrapped._q2b._5pC = 1;
        v0_pkiWrapped._gdi = v0_pk._gdi;
        v0_pkiWrapped._YDh._aeh = v0_octets;

        // Version 1 goes with the optional publicKey field that this branch fills in. When the
        // parsed key has none, one is built from the private octets through AlgorithmParameters
        // and wrapped under tag 129, the context-specific [1] tag.
        if ((v0_pk._4EA == null) || (v0_pk._4EA.Length == 0))
        {
          //
          // we have to add the public key
          //
          AlgorithmParameters v0_pubKeyInfo = new AlgorithmParameters();
          v0_pubKeyInfo._QRf(v0_pk._gdi._ibc._PII);
          Asn1Node v0_asn1 = new Asn1Node(v0_octets);
          v0_pubKeyInfo._nXI = v0_asn1._ly();
          v0_pubKeyInfo._KCg();

          Asn1Node v0_template2 = new Asn1Node();
          v0_template2._DYi(v0_pubKeyInfo._diF, 129);

          v0_pk._4EA = v0_template2._yXg();
        }

        v0_pkiWrapped._4EA = v0_pk._4EA;

        return StringUtil._cQH(v0_pkiWrapped._PTH());
      }

      return null;
    }

    /// <summary>
    /// Parses the wrapper as an EncryptedPrivateKeyInfo and decrypts its data with the enclosed
    /// algorithm parameters, so the blank-password retry in DecryptContent applies to keys as well.
    /// </summary>
    private byte[] DecryptPrivateKeyInfo(byte[] v1_pkiWrapper)
    {
      EncryptedPrivateKeyInfo v0_epki1 = new EncryptedPrivateKeyInfo();
      v0_epki1._l8g(new AsnParser(v1_pkiWrapper));

      return this.DecryptContent(v0_epki1._JHf, v0_epki1._ORB);
    }

    public override bool ContainsAlias(String certFriendlyName)
    {
      return this.FindKeyEntry(certFriendlyName) != null;
    }

    /// <summary>
    /// Uses the same lookup, so under the fallback the first key's friendlyName can be returned for
    /// an unrelated name.
    /// </summary>
    public override String GetFriendlyName(String certFriendlyName)
    {
      KeyEntry v0_ppkd = this.FindKeyEntry(certFriendlyName);
      if (v0_ppkd != null)
      {
        return v0_ppkd.FriendlyName;
      }

      return "";
    }

    // 1) RSA key
    // 2) DSA Key
    // 3) EC key
    // 4) EdDSA key
    public override int GetKeyType()
    {
      // Only the first key entry decides the result. X25519 and X448 keys, which GetPrivateKey
      // accepts, give -1 here, as does an empty store. Decryption failures propagate unwrapped
      // because this method has no catch.
      if (this._privateKeys.Count > 0)
      {
        Pkcs8KeyBag v0_ppk = ((KeyEntry)this._privateKeys[0]).PrivateKey;
        byte[] v0_pki = v0_ppk != null ? this.DecryptPrivateKeyInfo(v0_ppk._PTH()) : ((KeyEntry)this._privateKeys[0]).EncryptedKey._PTH();
        PrivateKeyInfoDocument v0_pk = new PrivateKeyInfoDocument();
        v0_pk._ndg(v0_pki);

        this._keyAlgorithmOid = v0_pk._gdi._ibc._PII;
        if (this._keyAlgorithmOid.Equals("1.2.840.113549.1.1.1"))
        {
          return 1;
        }
        else if (this._keyAlgorithmOid.Equals("1.2.840.10040.4.1"))
        {
          return 2;
        }
        else if (this._keyAlgorithmOid.Equals("1.2.840.10045.2.1"))
        {
          return 3;
        }
        else if (this._keyAlgorithmOid.Equals("1.3.101.112") || this._keyAlgorithmOid.Equals("1.3.101.113"))
        {
          return 4;
        }
      }

      return -1;
    }

    /// <summary>
    /// Builds a key object instead of PEM text: RSA from its eight CRT components, DSA from x and
    /// the p, q and g domain parameters, and EC, Edwards and Montgomery keys by passing the whole
    /// PKCS #8 bytes to ImportPrivateKeyWithType with type 3 or 4, the same numbers GetKeyType
    /// returns for EC and EdDSA. Unmatched OIDs return null, and any failure becomes code 289.
    /// </summary>
    public override AsymmetricKey GetPrivateKey(String certFriendlyName)
    {
      KeyEntry v0_ppkd = this.FindKeyEntry(certFriendlyName);
      if (v0_ppkd == null)
      {
        throw new MailException(289, "Unable to parse private key");
      }

      try
      {
        byte[] v0_pki = null;
        PrivateKeyInfoDocument v0_pk = null;

        if (v0_ppkd.PrivateKey != null)
        {
          v0_pki = this.DecryptPrivateKeyInfo(v0_ppkd.PrivateKey._PTH());
        }
        else if (v0_ppkd.EncryptedKey != null)
        {
          // EncryptedKeyBag is assignable to PrivateKeyInfoDocument, so this branch uses the bag's
          // already parsed fields and skips the parse below. If neither field is set, null reaches
          // _ndg, and any exception that follows becomes code 289.
          v0_pk = v0_ppkd.EncryptedKey;
          v0_pki = v0_ppkd.EncryptedKey._PTH();
        }

        if (v0_pk == null)
        {
          v0_pk = new PrivateKeyInfoDocument();
          v0_pk._ndg(v0_pki);
        }

        this._keyAlgorithmOid = v0_pk._gdi._ibc._PII;
        if (this._keyAlgorithmOid.Equals("1.2.840.113549.1.1.1"))
        {
          RsaPrivateKeyStructure v0_pkcp = new RsaPrivateKeyStructure();
          v0_pkcp._ndg(v0_pk._YDh._aeh);

          BigNumber v1_modulus =
            new BigNumber(1, v0_pkcp._I8g._aeh);

          BigNumber v1_publicExponent =
           new BigNumber(1, v0_pkcp._MAH._aeh);

          BigNumber v1_privateExponent =
            new BigNumber(1, v0_pkcp._srj._aeh);

          BigNumber v1_p =
            new BigNumber(1, v0_pkcp._EkD._aeh);

          BigNumber v1_q =
            new BigNumber(1, v0_pkcp._PPe._aeh);

          BigNumber v1_dp =
            new BigNumber(1, v0_pkcp._eQC._aeh);

          BigNumber v1_dq =
            new BigNumber(1, v0_pkcp._OXi._aeh);

          BigNumber v1_inverseq =
            new BigNumber(1, v0_pkcp._Xmg._aeh);

          KeyParameters v0_rsaParams = new RsaKeySpecification(v1_modulus, v1_publicExponent,
           v1_privateExponent, v1_p, v1_q, v1_dp, v1_dq, v1_inverseq);

          return CertificateHelper.GetKeyFactory("RSA")._xbB(v0_rsaParams);
        }
        else if (this._keyAlgorithmOid.Equals("1.2.840.10040.4.1"))
        {
          DsaPrivateKeyData v0_domainParams = new DsaPrivateKeyData();
          v0_domainParams._ndg(v0_pk._gdi._5UB._PTH());

          DsaPublicKeyData v0_privateValue = new DsaPublicKeyData();
          v0_privateValue._ndg(v0_pk._YDh._aeh);

          BigNumber v1_x =
            new BigNumber(1, v0_privateValue._aeh);

          BigNumber v1_p =
            new BigNumber(1, v0_domainParams._Zyc._aeh);

          BigNumber v1_q =
            new BigNumber(1, v0_domainParams._xmI._aeh);

          BigNumber v1_g =
            new BigNumber(1, v0_domainParams._ML._aeh);

          KeyParameters v0_dsaParams = new DsaKeySpecification(v1_x, v1_p, v1_q, v1_g);

          return CertificateHelper.GetKeyFactory("DSA")._xbB(v0_dsaParams);
        }
        else if (this._keyAlgorithmOid.Equals("1.2.840.10045.2.1"))
        {
          KeyMaterial2 v0_pkcs8 = new KeyMaterial2();
          CertificateHelper.ImportPrivateKeyWithType(v0_pkcs8, 3, v0_pki);

          return CertificateHelper.BuildKeyEncoding(v0_pkcs8, _GKd)._ySA();
        }
        else if (this._keyAlgorithmOid.Equals("1.3.101.112") || this._keyAlgorithmOid.Equals("1.3.101.113"))
        {
          KeyMaterial2 v0_pkcs8 = new KeyMaterial2();
          CertificateHelper.ImportPrivateKeyWithType(v0_pkcs8, 4, v0_pki);

          return CertificateHelper.BuildKeyEncoding(v0_pkcs8, _GKd)._ySA();
        }
        else if (this._keyAlgorithmOid.Equals("1.3.101.110") || this._keyAlgorithmOid.Equals("1.3.101.111"))
        {
          KeyMaterial2 v0_pkcs8 = new KeyMaterial2();
          CertificateHelper.ImportPrivateKeyWithType(v0_pkcs8, 4, v0_pki);

          return CertificateHelper.BuildKeyEncoding(v0_pkcs8, _GKd)._ySA();
        }
      }
      catch (Exception)
      {
        throw new MailException(289, "Unable to parse private key");
      }

      return null;
    }

    /// <summary>
    /// Certificates are reported in list order, each call awaited before the next, with the token
    /// passed to every call; the last flag tells whether FindKeyEntry finds a key for the
    /// certificate's localKeyID.
    /// </summary>
    public override async Task ImportCertificatesAsync(CertificateManager cs, CancellationToken token)
    {
      for (int i = 0; i < this._tuH.Count; i++)
      {
        ExtendedCertificateOrCertificate v0_cert = ((CertificateEntry)this._tuH[i])._xiH;
        await cs.LogCertListAsync(StringUtil._ONe(this._WjB(v0_cert), "CERTIFICATE"), ManagedStore._CPG(v0_cert),
         this._zfg(v0_cert), this._1gI(v0_cert), this.ContainsAlias(((CertificateEntry)this._tuH[i])._dGj),
         token).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// OrderCertificateChain receives the store's own _tuH, so any reordering it performs is seen
    /// by later calls such as FindCertificateAlias and ImportCertificatesAsync. A name matches when
    /// the normalized certName occurs, by ordinal search, inside the normalized distinguished name
    /// from ManagedStore._CPG. An equal _WjB key also selects an entry, the last selection wins,
    /// and nothing selected gives null rather than "".
    /// </summary>
    public override CertificateResult FindCertificate(String certName, byte[] key)
    {
      CertificateEntry v0_certToReturn = null;

      // We must gather certificates per the appropriate IDs
      CertificateHelper.OrderCertificateChain(this._tuH);

      for (int i = 0; i < this._tuH.Count; i++)
      {
        CertificateEntry v0_cd = (CertificateEntry)this._tuH[i];

        // If someone specifically asks for any, return the first entity in the list.
        if (certName.Equals("*"))
        {
          v0_certToReturn = v0_cd;
        }
        else if (CertificateHelper.NormalizeDistinguishedName(ManagedStore._CPG(v0_cd._xiH)).IndexOf(
                  CertificateHelper.NormalizeDistinguishedName(certName), System.StringComparison.Ordinal) > -1)
        {
          v0_certToReturn = v0_cd;
        }

        // If there is a matching Public Key, this overrides
        if (StringUtil._RHJ(key, this._WjB(v0_cd._xiH)))
        {
          v0_certToReturn = v0_cd;
        }
      }

      if (v0_certToReturn == null)
      {
        return null;
      }

      return this._FJJ(v0_certToReturn._xiH);
    }

    //
    // This updates the existing store by adding the specified
    // certificate into it or removing it from it
    //
    public override void SaveStore(String password, int v0Algorithm, int v1Algorithm,
     int iterations, Certificate2 certificate, ConnectionSettings2 key, ObjectList certs, String privateKeyUsage,
     int removeByIndex, String removeByName, String removeBySerial,
     String removeBySubject, String removeByThumbprint)
    {
      // ConvertKeyData builds the new store bytes from the current password in _Gmh, the new
      // password, algorithms and iteration count, the certificate or key to add, and the removal
      // selectors. In format 2 they overwrite the target named by _iQI; otherwise they replace
      // _iQI, which GetStoreBytes returns. The parsed certificates and keys in memory are not
      // changed. Any exception becomes code 291 carrying the original message.
      try
      {
        byte[] v0_data = CertificateHelper.ConvertKeyData(password, v0Algorithm, _Gmh, v1Algorithm, iterations,
         certificate, key, certs, removeByIndex, removeByName, removeBySerial,
         removeBySubject, removeByThumbprint);
        if (_nZF == 2)
        {
          Common.FileWriteAdapter v0_current = new Common.FileWriteAdapter(StringUtil._JM(_iQI));
          v0_current.WriteBuffer(v0_data);
          v0_current.Close();
        }
        else
        {
          _iQI = StringUtil._cQH(v0_data);
        }
      }
      catch (Exception iE)
      {
        throw new MailException(291, MailException.GetMessage(iE));
      }
    }
  }
}
