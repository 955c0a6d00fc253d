/*
 * Streams the input XML through the filter-driven parser and replaces each element matched by an
 * EncryptionTarget XPath with an EncryptedData element whose cipher text comes from an
 * EncryptingWriter. Generate stores the caller's targets, key, certificate and output lists, joins
 * every target XPath into one filter set, and calls Run. The parser then calls ProcessElement for
 * each piece of XML. A matched start opens an EncryptedData, content inside a target goes to the
 * writer, and the EncryptedData closes once every path of the target has been seen closing. With a
 * recipient certificate, the symmetric key is RSA-encrypted into an EncryptedKey element that is
 * either embedded or queued in the caller's lists, and Finish fails if any target was never
 * completed.
 */
using System;
using System.Text;
using System.Windows.Forms;
namespace XmlEncryption {
internal sealed class EncryptedDataGenerator : DecryptionListenerBase
{

  /* General fields */
  #region  Fields




  private DecryptionListenerBase owner;





  /// <summary>
  /// EncryptionTarget objects. currentTarget indexes into this list, and -1 stands for no specific
  /// target, which is the case when the filter is the root path "/".
  /// </summary>
  private AttributeList targets;
  /// <summary>
  /// Caller's key. When it is empty and a recipient certificate is set, BeginEncryptedData
  /// generates a fresh random key for each EncryptedData.
  /// </summary>
  private ByteBuffer2 symmetricKey;

  private CertificateHandle recipientCert;

  /// <summary>
  /// Parallel with encryptedKeyXPaths and owned by the caller: the entry at index i is the
  /// EncryptedKey XML to insert at the XPath at index i.
  /// </summary>
  private StringList encryptedKeys;

  private StringList encryptedKeyXPaths;



  private int currentTarget;

  /// <summary>
  /// True from a matched start until the target's paths have all closed; only one target can be
  /// open at a time.
  /// </summary>
  private bool inTarget;
  /// <summary>
  /// Copy of the open target's element type. 0 encrypts the whole element including its tags; 1
  /// keeps the matched tags in plain text and encrypts what lies between them.
  /// </summary>
  private int currentType;

  /// <summary>
  /// One flag per target, set to 1 when that target's EncryptedData closes; Finish throws for any
  /// flag still 0.
  /// </summary>
  private StringList encryptedFlags = new StringList();




  /// <summary>
  /// Comma-joined paths of matched elements that have closed so far for the open target, compared
  /// against the target's XPath list by AllPathsMatched.
  /// </summary>
  private ByteBuffer matchedPaths = new ByteBuffer();

  private EncryptingWriter writer = new EncryptingWriter();




  private EncryptedDataBuilder2 builder = new EncryptedDataBuilder2();

  /// <summary>
  /// Collects every written piece only at log level 3, for LogEncryptedXml.
  /// </summary>
  private ByteBuffer trace = new ByteBuffer();

  /// <summary>
  /// OAEP settings. An empty hash name makes BeginEncryptedData fall back to SHA1, and empty params
  /// are left out.
  /// </summary>
  private ByteBuffer rsaHashAlgorithm = new ByteBuffer();
  private ByteBuffer mgfHashAlgorithm = new ByteBuffer();
  private ByteBuffer oaepParams = new ByteBuffer();
  #endregion  Fields

  public EncryptedDataGenerator() : base(null, new object()) {}

