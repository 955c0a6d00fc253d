/*
 * Walks a document and decrypts each xmlenc EncryptedData in place. Initialize stores the control,
 * the parsed EncryptedData and EncryptedKey entries, the key and the certificate, and then calls
 * W(), during which Fw receives the items. On an EncryptedData start item, HandleEncryptedData
 * picks the matching entry and reports it to dsignCtrl. It unwraps the symmetric key through QUE
 * when a matching EncryptedKey exists, then starts decryptStream with this class as its parser.
 * CipherValue content is passed to decryptStream.bo and the end item to bz. Plaintext comes back
 * through Eb and goes on to dsignCtrl, and only items outside the encrypted elements reach
 * base.Fw.
 */
using System;

namespace ipworksencryptprovider {
  internal sealed class XmlDecryptor : QHj
  {
    private XmlEncryptBase dsignCtrl;
    private QkY encryptedDataList;
    private QkY encryptedKeyList;
    private jEY decryptionKey;
    private jGH keyInfoCert;
    /// <summary>
    /// edind and ekind hold the last list positions used, so entries without an Id are matched in
    /// order.
    /// </summary>
    private int edind;
    private int ekind;

    private bool parsingEncryptedKey;
    private bool parsingEncryptedData;
    private bool parsingCipherValue;

    private XmlDecryptStream decryptStream = new XmlDecryptStream();

    private jEW decryptedXML = new jEW();

    public XmlDecryptor() : base(null, new object())
    {
    }

    /// <summary>
    /// Every field must be set before W() runs, because Fw and HandleEncryptedData read them; the
    /// indexes start at -1, so the first fallback picks index 0.
    /// </summary>
    public void Initialize(XmlEncryptBase ctrl, QkY edl, QkY ekl, jEY key, jGH kic)
    {
      dsignCtrl = ctrl;
      encryptedDataList = edl;
      encryptedKeyList = ekl;
      decryptionKey = key;

      keyInfoCert = kic;

      edind = -1;
      ekind = -1;

      parsingEncryptedKey = false;
      parsingEncryptedData = false;
      parsingCipherValue = false;

      decryptedXML.a();

      ((QUz)this).W("Starting to decrypt EncryptedData content.");

      W();

      ((QUz)this).W("EncryptedData content decrypted.");

      LogXML();
    }

    private void LogXML()
    {
      ((QUz)this).e("Decrypted XML:");
      ((QUz)this).e(decryptedXML.Q());

      decryptedXML.a();
    }

