/*
 * Parses mail-style header text into parallel name and value arrays, and offers static helpers
 * that split single header lines. b() walks the text from position 0, joins folded lines through
 * ReadHeaderLine and splits each joined line at its first colon. The static a(ipw50v,int),
 * b(ipw50v) and a(ipw50v) apply the same rules to a string supplied by the caller.
 */
namespace nsoftware.core
{
  using j2cs;

  internal class ipw50b0
  {
    private int count  = 0;
    private static int MaxHeaders  = 500;
    private ipw50v text;
    private int position;
    /// <summary>
    /// Parallel arrays of 500 entries: index i in names and values belongs to the same header, and
    /// count tells how many are filled.
    /// </summary>
    private ipw50v[] names = new ipw50v[500];
    private ipw50v[] values = new ipw50v[500];
    private static bool IsWhitespace(char A_0)
    {
      bool result = (A_0 == ' ') || (A_0 == '\t');
      return result;
    }
    public void c (ipw50v A_0)
        {
            this.text = A_0;
            return;
        }

    public int c ()
        {
            int result = this.count;
            return result;
        }

    public ipw50v a (int A_0)
        {
            ipw50v result = this.names[A_0];
            return result;
        }

    public ipw50v b (int A_0)
        {
            ipw50v result = this.values[A_0];
            return result;
        }

    private ipw50v ReadHeaderLine ()
    {
            ipw50v line = ipw50v.a("");
      int lineEnd;
      while (this.position < this.text.d())
      {
        // A continuation line, one starting with space or tab, is appended without the CRLF but
        // keeps its leading whitespace. "A: 1\r\n 2\r\nB: 3" yields "A: 1 2" and leaves position
        // at "B".
        lineEnd = this.text.b("\r\n", this.position);
        if (lineEnd == -1)
        {
          line = ipw50v.a(line, ipw50v.a(this.text.a(this.position)));
        }
        else
        {
          line = ipw50v.a(line, ipw50v.a(this.text.a(this.position, lineEnd)));
        }
        this.position = (lineEnd == -1) ? this.text.d() : lineEnd + 2;
        if (this.position == this.text.d() || !ipw50b0.IsWhitespace(this.text.b(this.position)))
        {
            break;
        }
      }
      return line;
    }

    public void b ()
    {
      this.count = 0;
      this.position = 0;
      int separator;
      while (this.position < this.text.d())
      {
        ipw50v line = this.ReadHeaderLine();
        separator = line.b(':');
        this.names[this.count] = ipw50v.a(line.a(0, separator));
        // The value starts two characters after the colon, skipping the colon and the next
        // character, so "Subject: Hi" stores the name "Subject" and the value "Hi".
        this.values[this.count] = ipw50v.a(line.a(separator + 2));
        this.count++;
      }
    }

    internal static ipw50v a (ipw50v A_0, int A_1)
    {
            ipw50v line = ipw50v.a("");
      int lineEnd;
      while (A_1 < A_0.d())
      {
        lineEnd = A_0.b("\r\n", A_1);
        if (lineEnd == -1)
        {
          line = ipw50v.a(line, ipw50v.a(A_0.a(A_1)));
        }
        else
        {
          line = ipw50v.a(line, ipw50v.a(A_0.a(A_1, lineEnd)));
        }
        A_1 = (lineEnd == -1) ? A_0.d() : lineEnd + 2;
        if (A_1 == A_0.d() || !ipw50b0.IsWhitespace(A_0.b(A_1)))
        {
          break;
        }
      }
      return line;
    }

    internal static ipw50v b (ipw50v A_0)
    {
      ipw50v result;
      // Empty lines and continuation lines yield an empty name; a line without a colon is returned
      // whole as the name.
      if ((A_0.d() == 0 || A_0.g(" ")) || A_0.g("\t"))
      {
        result = ipw50v.a("");
      }
      else
      {
        int separator = A_0.b(':');
        if (separator == -1)
        {
          separator = A_0.d();
        }
        result = ipw50v.a(A_0.a(0, separator));
      }
      return result;
    }

    internal static ipw50v a (ipw50v A_0)
    {
      ipw50v result;
      if (A_0.g(" ") || A_0.g("\t"))
      {
        result = ipw50v.a(A_0.a(1));
      }
      else
      {
        int separator = A_0.b(':');
        // A continuation line loses only its first character, so "\tmore" gives "more". Otherwise
        // a missing colon, or a line ending at or just after it such as "X:", gives "".
        result = ipw50v.a((separator == -1 || separator + 2 > A_0.d()) ? "" : A_0.a(separator + 2));
      }
      return result;
    }

  }  
}
