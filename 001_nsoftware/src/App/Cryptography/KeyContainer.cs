/*
 * Holds a loaded key or certificate store as a list of StoreEntry records, and parses PKCS#12 data
 * into certificates and private keys. In Pkcs12Store the type checks, key exports, GetCertificate
 * and GetKeyEntry all work on one current entry. That entry is the one SetAlias selected, or else
 * the first, and each accessor reads whichever of its slots is filled, in a fixed priority.
 * Loading goes through CertificateInputParser.ParseKeyInput, which receives the store itself.
 * Pkcs12Entry decodes the outer structure, decrypts encrypted bags with the stored password, and
 * fills parallel lists of certificates, keys and their attributes. The first certificate becomes
 * Certificate, and the first certificate with matching key data supplies PrivateKey.
 */
namespace App.Cryptography {
    using System;
    using System.Security.Cryptography;
    using Filtering;

    /// <summary>
    /// Within this class, entries are added only by AddEntry and AddKeyEntry, and removed only by
    /// RemoveKeyEntry and ClearAll.
    /// </summary>
    class Pkcs12Store {
        private ObjectList _entries = new ObjectList();
        private string _alias = "";
        /// <summary>
        /// _data and _encodedText are set by LoadPkcs12 and returned as they are by GetData and
        /// GetEncodedText.
        /// </summary>
        private byte[] _data = Constants._ztH;
        private string _encodedText = "";
        /// <summary>
        /// The error log is passed to ParseKeyInput during loading. GetLastError reads it through
        /// _3vC, and ClearAll calls _ccf on it.
        /// </summary>
        private StringHolder _errorLog = new StringHolder();

        /// <summary>
        /// -1 means nothing is selected, and certEx then falls back to the first entry. _loadStatus
        /// stays -1 until LoadPkcs12 stores the count that ParseKeyInput reports.
        /// </summary>
        private int _selectedIndex = -1;
        private int _loadStatus = -1;

        /// <summary>
        /// Returns the selected entry when the index is in range, otherwise the first entry, and
        /// null only for an empty store.
        /// </summary>
        private StoreEntry certEx() {
            if (_selectedIndex >= 0 && _selectedIndex < _entries.Count) {
                return (StoreEntry) _entries[_selectedIndex];
            } else if (_entries.Count > 0) {
                return (StoreEntry) _entries[0];
            } else {
                return null;
            }
        }

        /// <summary>
        /// There is no range check: Index must lie within 0..Count-1.
        /// </summary>
        private StoreEntry certEx(int Index) {
            return (StoreEntry) _entries[Index];
        }

        //Accessor functions
        public CertificateEntry GetCertificate() {
            // Slots are tried in this order: CertEntry, KeyCertificatePair, ChainEntry,
            // SecretEntry, Pkcs12Entry. TrustedEntry is returned last and may be null when no slot
            // is filled.
            StoreEntry ce = certEx();
            if (ce == null) {
                return null;
            }
            if (ce.CertEntry != null) {
                return ce.CertEntry.Certificate;
            }
            if (ce.KeyCertificatePair != null) {
                return ce.KeyCertificatePair.Certificate;
            }
            if (ce.ChainEntry != null) {
                return ce.ChainEntry._Dif;
            }
            if (ce.SecretEntry != null) {
                return ce.SecretEntry._T3e;
            }
            if (ce.Pkcs12Entry != null) {
                return ce.Pkcs12Entry._Hdf;
            }
            return ce.TrustedEntry;
        }

