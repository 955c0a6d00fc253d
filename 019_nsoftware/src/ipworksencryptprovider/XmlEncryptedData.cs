/*
 * Holds the parsed fields of one xmlenc EncryptedData or EncryptedKey element and writes them back
 * as markup. ParseEncryptedData reads attributes and text through a jfD over startPath, including
 * the KeyInfo via XmlKeyInfo and, for keys, the DataReference URIs. WriteEncryptedDataStart emits
 * everything up to the open CipherValue and WriteEncryptedDataEnd the rest, and WriteEncryptedData
 * puts cipherValue between them. XmlDecryptor matches entries through encryptedSignatureId and
 * dataReferenceList.
 */
using System;

namespace ipworksencryptprovider {
  internal sealed class XmlEncryptedData : QUz, ICloneable
  {
    public jEW encryptedSignatureId = new jEW();

    public jEW type = new jEW();

    public jEW algorithm = new jEW();

    public jEW encryptionMethodDigestAlgorithm = new jEW();

    public jEW encryptionMethodMGF = new jEW();

    public jEW encryptionMethodOAEPParams = new jEW();

    public jEW mimeType = new jEW();

    public jEW cipherValue = new jEW();

    /// <summary>
    /// Ids of referenced EncryptedData elements, stored without a leading '#'.
    /// </summary>
    public jEz dataReferenceList = new jEz();

    public XmlKeyInfo encryptedSignatureKeyInfo = new XmlKeyInfo();

    public jEW rawCarriedKeyName = new jEW();

    /// <summary>
    /// Picks the element name and which fields are read and written.
    /// </summary>
    public bool isEncryptedKey;

    public XmlEncryptedData() {
      nF();
    }

    public override void nF()
    {
      encryptedSignatureId.a();
      algorithm.a();
      encryptionMethodDigestAlgorithm.a();
      encryptionMethodMGF.a();
      encryptionMethodOAEPParams.a();

      type.a();
      cipherValue.a();

      dataReferenceList.L();

      rawCarriedKeyName.a();

      encryptedSignatureKeyInfo.nF();

      isEncryptedKey = false;
    }

    public void ParseEncryptedData(string startPath, bool isEncryptedKey)
    {
      this.isEncryptedKey = isEncryptedKey;

      jEW pathPrefix = new jEW();

      // pathPrefix keeps a {0} slot; each lookup passes it to QQ with "" for the element itself or
      // with a subpath such as "/EncryptionMethod".
      if (isEncryptedKey)
        pathPrefix.W("/EncryptedKey{0}");
      else
        pathPrefix.W("/EncryptedData{0}");

      jfD xNav = new jfD(null, new object());
      xNav.OO(true);

      xNav.bo(startPath);

      s(xNav, QQ(pathPrefix.Q(), ""), "Id", encryptedSignatureId);
      s(xNav, QQ(pathPrefix.Q(), ""), "Type", type);

      // MimeType is read only for EncryptedData.
      if (!isEncryptedKey)
        s(xNav, QQ(pathPrefix.Q(), ""), "MimeType", mimeType);

      s(xNav, QQ(pathPrefix.Q(), "/EncryptionMethod"), "Algorithm", algorithm);
      // DigestMethod, MGF and OAEPparams are read only for EncryptedKey.
      if (isEncryptedKey)
      {
        s(xNav, QQ(pathPrefix.Q(), "/EncryptionMethod/DigestMethod"), "Algorithm", encryptionMethodDigestAlgorithm);
        s(xNav, QQ(pathPrefix.Q(), "/EncryptionMethod/MGF"), "Algorithm", encryptionMethodMGF);
        tJ(xNav, QQ(pathPrefix.Q(), "/EncryptionMethod/OAEPparams"), encryptionMethodOAEPParams);
      }

      // The KeyInfo is read under the same element path; no certificate is passed, so
      // ParseSucceeded is left unchanged.
      encryptedSignatureKeyInfo.ParseKeyInfo(null, xNav, startPath, QQ(pathPrefix.Q(), ""), null, false);

      tJ(xNav, QQ(pathPrefix.Q(), "/CipherData/CipherValue"), cipherValue);

      if (isEncryptedKey)
      {
        // DataReference children are visited as [1] to [TT()] under ReferenceList, and empty URIs
        // are skipped.
        if (xNav.OJ("/EncryptedKey/ReferenceList/DataReference"))
        {
          xNav.Oq("/EncryptedKey/ReferenceList");

          int numOfDataReferences = xNav.TT();

          for (int i = 0; i < numOfDataReferences; i++)
          {
            jEW uri = new jEW();
            s(xNav, QN("/EncryptedKey/ReferenceList/[{0}]", i + 1), "URI", uri);

            if (uri.N() > 0)
            {
              // A leading '#' drives uri.O(1), and WriteEncryptedDataEnd writes '#' back before
              // each entry, so stored entries compare directly with an EncryptedData Id.
              if (uri.QG(0) == '#')
                uri.O(1);
              dataReferenceList.wl(uri.Q());
            }
          }
        }
      }
    }

