using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
namespace XmlEncryption{
/*
 * This class specifies a pipe to filter XML documents through a number of processors
 * in a sequential manner.
 */
internal class TransformPipe :SignatureUtilities, IPipeline{
  /// <summary>
  /// Order matters: the list index of a processor is its level, and stage output is routed to the
  /// entry at level + 1.
  /// </summary>
  protected internal EntryList Processors = new EntryList();
  protected internal ByteBuffer3 Output = new ByteBuffer3();

  /// <summary>
  /// iO() runs in the constructor, before any processor is added.
  /// </summary>
  internal TransformPipe() {
    iO();
  }

  #region Public Methods

  public int ProcessorCount()
  {
    return Processors.Count;
  }

  /// <summary>Appends a namespace scope processor to the pipe.</summary>
  public void AddProcessor(string i, int z) {
    // A new processor is appended at the end, so it becomes the last stage and receives the
    // previous last stage's output.
    NamespaceScopeWriter aa = new NamespaceScopeWriter(null, new object());
    Processors.Add(aa);
    NamespaceScopeWriter ad = (NamespaceScopeWriter)(Processors[Processors.Count-1]);
    // With the pipe as listener, this processor's output comes back through FeedStage and
    // FlushStage with its own level.
    ad.SetListener(this);
    ((SignatureUtilities)ad).l(k());
    // Level is read after Add, so Count - 1 is this processor's index. Three adds give levels 0, 1
    // and 2.
    ad.SetLevel(Processors.Count-1);
    ad.SetBufferOutput(false);
    ad.SetMode(z);
    ad.SetOutputText(i);
    // File output is enabled only when the pipe itself has a k() value at the time the processor
    // is added.
    if (((SignatureUtilities)ad).k() != null)
      ad.SetXmlFileEnabled(true);
  }

  /// <summary>Appends a canonicalization transform to the pipe.</summary>
  public void AddReference(string i, string z, bool aa, bool ad, string ae) {
    AddReferenceDetailed(i, z, aa, ad, ae, false);
  }

  /// <summary>Appends a canonicalization transform to the pipe.</summary>
  /// <remarks><para>The transform method is one of C14N, C14N_COMMENTS, EXC_C14N, EXC_C14N_COMMENTS,
  /// C14N11 or C14N11_COMMENTS.</para></remarks>
  public void AddReferenceDetailed(string i, string z, bool aa, bool ad, string ae, bool af) {
    // Unlike AddProcessor, this writer receives the pipe in its constructor as well as through
    // SetListener.
    CanonicalXmlWriter ai = new CanonicalXmlWriter(this, new object());
    Processors.Add(ai);
    CanonicalXmlWriter aj = (CanonicalXmlWriter)(Processors[Processors.Count-1]);
    aj.SetListener(this);
    ((SignatureUtilities)aj).l(k());
    aj.SetLevel(Processors.Count-1);
    ((XmlStreamWriter)aj).SetBufferOutput(false);
    aj.SetPendingText(z);
    // An unsupported method name throws here, after the writer is already in Processors.
    aj.SetWriteState(ParseTransformMethod(i));
    aj.SetEmitComments(aa);
    aj.SetNormalizeNewlines(ad);
    aj.SetFallbackInputFile(ae);
    // This overrides the SetBufferOutput(false) call above, so the af argument decides buffering.
    aj.SetBufferOutput(af);
    if (((SignatureUtilities)aj).k() != null)
      aj.SetXmlFileEnabled(true);
  }

  /// <summary>Removes all processors and clears the output data.</summary>
  public override void Reset() {
    // Processors and output are cleared together, so stale output never follows a new chain.
    Processors.Clear();
    Output.xF();
  }

  /// <summary>Passes an XML document through the pipe.</summary>
  /// <remarks><para>This method feeds an XML document (contained in a string) to the first processor in the pipe.</para></remarks>
  public async Task ProcessAsync(string i, bool z) {
    // With no processors the input is dropped and Output stays unchanged.
    if (Processors.Count > 0) {
      // Processors[0] is cast to NamespaceScopeWriter, so every entry must be convertible to that
      // type.
      NamespaceScopeWriter aa = (NamespaceScopeWriter)(Processors[0]);
      await aa.WriteTextAsync(i, z);
    }
    // A true z also triggers the diagnostic dump once the document has been fed.
    if (z) {
      DumpState();
    }
  }

  /// <summary>Passes an XML document through the pipe.</summary>
  /// <remarks><para>This method feeds an XML document (contained in a string) to the first processor in the pipe.</para></remarks>
  public void FeedInput(string i, bool z) {
    if (Processors.Count > 0) {
      NamespaceScopeWriter ad = (NamespaceScopeWriter)(Processors[0]);
      ad.WriteText(i, z);
    }
    if (z) {
      DumpState();
    }
  }

