/*
 * Decodes yEnc input read one character at a time. Characters collect in a growable byte buffer,
 * and each non-empty line ended by CR or LF goes through a state machine of header, optional part
 * line and body, with body lines passed to p. After input ends, cso selects the final handling of
 * the last end line.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Records {
internal sealed partial class MimeCodec : ClientBase {
  private async Task DecodeYencAsync() {
    int c;
    // State 1 expects =ybegin, state 2 expects =ypart, and state 3 handles body lines until =yend
    // returns to state 1.
    int state = 1;
    byte[] bytes = new byte[4096];
    int byteCount = 0;
    string endLine = null;
    YencPartInfo crc = new YencPartInfo();
    // Stays null when cso is 0, and that case returns before the final i call.
    YencPartInfo partCrc = cso == 0 ? null : new YencPartInfo();

    while (true) {
      try {
        c = q.ce();
        wk();
      }
      catch (IOException ex) {
        throw new TlsException(ex);
      }
      // At end of input, any unterminated bytes, possibly none, replace the =yend line held in
      // endLine.
      if (c == -1) {
        endLine = TextHelper.g(bytes, 0, byteCount);
        break;
      }
      if (c == '\r' || c == '\n') {
        // A CRLF pair yields one line because the second terminator finds an empty buffer; blank
        // lines are skipped the same way.
        if (byteCount > 0) {
          String line = TextHelper.g(bytes, 0, byteCount);
          switch (state) {
            case 1: // header "=ybegin"
              u(line, "=ybegin ");
              int nameStart = line.IndexOf(" name=", StringComparison.Ordinal);
              y = nameStart == -1 ? "" : TextHelper.Tp(line, nameStart + 6);

              state = (line.IndexOf(" part=", StringComparison.Ordinal) == -1) ? 3 : 2;
              break;

            case 2: // multipart "=ypart"
              u(line, "=ypart ");
              state = 3;
              break;

            case 3: // decoding
              if (line.StartsWith("=yend ", StringComparison.Ordinal)) {
                if (!(line.IndexOf(" part=", StringComparison.Ordinal) == -1))
                  i(line, "", crc);
                crc = new YencPartInfo();

                endLine = line;
                state = 1; // header
              }
              else {
                await p(bytes, byteCount, crc, partCrc);
              }
              break;
          }
          byteCount = 0;
        }
      }
      else {
        // The buffer doubles when full, so 4096 bytes grow to 8192 when the 4097th byte arrives.
        if (byteCount == bytes.Length)
          Array.Resize(ref bytes, bytes.Length * 2);
        bytes[byteCount++] = (byte)c;
      }
    }

    // end
    switch (cso) {
      case 0:
        return;
      // If h throws, the crc32 step is skipped.
      case 1:
        try {
          h(endLine, "");
        }
        catch (Exception) {
          return;
        }
        break;
    }
    // check file CRC
    i(endLine, " crc32=", partCrc);
  }
}
}
