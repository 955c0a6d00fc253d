/*
 * Reads a file opened through the base ipw50w in "r" mode, inserting an extra "." before any dot
 * that begins a line. Bytes taken from the base read stay in buffer between calls, because the
 * output can fill up before all buffered input is used.
 */
namespace nsoftware.core
{
  using j2cs;

  internal class ipw50bb : j2cs.ipw50w
  {
    private static byte Dot  = 46;
    private static byte LineFeed  = 10;
    private byte[] buffer  = new byte[0];
    private int offset  = 0, 
      count  = 0;
    private bool atLineStart  = true;
        internal ipw50bb(string A_0) : base(ipw50v.a(A_0), ipw50v.a("r")) {}

    //read(byte[],int,int) - reads data from the file, doubling dots at line starts
    public override int a(byte[] A_0, int A_1, int A_2)
    {
        byte[] previous;
        int read;
        int written,
        end;
        // A request larger than the buffered count triggers a refill: leftovers move to a new
        // array of A_2 bytes and the base read fills the rest. -1 is returned only when the base
        // is exhausted and nothing remains buffered.
        if (A_2 > this.count)
            {
                previous = this.buffer;
                this.buffer = new byte[A_2];
                
                j2cs.ipw50s.a(previous, this.offset, this.buffer, 0, this.count);
                read = base.a(this.buffer, this.count, A_2 - this.count);
                if (read == -1)
                {
                    if(this.count == 0)
                    {
                        return -1;
                    }
                }
                else
                {
                    this.count += read;
                }
                this.offset = 0;
            }
            written = 0;
            end = this.offset + this.count;
            while (written < A_2 && this.offset < end)
            {
                // A leading dot is written once without advancing offset, so the next pass copies
                // it again with atLineStart false: ".x\n" becomes "..x\n". With A_2 of 4 and
                // ".ab\n" buffered, "..ab" is written and "\n" stays buffered.
                if (this.buffer[this.offset] == Dot && this.atLineStart)
                {
                    A_0[A_1 + written++] = Dot;
                    this.atLineStart = false;
                }
                else
                {
                    this.atLineStart = (this.buffer[this.offset] == LineFeed);
            A_0[A_1 + written++] = this.buffer[this.offset++];
                }
            }
            this.count = end - this.offset;
            return written;
    }

  }  

}
