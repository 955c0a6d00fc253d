/*
 * Models an XML Encryption EncryptedData or EncryptedKey element. SetElement reads its attributes,
 * EncryptionMethod children, KeyInfo and cipher value out of a parsed document into public
 * buffers. WriteHeader, WriteFooter and WriteTo turn those buffers back into markup.
 * IsEncryptedKey is the shared switch: it picks the element name and decides whether MimeType, or
 * the OAEP details and ReferenceList, are read and written. KeyInfo parsing and writing are handed
 * to the owned KeyInfoBuilder. WriteHeader leaves CipherData/CipherValue open and WriteFooter
 * closes it, so callers must bracket the cipher text with the two in that order, as WriteTo does
 * with CipherValue.
 */
namespace XmlEncryption {
  using System;
  #pragma warning disable 1591
  internal sealed class EncryptedDataBuilder : SignatureUtilities, System.ICloneable {
    // Constructor
    public EncryptedDataBuilder() : base() {
      Reset();
    }

    /// <summary>
    /// Called from the constructor, so a new builder starts in the same state as one that is
    /// reused. IsEncryptedKey falls back to the EncryptedData form.
    /// </summary>
    public override void Reset() {
      Id.xF();
      EncryptionAlgorithm.xF();
      DigestMethod.xF();
      EncryptionType.xF();
      CipherValue.xF();
      Extra.xF();
      KeyInfo.Reset();
      MgfAlgorithm.xF();
      OaepParams.xF();
      ReferenceUris.U();

      IsEncryptedKey = false;
    }
    public void SetElement(string basePath, bool isEncryptedKey) {
      // The flag is stored first so that later WriteHeader and WriteFooter calls emit the same
      // element kind that was read here.
      IsEncryptedKey = isEncryptedKey;
      ByteBuffer3 base1 = new ByteBuffer3();
      if (isEncryptedKey) {
        base1.v("/EncryptedKey{0}");
      } else {
        base1.v("/EncryptedData{0}");
      }
      XmlNodeContext xpathParser = new XmlNodeContext(null, new Object());
      xpathParser.St(true);
      xpathParser.ii(basePath);
      e(xpathParser, Be(base1.xw(), ""), "Id", Id);
      e(xpathParser, Be(base1.xw(), ""), "Type", EncryptionType);
      // MimeType is read only for EncryptedData, matching WriteHeader, which writes it only in
      // that case.
      if (!isEncryptedKey) {
        e(xpathParser, Be(base1.xw(), ""), "MimeType", MimeType);
      }
      e(xpathParser, Be(base1.xw(), "/EncryptionMethod"), "Algorithm", EncryptionAlgorithm);
      // Digest, MGF and OAEPparams belong only to the EncryptedKey form, mirroring the
      // EncryptedKey branch of WriteHeader.
      if (isEncryptedKey) {
        e(xpathParser, Be(base1.xw(), "/EncryptionMethod/DigestMethod"), "Algorithm", DigestMethod);
        e(xpathParser, Be(base1.xw(), "/EncryptionMethod/MGF"), "Algorithm", MgfAlgorithm);
        I(xpathParser, Be(base1.xw(), "/EncryptionMethod/OAEPparams"), OaepParams);
      }
      // KeyInfo is parsed with a null sender and a null certificate, so ParseKeyInfo only fills
      // its buffers here and never enters its certificate-loading or error-reporting block.
      KeyInfo.ParseKeyInfo(null, xpathParser, basePath, Be(base1.xw(), ""), null, false);
      I(xpathParser, Be(base1.xw(), "/CipherData/CipherValue"), CipherValue);
      if (isEncryptedKey) {
        if (xpathParser.SG("/EncryptedKey/ReferenceList/DataReference")) {
          xpathParser.Sm("/EncryptedKey/ReferenceList");
          int i = xpathParser.EN();
          int i2 = 0;

          while (i2 < i) {
            ByteBuffer3 uri = new ByteBuffer3();
            // Using i2 + 1 makes the ReferenceList child positions 1-based, so three children are
            // read as [1], [2] and [3].
            e(xpathParser, Bk("/EncryptedKey/ReferenceList/[{0}]", i2 + 1), "URI", uri);
            if (uri.xu() > 0) {
              // This '#' check pairs with WriteFooter, whose DataReference template writes '#' in
              // front of each stored URI.
              if (uri.EU(0) == '#') {
                uri.r(1);
              }
              ReferenceUris.e(uri.xw());
            }
            i2++;
          }
        }
      } 
    }

