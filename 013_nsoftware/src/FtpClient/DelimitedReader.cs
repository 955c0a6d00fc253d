/*
 * Accumulates appended bytes in a buffer with a read position, and ReadRecord hands them back as
 * delimiter-terminated records. When no delimiter lies within ChunkSize bytes, it returns
 * fixed-size pieces instead.
 */
namespace FtpClient {
  internal sealed class DelimitedReader {
    public bool HasDelimiter() {
      if (Delimiter.Length != 0) {
        return true;
      }
      return false;
    }

    public void SetLineEnding(bool crlf) {
      if (crlf) {
        Delimiter = ISyncRootProvider.f;
      }
      else {
        Delimiter = ISyncRootProvider.o;
      }
    }


    public void AppendData(byte[] data) {
      buffer.K(data);
    }

    /// <summary>
    /// found[0] becomes true only when the returned bytes ended at the delimiter. A null result
    /// means no record can be returned yet.
    /// </summary>
    public byte[] ReadRecord(bool[] found) {
      found[0] = false;
      if (buffer.T() - position == 0) {
        if (position > 0) {
          buffer.q();
          position = 0;
        }
        return null;
      }
      if (Delimiter.Length == 0) {
        byte[] rest = buffer.sT(position);
        buffer.q();
        position = 0;
        return rest;
      }
      // With fewer than ChunkSize bytes left (e.g. position 0, 100 bytes buffered, end 2048), a
      // missing delimiter returns null to wait for more data.
      int end = position + ChunkSize;
      if (end > buffer.T()) {
        int index = buffer.K(Delimiter, position);
        if (index < 0) {
          if (position > 0) {
            buffer.N(0, position);
            position = 0;
          }
          return null;
        }
        found[0] = true;
        byte[] record = ByteArrayHelper.u(buffer.P(), position, index - position);
        // Skips the delimiter itself so the next record starts after it.
        position = index + Delimiter.Length;
        return record;
      }
      int match = buffer.N(Delimiter, position, end);
      // No delimiter in the window, so exactly ChunkSize bytes come back with found false, and
      // long lines arrive in pieces.
      if (match < 0) {
        byte[] chunk = ByteArrayHelper.u(buffer.P(), position, ChunkSize);
        position += ChunkSize;
        return chunk;
      }
      found[0] = true;
      byte[] line = ByteArrayHelper.u(buffer.P(), position, match - position);
      position = match + Delimiter.Length;
      return line;
    }

    public byte[] Delimiter = ISyncRootProvider.o;
    public int ChunkSize = 2048;
    private BodyEncoder buffer = new BodyEncoder();
    private int position = 0;
  }
}
