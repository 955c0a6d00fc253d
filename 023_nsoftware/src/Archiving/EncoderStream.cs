/*
 * Compresses data into an output stream with one of two encoders picked by the format code: 0
 * selects LzmaEncoder and anything else selects SnappyFrameWriter. The constructor already writes
 * the header or identifier, so the payload goes through WriteAsync afterwards, and FinishAsync
 * must follow the last write.
 */
namespace Archiving {
  using System;
  using Archiving;
  
  using System.Threading.Tasks;

sealed class EncoderStream {
  private int format;
  private LzmaEncoder lzmaEncoder = null;
  private SnappyFrameWriter snappyWriter = null;
  public EncoderStream(StreamWrapper output, IByteSink sink, long size, int format)
  {
    this.format = format;
    if (format == 0) {
      this.lzmaEncoder = new LzmaEncoder(output, sink, size);
      this.lzmaEncoder.WriteHeader();
    }
    else {
      this.snappyWriter = new SnappyFrameWriter(output, sink);
      this.snappyWriter.WriteIdentifier();
    }
  }
  
  public async Task WriteAsync(byte[] buffer, int offset, int count)
  {
    if (this.format == 0) {
      await this.lzmaEncoder.WriteAsync(buffer, offset, count);
    }
    else {
      await this.snappyWriter.WriteAsync(buffer, offset, count);
    }
  }
  
  public async Task FinishAsync()
  {
    if (this.format == 0) {
      this.lzmaEncoder.Finish();
    }
    else {
      await this.snappyWriter.FlushAsync();
    }
  }
}
} // end of namespace Archiving
