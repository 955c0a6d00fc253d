/*
 * Wraps an output stream so that each write, after the base write, updates both a CRC32 and an
 * Adler-32 sum over the same bytes. WriteHeader and WriteTrailer emit a fixed two-byte header and
 * the Adler-32 sum directly to outputStream.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace zalveZo {

  /// Adds checksum updating to the Write functions.
  internal sealed class CWriteOutputStream : COutputStreamZlib
  {
    private CRC32 crc32 = new CRC32();
    /// <summary>
    /// Adler-32 starts with A at 1 and B at 0, each kept modulo 65521.
    /// </summary>
    private uint adlerA = 1, adlerB = 0;

    private void UpdateAdler(byte[] data, int offset, int count)
    {
      for (int i = offset; i < offset + count; i++)
      {
        // After one byte of value 1 from the start, A is 2 and B is 2.
        adlerA = (adlerA + data[i]) % 65521;
        adlerB = (adlerB + adlerA) % 65521;
      }
    }
    
    public CWriteOutputStream(COutputStream inputStream) : base(inputStream)
    {
    }

    public override void Write(byte[] data, int offset, int count)
    {
      base.Write(data, offset, count);
      crc32.Update(data, offset, count);
      UpdateAdler(data, offset, count);
    }

    public override async Task WriteAsync(byte[] data, int offset, int count, CancellationToken cancellationToken)
    {
      await base.WriteAsync(data, offset, count, cancellationToken);
      crc32.Update(data, offset, count);
      UpdateAdler(data, offset, count);
    }
    
    protected internal override void WriteHeader()
    {
      // Goes straight to ProcessBytes, bypassing Write, so neither checksum includes it.
      outputStream.ProcessBytes(zlibHeader, 0, 2); // Zlib header
    }

    protected internal override void WriteTrailer()
    {
      // Big-endian (B << 16) | A; both sums stay below 65521, so 16 bits each hold them.
      var adlerBytes = new byte[]{(byte)(adlerB >> 8), (byte)adlerB, (byte)(adlerA >> 8), (byte)adlerA};
      
      outputStream.ProcessBytes(adlerBytes, 0, adlerBytes.Length);
    }
    
    static byte[] zlibHeader = new byte[]{(byte)0x78, (byte)0x9C};
  }

}
