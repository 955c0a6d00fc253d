/*
 * Gathers the markup of every xmlenc EncryptedData and EncryptedKey element into two lists of
 * strings. Fw handles each item it receives. A type 1 or type 2 item that passes the EncryptedData
 * or EncryptedKey test opens or closes a capture in the temp buffers, and any other item is
 * appended to whichever capture is open. A closed capture is moved into its list.
 * GetEncryptedDataAndKey starts from fresh flags, runs W() and then copies both lists, in order,
 * into the caller's lists. A nested EncryptedKey is captured on its own and also stays inside the
 * data capture, but the data's own CipherValue text is left out.
 */
namespace ipworksencryptprovider {
  internal sealed class EncryptedElementCollector : QHj
  {
    /// <summary>
    /// True while an EncryptedData capture is open; Fw appends other items to tempEncryptedData
    /// only while it is set.
    /// </summary>
    private bool firstCDataFound;
    /// <summary>
    /// True while an EncryptedKey capture is open; items reaching the end of Fw go to
    /// tempEncryptedKey only while it is set.
    /// </summary>
    private bool isEncryptedKey = false;

    private jEz encryptedDataList = new jEz();

    private jEz encryptedKeyList = new jEz();

    private jEW tempEncryptedData = new jEW();
    private jEW tempEncryptedKey = new jEW();

    public EncryptedElementCollector() : base(null, new object())
    {
    }

    public void GetEncryptedDataAndKey(jEz data, jEz key)
    {
      ((QUz)this).W("Finding all <EncryptedData> and <EncryptedKey> elements.");

      tempEncryptedData.a();
      tempEncryptedKey.a();

      encryptedDataList.L();
      encryptedKeyList.L();

      firstCDataFound = false;
      isEncryptedKey = false;

      data.L();
      key.L();

      // The lists are filled only by Fw and are read only after W() returns.
      QL(0, 0);
      W();
      QL(100, 0);

      ((QUz)this).W(QN("Found {0} <EncryptedData> elements.", encryptedDataList.f()));

      for (int i = 0; i < encryptedDataList.f(); i++)
      {
        // Entries keep their document order, so index i in data matches index i in
        // encryptedDataList.
        data.wl(encryptedDataList.wh(i));

        ((QUz)this).W(QN("Encrypted Data {0}:", i));
        ((QUz)this).W(encryptedDataList.wh(i));
      }

      ((QUz)this).W(QN("Found {0} <EncryptedKey> elements.", encryptedKeyList.f()));

      for (int i = 0; i < encryptedKeyList.f(); i++)
      {
        key.wl(encryptedKeyList.wh(i));

        ((QUz)this).W(QN("Encrypted Key {0}:", i));
        ((QUz)this).W(encryptedKeyList.wh(i));
      }

      ((QUz)this).W("Finished finding all <EncryptedData> and <EncryptedKey> elements.");
    }

    protected internal override void Fw(int type, string rawData, string qualifiedName,
                                        string xmlPath, string nameSpace)
    {
      Qm(jAU.vA(rawData).Length, 0);

      if (type == 2)
      {
        if (W(xmlPath, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#"))
        {
          firstCDataFound = false;

          tempEncryptedData.Q(rawData);
          encryptedDataList.wl(tempEncryptedData.Q());
          tempEncryptedData.a();
          return;
        }
        else if (W(xmlPath, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#"))
        {
          isEncryptedKey = false;

          tempEncryptedKey.Q(rawData);
          encryptedKeyList.wl(tempEncryptedKey.Q());
          tempEncryptedKey.a();

          // An EncryptedKey inside an EncryptedData keeps its closing markup in the data capture
          // too.
          if (firstCDataFound)
            tempEncryptedData.Q(rawData);

          return;
        }
      }
      else if (type == 1)
      {
        bool encryptedData = W(xmlPath, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
        bool encryptedKey = W(xmlPath, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");

        if (encryptedData)
        {
          firstCDataFound = true;

          tempEncryptedData.Q(rawData);
        }

        if (encryptedKey)
        {
          isEncryptedKey = true;

          tempEncryptedKey.Q(rawData);

          if (firstCDataFound)
            tempEncryptedData.Q(rawData);
        }

        // The start items of both elements are already stored above, so returning here keeps them
        // from being appended again below.
        if (encryptedData || encryptedKey)
          return;
      }

      QUo top = x();

      string topLocalName = (top == null) ? "" : top.L();

      // Holds only for a type 0 item whose topLocalName passes the CipherValue test while data is
      // open and no key is open. That text is left out of the data capture, while a nested key's
      // CipherValue is still kept, because isEncryptedKey makes this false.
      bool isFirstCipherValue = (firstCDataFound && !isEncryptedKey && type == 0 &&
                                    W(topLocalName, "CipherValue", "http://www.w3.org/2001/04/xmlenc#"));

      if (firstCDataFound && !isFirstCipherValue)
        tempEncryptedData.Q(rawData);

      if (isEncryptedKey)
        tempEncryptedKey.Q(rawData);
    }
  }
}
