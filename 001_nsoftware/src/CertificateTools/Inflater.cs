using System;
using System.IO;
using Org.BouncyCastle.Utilities.Zlib;

namespace CertificateTools {
  // Absent inflater, written from its callers (WebSocket permessage-deflate, the HTTP/2 body decoder),
  // over BouncyCastle's zlib. The state is kept between inputs, so a stream may arrive in pieces.
  // Raw DEFLATE, or zlib-wrapped when the first bytes carry a zlib header.
  internal class Inflater {
    private ZStream z;
    private byte[] input = new byte[0];

    // Adds input after what is left unread.
    public void _7ed(byte[] data, int offset, int length) {
      if (z == null) {
        z = new ZStream();
        bool zlib = length >= 2 && (data[offset] & 0x0F) == 8 && ((data[offset] << 8) | data[offset + 1]) % 31 == 0;
        z.inflateInit(!zlib);
      }
      byte[] joined = new byte[z.avail_in + length];
      if (z.avail_in > 0) {
        Buffer.BlockCopy(z.next_in, z.next_in_index, joined, 0, z.avail_in);
      }
      Buffer.BlockCopy(data, offset, joined, z.avail_in, length);
      input = joined;
      z.next_in = input;
      z.next_in_index = 0;
      z.avail_in = input.Length;
    }

    // Inflates into buffer; returns the number of bytes written there.
    public int _I9E(byte[] buffer, int offset, int length) {
      if (z == null || length == 0) {
        return 0;
      }
      z.next_out = buffer;
      z.next_out_index = offset;
      z.avail_out = length;
      int rc = z.inflate(JZlib.Z_SYNC_FLUSH);
      if (rc != JZlib.Z_OK && rc != JZlib.Z_STREAM_END && rc != JZlib.Z_BUF_ERROR) {
        throw new NativeException(0, "Failed to decompress the data: " + (z.msg ?? rc.ToString()));
      }
      return z.next_out_index - offset;
    }

    // Input bytes not yet consumed.
    public int _HcB() {
      return z == null ? 0 : z.avail_in;
    }

    public byte[] Inflate(byte[] data, int offset, int length) {
      _7ed(data, offset, length);
      MemoryStream output = new MemoryStream();
      byte[] chunk = new byte[8192];
      int count;
      do {
        count = _I9E(chunk, 0, chunk.Length);
        output.Write(chunk, 0, count);
      } while (count == chunk.Length || _HcB() > 0 && count > 0);
      return output.ToArray();
    }
  }
}
