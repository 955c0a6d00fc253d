/*
 * Doubles every '.' that begins a line, meaning at the stream start or right after '\n', in data
 * read from a wrapped DataStream. Read and ReadAsync share one buffer of bytes taken from the
 * inner stream but not yet returned, tracked by position and count. An added dot can fill the
 * caller's array early, and the leftover bytes come back on the next call. lineStart carries the
 * line state between calls.
 */
using System;
using System.Windows.Forms.Design;
using nsoftware.BribeNex;
using ixdeZo;
namespace ixdeZo {
  internal sealed class DotStuffingStream : DataStream {
    internal DataStream inner;
    private byte[] buffer = new byte[0];
    private int position = 0;
    private int count = 0;
    /// <summary>
    /// Starts true so that a dot at the very start of the stream is doubled.
    /// </summary>
    private bool lineStart = true;
    internal DotStuffingStream(DataStream str){
      this.inner = str;
    }
    /// <summary>
    /// Goes through Read so the same dot doubling applies.
    /// </summary>
    public override int ReadByte() {
      byte[] arrr = new byte[1];
      return (Read(arrr, 0, 1) == -1) ? -1 : (int)(arrr[0] & 0xff);
    }
    public override int Read(byte[] bg, int j, int n){
      // Grows the buffer to n, moves unread leftovers to its front and fills the rest from the
      // inner stream. -1 from the inner stream ends the stream only when no leftovers remain.
      if (n > count){ //we read some bytes
        byte[] nw = buffer;
        buffer = new byte[n];
        Array.Copy(nw, position, buffer, 0, count);
        int lt = this.inner.Read(buffer, count, n - count);
        if (lt == -1){
          if (count == 0) return -1;
        }
        else count = count + lt;
        position = 0;
      }
      int i = 0;
      int m = position + count;
      while (i < n && position < m){
        if (buffer[position] == '.') {
          // position is not advanced, so the next pass copies the original dot with lineStart
          // false. Example: ".a\n.b" reads as "..a\n..b".
          if (lineStart) { //if this is the first character in the line or after a \n, add one more '.'
            bg[j + i++] = (byte) '.';
            lineStart = false;
            continue;
          }
        }
        lineStart = (buffer[position] == '\n');
        bg[j + i++] = buffer[position++];
      }
      // Bytes left over when bg filled up, kept for the next call.
      count = m - position;
      return i;
    }
    /// <summary>
    /// Same steps as Read, but awaits the inner read and passes the token to it.
    /// </summary>
    public override async System.Threading.Tasks.Task<int> ReadAsync(byte[] bg, int j, int n, System.Threading.CancellationToken h) {
      if (n > count){ //we read some bytes
        byte[] nw = buffer;
        buffer = new byte[n];
        Array.Copy(nw, position, buffer, 0, count);
        int lt = await this.inner.ReadAsync(buffer, count, n - count, h);
        if (lt == -1){
          if (count == 0) return -1;
        }
        else count = count + lt;
        position = 0;
      }
      int i = 0;
      int m = position + count;
      while (i < n && position < m){
        if (buffer[position] == '.') {
          if (lineStart) { //if this is the first character in the line or after a \n, add one more '.'
            bg[j + i++] = (byte) '.';
            lineStart = false;
            continue;
          }
        }
        lineStart = (buffer[position] == '\n');
        bg[j + i++] = buffer[position++];
      }
      count = m - position;
      return i;
    }
    public override void Flush() {
      inner.Flush();
    }
  }
}
