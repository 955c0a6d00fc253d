/*
 * Filters a byte stream so that every "." at the start of a line is doubled, reading from the
 * wrapped stream R. Br refills an internal buffer from R, then copies bytes out one at a time, and
 * chunkfilter carries the start-of-line state across calls. Bytes that do not fit in the caller's
 * buffer stay in chuknbuffer for the next call. WI reads one byte through Br, and WL is forwarded
 * to R.
 */
using System;
using ipworks;
namespace ipw240P {
/// <summary>
/// A stream filter that doubles a "." found at the start of a line.
/// </summary>
internal sealed class MWI : eax {
  internal eax R;
internal MWI(eax b) { R = b; }
private byte[] chuknbuffer = new byte[0];
private int chuknindex = 0;
private int chuknlength = 0;
// true while the next byte is the first one of a line
private bool chunkfilter = true;
public override int WI() {
  byte[] ubuffer = new byte[1];
  // Returns the byte as 0..255, or -1 once Br reports the end of the stream.
  return (this.Br(ubuffer, 0, 1) == -1) ? -1 : ubuffer[0] & 0xFF; 
}
public override int Br(byte[] b, int c, int f) {
// The buffer is refilled only when the caller asks for more than is buffered. Leftover bytes are
// moved to the front, and R fills the rest. End of stream with nothing left over gives -1.
if (f > chuknlength) {
  byte[] oldbuffer = chuknbuffer;
  chuknbuffer = new byte[f];
  Array.Copy(oldbuffer, this.chuknindex, chuknbuffer, 0, this.chuknlength);
  int new_length = R.Br(chuknbuffer, this.chuknlength, f - this.chuknlength);
  if (new_length  == -1) {
    if (this.chuknlength == 0) return -1;
  } else this.chuknlength += new_length;
  
  this.chuknindex = 0;
}

int i = 0;
int chunk_end = this.chuknindex + this.chuknlength;
// In each step we look whether next character is "."
// In case it is "." and chunkfilter is true - write double "." to output buffer
// In any other case that character is written to output buffer, and chunkfilter variable is set as TRUE if
// that character was '\n' and as FALSE in any other case.
while (i < f && this.chuknindex < chunk_end) {
  if (this.chuknbuffer[this.chuknindex] == 0x2e) {
    // The index is not advanced, so the next pass writes this same "." again with chunkfilter now
    // false, giving "..". If the output fills between the two, the second "." is written on the
    // next call.
    if (this.chunkfilter) {
      b[c + i++] = 0x2e;
      this.chunkfilter = false;
      continue;
    }
  }

  this.chunkfilter = (this.chuknbuffer[this.chuknindex] == 0x0A);
  b[c + i++] = this.chuknbuffer[this.chuknindex++];
}

// Unconsumed input is kept, so no byte is lost when the output buffer is smaller than the buffered
// data.
this.chuknlength = chunk_end - this.chuknindex;
 return i;
}
public override void WL() { R.WL(); } }
}
