using System;
using Asn1Support;
using Org.BouncyCastle.Utilities.Zlib;

namespace CertificateTools {
  // Absent raw-DEFLATE output stream, written from its callers (WebSocket permessage-deflate, the
  // compression filter, the deflate wrapper), over BouncyCastle's zlib. Flush ends a block with a
  // sync flush (00 00 FF FF) when _OoE is on (the default), so what was written so far can be
  // inflated; Close finishes the stream and closes the output.
  internal class DeflateStream2 : ByteStream {
    private readonly ByteStream output;
    private ZStream z;
    private int level = JZlib.Z_DEFAULT_COMPRESSION;
    private bool syncFlush = true;
    private bool closed;

    public DeflateStream2(ByteStream output) {
      this.output = output;
    }

    public void _OoE(bool value) { syncFlush = value; }
    public void _QiE(int value) { level = value; }

    public override void WriteByte(int value) {
      WriteRange(new byte[] { (byte)value }, 0, 1);
    }

    public override void WriteRange(byte[] data, int offset, int length) {
      if (closed) {
        throw new System.IO.IOException("Output stream was already closed.");
      }
      Run(data, offset, length, JZlib.Z_NO_FLUSH);
    }

    public override void Flush() {
      if (!closed && syncFlush) {
        Run(new byte[0], 0, 0, JZlib.Z_SYNC_FLUSH);
      }
      output.Flush();
    }

    public override void Close() {
      if (closed) {
        return;
      }
      Run(new byte[0], 0, 0, JZlib.Z_FINISH);
      z.deflateEnd();
      closed = true;
      output.Close();
    }

    private void Run(byte[] data, int offset, int length, int flush) {
      if (z == null) {
        z = new ZStream();
        z.deflateInit(level, 15, true);
      }
      z.next_in = data;
      z.next_in_index = offset;
      z.avail_in = length;
      byte[] chunk = new byte[8192];
      while (true) {
        z.next_out = chunk;
        z.next_out_index = 0;
        z.avail_out = chunk.Length;
        int rc = z.deflate(flush);
        if (rc != JZlib.Z_OK && rc != JZlib.Z_STREAM_END && rc != JZlib.Z_BUF_ERROR) {
          throw new System.IO.IOException("Deflate failed: " + (z.msg ?? rc.ToString()));
        }
        if (z.next_out_index > 0) {
          output.WriteRange(chunk, 0, z.next_out_index);
        }
        if (rc == JZlib.Z_STREAM_END || (z.avail_in == 0 && z.avail_out > 0)) {
          return;
        }
      }
    }
  }
}