    /// <summary>
    /// Writes everything up to and including the opening CipherValue tag into key. The caller must
    /// append the cipher text and then call WriteFooter, or the element is left unclosed.
    /// </summary>
    public void WriteHeader(ByteBuffer3 key) {

      ByteBuffer3 _tag = new ByteBuffer3();
      if (IsEncryptedKey) {
        _tag.v("EncryptedKey");
      } else {
        _tag.v("EncryptedData");
      }

      // The Id template ends in a space, so "<{0} {1}" leaves one space before xmlns whether or
      // not an Id exists: either <EncryptedData Id="a" xmlns=... or <EncryptedData xmlns=....
      ByteBuffer3 idStr = new ByteBuffer3();
      if (Id.xu() > 0) {
        idStr.v(Be("Id=\"{0}\" ", Id.xw()));
      }
      ByteBuffer3 typeStr = new ByteBuffer3();
      if (EncryptionType.xu() > 0) {
        typeStr.v(Be("Type=\"{0}\"", EncryptionType.xw()));
      }
      key.k(U("<{0} {1}", _tag.xw(), idStr.xw()));

      if (typeStr.xu() == 0) {
        key.k(Be("xmlns='{0}'", "http://www.w3.org/2001/04/xmlenc#"));
      } else {
        key.k(U("xmlns='{0}' {1}", "http://www.w3.org/2001/04/xmlenc#", typeStr.xw()));
      }

      if ((!IsEncryptedKey) && (MimeType.xu() > 0)) {
        key.k(Be(" MimeType=\"{0}\"", MimeType.xw()));
      }
      
      key.k(" >");
      // With no EncryptionAlgorithm the whole EncryptionMethod element is left out, even for an
      // EncryptedKey that holds digest or MGF values.
      if (EncryptionAlgorithm.xu() > 0) {
        // The EncryptedKey form gets an open EncryptionMethod element so DigestMethod, MGF and
        // OAEPparams can sit inside it. EncryptedData gets a self-closing one.
        if (IsEncryptedKey) {
          
          // algTemp starts as EncryptionAlgorithm and may be replaced by the xmlenc11 rsa-oaep
          // identifier below. Only the written Algorithm attribute changes; the field itself is
          // left as it is.
          ByteBuffer3 algTemp = new ByteBuffer3();
          algTemp.v(EncryptionAlgorithm.xw());
          if (j(algTemp.xw(), "")) {
            if (j(DigestMethod.xw(), "") || j(DigestMethod.xw(), "")) {
              algTemp.v("http://www.w3.org/2009/xmlenc11#rsa-oaep");
            }
            if (MgfAlgorithm.xu() > 0 && !j(MgfAlgorithm.xw(), "")) {
              algTemp.v("http://www.w3.org/2009/xmlenc11#rsa-oaep");
            }
          }

          key.k(Be("<EncryptionMethod Algorithm=\"{0}\">", algTemp.xw()));
          // DigestMethod and MGF carry their own namespace declarations because the enclosing
          // element declares the xmlenc namespace as the default.
          if (DigestMethod.xu() > 0 && !j(DigestMethod.xw(), "")) {
            key.k(U("<ds:DigestMethod xmlns:ds=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2000/09/xmldsig#", DigestMethod.xw()));
          }
          if (MgfAlgorithm.xu() > 0 && !j(MgfAlgorithm.xw(), "")) {
            ByteBuffer3 _temp = new ByteBuffer3();
            _temp.v(U("<xenc11:MGF xmlns:xenc11=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2009/xmlenc11#", MgfAlgorithm.xw()));
            key.k(_temp.xw());
          }
          if (OaepParams.xu() > 0) {
            key.k(Be("<OAEPparams>{0}</OAEPparams>", OaepParams.xw()));
          }
          key.k("</EncryptionMethod>");
        } else {
          key.k(Be("<EncryptionMethod Algorithm='{0}'/>", EncryptionAlgorithm.xw()));
        }

      }

      // KeyInfo is written into its own buffer with freeMemAfterFlush set. WriteKeyInfo uses that
      // flag to decide what to do with CachedXml after copying it.
      ByteBuffer3 xmlInfoMem = new ByteBuffer3();
      KeyInfo.WriteKeyInfo(xmlInfoMem, true);
      key.k(xmlInfoMem.xw());

      key.k("<CipherData><CipherValue>");
    }

