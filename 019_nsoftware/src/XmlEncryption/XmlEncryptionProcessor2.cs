/*
 * Top-level XML encryption and decryption component holding the settings both directions need.
 * Encrypt reads the input, runs EncryptedDataGenerator to replace target elements, then
 * EncryptedKeyInserter to place queued EncryptedKey elements. Decryption finds and parses
 * EncryptedData and EncryptedKey elements, then hands them to EncryptedDataDecryptor2. Status,
 * progress and error events are forwarded to the owner when it implements IStatusEvents, and
 * ResolveKeyInfo maps named settings onto the fields.
 */
using System.Text;
using System.Windows.Forms;
namespace XmlEncryption {
internal sealed class XmlEncryptionProcessor2 : DecryptionListenerBase, IStatusEvents, IEncryptedDataEvents
{

  #region  Fields

  /// <summary>
  /// Raw XML of each EncryptedData and EncryptedKey found during decryption, parsed into
  /// encryptedDataItems and encryptedKeyItems.
  /// </summary>
  private StringList encryptedDataElements = new StringList();

  private StringList encryptedKeyElements = new StringList();

  private ByteBuffer2 symmetricKey = new ByteBuffer2();

  /// <summary>
  /// Stores the value given to SetDigestAlgorithm, which ResolveKeyInfo also uses for the "KeyName"
  /// setting.
  /// </summary>
  private ByteBuffer keyName = new ByteBuffer();

  /// <summary>
  /// EncryptedKeyXPath setting, returned by GetKeyName. When it is non-empty, EncryptedKeys are
  /// queued for insertion instead of being embedded.
  /// </summary>
  private ByteBuffer encryptedKeyXPath = new ByteBuffer();

  /// <summary>
  /// Filled by EncryptedDataGenerator and read by EncryptedKeyInserter during Encrypt.
  /// </summary>
  private StringList keyXPaths = new StringList();

  private StringList encryptedKeys = new StringList();

  private ByteBuffer xmlText = new ByteBuffer();

  private ByteBuffer algorithmName = new ByteBuffer();

  private ByteBuffer rsaHashAlgorithm = new ByteBuffer();

  private ByteBuffer mgfHashAlgorithm = new ByteBuffer();

  private ByteBuffer oaepParams = new ByteBuffer();

  private AttributeList spareList = new AttributeList();

  private AttributeList targets = new AttributeList();

  private AttributeList encryptedDataItems = new AttributeList();

  private AttributeList encryptedKeyItems = new AttributeList();


  private IStatusEvents events = null;



  private CertificateHandle decryptionCert;

  private CertificateHandle recipientCert;




  /// <summary>
  /// Returned by GetAllowFallback. The generator uses it to choose RSA-OAEP over RSA 1.5 when
  /// wrapping the key.
  /// </summary>
  private bool allowFallback;

  private bool started;
  #endregion  Fields




  /// <summary>
  /// Events reach the owner only when it implements IStatusEvents. An EngineException thrown by
  /// Reset here is ignored.
  /// </summary>
  public XmlEncryptionProcessor2(object owner, object state) : base(owner, state)
  {
    if (owner is IStatusEvents) {
      events = (IStatusEvents) owner;
    }
    try
    {
      started = false;
      Reset();
    }
    catch (EngineException qEx){}
  }
  public override void FireError(int code, string description)  {
    if (events != null)
      events.FireError(code, description);
  }

  public override void FireEncryptedDataInfo(string text, int value, string detail)  {
    if (events != null)
      events.FireEncryptedDataInfo(text, value, detail);
  }

  public override void FireStatus(string message)  {
    if (events != null)
      events.FireStatus(message);
  }

  public override void FireProgress(long count, int percent, int stage, bool[] flags)  {
    if (events != null)
       events.FireProgress(count, percent, stage, flags);
  }

  #region  Properties



  public CertificateHandle GetRecipientCertificate()
  {
    return recipientCert;
  }



  public void SetRecipientCertificate(CertificateHandle value)
  {
    recipientCert = value;
  }