    public void WriteEncryptedDataStart(jEW tempData)
    {
      jEW encryptedDataElt = new jEW();
      jEW encryptedDataElt2 = new jEW();

      if (isEncryptedKey)
        encryptedDataElt2.W("EncryptedKey");
      else
        encryptedDataElt2.W("EncryptedData");

      jEW idStr = new jEW();
      if (encryptedSignatureId.N() > 0)
        idStr.W(QQ("Id=\"{0}\" ", encryptedSignatureId.Q()));

      jEW typeStr = new jEW();
      if (type.N() > 0)
        typeStr.W(QQ("Type=\"{0}\"", type.Q()));

      // With Id "ed1" and no Type, the tag so far reads <EncryptedData Id="ed1" followed by the
      // xmlenc xmlns; the trailing space in idStr separates the two.
      encryptedDataElt.Q(ty("<{0} {1}", encryptedDataElt2.Q(), idStr.Q()));

      if (typeStr.N() == 0)
        encryptedDataElt.Q(QQ("xmlns='{0}'", "http://www.w3.org/2001/04/xmlenc#"));
      else
        encryptedDataElt.Q(ty("xmlns='{0}' {1}", "http://www.w3.org/2001/04/xmlenc#", typeStr.Q()));

      if (!isEncryptedKey && mimeType.N() > 0)
        encryptedDataElt.Q(QQ(" MimeType=\"{0}\"", mimeType.Q()));

      encryptedDataElt.Q(" >");

      if (algorithm.N() > 0)
      {
        if (isEncryptedKey) {
          jEW alg = new jEW();

          alg.W(algorithm.Q());

          // For EncryptedKey, rsa-oaep-mgf1p is written as the xmlenc11 rsa-oaep URI when the
          // digest is sha384 or sha512, or when an MGF other than mgf1sha1 is set.
          if (V(alg.Q(), "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p"))
          {
            if (V(encryptionMethodDigestAlgorithm.Q(), "http://www.w3.org/2001/04/xmldsig-more#sha384") ||
                V(encryptionMethodDigestAlgorithm.Q(), "http://www.w3.org/2001/04/xmlenc#sha512"))
              alg.W("http://www.w3.org/2009/xmlenc11#rsa-oaep");

            if (encryptionMethodMGF.N() > 0 && !V(encryptionMethodMGF.Q(), "http://www.w3.org/2009/xmlenc11#mgf1sha1"))
              alg.W("http://www.w3.org/2009/xmlenc11#rsa-oaep");
          }

          encryptedDataElt.Q(QQ("<EncryptionMethod Algorithm=\"{0}\">", alg.Q()));

          // SHA1 digests and mgf1sha1 are left out, so only values other than these appear inside
          // EncryptionMethod.
          if (encryptionMethodDigestAlgorithm.N() > 0 && !V(encryptionMethodDigestAlgorithm.Q(), "http://www.w3.org/2000/09/xmldsig#sha1"))
          {
            encryptedDataElt.Q(ty("<ds:DigestMethod xmlns:ds=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2000/09/xmldsig#",
              encryptionMethodDigestAlgorithm.Q()));
          }

          if (encryptionMethodMGF.N() > 0 && !V(encryptionMethodMGF.Q(), "http://www.w3.org/2009/xmlenc11#mgf1sha1"))
          {
            jEW mgf = new jEW();

            mgf.W(ty("<xenc11:MGF xmlns:xenc11=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2009/xmlenc11#", encryptionMethodMGF.Q()));

            encryptedDataElt.Q(mgf.Q());
          }

          if (encryptionMethodOAEPParams.N() > 0)
            encryptedDataElt.Q(QQ("<OAEPparams>{0}</OAEPparams>", encryptionMethodOAEPParams.Q()));

          encryptedDataElt.Q("</EncryptionMethod>");
        }
        else {
          // EncryptedData gets a self-closing EncryptionMethod holding only the Algorithm.
          encryptedDataElt.Q(QQ("<EncryptionMethod Algorithm='{0}'/>", algorithm.Q()));
        }
      }

      jEW temp = new jEW();
      // Passing true triggers rawKeyInfo.a() inside ConstructKeyInfo after it is copied, so a
      // later write builds KeyInfo from the fields.
      encryptedSignatureKeyInfo.ConstructKeyInfo(temp, true);
      encryptedDataElt.Q(temp.Q());

      // Output stops inside CipherValue; the caller appends the cipher text and then calls
      // WriteEncryptedDataEnd, as WriteEncryptedData does.
      encryptedDataElt.Q("<CipherData><CipherValue>");

      tempData.Q(encryptedDataElt.Q());
    }