        /// <summary>
        /// Selects the entry or certificate matching val through CertificateInputParser._lof. The
        /// old selection is cleared first, so a lookup that throws leaves nothing selected, and
        /// accessors fall back to the first entry.
        /// </summary>
        public void SetAlias(string val) {
            _selectedIndex = -1;
            _alias = val;
            // Null, empty or "*" aliases, and an empty store, leave the selection cleared.
            if (val == null || val.Length == 0 || val.Equals("*") || _entries.Count == 0) {
                return;//nothing selected
            }
            // With a single entry, the search runs inside that entry's own certificate list and
            // changes which certificate the entry presents; _selectedIndex is not set. CertEntry
            // and ChainEntry throw 271 when nothing matches, while the Pkcs12Entry slot keeps its
            // current certificate.
            if (_entries.Count == 1) {
                //Check if the container contains the subject
                if (((StoreEntry) _entries[0]).CertEntry != null) {
                    Pkcs12Entry ts = ((StoreEntry) _entries[0]).CertEntry;
                    int ndx = CertificateInputParser._lof(ts.Certificates, val);
                    if (ndx >= 0) {
                        //found
                        ts.Certificate = new CertificateEntry((_K2C) ts.Certificates[ndx]);
                        // CertificateNames runs parallel to Certificates, so ndx indexes both. A
                        // non-empty name at ndx is turned into key data by GetKeyName and handed
                        // to _cMH together with the entry's PrivateKey.
                        if (!DeviceInfoCodec._BtF((string) ts.CertificateNames[ndx])) {
                            CertificateInputParser._cMH(ts.PrivateKey, ts.GetKeyName((string) ts.CertificateNames[ndx]));
                        }
                    } else {
                        throw new AtomException(271, "No certificate in the store matches the given subject.");
                    }
                }
                if (((StoreEntry) _entries[0]).ChainEntry != null) {
                    Pkcs7Entry ts = ((StoreEntry) _entries[0]).ChainEntry;
                    int ndx = CertificateInputParser._lof(ts._iBG, val);
                    if (ndx >= 0) {
                        //found
                        ts._Dif = new CertificateEntry((_K2C) ts._iBG[ndx]);
                    } else {
                        throw new AtomException(271, "No certificate in the store matches the given subject.");
                    }
                }
                if (((StoreEntry) _entries[0]).Pkcs12Entry != null) {
                    BcfksEntry ts = ((StoreEntry) _entries[0]).Pkcs12Entry;
                    int ndx = CertificateInputParser._lof(ts._Uoc, val);
                    if (ndx >= 0) {
                        //found
                        ts._Hdf = new CertificateEntry((_K2C) ts._Uoc[ndx]);
                        // _uCB is read with the same ndx as _Uoc, so the two lists must be the
                        // same length.
                        CertificateInputParser._cMH(ts._N7f, (string) ts._uCB[ndx]);
                    }
                }
            } else {
                //Build the table and let the search do the work
                ObjectList tbl = new ObjectList();
                // Each filled slot adds one row, and a KeyEntry adds a null row so that it still
                // takes up a position. The index _lof returns is stored as _selectedIndex, so it
                // points at the right entry only while each entry fills exactly one slot.
                for (int i = 0; i < _entries.Count; i++) {
                    StoreEntry ce = (StoreEntry) _entries[i];
                    if (ce.CertEntry != null) {
                        tbl.Add(ce.CertEntry.Certificate._bTH);
                    }
                    if (ce.KeyCertificatePair != null) {
                        tbl.Add(ce.KeyCertificatePair.Certificate._bTH);
                    }
                    if (ce.ChainEntry != null) {
                        tbl.Add(ce.ChainEntry._Dif._bTH);
                    }
                    if (ce.TrustedEntry != null) {
                        tbl.Add(ce.TrustedEntry._bTH);
                    }
                    if (ce.KeyEntry != null) {
                        tbl.Add(null);
                    }
                    if (ce.SecretEntry != null) {
                        tbl.Add(ce.SecretEntry._T3e);
                    }
                    if (ce.Pkcs12Entry != null) {
                        tbl.Add(ce.Pkcs12Entry._Hdf);
                    }
                }
                _selectedIndex = CertificateInputParser._lof(tbl, val);
                if (_selectedIndex < 0) {
                    throw new AtomException(271, "No certificate in the store matches the given subject.");
                }
            }
        }

        /// <summary>
        /// Returns the current entry's CertEntry.EncodedData, which holds the bytes LoadFromPkcs12
        /// parsed. Any other slot gives Constants._ztH.
        /// </summary>
        public byte[] GetRawData() {
            if (certEx().CertEntry != null) {
                return certEx().CertEntry.EncodedData;
            }
            return Constants._ztH;
        }

        /// <summary>
        /// Uses the same slot priority as GetCertificate, and returns Constants._ztH when there is
        /// no current certificate.
        /// </summary>
        public byte[] GetCertificateHash() {
            if (GetCertificate() != null) {
                return GetCertificate()._KPA();
            } else {
                return Constants._ztH;
            }
        }
        public byte[] GetData() {
            return _data;
        }
        public string GetEncodedText() {
            return _encodedText;
        }
        public int GetLoadStatus() {
            return _loadStatus;
        }

        public bool IsEmpty() {
            return (_entries.Count == 0);
        }
        /// <summary>
        /// Each Is check looks only at the entry certEx returns, so a store with several entries
        /// answers for the selected or first one.
        /// </summary>
        public bool IsCertificateEntry() {
            return ((certEx() != null) && (certEx().CertEntry != null));
        }
        public bool IsKeyCertificatePair() {
            return ((certEx() != null) && (certEx().KeyCertificatePair != null));
        }
        public bool IsChainEntry() {
            return ((certEx() != null) && (certEx().ChainEntry != null));
        }
        public bool IsTrustedEntry() {
            return ((certEx() != null) && (certEx().TrustedEntry != null));
        }
        public bool IsPrivateKeyEntry() {
            return ((certEx() != null) && (certEx().KeyEntry != null));
        }
        public bool IsSecretKeyEntry() {
            return ((certEx() != null) && (certEx().SecretEntry != null));
        }
        public bool IsPkcs12Entry() {
            return ((certEx() != null) && (certEx().Pkcs12Entry != null));
        }

