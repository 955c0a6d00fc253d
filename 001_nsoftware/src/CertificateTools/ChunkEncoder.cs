using System;

namespace CertificateTools {
  // The SMTP DATA transparency of RFC 5321 4.5.2: a line of the message that starts with '.' is sent
  // with one more '.', so no body line can end the DATA section. Absent here, written from SmtpMailer.
  internal class ChunkEncoder {
    private readonly byte[] bytes;

    private ChunkEncoder(byte[] bytes) {
      this.bytes = bytes;
    }

    public static ChunkEncoder Encode(ByteBuffer2 data) {
      byte[] input = data.ToArray();
      ByteBuffer2 output = new ByteBuffer2();
      for (int i = 0; i < input.Length; i++) {
        if (input[i] == '.' && (i == 0 || input[i - 1] == '\n')) output.AppendByte('.');
        output.AppendByte(input[i]);
      }
      return new ChunkEncoder(output.ToArray());
    }

    public byte[] GetBytes() {
      return bytes;
    }
  }
}