  /// <summary>Clears the output and passes the given input file through the first processor in the pipe.</summary>
  public async Task RestartAsync(string i) {
    // Output is cleared before reprocessing, so earlier results are not appended to.
    Output.xF();
    if (Processors.Count > 0) {
      NamespaceScopeWriter aa = (NamespaceScopeWriter)(Processors[0]);
      aa.SetFallbackInputFile(i);
      await ((XmlStreamWriter)aa).FlushAsync();
    }
    DumpState();
  }

  /// <summary>Reads the output data from the pipe.</summary>
  /// <remarks><para>This method reads the output data from the pipe.</para></remarks>
  public virtual string GetOutput() {
    return Output.xw();
  }

  /// <summary>Passes data to a specified forward processor in the pipe.</summary>
  /// <remarks><para>This method feeds a data block to a specified forward processor in the pipe.</para></remarks>
  public virtual void FeedStage(int i, string z) {
    // Stage i forwards to stage i + 1. The last stage, or any higher index, appends its text to
    // Output.
    if (i < ProcessorCount() - 1) {
      NamespaceScopeWriter ad = (NamespaceScopeWriter)(Processors[i+1]);
      ad.WriteText(z, false);
    }
    else
      Output.k(z);
  }

  /// <summary>Passes data to a specified forward processor in the pipe.</summary>
  /// <remarks><para>This method feeds a data block to a specified forward processor in the pipe.</para></remarks>
  public virtual async Task FeedStageAsync(int i, string z) {
    if (i < ProcessorCount() - 1) {
      NamespaceScopeWriter aa = (NamespaceScopeWriter)(Processors[i+1]);
      await aa.WriteTextAsync(z, false);
    }
    else
      Output.k(z);
  }

  /// <summary>Calls the EndDocument method of a specified forward processor in the pipe.</summary>
  /// <remarks><para>This method calls the end-document method of a specified forward processor in the pipe.</para></remarks>
  public virtual void FlushStage(int i) {
    // The last stage has no successor, so its end-of-document signal is ignored.
    if (i < ProcessorCount() - 1) {
      NamespaceScopeWriter aa = (NamespaceScopeWriter)(Processors[i+1]);
      // Empty text with a true flag marks the end of the document for the next stage.
      aa.WriteText("", true);
    }
  }

  /// <summary>Calls the EndDocument method of a specified forward processor in the pipe.</summary>
  /// <remarks><para>This method calls the end-document method of a specified forward processor in the pipe.</para></remarks>
  public virtual async Task FlushStageAsync(int i) {
    if (i < ProcessorCount() - 1) {
      NamespaceScopeWriter aa = (NamespaceScopeWriter)(Processors[i+1]);
      await aa.WriteTextAsync("", true);
    }
  }

  #endregion

  #region Private Methods

  private int ParseTransformMethod(string i) {
    // Codes 0 to 5 map C14N, C14N_COMMENTS, EXC_C14N, EXC_C14N_COMMENTS, C14N11 and
    // C14N11_COMMENTS. Any other name throws error 602.
    int z = -1;
    ByteBuffer3 aa = new ByteBuffer3();
    aa.v(i);
    if (aa.f("EXC_C14N"))
      z = 2;
    else if (aa.f("EXC_C14N_COMMENTS"))
      z = 3;
    else if (aa.f("C14N"))
      z = 0;
    else if (aa.f("C14N_COMMENTS"))
      z = 1;
    else if (aa.f("C14N11"))
      z = 4;
    else if (aa.f("C14N11_COMMENTS"))
      z = 5;
    else {
      ByteBuffer3 an = new ByteBuffer3();
      an.v("The transform method \'{0}\' is not supported.");
      an.U("{0}", i);
      throw new ArchiveException(602, an.xw());
    }
    return z;
  }

  protected internal virtual void DumpState() {
    // Nothing is logged unless k() is set.
    if (k() == null)
      return;
    r(Bk("The pipe contains {0} XML processors.", Processors.Count));
    for (int z = 0;z < Processors.Count;z++) {
      NamespaceScopeWriter aa = (NamespaceScopeWriter)(Processors[z]);
      r(Bk("Input for processor {0}:", z));
      r(aa.GetPendingText());
      // Pending text is cleared after logging, so the next dump shows only input received since
      // this one.
      aa.SetPendingText("");
    }
    r("Output for the last processor:");
    r(Output.xw());
  }
  #endregion
}
}