        /// <summary>
        /// The key checks go through GetKeyEntry, so a certificate entry answers according to the
        /// key attached to it.
        /// </summary>
        public bool HasRsaKey() {
            return ((GetKeyEntry() != null) && (GetKeyEntry().IsRsa()));
        }
        public bool HasDsaKey() {
            return ((GetKeyEntry() != null) && (GetKeyEntry().IsDsa()));
        }
        public bool HasEcdsaKey() {
            return ((GetKeyEntry() != null) && (GetKeyEntry().IsEcdsa()));
        }
        public bool HasEdDsaKey() {
            return ((GetKeyEntry() != null) && (GetKeyEntry().IsEddsa()));
        }
        /// <summary>
        /// True for any current key that has a private part, whatever its algorithm.
        /// </summary>
        public bool HasKeyAgreementKey() {
            return ((GetKeyEntry() != null) && (GetKeyEntry().HasPrivateKey()));
        }
        /// <summary>
        /// Each export first checks the key type and throws 288 on a mismatch; the result comes
        /// from the KeyContainer's matching Export method.
        /// </summary>
        public RSAParameters ExportRsaPrivateParameters() {
            if (!HasRsaKey()) {
                throw new AtomException(288, "Cannot export RSA key.");
            }
            return GetKeyEntry().ExportRsaPrivate();
        }
        public RSAParameters ExportRsaParameters() {
            if (!HasRsaKey()) {
                throw new AtomException(288, "Cannot export RSA key.");
            }
            return GetKeyEntry().ExportRsaPrivate();
        }
        public DSAParameters ExportDsaPrivateParameters() {
            if (!HasDsaKey()) {
                throw new AtomException(288, "Cannot export DSA key.");
            }
            return GetKeyEntry().ExportDsaPrivate();
        }
        public DSAParameters ExportDsaParameters() {
            if (!HasDsaKey()) {
                throw new AtomException(288, "Cannot export DSA key.");
            }
            return GetKeyEntry().ExportDsaPrivate();
        }
        public EccParameters ExportEcdsaPrivateKey() {
            if (!HasEcdsaKey()) {
                throw new AtomException(288, "Cannot export ECDSA key.");
            }
            return GetKeyEntry().ExportEcdsaPrivate();
        }
        public EccParameters ExportEcdsaPublicKey() {
            if (!HasEcdsaKey()) {
                throw new AtomException(288, "Cannot export ECDSA key.");
            }
            return GetKeyEntry().ExportEcdsaPublic();
        }
        public EccParameters ExportEdDsaPrivateKey() {
            if (!HasEdDsaKey()) {
                throw new AtomException(288, "Cannot export EdDSA key.");
            }
            return GetKeyEntry().ExportEddsaPrivate();
        }
        public EccParameters ExportEdDsaKey() {
            if (!HasEdDsaKey()) {
                throw new AtomException(288, "Cannot export EdDSA key.");
            }
            return GetKeyEntry().ExportEddsaPublic();
        }
        /// <summary>
        /// The priority differs from GetCertificate: a bare KeyEntry wins, followed by the keys of
        /// CertEntry, KeyCertificatePair, ChainEntry, TrustedEntry, SecretEntry and Pkcs12Entry, in
        /// that order. The result is null for an empty store, or when the chosen slot's key field
        /// is null.
        /// </summary>
        public KeyContainer GetKeyEntry() {
            if (IsPrivateKeyEntry()) {
                return certEx().KeyEntry;
            }
            if (IsCertificateEntry()) {
                return certEx().CertEntry.PrivateKey;
            }
            if (IsKeyCertificatePair()) {
                return certEx().KeyCertificatePair.PrivateKey;
            }
            if (IsChainEntry()) {
                return certEx().ChainEntry._Dif._bid;
            }
            if (IsTrustedEntry()) {
                return certEx().TrustedEntry._bid;
            }
            if (IsSecretKeyEntry()) {
                return certEx().SecretEntry._6JG;
            }
            if (IsPkcs12Entry()) {
                return certEx().Pkcs12Entry._N7f;
            }
            return null;
        }

        public void ClearAll() {
            _entries.Clear();
            _alias = "";
            _data = Constants._ztH;
            _encodedText = "";
            _errorLog._ccf();
            _selectedIndex = -1;
        }

        /// <summary>
        /// The string is converted by DeviceInfoCodec._zfb and loaded with an empty password, the
        /// same as LoadFromBytes.
        /// </summary>
        public void LoadFromString(string Str) {
            LoadFromBytes(DeviceInfoCodec._zfb(Str));
        }

        public void LoadFromBytes(byte[] CertData) {
            LoadPkcs12(CertData, "");
        }

