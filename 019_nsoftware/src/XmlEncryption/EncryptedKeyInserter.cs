/*
 * Second pass over the encrypted XML that writes each queued EncryptedKey element into the output
 * at its configured XPath. Insert joins the XPaths into one filter set and runs the parser.
 * ProcessElement forwards every piece unchanged and, right after a matched element closes, writes
 * the key XML stored at that path's index. All output goes to the owner's WriteOutput, and Finish
 * also finishes the owner.
 */
using System;
using System.Windows.Forms;
namespace XmlEncryption {
internal sealed class EncryptedKeyInserter : XmlProcessor
{

  /* General fields */
  #region  Fields



  private DecryptionListenerBase owner;

  private StringList keyContents;
  private StringList keyXPaths;

  #endregion  Fields



  private ByteBuffer trace=new ByteBuffer();

  public EncryptedKeyInserter() : base(null, new object()) {}

  public void Insert(DecryptionListenerBase listener, StringList contents, StringList xPaths)
  {
    owner = listener;
    keyContents = contents;
    keyXPaths = xPaths;
    ByteBuffer paths=new ByteBuffer();

    for (int index=0; index < keyXPaths.GetCount(); index++)
    {
      if (paths.GetLength() > 0)
      {
        paths.Append(",");
      }

      paths.Append(keyXPaths.ItemAt(index));
    }
    SetFilters(paths.GetText());
    SetMode(2);
    trace.Clear();
    LogStatus(Format("Starting to insert EncryptedKeys. XPaths: {0}.", paths.GetText()));
    UpdateProgress(0, 0);
    Run();
    UpdateProgress(100, 0);
    LogStatus(@"EncryptedData generated.");
    LogResult();
  }

  private void LogResult()
  {
    LogDetail(@"Encrypted XML with encrypted keys:");
    LogDetail(trace.GetText());
    trace.Clear();
  }

  protected internal override void ProcessElement(int kind, string content, string name, string uri, string prefix)  {
    AddProcessed(ByteArrayHelper.ToUtf8Bytes(content).Length, 0);
    base.ProcessElement(kind, content, name, uri, prefix);
    // When "/" is among the paths it alone decides placement: its key is written after an element
    // closes while GetFrameCount() is 1, and the other paths are not used.
    if (keyXPaths.IndexOf("/") != -1)
    {
      if (kind == 2 && GetFrameCount() == 1)
      {
        string keyXml=keyContents.ItemAt(keyXPaths.IndexOf("/"));
        LogStatus(Format("Inserting EncryptedKey at XPath \"/\", content: {0}.", keyXml));
        WriteOutput(0, keyXml);
      }
    }
    else
    {
      if (kind == 2)
      {
        NamespaceMapping frame= GetCurrentFrame();
        if (frame.IsFound())
        {
          // IndexOf returns the first equal path, so when a path is listed twice, the key stored
          // first is inserted.
          string keyXml=keyContents.ItemAt(keyXPaths.IndexOf(GetOutput()));
          LogStatus(FormatMessage("Inserting EncryptedKey at XPath \"{0}\", content: {1}.", GetOutput(), keyXml));
          WriteOutput(0, keyXml);
        }
      }
    }
  }
  /// <summary>
  /// The owner is finished only after this pass, since this pass writes its output through the
  /// owner.
  /// </summary>
  protected internal override void Finish()  {
    base.Finish();
    owner.Finish();
  }
  protected internal override void WriteOutput(int kind, string text)  {

    // write output
    if ((GetProcessor() != null) && (GetProcessor().GetLogLevel() == 3))
    {
      trace.Append(text);
    }
    owner.WriteOutput(kind, text);
  }
}
}
