/*
 * Collects the markup of xmlenc EncryptedData and EncryptedKey elements from the node events
 * passed to HandleElement, and gives the collected texts to callers through
 * FindEncryptedElementsAsync. Two boolean flags record whether the current node lies inside each
 * element kind, and two buffers gather its raw text until the element closes, when the buffer's
 * text joins the matching list. FindEncryptedElementsAsync resets all of this state, awaits
 * FlushAsync on itself, then copies both lists into the caller's lists and logs each entry.
 */
using System;
namespace XmlEncryption {
  internal sealed class EncryptedElementFinder : NamespaceScopeWriter {
    /// <summary>
    /// These are plain booleans, not depth counters, so the first matching closing node clears the
    /// flag even when same-named elements are nested.
    /// </summary>
    private bool inEncryptedData;
    
    private bool inEncryptedKey;
    
    private StringList encryptedDataList = new StringList();
    
    private StringList encryptedKeyList = new StringList();
    
    private ByteBuffer3 encryptedDataText = new ByteBuffer3();
    
    private ByteBuffer3 encryptedKeyText = new ByteBuffer3();
    
    public EncryptedElementFinder(): base(null, new Object()) {
    }
    
    /// <summary>
    /// Entries are copied in the order they were collected, so each data entry keeps the index it
    /// was logged with.
    /// </summary>
    public async System.Threading.Tasks.Task FindEncryptedElementsAsync(StringList dataList, StringList keyList) {
      r("Finding all <EncryptedData> and <EncryptedKey> elements.");
      encryptedDataText.xF();
      encryptedKeyText.xF();
      encryptedDataList.U();
      encryptedKeyList.U();
      inEncryptedData = false;
      inEncryptedKey = false;
      dataList.U();
      keyList.U();
      Bs(0, 0);
      await((XmlStreamWriter) this).FlushAsync();
      Bs(100, 0);
      r(Bk("Found {0} <EncryptedData> elements.", (encryptedDataList.X())));
      int dataIndex = 0;
      for (; (dataIndex < encryptedDataList.X()); dataIndex++) {
        dataList.e(encryptedDataList.p(dataIndex));
        r(Bk("Encrypted Data {0}:", dataIndex));
        r(encryptedDataList.p(dataIndex));
      }
      r(Bk("Found {0} <EncryptedKey> elements.", (encryptedKeyList.X())));
      int keyIndex = 0;
      for (; (keyIndex < encryptedKeyList.X()); keyIndex++) {
        keyList.e(encryptedKeyList.p(keyIndex));
        r(Bk("Encrypted Key {0}:", keyIndex));
        r(encryptedKeyList.p(keyIndex));
      }
      r("Finished finding all <EncryptedData> and <EncryptedKey> elements.");
    }
    
    protected internal override void HandleElement(int nodeType, string rawText, string nsUri, string qualifiedName, string localName) {
      BL(StringUtils.nc(rawText).Length, 0);
      // nodeType 2 clears a flag and 1 sets it; nodes of either type that are neither element kind
      // fall through to the shared handling below.
      if ((nodeType == 2)) {
        if (CheckNamespaceAttribute(qualifiedName, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#")) {
          inEncryptedData = false;
          encryptedDataText.k(rawText);
          encryptedDataList.e(encryptedDataText.xw());
          encryptedDataText.xF();
          return;
        }
        else if (CheckNamespaceAttribute(qualifiedName, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#")) {
          inEncryptedKey = false;
          encryptedKeyText.k(rawText);
          encryptedKeyList.e(encryptedKeyText.xw());
          encryptedKeyText.xF();
          // An EncryptedKey nested in EncryptedData is kept as its own entry and also stays inside
          // the enclosing data text.
          if (inEncryptedData) {
            encryptedDataText.k(rawText);
          }
          return;
        }
      }
      else if ((nodeType == 1)) {
        bool isDataElement = CheckNamespaceAttribute(qualifiedName, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
        bool isKeyElement = CheckNamespaceAttribute(qualifiedName, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
        if (isDataElement) {
          inEncryptedData = true;
          encryptedDataText.k(rawText);
        }
        if (isKeyElement) {
          inEncryptedKey = true;
          encryptedKeyText.k(rawText);
          if (inEncryptedData) {
            encryptedDataText.k(rawText);
          }
        }
        if ((isDataElement || isKeyElement)) {
          return;
        }
      }
      NamespaceScope current = GetCurrentElement();
      string currentName = ((current == null) ? "" : current.GetCurrentName());
      // Text directly under CipherValue is left out of the data text only outside an EncryptedKey;
      // a key's CipherValue inside EncryptedData stays in both texts because inEncryptedKey makes
      // this false.
      bool isCipherValueText = ((((inEncryptedData && !inEncryptedKey) 
                  && (nodeType == 0)) 
                  && CheckNamespaceAttribute(currentName, "CipherValue", "http://www.w3.org/2001/04/xmlenc#")));
      if ((inEncryptedData && !isCipherValueText)) {
        encryptedDataText.k(rawText);
      }
      if (inEncryptedKey) {
        encryptedKeyText.k(rawText);
      }
    }
  }
}
