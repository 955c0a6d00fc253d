/*
 * Wraps a dCh source and while reading adds a dot before each dot that starts a line, e.g. "a",
 * LF, ".b" reads as "a", LF, "..b".
 */
using System;
using ipw240p;

namespace ipw240p {
internal sealed class Jro : dCh {
  internal dCh w;
  private byte[] buffer = new byte[0];
  private int position = 0;
  private int available = 0;
  private bool atLineStart = true;

  internal Jro(dCh source) {
  w = source;
  }

  public override int Kq() {
  byte[] d = new byte[1];
  if(LG(d, 0, 1) == -1) return -1;
  return d[0] & 0xff;
  }

  public override int LG(byte[] d, int offset, int count) {
  // Grows the buffer to count, keeps unread bytes at its front and fills the rest from the source;
  // -1 comes only when the source ends with nothing buffered.
  if(count > available) {
    byte[] previous = buffer;
    buffer = new byte[count];
    dqG.p((Array)previous, position, (Array)buffer, 0, available);
    int read = w.LG(buffer, available, count - available);
    if(read == -1) {
    // no new bytes
    if(available == 0) return -1;
    }
    else available += read;
    position = 0;
  }
  int written = 0;
  int limit = position + available;
  while(written < count && position < limit) {
    if(buffer[position] == '.') {
    // only honor if at beginning of line
    if(atLineStart) {
      // emit an extra dot
      d[offset + written++] = (byte)'.';
      atLineStart = false;
      continue;
    }
    }
    atLineStart = buffer[position] == (byte)'\n';
    d[offset + written++] = buffer[position++];
  }
  available = limit - position;
  return written;
  }

  public override void KG() {
  w.KG();
  }
}

} // end namespace