  public CertificateHandle GetDecryptionCertificate()
  {
    return decryptionCert;
  }



  public void SetDecryptionCertificate(CertificateHandle value)
  {
    decryptionCert = value;
  }



  /// <summary>
  /// Returns the stored symmetric key bytes.
  /// </summary>
  public byte[] RenderPath()
  {
    return symmetricKey.GetBytes();
  }



  public AttributeList GetTargetElements()
  {
    return targets;
  }

  public void SetSymmetricKey(byte[] value)
  {
    symmetricKey.SetBytes(value);
  }

  public override string GetDefaultAlgorithm()
  {
    return algorithmName.GetText();
  }

  public override void SetAlgorithmName(string value)
  {
    algorithmName.SetText(value);
  }

  public override void SetAllowFallback(bool value)
  {
    allowFallback=value;
  }

  public override bool GetAllowFallback()
  {
    return allowFallback;
  }

  public override void SetDigestAlgorithm(string value)
  {
    keyName.SetText(value);
  }

  public override string GetDigestAlgorithm()
  {
    return keyName.GetText();
  }

  public override void SetKeyName(string value)
  {
    encryptedKeyXPath.SetText(value);
  }

  public override string GetKeyName()
  {
    return encryptedKeyXPath.GetText();
  }

  public void SetRsaHashAlgorithm(string value)
  {
    rsaHashAlgorithm.SetText(value);
  }

  public string GetRsaHashAlgorithm()
  {
    return rsaHashAlgorithm.GetText();
  }

  public string GetMgfHashAlgorithm()
  {
    return mgfHashAlgorithm.GetText();
  }

  public void SetMgfHashAlgorithm(string value)
  {
    mgfHashAlgorithm.SetText(value);
  }

  /// <summary>
  /// Returns the OAEP params text, which ResolveKeyInfo serves for the "OAEPParams" query.
  /// </summary>
  public string GetCurrentFrame()
  {
    return oaepParams.GetText();
  }

  public void SetOaepParams(string value)
  {
    oaepParams.SetText(value);
  }

  #endregion  Properties

  // Perform the main encrypt operation.
  public void Encrypt()
  {
    ((PipeBase)this).LogMessage("Starting to encrypt XML.");
    this.GetFrameCount();
    try
    {
      // The order matters: EncryptedKeys must be queued by the generator before the inserter runs.
      ReadInput(xmlText);
      SetProgress(0, 100, 0, 0);
      GenerateEncryptedData();
      InsertEncryptedKeys();
      SetProgress(0, 100, 100, 0);
    }
    finally
    {
      ((PipeBase)this).LogMessage("Finished encrypting XML.");
      // Runs even when a step throws, so the output text is set from xmlText and xmlText is then
      // cleared.
      SetOutputText(xmlText.GetText());
      xmlText.Clear();
    }
  }

  // Perform the main decrypt operation.
  public void GetOutput()
  {
    ((PipeBase)this).LogMessage("Starting to decrypt XML.");
    this.GetFrameCount();
    try
    {
      // Input is read only from an input source or a progress event; otherwise the source text
      // already set is used.
      if (inputSource != null || base.ReadFromProgressEvent) {
      ByteBuffer input = new ByteBuffer();
      ReadInput(input);
      SetSourceText(input.GetText());
      }
      SetProgress(0, 100, 0, 0);
      ParseEncryptedData();
      DecryptElements();
      SetProgress(0, 100, 100, 0);
    }
    finally
    {
      ((PipeBase)this).LogMessage("Finished decrypting XML.");
      SetOutputText(base.GetOutputText());
      // The source text is cleared in every case after decryption.
      SetSourceText("");
    }
  }