    public void WriteEncryptedDataEnd(jEW tempData)
    {
      jEW encryptedDataElt = new jEW();

      jEW encryptedDataElt2 = new jEW();

      if (isEncryptedKey)
        encryptedDataElt2.W("EncryptedKey");
      else
        encryptedDataElt2.W("EncryptedData");

      encryptedDataElt.Q("</CipherValue></CipherData>");

      // ReferenceList is written only for an EncryptedKey that has references.
      if (isEncryptedKey && dataReferenceList.f() > 0)
      {
        encryptedDataElt.Q("<ReferenceList>");
        for (int i = 0; i < dataReferenceList.f(); i++)
        {
          encryptedDataElt.Q(QQ("<DataReference URI=\"#{0}\" />", dataReferenceList.wh(i)));
        }
        encryptedDataElt.Q("</ReferenceList>");
      }
      encryptedDataElt.Q(QQ("</{0}>", encryptedDataElt2.Q()));

      tempData.Q(encryptedDataElt.Q());
    }

    public void WriteEncryptedData(jEW tempData)
    {
      WriteEncryptedDataStart(tempData);
      tempData.Q(cipherValue.Q());
      WriteEncryptedDataEnd(tempData);
    }

    public object Clone()
    {
      // The new instance starts from nF(), and the listed fields, the references and the KeyInfo
      // strings are then copied into it.
      XmlEncryptedData ed = new XmlEncryptedData();

      ed.encryptedSignatureId.W(encryptedSignatureId.Q());
      ed.algorithm.W(algorithm.Q());
      ed.encryptionMethodDigestAlgorithm.W(encryptionMethodDigestAlgorithm.Q());
      ed.encryptionMethodMGF.W(encryptionMethodMGF.Q());
      ed.encryptionMethodOAEPParams.W(encryptionMethodOAEPParams.Q());
      ed.type.W(type.Q());
      ed.cipherValue.W(cipherValue.Q());
      for (int i = 0; i < dataReferenceList.f(); i++)
      {
        ed.dataReferenceList.wl(dataReferenceList.wh(i));
      }
      ed.rawCarriedKeyName.W(rawCarriedKeyName.Q());
      ed.isEncryptedKey = isEncryptedKey;

      ed.encryptedSignatureKeyInfo.id.W(encryptedSignatureKeyInfo.id.Q());
      ed.encryptedSignatureKeyInfo.keyName.W(encryptedSignatureKeyInfo.keyName.Q());
      ed.encryptedSignatureKeyInfo.keyValue.W(encryptedSignatureKeyInfo.keyValue.Q());
      ed.encryptedSignatureKeyInfo.x509Data.W(encryptedSignatureKeyInfo.x509Data.Q());
      ed.encryptedSignatureKeyInfo.retrievalMethodType.W(encryptedSignatureKeyInfo.retrievalMethodType.Q());
      ed.encryptedSignatureKeyInfo.retrievalMethodURI.W(encryptedSignatureKeyInfo.retrievalMethodURI.Q());
      ed.encryptedSignatureKeyInfo.retrievalMethodTransforms.W(encryptedSignatureKeyInfo.retrievalMethodTransforms.Q());
      ed.encryptedSignatureKeyInfo.rawKeyInfo.W(encryptedSignatureKeyInfo.rawKeyInfo.Q());
      ed.encryptedSignatureKeyInfo.extraKeyInfo.W(encryptedSignatureKeyInfo.extraKeyInfo.Q());
      ed.encryptedSignatureKeyInfo.ParseSucceeded = encryptedSignatureKeyInfo.ParseSucceeded;

      return ed;
    }
  }
}
