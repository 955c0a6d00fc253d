/*
 * Decompresses an archive stream by picking one of two decoders over the same source and
 * forwarding every read to it: format 0 uses LzmaDecoder, any other value uses SnappyFrameReader.
 * InitializeAsync must run before the first read, because it consumes the header or identifier
 * that the chosen decoder expects first. Flushing reaches the source only after
 * SetFlushEnabled(true).
 */
namespace Archiving {
  using System;
  using Archiving;
  
  using System.IO;
  using System.Threading;
  using System.Threading.Tasks;

sealed class DecoderStream : StreamWrapper{
  private StreamWrapper source = null;
  private int format;
  private LzmaDecoder lzmaDecoder = null;
  private SnappyFrameReader snappyReader = null;
  private bool flushEnabled;
  public DecoderStream(StreamWrapper source, int format)
  {
    this.source = source;
    this.format = format;
    if (format == 0) {
      this.lzmaDecoder = new LzmaDecoder(source);
    }
    else {
      this.snappyReader = new SnappyFrameReader(source);
    }
    this.flushEnabled = false;
  }
  
  /// <summary>
  /// With format 0 this ends in LzmaDecoder.ReadByte, which always throws ArchiveException, so byte
  /// reads work only for the other format.
  /// </summary>
  public override int ReadByte()
    {
    if (this.format == 0) {
      return this.lzmaDecoder.ReadByte();
    }
    return this.snappyReader.ReadByte();
  }
  
  public override int Read(byte[] buffer, int offset, int count)
    {
    if (this.format == 0) {
      return this.lzmaDecoder.Read(buffer, offset, count);
    }
    return this.snappyReader.Read(buffer, offset, count);
  }
  
  public async override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
    if (this.format == 0) {
      return await this.lzmaDecoder.ReadAsync(buffer, offset, count, cancellationToken);
    }
    return await this.snappyReader.ReadAsync(buffer, offset, count, cancellationToken);
  }
  
  public async Task InitializeAsync()
    {
    if (this.format == 0) {
      this.lzmaDecoder.ReadHeader();
    }
    else {
      await this.snappyReader.VerifyIdentifierAsync();
    }
  }
  
  /// <summary>
  /// For format 0 the value comes from the header, so it stays 0 until InitializeAsync has run. For
  /// other formats it is only the count that the source reports as still available, not a decoded
  /// size.
  /// </summary>
  public long GetUncompressedSize()
    {
    if (this.format == 0) {
      return this.lzmaDecoder.GetUncompressedSize();
    }
    return this.source.Available();
  }
  
  /// <summary>
  /// Keeps the flag for this wrapper's own Flush and also passes it to the decoder in use, so both
  /// levels agree.
  /// </summary>
  public void SetFlushEnabled(bool enabled)
    {
    this.flushEnabled = enabled;
    if (this.format == 0) {
      this.lzmaDecoder.SetFlushEnabled(enabled);
    }
    else {
      this.snappyReader.SetFlushUnderlying(enabled);
    }
  }
  
  public override void Flush()
    {
    if (flushEnabled) {
      try {
        this.source.Flush();
      }
      catch (IOException e) {
        throw new ArchiveException(e);
      }
    }
  }
}
} // end of namespace Archiving