  /// <summary>
  /// All fields must be set before Run, because ProcessElement and BeginEncryptedData read them
  /// during the parse. The caller's keys and keyPaths lists are cleared here, so entries from an
  /// earlier run are dropped.
  /// </summary>
  public void Generate(DecryptionListenerBase listener, AttributeList targetList, ByteBuffer2 key, CertificateHandle cert, StringList keys, StringList keyPaths)  {







    LogStatus("Starting to generate EncryptedData content.");
    LogStatus(Format("Output file path: {0}.", GetOutputFile()));

    owner = listener;
    targets = targetList;
    symmetricKey = key;
    recipientCert = cert;
    encryptedKeyXPaths = keyPaths;
    encryptedKeys = keys;
    currentTarget = -1;
    inTarget = false;
    currentType = -1;
    int count = targets.Count;
    encryptedFlags.Clear();
    keyPaths.Clear();
    keys.Clear();

    encryptedFlags.Resize(count);


    matchedPaths.Clear();
    trace.Clear();


    for (int index = 0; index < encryptedFlags.GetCount(); index++)
      encryptedFlags.SetFlag(index, 0);


    // Each target's XPath may itself be comma-separated, so joining gives one flat filter list,
    // e.g. "/a" and "/b,/c" become "/a,/b,/c".
    ByteBuffer paths = new ByteBuffer();
    for (int index = 0;index < targets.Count;index++)
    {
      EncryptionTarget target = (EncryptionTarget)targets[index];
      if (paths.GetLength() > 0)
      {
        paths.Append(",");
      }
      paths.Append(target.GetXPath());
    }


    // With no targets the root path "/" is the filter. FindTargetIndex then finds nothing, so
    // currentTarget stays -1, and BeginEncryptedData and AllPathsMatched treat -1 as the no-target
    // case.
    if (targets.Count == 0)
      paths.Append("/");

    SetFilters(paths.GetText());
    SetMode(2);
    UpdateProgress(0, 0);
    Run();
    UpdateProgress(100, 0);
    LogStatus(@"EncryptedData content generated.");
    LogEncryptedXml();
  }

  private void LogEncryptedXml()
  {
    LogDetail("EncryptedData XML:");
    LogDetail(trace.GetText());
    trace.Clear();
  }


  /// <summary>
  /// Splits each target's XPath on commas and returns the index of the first target with a part
  /// equal to path under CompareText, or -1. A path listed in two targets always resolves to the
  /// earlier one.
  /// </summary>
  private int FindTargetIndex(string path)
  {
    for (int index=0;index < targets.Count;index++)
    {
      EncryptionTarget target = (EncryptionTarget)targets[index];
      StringList paths=new StringList();
      Split(target.GetXPath(), ",", paths);
      for (int part=0;part < paths.GetCount();part++)
      {
        if (CompareText(paths.ItemAt(part), path) == 0)
          return index;
      }
    }
    return -1;
  }

  protected internal override void ProcessElement(int kind, string content, string name, string uri, string prefix)  {
    // Adds the UTF-8 byte length of each piece to the processed count used for progress.
    AddProcessed(ByteArrayHelper.ToUtf8Bytes(content).Length, 0);

    NamespaceMapping frame = GetCurrentFrame();
    int targetIndex = -1;
    int elementType = 0;
    string path = null;
    // An element counts as matched only when a current frame exists and reports IsFound; its path
    // then comes from GetOutput.
    bool matched = ((frame != null) && (frame.IsFound()));
    if (matched)
    {
      // Get current element.
      path = GetOutput();

      // Get encrypted data index of current element.
      targetIndex = FindTargetIndex(path);
    }

    if (targetIndex != -1)
    {
      EncryptionTarget target=(EncryptionTarget)targets[targetIndex];
      elementType = target.GetElementType();
    }

    bool written=false;

    // Check if current XML element matched encrypted data XPath.
    if (kind == 1)
    {
      // A matched start opens a target only when none is open. Inside an open target, a matched
      // start belonging to another target throws 610, while another path of the same target is
      // accepted.
      if (matched)
      {
        if (!(inTarget))
        {
          inTarget = true;
          currentTarget = targetIndex;
          currentType = elementType;

          // For type 1 the start tag is written in plain text before the EncryptedData start tag,
          // so the EncryptedData ends up as the element's child.
          if (currentType == 1)
          {
            // Write start tag, do not encrypt this element.
            base.ProcessElement(kind, content, name, uri, prefix);
            written=true;
          }

          LogStatus(Format("Current XML element matches encrypted data, XML element: {0}.", path));


          // Generate a symmetric key for encryption.
          BeginEncryptedData();
        }
        else
        {
          if( currentTarget != targetIndex)
            {
              throw new EngineException(610, @"Invalid encrypted data.");
            }
        }
      }
    }

    // Type 0 encrypts everything from the matched start tag on, including the matched end tag.
    // Type 1 encrypts everything except the matched start and end tags, e.g. for <a><b/></a> with
    // /a as a type 1 target, only <b/> goes to the writer.
    bool encrypt=false;

    if (inTarget)
    {
      if (currentType == 0)
      {
        encrypt = true;
      }
      else if (currentType == 1)
      {
        encrypt = (!matched) || ((kind != 1) && (kind != 2));
      }

      if (encrypt)
        EncryptText(content);
    }

    // This runs after the encrypt step, so for type 0 the matched end tag is already in the cipher
    // text when the EncryptedData closes. For type 1 the end tag is written by base.ProcessElement
    // at the bottom, after the EncryptedData end tag.
    if (kind == 2)
    {
      if (matched)
      {
        if (matchedPaths.GetLength() > 0)
        {
          matchedPaths.Append(",");
        }
        matchedPaths.Append(path);
        // Closes only when all of the target's paths have closed, e.g. for XPath "/a/b,/a/c"
        // closing /a/b leaves one of two paths unmatched, and closing /a/c then completes it.
        if (AllPathsMatched())
        {
          matchedPaths.Clear();

          // With currentTarget at -1 there is no per-target flag to set.
          if (currentTarget != -1)
            encryptedFlags.SetFlag(currentTarget, 1);
          EndEncryptedData();
          LogStatus(Format("XML element \"{0}\" encrypted data generated.", path));
          currentTarget = -1;
          inTarget = false;
        }
      }
    }


    // Pieces that were neither sent to the writer nor already written pass through unchanged.
    if (!(encrypt) && !(written))
      base.ProcessElement(kind, content, name, uri, prefix);
  }

