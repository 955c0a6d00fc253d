/*
 * Holds a list of loaded key and certificate entries, tracks which one is selected, and reads
 * password-protected PKCS#12 archives into certificates and PEM private keys. A caller loads data
 * through LoadArchive or LoadEncoded, which hand the bytes to CertificateHelper.ParseKeyData, and
 * that fills the store through AddEntry or AddKey. The caller can then choose an entry with
 * SelectBySubject and read its certificate or key through CurrentCertificate, ActiveKeyContainer
 * and the Export methods. Pkcs12Archive decodes the archive's bags, decrypts the encrypted bags
 * with PBES2 or PBES1, and pairs each certificate with its private key through the localKeyId
 * attribute.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Sockets;
using System.Linq;

using IPWorks;
using IPWorks.KeyChecks;

#pragma warning disable 1591
#pragma warning disable 1573
#pragma warning disable 219
#pragma warning disable 162

namespace KerberosClient
{
  /// <summary>
  /// Every accessor works on the entry that CurrentEntry resolves, so the result of each Has and
  /// Export call depends on selectedIndex and on the order of the entries.
  /// </summary>
  internal class CertificateStore
  {
    #region "Member variables"
    /// <summary>
    /// Holds StoreEntry objects; each entry usually fills one of its slots, and lookups check the
    /// slots in a fixed order.
    /// </summary>
    private ObjectList entries = new ObjectList();
    private string subject = "";
    private byte[] rawData = PlatformInfo.EmptyBytes;
    private string encodedText = "";
    private ParseLogger parseLogger = new ParseLogger();
    /// <summary>
    /// A value of -1 means no explicit selection, so CurrentEntry falls back to the first entry.
    /// </summary>
    private int selectedIndex = -1;
    /// <summary>
    /// Filled from the parser's first out value in LoadArchive; Reset leaves it unchanged.
    /// </summary>
    private int formatFlags = -1;
    #endregion

    #region "Methods"
    /// <summary>
    /// An index that is out of range is treated the same as no selection. For example, with 3
    /// entries and selectedIndex 5, this returns entries[0]; with 0 entries it returns null.
    /// </summary>
    private StoreEntry CurrentEntry()
    {
      if (selectedIndex >= 0 && selectedIndex < entries.Count) return (StoreEntry)entries[selectedIndex];
      else if (entries.Count > 0) return (StoreEntry)entries[0];
      return null;
    }

    private StoreEntry EntryAt(int e)
    {
      return (StoreEntry)entries[e];
    }

    /// <summary>
    /// For each entry, the first slot that is not null decides the result, checked in the order
    /// Archive, LinkedEntry, CertBag, KeyBagSlot, ChainSlot, then the plain Certificate.
    /// </summary>
    public CertificateHandle CurrentCertificate()
    {
      StoreEntry o = CurrentEntry();
      if (o == null) return null;
      else if (o.Archive != null) return o.Archive.Certificate;
      else if (o.LinkedEntry != null) return o.LinkedEntry.Certificate;
      else if (o.CertBag != null) return o.CertBag.Certificate;
      else if (o.KeyBagSlot != null) return o.KeyBagSlot.Certificate;
      else if (o.ChainSlot != null) return o.ChainSlot.Certificate;
      else return o.Certificate;
    }

    /// <summary>
    /// The selection is cleared before any check, so an empty subject, "*" or an empty store leaves
    /// the store on its default first entry.
    /// </summary>
    public void SelectBySubject(string e)
    {
      selectedIndex = -1;
      subject = e;
      if (e == null || e.Length == 0 || e.Equals("*") || entries.Count == 0) return;
      // With one entry the index stays -1, and the match is instead written into that entry's
      // container by replacing its Certificate, and for PKCS#12 also loading the matching private
      // key into its KeyContainer.
      if (entries.Count == 1)
      {
        if (((StoreEntry)entries[0]).Archive != null)
        {
          Pkcs12Archive o = ((StoreEntry)entries[0]).Archive;
          int a = CertificateHelper.FindSubjectIndex(o.Certificates, e);
          if (a >= 0)
          {
            o.Certificate = new CertificateHandle((ChainCertificate)o.Certificates[a]);
            if (!TextUtil.IsNullOrEmpty((string)o.CertificateIds[a])) CertificateHelper.ParsePemKey(o.KeyContainer, o.FindPrivateKey((string)o.CertificateIds[a]));
          }
          else throw new MailException(271, "No certificate in the store matches the given subject.");
        }
        if (((StoreEntry)entries[0]).CertBag != null)
        {
          CertificateBag o = ((StoreEntry)entries[0]).CertBag;
          int a = CertificateHelper.FindSubjectIndex(o.Certificates, e);
          if (a >= 0)
          {
            o.Certificate = new CertificateHandle((ChainCertificate)o.Certificates[a]);
          }
          else throw new MailException(271, "No certificate in the store matches the given subject.");
        }
        // Unlike the two branches above, a subject that is not found here leaves the container
        // unchanged and throws nothing.
        if (((StoreEntry)entries[0]).ChainSlot != null)
        {
          BcfksContainer o = ((StoreEntry)entries[0]).ChainSlot;
          int a = CertificateHelper.FindSubjectIndex(o.Certificates, e);
          if (a >= 0)
          {
            o.Certificate = new CertificateHandle((ChainCertificate)o.Certificates[a]);
            CertificateHelper.ParsePemKey(o.Key, (string)o.KeyTexts[a]);
          }
        }
        return;
      }
      // Builds one candidate per filled slot. The position FindSubjectIndex returns is then used
      // directly as the entry index.
      ObjectList o2 = new ObjectList();
      for (int i = 0; i < entries.Count; i++)
      {
        StoreEntry oa = (StoreEntry)entries[i];
        if (oa.Archive != null) o2.Add(oa.Archive.Certificate.Subject);
        if (oa.LinkedEntry != null) o2.Add(oa.LinkedEntry.Certificate.Subject);
        if (oa.CertBag != null) o2.Add(oa.CertBag.Certificate.Subject);
        if (oa.Certificate != null) o2.Add(oa.Certificate.Subject);
        if (oa.KeyContainer != null) o2.Add(null);
        if (oa.KeyBagSlot != null) o2.Add(oa.KeyBagSlot.Certificate);
        if (oa.ChainSlot != null) o2.Add(oa.ChainSlot.Certificate);
      }
      // A miss leaves selectedIndex at -1 before the throw, so later calls fall back to the first
      // entry.
      selectedIndex = CertificateHelper.FindSubjectIndex(o2, e);
      if (selectedIndex < 0) throw new MailException(271, "No certificate in the store matches the given subject.");
    }
    /// <summary>
    /// On an empty store, CurrentEntry returns null and this gives the empty array.
    /// </summary>
    public byte[] GetArchiveData()
    {
      if (CurrentEntry() != null && CurrentEntry().Archive != null) return CurrentEntry().Archive.EncodedData;
      else return PlatformInfo.EmptyBytes;
    }

    /// <summary>
    /// Calls CurrentCertificate twice; it holds no state between calls, so both calls return the
    /// same handle.
    /// </summary>
    public byte[] GetCertificateData()
    {
      if (CurrentCertificate() != null) return CurrentCertificate().GetEncoded();
      else return PlatformInfo.EmptyBytes;
    }

    public byte[] GetRawData()
    {
      return rawData;
    }

    public string GetEncodedText()
    {
      return encodedText;
    }

    public int GetFormatFlags()
    {
      return formatFlags;
    }

    public bool IsEmpty()
    {
      return (entries.Count == 0);
    }
    public bool HasPkcs12()
    {
      return CurrentEntry() != null && CurrentEntry().Archive != null;
    }

    public bool HasLinkedEntry()
    {
      return CurrentEntry() != null && CurrentEntry().LinkedEntry != null;
    }

    public bool HasCertBag()
    {
      return CurrentEntry() != null && CurrentEntry().CertBag != null;
    }

    public bool HasPlainCertificate()
    {
      return CurrentEntry() != null && CurrentEntry().Certificate != null;
    }

    public bool HasKeyContainer()
    {
      return CurrentEntry() != null && CurrentEntry().KeyContainer != null;
    }

    public bool HasKeyBag()
    {
      return CurrentEntry() != null && CurrentEntry().KeyBagSlot != null;
    }

    public bool HasChainBag()
    {
      return CurrentEntry() != null && CurrentEntry().ChainSlot != null;
    }

    public bool HasRsaKey()
    {
      return ActiveKeyContainer() != null && ActiveKeyContainer().IsRsa();
    }

    public bool HasDsaKey()
    {
      return ActiveKeyContainer() != null && ActiveKeyContainer().IsDsa();
    }

    public bool HasEcdsaKey()
    {
      return ActiveKeyContainer() != null && ActiveKeyContainer().IsEcdsa();
    }

    public bool HasEdDsaKey()
    {
      return ActiveKeyContainer() != null && ActiveKeyContainer().IsEdDsa();
    }

    public bool HasPrivateKey()
    {
      return ActiveKeyContainer() != null && ActiveKeyContainer().HasPrivateKey();
    }

    public RSAParameters ExportRsaPublic()
    {
      if (!HasRsaKey()) throw new MailException(288, "Cannot export RSA key.");
      return ActiveKeyContainer().ExportRsaPublic();
    }

    public RSAParameters ExportRsaPrivate()
    {
      if (!HasRsaKey()) throw new MailException(288, "Cannot export RSA key.");
      return ActiveKeyContainer().ExportRsaPrivate();
    }

    public DSAParameters ExportDsaPublic()
    {
      if (!HasDsaKey()) throw new MailException(288, "Cannot export DSA key.");
      return ActiveKeyContainer().ExportDsaPublic();
    }

    public DSAParameters ExportDsaPrivate()
    {
      if (!HasDsaKey()) throw new MailException(288, "Cannot export DSA key.");
      return ActiveKeyContainer().ExportDsaPrivate();
    }

    public EcParams ExportEcdsaPublic()
    {
      if (!HasEcdsaKey()) throw new MailException(288, "Cannot export ECDSA key.");
      return ActiveKeyContainer().ExportEcdsaPublic();
    }

    public EcParams ExportEcdsaPrivate()
    {
      if (!HasEcdsaKey()) throw new MailException(288, "Cannot export ECDSA key.");
      return ActiveKeyContainer().ExportEcdsaPrivate();
    }

    public EcParams ExportEdDsaPublic()
    {
      if (!HasEdDsaKey()) throw new MailException(288, "Cannot export EdDSA key.");
      return ActiveKeyContainer().ExportEdDsaPublic();
    }

    public EcParams ExportEdDsaPrivate()
    {
      if (!HasEdDsaKey()) throw new MailException(288, "Cannot export EdDSA key.");
      return ActiveKeyContainer().ExportEdDsaPrivate();
    }

    /// <summary>
    /// Resolves the key for the current entry by slot priority: standalone key, PKCS#12 key or
    /// certificate key, linked key, then the key embedded in a bag's or certificate's handle. Every
    /// Has…Key and Export method goes through this.
    /// </summary>
    public CryptoKey ActiveKeyContainer()
    {
      if (HasKeyContainer()) return CurrentEntry().KeyContainer;
      if (HasPkcs12()) return CurrentEntry().Archive.GetKeyContainer();
      if (HasLinkedEntry()) return CurrentEntry().LinkedEntry.KeyContainer;
      if (HasCertBag()) return CurrentEntry().CertBag.Certificate.Key;
      if (HasPlainCertificate()) return CurrentEntry().Certificate.Key;
      if (HasKeyBag()) return CurrentEntry().KeyBagSlot.Key;
      if (HasChainBag()) return CurrentEntry().ChainSlot.Key;
      return null;
    }

    /// <summary>
    /// Clears the entries, the loaded data and the logged password, and returns the selection to
    /// the default first entry.
    /// </summary>
    public void Reset()
    {
      entries.Clear();
      subject = "";
      rawData = PlatformInfo.EmptyBytes;
      encodedText = "";
      parseLogger.Clear();
      selectedIndex = -1;
    }

    public void LoadEncoded(string e)
    {
      LoadArchive(TextUtil.StringToBytes(e), true, "");
    }

    /// <summary>
    /// The single-element arrays act as out parameters for ParseKeyData: b receives a flag and i
    /// receives the format flags.
    /// </summary>
    public void LoadArchive(byte[] e, bool o, string a)
    {
      int[] i = new int[1];
      bool[] b = new bool[1];
      CertificateHelper.ParseKeyData(this, e, o, a, parseLogger, b, i);
      formatFlags = i[0];
      // When the parser sets the flag, the input bytes are taken as the text of a file path:
      // encodedText keeps that path and rawData becomes the file's contents. Otherwise rawData is
      // the input itself.
      if (b[0])
      {
        encodedText = TextUtil.BytesToText(e);
        rawData = CertificateHelper.ReadAllBytesFromFile(encodedText);
      }
      else rawData = e;
      return;
    }

    public void AddEntry(StoreEntry e)
    {
      entries.Add(e);
    }

    /// <summary>
    /// Wraps a bare key in its own entry, so RemoveKey and FindKey can locate it by id and
    /// LinkChainedKeys can pair it with a certificate.
    /// </summary>
    public void AddKey(CryptoKey e)
    {
      StoreEntry o = new StoreEntry();
      o.KeyContainer = e;
      entries.Add(o);
    }

    /// <summary>
    /// Removes only the first entry whose key id matches; other entries with the same id stay. A
    /// missing id is silently ignored.
    /// </summary>
    public void RemoveKey(string e)
    {
      for (int o = 0; o < entries.Count; o++)
      {
        StoreEntry y = (StoreEntry)entries[o];
        if (y.KeyContainer != null && y.KeyContainer.GetId().Equals(e))
        {
          entries.RemoveAt(o);
          return;
        }
      }
      return;
    }

    public CryptoKey FindKey(string e)
    {
      for (int o = 0; o < entries.Count; o++)
      {
        StoreEntry y = (StoreEntry)entries[o];
        if (y.KeyContainer != null && y.KeyContainer.GetId().Equals(e))
        {
          return y.KeyContainer;
        }
      }
      return null;
    }

    /// <summary>
    /// Each entry contributes only from its first filled slot in this else-if order. Archives,
    /// certificate bags and BCFKS containers add every certificate they hold, while the other slots
    /// add one handle.
    /// </summary>
    public ObjectList GetCertificates()
    {
      ObjectList o = new ObjectList();
      for (int i = 0; i < entries.Count; i++)
      {
        StoreEntry y = (StoreEntry)entries[i];
        if (y.Archive != null)
        {
          for (int a = 0; a < y.Archive.Certificates.Count; a++)
          {
            o.Add(new CertificateHandle((ChainCertificate)y.Archive.Certificates[a]));
          }
        }
        else if (y.CertBag != null)
        {
          for (int a = 0; a < y.CertBag.Certificates.Count; a++)
          {
            o.Add(new CertificateHandle((ChainCertificate)y.CertBag.Certificates[a]));
          }
        }
        else if (y.Certificate != null) o.Add(y.Certificate);
        else if (y.LinkedEntry != null) o.Add(y.LinkedEntry.Certificate);
        else if (y.KeyBagSlot != null && y.KeyBagSlot.Certificate != null) o.Add(y.KeyBagSlot.Certificate);
        else if (y.ChainSlot != null)
        {
          for (int a = 0; a < y.ChainSlot.Certificates.Count; a++)
          {
            o.Add(new CertificateHandle((ChainCertificate)y.ChainSlot.Certificates[a]));
          }
        }
        else if (y.KeyContainer != null && PlatformHelper.DictionaryContains(y.KeyContainer.Properties, "JWK-CertChain"))
        {
          // A key with no certificate slot can still supply certificates through a "JWK-CertChain"
          // property, which holds PEM strings that are decoded one by one.
          string[] keys = (string[])PlatformHelper.DictionaryGet(y.KeyContainer.Properties, "JWK-CertChain");
          for (int ki = 0; ki < keys.Length; ki++)
          {
            o.Add(new CertificateHandle(CertificateHelper.DecodePem(keys[ki], "CERTIFICATE")));
          }
        }
      }
      return o;
    }
    public string GetStoredPassword()
    {
      return parseLogger.GetPassword();
    }

    /// <summary>
    /// Loads the archive's first private key when no key was paired with a certificate during
    /// parsing; it does nothing for entries that are not PKCS#12.
    /// </summary>
    public void EnsureKeyContainer()
    {
      if (HasPkcs12())
      {
        CurrentEntry().Archive.AttachFallbackKey();
      }
    }

    /// <summary>
    /// Pairs every key container that holds a private key with each plain certificate whose public
    /// key matches it. The certificate moves into a new EntryLink on its own entry, so the same
    /// entry now reports LinkedEntry instead of Certificate. Returns true when at least one pair
    /// was made.
    /// </summary>
    public bool LinkChainedKeys()
    {
      IndexList o = new IndexList();
      for (int i = 0; i < entries.Count; i++)
      {
        if (EntryAt(i).KeyContainer != null && EntryAt(i).KeyContainer.HasPrivateKey())
        {
          CryptoKey oa = EntryAt(i).KeyContainer.GetPublicKey();
          for (int a = 0; a < entries.Count; a++)
          {
            if (EntryAt(a).Certificate != null && EntryAt(a).Certificate.Key.Matches(oa))
            {
              EntryLink b = new EntryLink();
              b.KeyContainer = EntryAt(i).KeyContainer;
              b.Certificate = EntryAt(a).Certificate;
              EntryAt(a).LinkedEntry = b;
              // Clearing Certificate makes the entry switch from the plain-certificate path to the
              // LinkedEntry path in CurrentCertificate, ActiveKeyContainer and GetCertificates.
              EntryAt(a).Certificate = null;
              o.Add(a);
            }
          }
        }
      }

      // Moves each linked entry to the front, from the last recorded entry to the first, so they
      // end up at the front in their recorded order. For example, with o = [1,3], entry 3 moves
      // first; entry 1 has then shifted to index 2, and the next line corrects a to 2 before
      // moving it.
      for (int i = o.GetCount() - 1; i >= 0; i--)
      {
        int a = o.GetAt(i);
        // Each entry already moved from a higher original index was removed behind this one and
        // reinserted in front of it, which pushes this entry up one slot per such move.
        for (int j = i + 1; j < o.GetCount(); j++) if (o.GetAt(j) > o.GetAt(i)) a++;
        StoreEntry oa = EntryAt(a);
        entries.RemoveAt(a);
        entries.InsertAt(oa, 0);
      }

      return o.GetCount() > 0;
    }
    #endregion
  }

  /// <summary>
  /// A store entry; CertificateStore reads whichever of these slots is filled.
  /// </summary>
  internal class StoreEntry
  {
    public CryptoKey KeyContainer;
    public byte[] ExtraBytes = PlatformInfo.EmptyBytes;
    public CertificateHandle Certificate;
    public Pkcs12Archive Archive;
    public EntryLink LinkedEntry;
    public CertificateBag CertBag;
    public KeyBag KeyBagSlot;
    public BcfksContainer ChainSlot;
  }

  /// <summary>
  /// A certificate together with the private key whose public half matched it in LinkChainedKeys.
  /// </summary>
  internal class EntryLink
  {
    public CertificateHandle Certificate;
    public CryptoKey KeyContainer;
  }

  /// <summary>
  /// Decoded contents of one PKCS#12 archive. The password is kept only so that the decrypt helpers
  /// can use it while parsing.
  /// </summary>
  internal class Pkcs12Archive
  {
    public CertificateHandle Certificate;

    /// <summary>
    /// Certificates, CertificateIds and CertificateNames are parallel lists, filled together one
    /// item per certificate bag.
    /// </summary>
    public ObjectList Certificates = new ObjectList();
    public ObjectList CertificateIds = new ObjectList();
    public ObjectList CertificateNames = new ObjectList();
    /// <summary>
    /// PrivateKeys, KeyIds and KeyNames are parallel lists. FindPrivateKey matches a certificate's
    /// id against KeyIds to pick the PEM key at the same position.
    /// </summary>
    public ObjectList PrivateKeys = new ObjectList();
    public ObjectList KeyIds = new ObjectList();
    public ObjectList KeyNames = new ObjectList();
    public byte[] EncodedData = PlatformInfo.EmptyBytes;
    public CryptoKey KeyContainer;
    private string password = "";

    /// <summary>
    /// Decodes the outer PKCS#7 data, then parses each bag as plain safe contents or decrypts it
    /// first. It takes the first certificate as Certificate and throws when the archive holds none.
    /// Null or empty input returns at once and changes nothing.
    /// </summary>
    public void ParseArchive(byte[] e, string o)
    {
      if (e == null || e.Length == 0) return;
      // Input that is not binary is first decoded by TextUtil.Decode; the decoded bytes are then
      // stored in EncodedData.
      if (!TextUtil.IsBinary(e)) e = TextUtil.Decode(1, e);
      password = o;
      Pkcs7Content a = new Pkcs7Content();
      a.Decode(e);
      BagCollection i = new BagCollection();
      if (a.ContentInfo.Content.Value is OctetValue)
      {
        OctetReader b = new OctetReader(((OctetValue)a.ContentInfo.Content.Value).Bytes);
        i.Read(b);
      }
      // All lists and the key are reset before the bags are read, so parsing a second archive
      // never mixes in results from the first.
      Certificates.Clear();
      CertificateIds.Clear();
      CertificateNames.Clear();
      PrivateKeys.Clear();
      KeyIds.Clear();
      KeyNames.Clear();
      KeyContainer = null;
      for (int y = 0; y < i.Bags.Count; y++)
      {
        KeyBag2 s = i.Bags[y];
        if (s.Data != null) ParseSafeContents(s.Data);
        else if (s.EncryptedData != null)
        {
          EncryptedBag d = s.EncryptedData;
          byte[] h = Decrypt(d.EncryptedContentInfo.EncryptedContent.GetBytes(), d.EncryptedContentInfo.Algorithm);
          ParseSafeContents(h);
        }
      }
      EncodedData = e;
      // Only the first certificate becomes the default; SelectBySubject can swap it later.
      Certificate = Certificates.Count == 0 ? null : new CertificateHandle((ChainCertificate)Certificates[0]);
      if (Certificate == null) throw new MailException("error");
      // Loads the key of the first certificate, in bag order, whose localKeyId has a matching
      // private key; if none matches, KeyContainer stays null until AttachFallbackKey is called.
      for (int y = 0; y < CertificateIds.Count; y++)
      {
        if (!TextUtil.IsNullOrEmpty(FindPrivateKey((string)CertificateIds[y])))
        {
          KeyContainer = new CryptoKey();
          CertificateHelper.ParsePemKey(KeyContainer, FindPrivateKey((string)CertificateIds[y]));
          return;
        }
      }
      return;
    }

    public void AttachFallbackKey()
    {
      if (KeyContainer == null && PrivateKeys.Count > 0)
      {
        KeyContainer = new CryptoKey();
        CertificateHelper.ParsePemKey(KeyContainer, (string)PrivateKeys[0]);
      }
    }

    /// <summary>
    /// Falls back to the public key inside the default certificate when no private key was loaded.
    /// </summary>
    public CryptoKey GetKeyContainer()
    {
      if (KeyContainer != null) return KeyContainer;
      if (Certificate != null) return Certificate.Key;
      return null;
    }

    /// <summary>
    /// Collects two kinds of bag: bags typed ShroudedKeyBag that carry an X.509 certificate type
    /// OID are decoded as certificates, and bags typed PlainKeyBag are decrypted into PEM "PRIVATE
    /// KEY" text. Bags of any other type are skipped.
    /// </summary>
    private void ParseSafeContents(byte[] e)
    {
      AsnSequence o = new AsnSequence();
      o.Decode(e);
      for (int i = 0; i < o.GetCount(); i++)
      {
        BagEntry a = (BagEntry)o.GetItem(i);
        if (a.BagValue.Value is ShroudedKeyBag)
        {
          ShroudedKeyBag b = (ShroudedKeyBag)a.BagValue.Value;
          if (b.CertType.Oid.Equals("1.2.840.113549.1.9.22.1"))
          {
            ChainCertificate y = new ChainCertificate();
            y.Decode(((AsnPayload)b.CertValue.Value).Bytes);
            CertificateIds.Add(GetAttribute(a.AttributeSet.Items, "1.2.840.113549.1.9.21"));
            CertificateNames.Add(GetAttribute(a.AttributeSet.Items, "1.2.840.113549.1.9.20"));
            Certificates.Add(y);
          }
        }
        else if (a.BagValue.Value is PlainKeyBag)
        {
          KeyIds.Add(GetAttribute(a.AttributeSet.Items, "1.2.840.113549.1.9.21"));
          KeyNames.Add(GetAttribute(a.AttributeSet.Items, "1.2.840.113549.1.9.20"));
          // The bag is re-encoded and handed to DecryptPrivateKey, which parses it as an
          // EncryptedPrivateKeyInfo.
          PrivateKeys.Add(TextUtil.BytesToString(TextUtil.EncodePem(DecryptPrivateKey(a.BagValue.Value.Encode()), "PRIVATE KEY")));
        }
      }
      return;
    }

    /// <summary>
    /// Returns the first value of the first attribute with the given OID whose tag fits that OID;
    /// returns "" when no attribute qualifies.
    /// </summary>
    private string GetAttribute(ObjectList e, string o)
    {
      for (int a = 0; a < e.Count; a++)
      {
        AttributeEntry i = (AttributeEntry)e[a];
        if (i.AttrType.Oid.Equals(o))
        {
          DsaAlgorithmParamsAsn y = i.Values.GetItem(0);
          byte[] q = y.Bytes;
          // localKeyId must be an OCTET STRING (tag 4) and is returned as hex, so certificate ids
          // and key ids compare as strings.
          if (o.Equals("1.2.840.113549.1.9.21") && y.Tag == 4)
          {
            return TextUtil.HexEncode(q, 0, q.Length).ToString();
          }
          else if (o.Equals("1.2.840.113549.1.9.20") && y.Tag == 30)
          {
            // friendlyName is a BMPString (tag 30), decoded as UTF-16BE; trailing NUL characters
            // are then stripped, so "ab\0" becomes "ab".
            string b = TextUtil.DecodeString(q, "UTF-16BE");
            while (b.Length > 0 && b[b.Length - 1] == 0) b = TextUtil.Substring(b, 0, b.Length - 1);
            return b;
          }
        }
      }
      return "";
    }

    /// <summary>
    /// With a non-empty password, the first failure is final. An empty password and "\0" are
    /// treated as one another: if the first attempt fails or does not yield valid ASN.1, it retries
    /// with the other form and keeps that result only if it parses as ASN.1.
    /// </summary>
    private byte[] Decrypt(byte[] e, PacketSegment o)
    {
      byte[] a = null;
      Exception i = null;
      try
      {
        a = DecryptWith(e, o);
      }
      catch (Exception oa)
      {
        i = oa;
        // With an empty password the exception is held back so the retry below can still succeed.
        if (!password.Equals("") && !password.Equals("\0")) throw oa;
      }

      if (password.Equals("") || password.Equals("\0"))
      {
        if (a == null || !Asn1Detector.IsValidAsn1(a))
        {
          String t = password;
          try
          {
            password = password.Equals("") ? "\0" : "";
            byte[] b = DecryptWith(e, o);
            if (Asn1Detector.IsValidAsn1(b))
            {
              a = b;
            }
          }
          catch (Exception i2)
          {
            // The error from the first attempt takes precedence over the retry's error, and it is
            // always rethrown as a MailException.
            if (i == null) i = i2;
            if (i is MailException) throw (MailException)i;
            else throw new MailException(i);
          }
          finally
          {
            // Restores the caller's password, so the retry form never sticks for later bags.
            password = t;
          }
        }
      }
      return a;
    }

    /// <summary>
    /// Handles PBES2 with HMAC-SHA256 and AES-256, AES-128 or 3DES-CBC, and, outside FIPS mode, the
    /// PKCS#12 PBES1 schemes with SHA-1 key derivation. Any other PRF or PBES2 cipher throws.
    /// </summary>
    private byte[] DecryptWith(byte[] e, PacketSegment o)
    {
      string a = o.AlgorithmOid;
      if (a.Equals("1.2.840.113549.1.5.13"))
      {
        Pbes2Parameters r7 = (Pbes2Parameters)o.Parameters;
        byte[] p7 = r7.KeyDerivation.Salt;
        int l7 = r7.KeyDerivation.IterationCount;
        string n7 = r7.KeyDerivation.Prf.AlgorithmOid;
        string u7 = r7.EncryptionScheme.AlgorithmOid;
        byte[] dz = r7.EncryptionScheme.ParameterBytes;
        Asn1Detector gz = new Asn1Detector(dz);

        // The PBES2 encryption-scheme parameters carry the IV, read here as the first ASN.1 value.
        byte[] lz = gz.ReadBytes();
        if (n7.Equals("1.2.840.113549.2.9"))
        {
          n7 = "hmacsha256";
        }
        else
        {
          throw new MailException(271, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid=" + n7);
        }
        if (u7.Equals("2.16.840.1.101.3.4.1.42"))
        {
          u7 = "AES-256-CBC";
        }
        else if (u7.Equals("2.16.840.1.101.3.4.1.2"))
        {
          u7 = "AES-128-CBC";
        }
        else if (u7.Equals("1.2.840.113549.3.7"))
        {
          u7 = "DES-EDE3-CBC";
        }
        else 
        {
          throw new MailException(271, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid=" + u7);
        }
        return CertificateHelper.DecryptPbes2(e, password, u7, p7, false, n7, l7, lz);
      }
      else if (PlatformInfo.FipsMode)
      {
        throw new MailException(9999, "PBES1 algorithm " + a + " is not supported in FIPS mode.");
      }
      // Key size in bits for each PBES1 OID. An unknown OID leaves 0, and the cipher choice below
      // then returns empty bytes.
      int i = 0;
      if (a.Equals("1.2.840.113549.1.12.1.1")) i = 128;
      else if (a.Equals("1.2.840.113549.1.12.1.2")) i = 40;
      else if (a.Equals("1.2.840.113549.1.12.1.3")) i = 192;
      else if (a.Equals("1.2.840.113549.1.12.1.4")) i = 128;
      else if (a.Equals("1.2.840.113549.1.12.1.5")) i = 128;
      else if (a.Equals("1.2.840.113549.1.12.1.6")) i = 40;

      Pbe1Parameters q = (Pbe1Parameters)o.Parameters;
      PasswordDeriver f = new PasswordDeriver();
      f.SetSalt(q.Salt);
      f.SetHashAlgorithm("SHA1");
      f.SetPassword(password);
      try
      {
        // The key length in bytes is bits/8; for example, the 192-bit 3DES OID derives a 24-byte
        // key, while every scheme gets an 8-byte IV.
        byte[] s = f.DeriveKey(q.Iterations, i / 8);
        byte[] l = f.DeriveIv(q.Iterations, 8);
        CertificateSigner r = new CertificateSigner();
        string d = "";
        if (a.Equals("1.2.840.113549.1.12.1.1") || a.Equals("1.2.840.113549.1.12.1.2"))
        {
          d = "rc4";
        }
        else if (a.Equals("1.2.840.113549.1.12.1.3") || a.Equals("1.2.840.113549.1.12.1.4"))
        {
          d = "tripledes";
        }
        else if (a.Equals("1.2.840.113549.1.12.1.5") || a.Equals("1.2.840.113549.1.12.1.6"))
        {
          d = "rc2";
        }
        else
        {
          return PlatformInfo.EmptyBytes;
        }
        r.Init(d, s, l, true, CipherMode.CBC, PaddingMode.PKCS7);
        return r.Transform(e, 0, e.Length, true);
      }
      catch (Exception g)
      {
        // Error 9999 passes through unchanged. A "Bad Data." CryptographicException becomes a
        // key-parse error, a FIPS platform refusal becomes error 9999, and anything else is
        // reported as a wrong password.
        if (g is MailException && ((MailException)g).ErrorCode() == 9999) throw (MailException)g;
        if (g is CryptographicException && g.Message.Equals("Bad Data.\r\n")) throw new MailException(500, "Private key could not be parsed.");
        else if (g.InnerException != null && g.InnerException.Message.Contains("This implementation is not part of the Windows Platform FIPS validated cryptographic algorithms."))
        {
          throw new MailException(9999, "Platform error: " + g.InnerException.Message);
        }
        else throw new MailException(g, 271, "Cannot open certificate store: The specified password is not correct.");
      }
    }

    /// <summary>
    /// Returns "" when no key id matches, and callers test for that with IsNullOrEmpty.
    /// </summary>
    public string FindPrivateKey(string e)
    {
      for (int o = 0; o < KeyIds.Count; o++)
      {
        if (((string)KeyIds[o]).Equals(e)) return (string)PrivateKeys[o];
      }
      return "";
    }

    /// <summary>
    /// Decrypts an EncryptedPrivateKeyInfo and rebuilds a fresh PKCS#8 structure. RSA keeps only
    /// the algorithm OID at version 0; DSA and EC keep the full AlgorithmInfo at version 0;
    /// Ed25519/Ed448 and X25519/X448 use version 1 with a public key. Any other algorithm returns
    /// null.
    /// </summary>
    private byte[] DecryptPrivateKey(byte[] e)
    {
      byte[] o = null;
      if (e != null)
      {
        EncryptedKeyInfo a = new EncryptedKeyInfo();
        a.Read(new OctetReader(e));
        o = Decrypt(a.EncryptedData, a.Algorithm);
      }
      PrivateKeyInfoAsn i = new PrivateKeyInfoAsn();
      try
      {
        // Null input leaves o null, so decoding fails here and is reported as an unparsable key.
        i.Decode(o);
      }
      catch (Exception)
      {
        throw new MailException(500, "Private key could not be parsed.");
      }
      keyAlgorithm = i.AlgorithmInfo.Algorithm.Oid;
      if (keyAlgorithm.Equals("1.2.840.113549.1.1.1"))
      {
        byte[] b = TextUtil.CloneBytes(i.PrivateKey.Bytes);
        i = new PrivateKeyInfoAsn();
        i.Version.Value = 0;
        i.AlgorithmInfo.Algorithm.Oid = keyAlgorithm;
        i.PrivateKey.Bytes = b;
        return TextUtil.CloneBytes(i.Encode());
      }
      else if (keyAlgorithm.Equals("1.2.840.10040.4.1"))
      {
        byte[] b = TextUtil.CloneBytes(i.PrivateKey.Bytes);
        return TextUtil.CloneBytes(new PrivateKeyInfoAsn { Version = { Value = 0 }, 
          AlgorithmInfo = i.AlgorithmInfo, 
          PrivateKey = { Bytes = b } }.Encode());
      }
      else if (keyAlgorithm.Equals("1.2.840.10045.2.1"))
      {
        byte[] b = TextUtil.CloneBytes(i.PrivateKey.Bytes);
        return TextUtil.CloneBytes(new PrivateKeyInfoAsn { Version = { Value = 0 }, AlgorithmInfo = i.AlgorithmInfo, PrivateKey = { Bytes = b } }.Encode());
      }
      else if (keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113"))
      {
        byte[] b = TextUtil.CloneBytes(i.PrivateKey.Bytes);
        PrivateKeyInfoAsn a = new PrivateKeyInfoAsn { Version = { Value = 1 }, AlgorithmInfo = i.AlgorithmInfo, PrivateKey = { Bytes = b } };
        // When the source key has no public key, it is computed from the private scalar and
        // attached, so the rebuilt version-1 structure always carries one.
        if (i.PublicKey == null || i.PublicKey.Length == 0)
        {
          EcParams fin = new EcParams();
          fin.SetCurve(i.AlgorithmInfo.Algorithm.Oid);
          Asn1Detector ui = new Asn1Detector(b);
          fin.PrivateKey = ui.ReadBytes();
          fin.ComputePublicKey();
          Asn1Detector k3 = new Asn1Detector();
          k3.WriteTagged(fin.PublicKey, 129);
          i.PublicKey = k3.ToArray();
        }
        a.PublicKey = i.PublicKey;
        return TextUtil.CloneBytes(a.Encode());
      }
      else if (keyAlgorithm.Equals("1.3.101.110") || keyAlgorithm.Equals("1.3.101.111"))
      {
        byte[] b = TextUtil.CloneBytes(i.PrivateKey.Bytes);
        PrivateKeyInfoAsn a = new PrivateKeyInfoAsn { Version = { Value = 1 }, AlgorithmInfo = i.AlgorithmInfo, PrivateKey = { Bytes = b } };
        if (i.PublicKey == null || i.PublicKey.Length == 0)
        {
          EcParams fin = new EcParams();
          fin.SetCurve(i.AlgorithmInfo.Algorithm.Oid);
          Asn1Detector ui = new Asn1Detector(b);
          fin.PrivateKey = ui.ReadBytes();
          fin.ComputePublicKey();
          Asn1Detector k3 = new Asn1Detector();
          k3.WriteTagged(fin.PublicKey, 129);
          i.PublicKey = k3.ToArray();
        }
        a.PublicKey = i.PublicKey;
        return TextUtil.CloneBytes(a.Encode());
      }
      else return null;
    }
    /// <summary>
    /// Set on each DecryptPrivateKey call and read only within that call.
    /// </summary>
    private string keyAlgorithm = "";
  }
}
