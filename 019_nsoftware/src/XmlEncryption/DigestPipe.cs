using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
namespace XmlEncryption{
/*
 * This class specifies a pipe that filters XML documents through a number of processors
 * in a sequential manner and computes a digest of the output of the last processor.
 */
internal sealed class DigestPipe :TransformPipe {
  /// <summary>
  /// The last stage's output goes into this digest instead of Output.
  /// </summary>
  private HmacProcessor digest;
  private long byteCount;
  private ByteBuffer3 algorithmName = new ByteBuffer3();
  private ByteBuffer3 lastOutput = new ByteBuffer3();

  public DigestPipe() {

    // No algorithm is selected here. SetAlgorithm must be called before data reaches the digest.
    digest = new HmacProcessor(null, new object());
    digest.I(false);
    byteCount = 0L;
  }

  #region Public Methods

  /// <summary>Sets the hash algorithm of the pipe.</summary>
  /// <remarks><para>Supported algorithms are SHA1, SHA256 and SHA512.</para></remarks>
  public void SetAlgorithm(string i) {
    algorithmName.v(i);
    // SHA1, SHA256 and SHA512 select digest codes 0, 2 and 4. Any other name throws error 602.
    if (algorithmName.f("SHA1"))
      digest.d(0);
    else if (algorithmName.f("SHA256"))
      digest.d(2);
    else if (algorithmName.f("SHA512"))
      digest.d(4);
    else {
      ByteBuffer3 ae = new ByteBuffer3();
      ae.v("The hash algorithm \'{0}\' is not supported.");
      ae.U("{0}", i);
      throw new ArchiveException(602, ae.xw());
    }
  }

  /// <summary>The number of bytes passed to the digest.</summary>
  public void SetByteCount(long i) {
    byteCount = i;
  }

  /// <summary>The number of bytes passed to the digest.</summary>
  public long GetByteCount() {
    return byteCount;
  }

  /// <summary>Passes data to a specified forward processor in the pipe.</summary>
  /// <remarks><para>This method feeds a data block to a specified forward processor in the pipe.</para></remarks>
  public override void FeedStage(int i, string z) {
    // Only the last stage's output is hashed. Earlier stages forward as in the base class.
    if (i == ProcessorCount() - 1) {
      RecordLastOutput(z);
      Byte[] ad = StringUtils.nc(z);
      // The count is the length of the encoded bytes, not characters, and it keeps growing across
      // documents until SetByteCount resets it.
      byteCount += ad.Length;
      digest.c(ad, false);
    }
    else
      base.FeedStage(i, z);
  }

  /// <summary>Passes data to a specified forward processor in the pipe.</summary>
  /// <remarks><para>This method feeds a data block to a specified forward processor in the pipe.</para></remarks>
  public override async Task FeedStageAsync(int i, string z) {
    if (i == ProcessorCount() - 1) {
      RecordLastOutput(z);
      Byte[] ad = StringUtils.nc(z);
      byteCount += ad.Length;
      await digest.S(ad, false);
    }
    else
      await base.FeedStageAsync(i, z);
  }

  /// <summary>Calls the EndDocument method of a specified forward processor in the pipe.</summary>
  /// <remarks><para>This method calls the end-document method of a specified forward processor in the pipe.</para></remarks>
  public override void FlushStage(int i) {
    if (i == ProcessorCount() - 1) {
      // An empty final block completes the hash.
      digest.c(new Byte[0], true);
      // Output is set to the encoded digest value, not appended to, so it holds only the digest.
      Output.v(StringUtils.nK(StringUtils.c(digest.d())));
    }
    else
      base.FlushStage(i);
  }

  /// <summary>Calls the EndDocument method of a specified forward processor in the pipe.</summary>
  /// <remarks><para>This method calls the end-document method of a specified forward processor in the pipe.</para></remarks>
  public override async Task FlushStageAsync(int i) {
    if (i == ProcessorCount() - 1) {
      await digest.S(new Byte[0], true);
      Output.v(StringUtils.nK(StringUtils.c(digest.d())));
    }
    else
      await base.FlushStageAsync(i);
  }

  #endregion

  #region Private Methods

  /// <summary>
  /// Unlike the base dump, this one also logs the algorithm, the recorded last-stage text and the
  /// digest value.
  /// </summary>
  protected internal override void DumpState() {
    if (k() == null)
     return;
    r(Be("The digest method of the pipe is {0}.", algorithmName.xw()));
    r(Bk("There are {0} XML processors.", Processors.Count));
    for (int z = 0;z < Processors.Count;z++) {
      NamespaceScopeWriter aa = (NamespaceScopeWriter)(Processors[z]);
      r(Bk("Input for processor {0}:", z));
      r(aa.GetPendingText());
      aa.SetPendingText("");
    }
    v("Output for the last processor:");
    v(lastOutput.xw());
    r("The digest value of the pipe:");
    r(Output.xw());
    // The recorded text is cleared, so each dump shows only the output since the previous one.
    lastOutput.xF();
  }

  private void RecordLastOutput(string i) {
    // Last-stage text is kept only when k() is set and its iF() equals 3.
    if (k() == null || !(k().iF() == 3))
      return;
    lastOutput.k(i);
  }
  #endregion
}
}