        public void LoadPkcs12(byte[] CertData, string Password) {
            // The one-element arrays act as out parameters for ParseKeyInput.
            int[] bytesProcessed = new Int32[1];
            bool[] isBinary = new Boolean[1];

            CertificateInputParser.ParseKeyInput(this, CertData, Password, _errorLog, isBinary, bytesProcessed);
            _loadStatus = bytesProcessed[0];
            // When ParseKeyInput reports binary input, _encodedText is built from the bytes by
            // _pHC, and _data from that text by _xNe. Otherwise the input bytes are kept as _data.
            if (isBinary[0]) {
                _encodedText = DeviceInfoCodec._pHC(CertData);
                _data = CertificateInputParser._xNe(_encodedText);
            } else {
                _data = CertData;
            }
        }

        public void AddEntry(StoreEntry item) {
            _entries.Add(item);
        }

        /// <summary>
        /// Wraps a lone key in a new StoreEntry with all other slots null, so it shows up as a null
        /// row in SetAlias's table.
        /// </summary>
        public void AddKeyEntry(KeyContainer item) {
            StoreEntry ce = new StoreEntry();
            ce.KeyEntry = item;
            _entries.Add(ce);
        }

        /// <summary>
        /// Removes only the first entry whose key name equals Key; no match does nothing. Later
        /// entries shift down by one, so an earlier _selectedIndex may then point at a different
        /// entry.
        /// </summary>
        public void RemoveKeyEntry(string Key) {
            for (int i = 0; i < _entries.Count; i++) {
                StoreEntry ce = (StoreEntry) _entries[i];
                if ((ce.KeyEntry != null) && ce.KeyEntry.GetKeyName().Equals(Key)) {
                    _entries._8Wb(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the first match by exact, case-sensitive key name, or null.
        /// </summary>
        public KeyContainer FindKeyEntry(string Key) {
            for (int i = 0; i < _entries.Count; i++) {
                StoreEntry ce = (StoreEntry) _entries[i];
                if ((ce.KeyEntry != null) && ce.KeyEntry.GetKeyName().Equals(Key)) {
                    return ce.KeyEntry;
                }
            }
            return null;
        }

        /// <summary>
        /// Each entry contributes only through its first filled slot, in this order: CertEntry,
        /// ChainEntry, TrustedEntry, KeyCertificatePair, SecretEntry (only when _T3e is set),
        /// Pkcs12Entry. Slots that hold lists add every certificate as a new CertificateEntry,
        /// while the others add their existing object. A key-only entry adds nothing.
        /// </summary>
        public ObjectList GetAllCertificates() {
            ObjectList certs = new ObjectList();
            for (int i = 0; i < _entries.Count; i++) {
                StoreEntry ce = (StoreEntry) _entries[i];
                if (ce.CertEntry != null) {
                    for (int j = 0; j < ce.CertEntry.Certificates.Count; j++) {
                        certs.Add(new CertificateEntry((_K2C) ce.CertEntry.Certificates[j]));
                    }
                } else if (ce.ChainEntry != null) {
                    for (int j = 0; j < ce.ChainEntry._iBG.Count; j++) {
                        certs.Add(new CertificateEntry((_K2C) ce.ChainEntry._iBG[j]));
                    }
                } else if (ce.TrustedEntry != null) {
                    certs.Add(ce.TrustedEntry);
                } else if (ce.KeyCertificatePair != null) {
                    certs.Add(ce.KeyCertificatePair.Certificate);
                } else if (ce.SecretEntry != null && ce.SecretEntry._T3e != null) {
                    certs.Add(ce.SecretEntry._T3e);
                } else if (ce.Pkcs12Entry != null) {
                    for (int j = 0; j < ce.Pkcs12Entry._Uoc.Count; j++) {
                        certs.Add(new CertificateEntry((_K2C) ce.Pkcs12Entry._Uoc[j]));
                    }
                }
            }
            return certs;
        }

        public string GetLastError() {
            return _errorLog._3vC();
        }

        /// <summary>
        /// A CertEntry without a key takes the first parsed key; other entry types are left alone.
        /// </summary>
        public void AssignFallbackKey() {
            if (IsCertificateEntry()) {
                certEx().CertEntry.AssignDefaultKey();
            }
        }

        /// <summary>
        /// Pairs every key that has a private part with each TrustedEntry whose _bid passes
        /// KeyEquals against a duplicate of that key. The matching entry becomes a
        /// KeyCertificatePair holding the original key, and its TrustedEntry is cleared so it
        /// cannot match again. One key can link to several certificates, and the KeyEntry itself
        /// stays in the list. Returns true if at least one pair was made.
        /// </summary>
        public bool LinkKeyToCertificate() {
            bool cLinkedEntry = false;
            for (int i = 0; i < _entries.Count; i++) {
                if (certEx(i).KeyEntry != null && certEx(i).KeyEntry.HasPrivateKey()) {
                    KeyContainer privKey = certEx(i).KeyEntry.Duplicate();
                    for (int j = 0; j < _entries.Count; j++) {
                        if (certEx(j).TrustedEntry != null && certEx(j).TrustedEntry._bid.KeyEquals(privKey)) {
                            CertificateKeyPair entry = new CertificateKeyPair();
                            entry.PrivateKey = certEx(i).KeyEntry;
                            entry.Certificate = certEx(j).TrustedEntry;
                            certEx(j).KeyCertificatePair = entry;
                            certEx(j).TrustedEntry = null;
                            cLinkedEntry = true;
                        }
                    }
                }
            }
            return cLinkedEntry;
        }
    }

    /// <summary>
    /// Holds one slot per kind of stored item; readers take the first filled slot as the entry's
    /// kind, and nothing here stops several slots from being filled.
    /// </summary>
    class StoreEntry {
        public KeyContainer KeyEntry;
        public CertificateEntry TrustedEntry;
        public Pkcs12Entry CertEntry;
        public CertificateKeyPair KeyCertificatePair;
        public Pkcs7Entry ChainEntry;
        public SecurityKeyEntry SecretEntry;
        public BcfksEntry Pkcs12Entry;
        public byte[] EncodedData = Constants._ztH;

        public StoreEntry() {}
    }

    class CertificateKeyPair {
        public CertificateEntry Certificate;
        public  KeyContainer PrivateKey;
    }

    /// <summary>
    /// Certificates, CertificateNames and CertificateLocalKeyIds grow together, one element per
    /// certificate bag. KeyNames, KeyLocalKeyIds and PrivateKeys grow together, one element per key
    /// bag. GetKeyName and SetAlias rely on these index pairings.
    /// </summary>
    class Pkcs12Entry {
        public CertificateEntry Certificate;
        public KeyContainer PrivateKey;
        public ObjectList Certificates = new ObjectList();
        public ObjectList CertificateNames = new ObjectList();
        public ObjectList CertificateLocalKeyIds = new ObjectList();
        /// <summary>
        /// Each element is a string made from the decoded key bytes by _VRc with the "PRIVATE KEY"
        /// label, and then by _Y4F.
        /// </summary>
        public ObjectList PrivateKeys = new ObjectList();
        public ObjectList KeyNames = new ObjectList();
        public ObjectList KeyLocalKeyIds = new ObjectList();
        public byte[] EncodedData = Constants._ztH;
        /// <summary>
        /// Decrypt reads this for every encrypted bag and key; DecryptWithFallback swaps it
        /// temporarily and always restores it.
        /// </summary>
        private string _password = "";

        /// <summary>
        /// Null or empty input returns without changing anything. Input that _rkg rejects is
        /// converted by _hhc first, and the converted bytes become EncodedData.
        /// </summary>
        public void LoadFromPkcs12(byte[] CertData, string Password) {
            if (CertData == null || CertData.Length == 0) {
                return;
            }
            if (!DeviceInfoCodec._rkg(CertData)) {
                CertData = DeviceInfoCodec._hhc(1, CertData);
            }
            _password = Password;
            _h1c conData = new _h1c();
            conData._NyE(CertData);
            _bjB authSafe = new _bjB();
            // If the outer content is not _vEd, authSafe stays empty, no bags are read, and the
            // missing certificate below throws.
            if (conData._IYg._r5._IHb is _vEd) {
                authSafe._NyE(((_vEd) conData._IYg._r5._IHb)._11b);
            }
            for (int i = 0; i < authSafe._wmE(); i++) {
                _d2h bag = (_d2h) authSafe._Vkb(i);
                if (bag._r5._IHb is _vEd) {
                    ParseSafeContents(((_vEd) bag._r5._IHb)._11b);
                } else if (bag._r5._IHb is _71d) {
                    _71d encBag = (_71d) bag._r5._IHb;
                    string algOid = encBag._6ug._69b._UD._VCF;
                    _e3G algParams = encBag._6ug._69b._cKE;
                    byte[] encData = encBag._6ug._wMf._11b;
                    byte[] tmp = DecryptWithFallback(encData, algOid, algParams);
                    ParseSafeContents(tmp);
                }
            }
            EncodedData = CertData;
            // The first certificate read becomes Certificate. A file with no certificates throws
            // here, after EncodedData has already been set.
            Certificate = Certificates.Count == 0 ? null : new CertificateEntry((_K2C) Certificates[0]);
            if (Certificate == null) {
                throw new AtomException("error");
            }
            // PrivateKey is created for the first certificate whose name matches a KeyNames value
            // that has non-empty key data. Otherwise it stays null until AssignDefaultKey runs.
            for (int i = 0; i < CertificateNames.Count; i++) {
                if (!DeviceInfoCodec._BtF(GetKeyName((string) CertificateNames[i]))) {
                    PrivateKey = new KeyContainer();
                    CertificateInputParser._cMH(PrivateKey, GetKeyName((string) CertificateNames[i]));
                    break;
                }
            }
        }

        /// <summary>
        /// Falls back to the first parsed key only when no key was linked; an existing PrivateKey
        /// is never replaced.
        /// </summary>
        public void AssignDefaultKey() {
            if (PrivateKey == null && PrivateKeys.Count > 0) {
                PrivateKey = new KeyContainer();
                CertificateInputParser._cMH(PrivateKey, (string) PrivateKeys[0]);
            }
        }

        /// <summary>
        /// A certificate bag counts only when its type OID is 1.2.840.113549.1.9.22.1. Other
        /// certificate types and other bag kinds are skipped without error.
        /// </summary>
        private void ParseSafeContents(byte[] CertData) {
            _AnH d = new _AnH();
            d._NyE(CertData);
            for (int i = 0; i < d._wmE(); i++) {
                _8yG s = (_8yG) d._Vkb(i);
                if (s._BrE._IHb is _uTG) {
                    _uTG q = (_uTG) s._BrE._IHb;
                    if (q._cNF._VCF.Equals("1.2.840.113549.1.9.22.1")) {
                        _K2C c = new _K2C();
                        c._NyE(((_4me) q._FDb._IHb)._11b);
                        // Certificates and keys read the same two attribute OIDs into their name
                        // and id lists. Matching name values are how GetKeyName pairs a
                        // certificate with its key.
                        CertificateNames.Add(GetAttributeValue(s._AYD._Mlf, "1.2.840.113549.1.9.21"));
                        CertificateLocalKeyIds.Add(GetAttributeValue(s._AYD._Mlf, "1.2.840.113549.1.9.20"));
                        Certificates.Add(c);
                    }
                } else if (s._BrE._IHb is _p5D) {
                    KeyNames.Add(GetAttributeValue(s._AYD._Mlf, "1.2.840.113549.1.9.21"));
                    KeyLocalKeyIds.Add(GetAttributeValue(s._AYD._Mlf, "1.2.840.113549.1.9.20"));
                    _p5D priv = (_p5D) s._BrE._IHb;
                    PrivateKeys.Add(DeviceInfoCodec._Y4F(DeviceInfoCodec._VRc(DecodePrivateKey(priv), "PRIVATE KEY")));
                }
            }
        }

        /// <summary>
        /// Only the first value of an attribute is used, and only when its OID matches and its
        /// ASN.1 tag suits that OID. For 1.2.840.113549.1.9.21 that is tag 4 (OCTET STRING),
        /// converted by _kmA; for 1.2.840.113549.1.9.20 it is tag 30 (BMPString), decoded as
        /// UTF-16BE. A matching OID with the wrong tag keeps the scan going. Any other OID, or no
        /// match, yields an empty string.
        /// </summary>
        private string GetAttributeValue(ObjectList attribs, string oid) {
            for (int i = 0; i < attribs.Count; i++) {
                _ZrC att = (_ZrC) attribs[i];
                if (att._5vb._VCF.Equals(oid)) {
                    _e3G val = att._KxB._Vkb(0);
                    byte[] valBytes = val._11b;
                    if (oid.Equals("1.2.840.113549.1.9.21") && val._4zD == 4) {
                        return DeviceInfoCodec._kmA(valBytes, 0, valBytes.Length) + "";
                    } else if (oid.Equals("1.2.840.113549.1.9.20") && val._4zD == 30) {
                        string ret = DeviceInfoCodec._dnb(valBytes, "UTF-16BE");
                        // Trailing NUL characters are stripped: BMP characters 'k', 'e', 'y', NUL
                        // decode to "key".
                        while (ret.Length > 0 && ret[ret.Length - 1] == 0) {
                            ret = DeviceInfoCodec._Y4h(ret, 0, ret.Length - 1);
                        }
                        return ret;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the PrivateKeys string at the index of the first KeyNames value equal to certId,
        /// not the name itself. Returns an empty string when nothing matches.
        /// </summary>
        public string GetKeyName(string certId) {
            for (int i = 0; i < KeyNames.Count; i++) {
                if (((string) KeyNames[i]).Equals(certId)) {
                    return (string) PrivateKeys[i];
                }
            }
            return "";
        }

        /// <summary>
        /// Decrypts once with _password. Only when the password is "" or "\0", and _DiD rejects the
        /// result, does it retry with the other of those two values. Exceptions from the retry are
        /// ignored, and its result is kept only if _DiD accepts it. An exception from the first
        /// attempt propagates with no retry.
        /// </summary>
        private byte[] DecryptWithFallback(byte[] enData, string oid, _e3G algPars) {
            byte[] unEnData = Decrypt(enData, oid, algPars);
            //try an empty password on first fail, then reverse the empty password on the second ("" and (char)0)
            if (_password.Equals("") || _password.Equals("\0")) {//.NET and JAVA can't tell the difference so try both
                if (!BinaryFormatDetector._DiD(unEnData)) {
                    string tmp = _password;
                    try {
                        _password = _password.Equals("") ? "\0" : "";
                        byte[] altUnEnData = Decrypt(enData, oid, algPars);
                        if (BinaryFormatDetector._DiD(altUnEnData)) {
                            unEnData = altUnEnData;
                        }
                    } catch (Exception) {
                    } finally {
                        _password = tmp;
                    }
                }
            }
            return unEnData;
        }

        private byte[] Decrypt(byte[] enData, string oid, _e3G algPars) {
            // The salt, an integer stored as keySize, and the PRF OID come from element 0,
            // sub-element 1 of the parameters. The cipher OID and IV come from element 1.
            if (oid.Equals("1.2.840.113549.1.5.13")) {
                //PKCS5 v2.0
                BinaryFormatDetector seq1 = new BinaryFormatDetector(algPars._11b);
                BinaryFormatDetector seq2 = seq1._Wze(0)._Wze(1);
                byte[] salt = seq2._fnB();
                int keySize = seq2._CJH();
                if (seq2._gwA() == 2) {
                    seq2._CJH();//pbkdf2 params
                }
                string prf = seq2._ZGc()._LWF();

                BinaryFormatDetector seq3 = seq1._Wze(1);
                string cipher = seq3._LWF();
                byte[] iv = seq3._fnB();

                // Only the 1.2.840.113549.2.9 PRF and three cipher OIDs are accepted; anything
                // else throws 271 before any key is derived.
                if (prf.Equals("1.2.840.113549.2.9")) {
                    prf = "hmacsha256";
                } else {
                    throw new AtomException(271, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid="+prf);
                }

                if (cipher.Equals("2.16.840.1.101.3.4.1.42")) {
                    cipher = "AES-256-CBC";
                } else if (cipher.Equals("2.16.840.1.101.3.4.1.2")) {
                    cipher = "AES-128-CBC";
                } else if (cipher.Equals("1.2.840.113549.3.7")) {
                    cipher = "DES-EDE3-CBC";
                } else {
                    throw new AtomException(271, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid="+cipher);
                }

                // This branch lies outside the try below, so its errors are not turned into the
                // password message.
                return CertificateInputParser._e4C(enData, _password, cipher, salt, false, prf, keySize, iv);
            }

            // The key length in bits is divided by 8 for derivation: 128 gives 16 bytes, 40 gives
            // 5, and 192 gives 24. An unknown OID leaves 0, no cipher branch matches, and
            // Constants._ztH is returned if derivation does not throw.
            int keySizeBits = 0;
            if (oid.Equals("1.2.840.113549.1.12.1.1")) {
                keySizeBits = 128;
            } else if (oid.Equals("1.2.840.113549.1.12.1.2")) {
                keySizeBits = 40;
            } else if (oid.Equals("1.2.840.113549.1.12.1.3")) {
                keySizeBits = 192;
            } else if (oid.Equals("1.2.840.113549.1.12.1.4")) {
                keySizeBits = 128;
            } else if (oid.Equals("1.2.840.113549.1.12.1.5")) {
                keySizeBits = 128;
            } else if (oid.Equals("1.2.840.113549.1.12.1.6")) {
                keySizeBits = 40;
            }

            // This algorithm only supports SHA-1
            byte[] derParams = algPars._Epb();
            _rfD pbeParams = new _rfD();
            pbeParams._NyE(derParams);
            _OHf gen = new _OHf();
            gen._OYA(pbeParams._Nbe._11b);
            gen._02b("SHA1");
            gen._yuG(_password);

            try {
                byte[] key = gen._YVF(pbeParams._swE._cpD, keySizeBits / 8);
                // The IV is always 8 bytes; the RC4 branch does not use it.
                byte[] IV = gen._q6g(pbeParams._swE._cpD, 8);


                // Every exception inside this try, including the FIPS refusal, reaches callers as
                // error 271 with the password message and the original exception attached.
                if (oid.Equals("1.2.840.113549.1.12.1.1") || oid.Equals("1.2.840.113549.1.12.1.2")) {
                    // This will throw an exception in FIPS mode. It's here because it's impossible to emulate RC4 in a FIPS-approved way.
                    if (Constants._yZ) {
                        throw new CryptographicException("Error decrypting. RC4 is not supported in FIPS compliance mode.");
                    }
                    return _5Cd._SFG(enData, key);
                } else if (oid.Equals("1.2.840.113549.1.12.1.3") || oid.Equals("1.2.840.113549.1.12.1.4")) {
                    // Both block-cipher branches decrypt in CBC mode with PKCS7 padding, so a
                    // padding failure also surfaces as the 271 error.
                    SymmetricAlgorithm cipher = ByteArrayUtil._AtF("3des");
                    ByteArrayUtil._FjB(cipher, PaddingMode.PKCS7);
                    ByteArrayUtil._DWE(cipher, CipherMode.CBC);
                    return cipher.CreateDecryptor(key, IV).TransformFinalBlock(enData, 0, enData.Length);
                } else if(oid.Equals("1.2.840.113549.1.12.1.5") || oid.Equals("1.2.840.113549.1.12.1.6")) {
                    SymmetricAlgorithm cipher = ByteArrayUtil._AtF("rc2");
                    ByteArrayUtil._FjB(cipher, PaddingMode.PKCS7);
                    ByteArrayUtil._DWE(cipher, CipherMode.CBC);
                    ByteArrayUtil._tbF(cipher, keySizeBits);
                    return cipher.CreateDecryptor(key, IV).TransformFinalBlock(enData, 0, enData.Length);
                }
                return Constants._ztH;
            } catch (Exception e) {
                throw new AtomException(e, 271, "Cannot open certificate store: The specified password is not correct.");
            }
        }

        /// <summary>
        /// Holds the algorithm OID of the most recently decoded key and is overwritten on every
        /// call.
        /// </summary>
        private string _keyAlgorithmOid = "";
        private byte[] DecodePrivateKey(_p5D inP) {
            byte[] privInfo = null;
            if (inP != null) {
                string algOid = inP._TAb._UD._VCF;
                _e3G algParams = inP._TAb._cKE;
                privInfo = DecryptWithFallback(inP._nZG._11b, algOid, algParams);
            }
            _4bc pkInfo = new _4bc();
            try {
                pkInfo._NyE(privInfo);
            } catch (Exception) {
                throw new AtomException(500, "Private key could not be parsed.");
            }
            _keyAlgorithmOid = pkInfo._qS._UD._VCF;
            // For RSA only the algorithm OID is carried into the new structure, whereas the DSA
            // and EC branches copy the whole _qS.
            if (_keyAlgorithmOid.Equals("1.2.840.113549.1.1.1")) {
                // RSA keys in a PKCS12 are doubly encapsulated
                byte[] tmp = DeviceInfoCodec._LQB(pkInfo._wYA._11b);
                pkInfo = new _4bc();
                pkInfo._iid._cpD = 0;
                pkInfo._qS._UD._VCF = _keyAlgorithmOid;
                pkInfo._wYA._11b = tmp;
                return DeviceInfoCodec._LQB(pkInfo._Epb());
            }
            if (_keyAlgorithmOid.Equals("1.2.840.10040.4.1")) {
                // DSA keys in a pkcs12 are doubly encapsulated
                byte[] tmp = DeviceInfoCodec._LQB(pkInfo._wYA._11b);
                return DeviceInfoCodec._LQB(new _4bc() {_iid = {_cpD = 0}, _qS = pkInfo._qS, _wYA = {_11b = tmp}}._Epb());
            }
            if (_keyAlgorithmOid.Equals("1.2.840.10045.2.1")) {
                // ECDSA keys in a pkcs12 are doubly encapsulated
                byte[] tmp = DeviceInfoCodec._LQB(pkInfo._wYA._11b);
                return DeviceInfoCodec._LQB(new _4bc() {_iid = {_cpD = 0}, _qS = pkInfo._qS, _wYA = {_11b = tmp}}._Epb());
            }
            if (_keyAlgorithmOid.Equals("1.3.101.112") || _keyAlgorithmOid.Equals("1.3.101.113")) {
                // PKCS8 PrivateKeyInfo wants attributes to be under context specific tag [0], but .NET expects attributes to be under [1].
                // We're trying to parse as either, but we want to re-encode it with the [1] the .NET expects.
                // Otherwise different code-paths result in different behavior for storing the private key info.
                byte[] tmp = DeviceInfoCodec._LQB(pkInfo._wYA._11b);
                _4bc result = new _4bc(){_iid = {_cpD = 1}, _qS = pkInfo._qS, _wYA = {_11b = tmp}};
                // When the parsed key has no _7Lf value, one is computed. EccParameters is set up
                // for the key's OID and given the inner octet string as _ebH, then _tgg runs. _tkh
                // is then encoded under tag 129, which is context-specific number 1, primitive.
                if (pkInfo._7Lf == null || pkInfo._7Lf.Length == 0) {
                    EccParameters builder = new EccParameters();
                    builder._KvA(pkInfo._qS._UD._VCF);
                    BinaryFormatDetector ben = new BinaryFormatDetector(tmp);
                    builder._ebH = ben._fnB();
                    builder._tgg();
                    BinaryFormatDetector ben2 = new BinaryFormatDetector();
                    ben2._vze(builder._tkh, 129);
                    pkInfo._7Lf = ben2._5W();
                }
                result._7Lf = pkInfo._7Lf;
                return DeviceInfoCodec._LQB(result._Epb());
            }
            return null;
        }
    }
}