    protected internal override void Fw(int type, string rawData, string qualifiedName,
                                        string xmlPath, string nameSpace)
    {
      bool doDefaultWork = false;

      if (type == 1)
      {
        if (W(xmlPath, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#"))
          parsingEncryptedKey = true;

        if (W(xmlPath, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#"))
        {
          parsingEncryptedData = true;
          ((QUz)this).W("Found EncryptedData element start tag, starting to decrypt.");

          HandleEncryptedData();
        }

        // A CipherValue inside an EncryptedKey is ignored, so only the data's own cipher text
        // reaches decryptStream.
        if (W(xmlPath, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") && parsingEncryptedData && !parsingEncryptedKey)
          parsingCipherValue = true;
      }
      if (type == 0 && parsingCipherValue) HandleCipherValue(rawData);

      // The flags are raised on start items before this check and lowered on end items after it,
      // so the start and end items of these elements are also kept from base.Fw.
      if (parsingEncryptedData || parsingEncryptedKey)
        doDefaultWork = true;

      if (type == 2)
      {
        if (W(xmlPath, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#"))
          parsingEncryptedKey = false;

        if (W(xmlPath, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#"))
        {
          parsingEncryptedData = false;
          // bz makes the final decrypt call, so the last block is produced before the end tag is
          // logged.
          HandleEncryptedDataEnd();

          ((QUz)this).W("Found EncryptedData element end tag, decrypt succeeded.");
        }

        if (W(xmlPath, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") && parsingEncryptedData && !parsingEncryptedKey)
          parsingCipherValue = false;
      }
      if (!doDefaultWork)
        base.Fw(type, rawData, qualifiedName, xmlPath, nameSpace);
    }

    private void HandleEncryptedData()
    {
      jEW idStr = new jEW();
      idStr.W(((jfD)this).e("Id"));

      XmlEncryptedData ed1 = GetValidEncryptedData(idStr.Q());
      // The key is looked up by the data's Id, either through DataReference entries or, when the
      // Id is empty, by position.
      XmlEncryptedData ed2 = GetValidEncryptedKey(ed1.encryptedSignatureId.Q());

      string extractAlgorithm = O(ed1.algorithm.Q());

      jEW digestAlg = new jEW();

      // digestAlg stays empty without an EncryptedKey, and 532 then falls back to SHA1.
      if (ed2 != null)
        r(ed2.encryptionMethodDigestAlgorithm.Q(), digestAlg);

      ((QUz)this).W(QQ("Algorithm: {0}", extractAlgorithm));
      ((QUz)this).W(QQ("DigestMethod Algorithm: {0}", digestAlg.Q()));

      dsignCtrl.set_Algorithm(extractAlgorithm);
      if (ed2 != null)
      {
        // A key's KeyName takes priority; the data's own KeyName is used only when there is no key
        // and it is not empty.
        dsignCtrl.set_KeyName(ed2.encryptedSignatureKeyInfo.keyName.Q());
      }
      else if (ed1.encryptedSignatureKeyInfo.keyName.N() > 0)
      {
        dsignCtrl.set_KeyName(ed1.encryptedSignatureKeyInfo.keyName.Q());
      }

      dsignCtrl.FireEncryptedDataInfo(ed1.encryptedSignatureId.Q(), ((QUz)this).p(ed1.type.Q()), ed1.mimeType.Q());

      if (ed2 == null)
      {
        // Without an EncryptedKey, the key given to Initialize is used directly as the symmetric
        // key.
        decryptStream.DecryptData(this, decryptionKey, extractAlgorithm);
      }
      else
      {
        jEY decryptKeyValue = new jEY();

        jEY base64EncodedCipherValue = new jEY();

        bool rsa = false;

        base64EncodedCipherValue.p(ed2.cipherValue.Q());
        base64EncodedCipherValue.x();

        // Only these two OAEP URIs set rsa; any other key algorithm leaves it false.
        if (I("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p", ed2.algorithm.Q()) == 0 ||
            I("http://www.w3.org/2009/xmlenc11#rsa-oaep", ed2.algorithm.Q()) == 0)
        {
          ((QUz)this).W("Using OAEP.");
          rsa = true;
        }

        QUE decryptKey = new QUE(null, new object());

        ((QUz)this).W("Starting to decrypt SymmetricKey using input Cert. Algorithm: RSA.");

        decryptKey.M(rsa);

        if (rsa)
        {
          jEW oaepMGF = new jEW();

          N(ed2.encryptionMethodMGF.Q(), oaepMGF);

          if (oaepMGF.N() == 0)
            N("", oaepMGF);

          decryptKey.d(oaepMGF.Q());

          // OAEPparams are passed to decryptKey only when present, after the Qvj.p step on their
          // text.
          if (ed2.encryptionMethodOAEPParams.N() > 0)
          {
            jEW base64EncodedOAEPParams = new jEW();
            jEW base64DecodedOAEPParams = new jEW();

            base64EncodedOAEPParams.Q(ed2.encryptionMethodOAEPParams.Q());
            base64EncodedOAEPParams.p();

            Qvj.p(base64EncodedOAEPParams.H(), base64EncodedOAEPParams.N(), base64DecodedOAEPParams);

            decryptKey.x(base64DecodedOAEPParams.Q());
          }
        }

        decryptKey.I(base64EncodedCipherValue.p());

        if (digestAlg.N() > 0)
        {
          decryptKey.p(((QUz)this).M(digestAlg.Q()));
        }
        else
        {
          decryptKey.p(((QUz)this).M("SHA1"));
        }

        decryptKey.OG(keyInfoCert);

        // QL() runs after all settings, including keyInfoCert; its result is read through j() as
        // the symmetric key.
        decryptKey.QL();

        decryptKeyValue.H(decryptKey.j());

        ((QUz)this).W("SymmetricKey decrypted.");

        decryptStream.DecryptData(this, decryptKeyValue, extractAlgorithm);
      }
    }

    private void HandleEncryptedDataEnd()
    {
      decryptStream.bz();
    }

    private void HandleCipherValue(string data)
    {
      decryptStream.bo(data);
    }

    /// <summary>
    /// Returns the first entry whose Id equals a non-empty edId, otherwise the entry after edind.
    /// With three entries and an Id match at index 1, edind is 1, and a later element without an Id
    /// gets index 2. Returns null once past the end.
    /// </summary>
    private XmlEncryptedData GetValidEncryptedData(string edId)
    {
      for (int i = 0; i < encryptedDataList.Count; i++) {
        XmlEncryptedData ed = (XmlEncryptedData)encryptedDataList[i];
        if (K(edId) > 0 && I(edId, ed.encryptedSignatureId.Q()) == 0) {
          edind = i;
          return ed;
        }
      }
      if (edind + 1 < encryptedDataList.Count) {
        edind++;
        return (XmlEncryptedData)encryptedDataList[edind];
      }
      else {
        return null;
      }
    }

    /// <summary>
    /// An empty dataId takes the next key after ekind. Otherwise the first key whose
    /// dataReferenceList contains dataId is returned, ekind is left unchanged, and null is returned
    /// when none matches.
    /// </summary>
    private XmlEncryptedData GetValidEncryptedKey(string dataId)
    {
      if (K(dataId) == 0) {
        if (ekind + 1 < encryptedKeyList.Count) {
          ekind++;
          return (XmlEncryptedData)encryptedKeyList[ekind];
        }
        else {
          return null;
        }
      }
      for (int i = 0; i < encryptedKeyList.Count; i++) {
        XmlEncryptedData ek = (XmlEncryptedData)encryptedKeyList[i];
        if (ek.dataReferenceList.wu(dataId) != -1)
        {
          return ek;
        }
      }
      return null;
    }

    protected internal override void DX()
    {
      // The base runs first and then the control's DX.
      base.DX();
      dsignCtrl.DX();
    }

    protected internal override void Eb(int type, string data) {
      // decryptedXML collects text only when Dz() is 3; LogXML writes it out after W() and then
      // calls a() on it.
      if (((QUz)this).Q() != null && ((QUz)this).Q().Dz() == 3)
        decryptedXML.Q(data);
      dsignCtrl.Eb(type, data);
    }
  }
}