  /// <summary>
  /// Picks a bit size by algorithm name, converts it to bytes and fills key with that many random
  /// bytes, e.g. AES192 gives 192 / 8 = 24 bytes. Any unlisted name, AES256 included, gets 32
  /// bytes.
  /// </summary>
  private void GenerateSymmetricKey(string algorithm, ByteBuffer2 key)
  {
    int size = 0;
    if (PipeBase.NameEquals(algorithm, "3DES"))
    {
      size = 192;
    }
    else if (PipeBase.NameEquals(algorithm, "AES128"))
    {
      size = 128;
    }
    else if (PipeBase.NameEquals(algorithm, "DES"))
    {
      size = 64;
    }
    else if (PipeBase.NameEquals(algorithm, "AES192"))
    {
      size = 192;
    }
    else
    {
      size = 256;
    }
    size = size / 8;
    ByteBuffer random = new ByteBuffer();
    key.Clear();
    Base64Codec.AppendRandomBytes(random, size);
    key.SetBytes(random.GetBytes(), random.GetLength());

  }

  /// <summary>
  /// Writes the start of one EncryptedData and prepares the writer for it. It chooses the key,
  /// optionally wraps the key with RSA into an EncryptedKey element, fills the builder, writes its
  /// start tag, and only then initializes the writer so the cipher text follows the start tag.
  /// </summary>
  private void BeginEncryptedData()
  {
    EncryptionTarget target = null;

    if (currentTarget != -1)
    {
      target = (EncryptionTarget)targets[currentTarget];
    }
    string algorithm = owner.GetDefaultAlgorithm();
    ByteBuffer keyXml = new ByteBuffer();


    builder.Reset();
    if (currentTarget == -1)
    {
      builder.Id.SetText(@"");
    }
    else
    {
      builder.Id.SetText(target.GetNamespace());
      builder.MimeType.SetText(target.GetAlgorithm());
    }

    ByteBuffer2 key = null;
    ByteBuffer2 generatedKey = new ByteBuffer2();

    // A caller-supplied key always wins. A random key is made only when the key is empty and a
    // certificate exists; with neither, the else branch below throws 612.
    if (symmetricKey.GetLength() > 0)
    {
      key = symmetricKey;
    }
    else if (recipientCert != null)
    {
      LogStatus(@"SymmetricKey is empty, generating SymmetricKey using random bytes.");
      GenerateSymmetricKey(algorithm, generatedKey);
      key = generatedKey;
    }


    ByteBuffer startTag;

    if (recipientCert != null)
    {
      LogStatus("Starting to encrypt SymmetricKey using RecipientCert.");
      // owner.GetAllowFallback decides OAEP. When it is false the rsa-1_5 URI is written into the
      // EncryptedKey instead of rsa-oaep-mgf1p.
      LogStatus(Format("Algorithm: RSA. Using OAEP: {0}", (owner.GetAllowFallback() ? "True" : "False")));
      ByteBuffer cipherValue = new ByteBuffer();

      RsaProcessor rsa = new RsaProcessor(null, new object());
      rsa.RecipientCertificate(recipientCert);
      rsa.SetUseOaep(owner.GetAllowFallback());
      rsa.SetInputData(key.GetBytes());
      if (mgfHashAlgorithm.GetLength() > 0)
        rsa.Mgf1HashAlgorithm(mgfHashAlgorithm.GetText());
      else
        rsa.Mgf1HashAlgorithm(@"SHA1");

      if (rsaHashAlgorithm.GetLength() > 0)
        rsa.SetHashAlgorithm(GetHashAlgorithmId(rsaHashAlgorithm.GetText()));
      else
        rsa.SetHashAlgorithm(GetHashAlgorithmId(@"SHA1"));


      if (oaepParams.GetLength() > 0)
        rsa.OaepParameters(oaepParams.GetText());

      rsa.Encrypt();

      ByteBuffer2 encrypted = new ByteBuffer2();
      encrypted.SetBytes(rsa.OutputData());
      cipherValue.SetText(ByteArrayHelper.ToText(ByteArrayHelper.Base64Encode(encrypted.GetBytes(), false)));

      LogStatus(@"SymmetricKey encrypted.");
      LogDetail(Format("Cipher value: {0}", cipherValue.GetText()));

      EncryptedDataBuilder2 keyBuilder = new EncryptedDataBuilder2();
      keyBuilder.IsEncryptedKey = true;
      // With XmlEncryptionProcessor2 as owner, GetDigestAlgorithm returns the KeyName setting,
      // which becomes the KeyName inside the EncryptedKey.
      if (TextLength(owner.GetDigestAlgorithm()) > 0)
      {
        keyBuilder.KeyInfo.KeyName.SetText(owner.GetDigestAlgorithm());
      }

      if ((currentTarget != -1) && (TextLength(target.GetNamespace()) > 0))
      {
        keyBuilder.ReferenceUris.Add(target.GetNamespace());
      }

      keyBuilder.EncryptionAlgorithm.SetText((owner.GetAllowFallback() ? @"http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p" : @"http://www.w3.org/2001/04/xmlenc#rsa-1_5"));
      if (rsaHashAlgorithm.GetLength() > 0)
      {
        ByteBuffer digestUri = new ByteBuffer();
        AppendDigestUri(rsaHashAlgorithm.GetText(), digestUri);
        keyBuilder.DigestAlgorithm.SetText(digestUri.GetText());
      }
      if (mgfHashAlgorithm.GetLength() > 0)
      {
        ByteBuffer mgfUri = new ByteBuffer();
        PipeBase.AppendMgfUri(mgfHashAlgorithm.GetText(), mgfUri);
        keyBuilder.MgfAlgorithm.SetText(mgfUri.GetText());
      }
      // OAEP params are held as base64 text and are decoded to raw bytes before they go into the
      // EncryptedKey.
      if (oaepParams.GetLength() > 0)
      {
        ByteBuffer decoded = new ByteBuffer();
        Base64Codec.Decode(oaepParams.GetText(), decoded);
        keyBuilder.OaepParams.Clear();
        keyBuilder.OaepParams.SetBytes(decoded.GetBytes(), decoded.GetLength());
      }
      keyBuilder.CipherValue.SetText(cipherValue.GetText());
      keyBuilder.WriteElement(keyXml);

      LogStatus("EncryptedKey element generated.");
      LogDetail(Format("EncryptedKey element: {0}", keyXml.GetText()));


      // With XmlEncryptionProcessor2 as owner, GetKeyName returns the EncryptedKeyXPath setting.
      // When it is empty the EncryptedKey is embedded in this EncryptedData's KeyInfo; otherwise
      // it is queued with that XPath for EncryptedKeyInserter.
      if (TextLength(owner.GetKeyName()) == 0)
      {
        builder.KeyInfo.EncryptedKey.SetText(keyXml.GetText());
      }
      else
      {
        encryptedKeys.Add(keyXml.GetText());
        encryptedKeyXPaths.Add(owner.GetKeyName());
      }


    }
    else
    {
      if (symmetricKey.GetLength() == 0) throw new EngineException(612, @"SymmetricKey or RecipientCert must be set.");
      key = symmetricKey;
      if (TextLength(owner.GetDigestAlgorithm()) > 0)
      {
        builder.KeyInfo.KeyName.SetText(owner.GetDigestAlgorithm());
      }

    }
    // The algorithm and type URIs must be set before WriteStartTag, which writes them into the
    // start tag.
    WriteAlgorithm(algorithm, builder.EncryptionAlgorithm);
    WriteTypeUri(currentType, builder.TypeUri);

    builder.IsEncryptedKey = false;
    startTag = new ByteBuffer();
    builder.WriteStartTag(startTag);
    WriteOutput(0, startTag.GetText());
    writer.Initialize(this, key, algorithm);
  }