  // This function re-sets the component.
  public override void Reset()
  {
    // Missing containers are created, then settings go back to their defaults. recipientCert is
    // left untouched, while decryptionCert is cleared.
    base.Reset();
    if (encryptedKeyElements == null) encryptedKeyElements = new StringList();

    if (encryptedDataElements == null) encryptedDataElements = new StringList();
    if (spareList == null) spareList = new AttributeList();
    if (targets == null) targets = new AttributeList();
    if (encryptedDataItems == null) encryptedDataItems = new AttributeList();
    if (encryptedKeyItems == null) encryptedKeyItems = new AttributeList();

    if (symmetricKey == null) symmetricKey = new ByteBuffer2();
    if (keyName == null) keyName = new ByteBuffer();

    if (keyXPaths == null) keyXPaths = new StringList();

    if (encryptedKeys == null) encryptedKeys = new StringList();

    if (encryptedKeyXPath == null) encryptedKeyXPath = new ByteBuffer();
    if (xmlText == null) xmlText = new ByteBuffer();
    if (algorithmName == null) algorithmName = new ByteBuffer();
    if (rsaHashAlgorithm == null) rsaHashAlgorithm = new ByteBuffer();
    if (mgfHashAlgorithm == null) mgfHashAlgorithm = new ByteBuffer();
    if (oaepParams == null) oaepParams = new ByteBuffer();
    decryptionCert = null;
    allowFallback = false;

    // The default algorithm is 3DES when CipherEngine2 allows it, otherwise AES256.
    algorithmName.SetText((CipherEngine2.TripleDesAllowed() ? @"3DES" : @"AES256"));

    encryptedKeyElements.Clear();
    encryptedDataElements.Clear();
    keyXPaths.Clear();
    encryptedKeys.Clear();
    rsaHashAlgorithm.SetText(@"SHA1");
    mgfHashAlgorithm.SetText(@"SHA1");
    oaepParams.Clear();

    spareList.Clear();
    targets.Clear();
    encryptedDataItems.Clear();
    encryptedKeyItems.Clear();
    symmetricKey.Clear();
    keyName.Clear();
    encryptedKeyXPath.Clear();
    xmlText.Clear();
    SetMode(2);
  }

  #region  Decryption processing



  // Parse the "EncryptedData" elements.
  private void ParseEncryptedData()
  {
    EncryptedElementFinder2 finder = new EncryptedElementFinder2();
    SetStageStart(5);
    SetStageEnd(20);
    finder.SetProcessor(GetProcessor());
    finder.SetOwner(this);
    finder.FindEncryptedElements(encryptedDataElements, encryptedKeyElements);

    // Decryption requires at least one EncryptedData element and throws 609 otherwise.
    if (encryptedDataElements.GetCount() == 0) throw new EngineException(609, @"Required element ""<EncryptedData>"" is missing.");



    encryptedDataItems.Clear();
    encryptedKeyItems.Clear();

    SetStageStart(25);
    SetStageEnd(40);

    for (int index=0;index < encryptedDataElements.GetCount();index++)
    {
      EncryptedDataBuilder2 item=new EncryptedDataBuilder2();
      encryptedDataItems.Add(item);
      EncryptedDataBuilder2 current=((EncryptedDataBuilder2)encryptedDataItems[encryptedDataItems.Count - 1]);

      // Spreads progress over 15 steps, e.g. with 3 elements index 1 reports 5 then 10. The
      // integer division floors each value.
      int start=15 * index / encryptedDataElements.GetCount();
      int end=15 * (index + 1) / encryptedDataElements.GetCount();
      UpdateProgress(start, 0);
      current.ParseElement(encryptedDataElements.ItemAt(index), false);
      UpdateProgress(end, 0);
    }

    SetStageStart(45);
    SetStageEnd(55);

    for (int index=0;index < encryptedKeyElements.GetCount();index++)
    {
      EncryptedDataBuilder2 item=new EncryptedDataBuilder2();
      encryptedKeyItems.Add(item);
      EncryptedDataBuilder2 current=((EncryptedDataBuilder2)encryptedKeyItems[encryptedKeyItems.Count - 1]);

      int start=10 * index / encryptedKeyElements.GetCount();
      int end=10 * (index + 1) / encryptedKeyElements.GetCount();
      UpdateProgress(start, 0);
      current.ParseElement(encryptedKeyElements.ItemAt(index), true);
      UpdateProgress(end, 0);
    }
  }