    /// <summary>
    /// Closes what WriteHeader opened, adding a ReferenceList only for an EncryptedKey with stored
    /// URIs. The element name is chosen from IsEncryptedKey again, so the flag must not change
    /// between the two calls.
    /// </summary>
    public void WriteFooter(ByteBuffer3 postMem) {
      ByteBuffer3 _tag = new ByteBuffer3();
      if (IsEncryptedKey) {
        _tag.v("EncryptedKey");
      } else {
        _tag.v("EncryptedData");
      }
      postMem.k("</CipherValue></CipherData>");
      if (IsEncryptedKey && ReferenceUris.X() > 0) {
        postMem.k("<ReferenceList>");
        for (int i = 0; i < ReferenceUris.X(); i++) {
          postMem.k(Be("<DataReference URI=\"#{0}\" />", ReferenceUris.p(i)));
        }
        postMem.k("</ReferenceList>");
      }
      postMem.k(Be("</{0}>", _tag.xw()));
    }

    /// <summary>
    /// The one-shot form writes header, the stored CipherValue, then footer, all into the same
    /// buffer.
    /// </summary>
    public void WriteTo(ByteBuffer3 key)
    {
      WriteHeader(key);
      key.k(CipherValue.xw());
      WriteFooter(key);
    }
    #region ICloneable Members

    /// <summary>
    /// Builds a fresh builder and fills each listed field from this one, setting KeyInfo field by
    /// field so the clone has its own KeyInfoBuilder rather than a shared reference. ReferenceUris
    /// entries are added in their original order.
    /// </summary>
    public object Clone() {
        EncryptedDataBuilder clone = new EncryptedDataBuilder();
        clone.Id.v(Id.xw());
        clone.EncryptionAlgorithm.v(EncryptionAlgorithm.xw());
        clone.DigestMethod.v(DigestMethod.xw());
        clone.MgfAlgorithm.v(MgfAlgorithm.xw());
        clone.OaepParams.v(OaepParams.xw());
        clone.EncryptionType.v(EncryptionType.xw());
        clone.CipherValue.v(CipherValue.xw());
        for (int i = 0; i < ReferenceUris.X(); i++)
        {
            clone.ReferenceUris.e(ReferenceUris.p(i));
        }
        clone.Extra.v(Extra.xw());
        clone.IsEncryptedKey = IsEncryptedKey;
        clone.KeyInfo.KeyId.v(KeyInfo.KeyId.xw());
        clone.KeyInfo.KeyName.v(KeyInfo.KeyName.xw());
        clone.KeyInfo.KeyValue.v(KeyInfo.KeyValue.xw());
        clone.KeyInfo.X509Data.v(KeyInfo.X509Data.xw());
        clone.KeyInfo.RetrievalType.v(KeyInfo.RetrievalType.xw());
        clone.KeyInfo.RetrievalUri.v(KeyInfo.RetrievalUri.xw());
        clone.KeyInfo.Transforms.v(KeyInfo.Transforms.xw());
        clone.KeyInfo.CachedXml.v(KeyInfo.CachedXml.xw());
        clone.KeyInfo.ExtraXml.v(KeyInfo.ExtraXml.xw());
        clone.KeyInfo.CertificateParsed = KeyInfo.CertificateParsed;
        return clone;
    }

    #endregion
    // Properties
    public ByteBuffer3 Id = new ByteBuffer3();
    public ByteBuffer3 DigestMethod = new ByteBuffer3();
    public ByteBuffer3 EncryptionAlgorithm = new ByteBuffer3();
    public ByteBuffer3 EncryptionType = new ByteBuffer3();
    public KeyInfoBuilder KeyInfo = new KeyInfoBuilder();
    public ByteBuffer3 CipherValue = new ByteBuffer3();
    public ByteBuffer3 MimeType = new ByteBuffer3();
    public ByteBuffer3 MgfAlgorithm = new ByteBuffer3();
    public ByteBuffer3 OaepParams = new ByteBuffer3();
    /// <summary>
    /// URIs for EncryptedKey DataReference entries; WriteFooter prefixes each with '#'.
    /// </summary>
    public StringList ReferenceUris = new StringList();
    public ByteBuffer3 Extra = new ByteBuffer3();
    /// <summary>
    /// Chooses EncryptedKey over EncryptedData in SetElement, WriteHeader and WriteFooter.
    /// </summary>
    public bool IsEncryptedKey = false;
  }
  #pragma warning restore 1591
}