  private void EncryptText(string text)
  {
    writer.WriteText(text);
  }

  /// <summary>
  /// writer.IsAsCbc flushes the last cipher block and its base64 text, so it has to run before the
  /// end tag is written.
  /// </summary>
  private void EndEncryptedData()
  {
    ByteBuffer endTag=new ByteBuffer();
    writer.IsAesCbc();
    builder.WriteEndTag(endTag);
    WriteOutput(0, endTag.GetText());
  }

  /// <summary>
  /// Returns true at once for the "/" filter or when there is no target. Otherwise both lists must
  /// have the same count and every expected path must be found. Order does not matter, but a
  /// duplicate matched path leaves another expected path unflagged and gives false.
  /// </summary>
  private bool AllPathsMatched()
  {
    if (matchedPaths.TextEquals("/") || currentTarget == -1) return true;

    StringList matched=new StringList();
    StringList expected=new StringList();
    StringList flags=new StringList();

    EncryptionTarget target=(EncryptionTarget)targets[currentTarget];
    Split(matchedPaths.GetText(), ",", matched);
    Split(target.GetXPath(), ",", expected);
    if (expected.GetCount() != matched.GetCount()) return false;

    flags.Resize(expected.GetCount());
    for (int index = 0;index < flags.GetCount();index++) { flags.SetFlag(index, 0); }

    for (int index = 0;index < matched.GetCount();index++)
    {
      int position=expected.IndexOf(matched.ItemAt(index));
      if (position != -1)
      {
        flags.SetFlag(position, 1);
      }
    }

    for (int index=0;index < flags.GetCount();index++)
    {
      if (flags.GetFlag(index) == 0)
        return false;
    }

    return true;
  }