  #endregion  Decryption processing





  #region  Encryption Processing

  // Main encryption function.
  private void GenerateEncryptedData()  {
    EncryptedDataGenerator generator = new EncryptedDataGenerator();
    SetProgressStart(5);
    SetProgressEnd(70);

    generator.SetProcessor(GetProcessor());
    generator.SetOwner(this);
    generator.SetInputXml(xmlText.GetText());
    // The crossing of the names here matches the crossed setters in EncryptedDataGenerator, so
    // each hash reaches the field of its own name there.
    generator.SetRsaHashAlgorithm(mgfHashAlgorithm.GetText());
    generator.SetMgfHashAlgorithm(rsaHashAlgorithm.GetText());
    generator.SetOaepParams(oaepParams.GetText());

    generator.Generate(this, targets, symmetricKey, recipientCert, encryptedKeys, keyXPaths);
  }



  private void InsertEncryptedKeys() {

    EncryptedKeyInserter inserter= new EncryptedKeyInserter();
    SetProgressStart(75);
    SetProgressEnd(95);


    SetDebugOutput(true);

    inserter.SetProcessor(GetProcessor());
    inserter.SetInputText(xmlText.GetText());
    inserter.Insert(this, encryptedKeys, keyXPaths);


  }



  private void DecryptElements()
  {
    EncryptedDataDecryptor2 decryptor = new EncryptedDataDecryptor2();
    SetStageStart(60);
    SetStageEnd(95);

    SetDebugOutput(true);

    decryptor.SetProcessor(GetProcessor());
    decryptor.SetOwner(this);
    decryptor.Decrypt(this, encryptedDataItems, encryptedKeyItems, symmetricKey, decryptionCert);
  }
  #endregion Encryption Processing





  /// <summary>
  /// For each known setting name, a query returns the current value and an assignment stores it and
  /// returns "". Unknown names go to the base class.
  /// </summary>
  protected internal override string ResolveKeyInfo(ConfigReader setting)
  {
    if (setting.IsName("KeyName"))
    {
      if (setting.IsQuery())
      {
        return GetDigestAlgorithm();
      }

      SetDigestAlgorithm(setting.GetRawValue());
    }
    else if (setting.IsName("EncryptedKeyXPath"))
    {
      if (setting.IsQuery())
      {
        return encryptedKeyXPath.GetText();
      }

      encryptedKeyXPath.SetText(setting.GetRawValue());
    }
    else if (setting.IsName("RSAHashAlgorithm") || setting.IsName("OAEPRSAHashAlgorithm"))
    {
      if (setting.IsQuery())
      {
        return GetRsaHashAlgorithm() ?? @"";
      }

      SetRsaHashAlgorithm(setting.GetValue());
    }

    else if (setting.IsName("MGF1HashAlgorithm") || setting.IsName("OAEPMGF1HashAlgorithm"))
    {
      if (setting.IsQuery())
      {
        return GetMgfHashAlgorithm() ?? @"";
      }

      SetMgfHashAlgorithm(setting.GetValue());
    }

    else if (setting.IsName("OAEPParams"))
    {
      if (setting.IsQuery())
      {
        return GetCurrentFrame() ?? @"";
      }

      SetOaepParams(setting.GetValue());
    }
    else if (setting.IsName("UseFIPSCompliantAPI"))
    {
      if (setting.IsQuery()) return base.ResolveKeyInfo(setting);
      // An unchanged FIPS flag returns at once, without calling the base class.
      if (CharsetProvider.UseFipsApi == setting.GetBoolValue())
      {
        return "";
      }

      base.ResolveKeyInfo(setting);
      if (CharsetProvider.UseFipsApi)
      {
        // After FIPS is switched on, a 3DES default that is no longer allowed becomes AES256, so
        // encryption does not throw later.
        if (algorithmName.TextEquals("3DES") && !CipherEngine2.TripleDesAllowed())
        {
          algorithmName.SetText(@"AES256");
        }
      }
    }
    else
    {
      return base.ResolveKeyInfo(setting);
    }
    return "";
  }

}
}