  // Check that all targets have been encrypted.
  // If not then throw an exception.
  protected internal override void Finish()  {
    for (int index=0;index < encryptedFlags.GetCount();index++)
    {
      if (encryptedFlags.GetFlag(index) == 0)
      {
        EncryptionTarget target=(EncryptionTarget)targets[index];
        throw new EngineException(610, Format("Failed to encrypt data: Cannot find XMLElement: \"{0}\".", target.GetXPath()));
      }
    }
    base.Finish();
  }

  /// <summary>
  /// The EncryptingWriter writes its base64 output through this method as well, because it is
  /// initialized with this object, so the trace holds both tags and cipher text.
  /// </summary>
  protected internal override void WriteOutput(int kind, string text)  {
    if ((GetProcessor() != null) && (GetProcessor().GetLogLevel() == 3))
    {
      trace.Append(text);
    }
    base.WriteOutput(kind, text);
  }

  /// <summary>
  /// This setter fills rsaHashAlgorithm and SetRsaHashAlgorithm fills mgfHashAlgorithm.
  /// XmlEncryptionProcessor2 passes its MGF1 text to SetRsaHashAlgorithm and its RSA text to this
  /// method, so each value ends up in the field of its own name; any change has to keep both sides
  /// in step.
  /// </summary>
  public void SetMgfHashAlgorithm(string value)
  {
    rsaHashAlgorithm.SetText(value);
  }

  public void SetRsaHashAlgorithm(string value)
  {
    mgfHashAlgorithm.SetText(value);
  }

  public void SetOaepParams(string value)
  {
    oaepParams.SetText(value);
  }

}
}
