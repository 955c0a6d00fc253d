/*
 * Reads tokens one after another from a character sequence, keeping a read position m_pos that
 * a(bool) and b() advance and that c() compares with m_len. A token's first character picks its
 * rule: brace, double quote, opening parenthesis, or anything else. Quoted tokens with escaped
 * quotes pass through the static a(ips61n).
 */
namespace nsoftware.core {
using System;
using nsoftware.core.j2cs;

internal class ips61as {
  private ips61n m_cs;
  private int m_len;
  private int m_pos = 0;

  public static ips61n nu = ips61n.a("\r\n");

  internal ips61as(ips61n cs) {
    m_cs = cs;
    m_len = cs.d();
  }

  internal ips61as(ips61n cs, bool trim) : this(ips61n.a(cs.a(1, cs.d() - 1))) {
  }

  internal ips61n b() {
    ips61n s = this.a(true);
    return s;
  }

  internal ips61n a(bool trim) {
    int startIndex = m_pos;
    char next;
    ips61n param;
    int scopeEnd;
    int headerLen;
    bool esc = false;
    try {
      next = m_cs.b(m_pos++);
      if (next == '{') {
        scopeEnd = m_cs.b('}', m_pos);
        headerLen = ips61b4.i(ips61n.a(m_cs.a(startIndex + 1, scopeEnd)));
        // Moves past the closing brace, nu and headerLen more characters, so the counted data is
        // taken whole even if it holds spaces or quotes.
        m_pos = scopeEnd + 1 + nu.d() + headerLen;
        int oldPos = m_pos;
        if (m_pos < m_len && m_cs.b(m_pos) == ' ') {
          m_pos++;
        }
        param = ips61n.a(m_cs.a(scopeEnd + 1 + nu.d(), oldPos)); // returns entire header data
      } else if (next == '"') {
        m_pos = m_cs.b('"', m_pos);
        // A quote preceded by a backslash does not end the string, so the search resumes one
        // character later.
        while (m_cs.b(m_pos - 1) == '\\') {
          esc = true;
          m_pos = m_cs.b('"', m_pos + 1);
        }
        param = ips61n.a(m_cs.a(startIndex + 1, m_pos));
        m_pos += 2;
      } else if (next == '(') {
        int count = 1;
        // count tracks nesting; quoted strings and counted blocks are skipped whole so their
        // parentheses are not counted. For "(a (b))" count goes 1, 2, 1, 0.
        while (m_pos < m_len) {
          next = m_cs.b(m_pos++);
          if (next == '"') {
            m_pos = m_cs.b('"', m_pos);
            while (m_cs.b(m_pos - 1) == '\\') {
              m_pos = m_cs.b('"', m_pos + 1);
            }
            m_pos++;
          } else if (next == '{') {
            scopeEnd = m_cs.b('}', m_pos);
            headerLen = ips61b4.i(ips61n.a(m_cs.a(m_pos, scopeEnd)));
            m_pos = scopeEnd + 1 + nu.d() + headerLen;
          } else if (next == '(') {
            count++;
          } else if (next == ')') {
            count--;
          }
          if (count == 0) {
            break;
          }
        }
        int oldPos = m_pos;
        if (m_pos < m_len && m_cs.b(m_pos) == ' ') {
          m_pos++;
        }
        param = ips61n.a(m_cs.a(startIndex, oldPos));
      } else {
        m_pos = m_cs.b(' ', m_pos) + 1;
        // Zero means no further space was found: the token runs to the end and m_pos passes m_len.
        if (m_pos == 0) {
          m_pos = m_len + 1;
        }
        param = ips61n.a(m_cs.a(startIndex, m_pos - 1));
      }
      return (esc ? a(param) : param);
    } catch (Exception ) {
      // Any failure ends reading: c() then returns false and an empty token is returned.
      this.m_pos = m_len;
      return ips61n.a("");
    }
  }

  // nextToken() grabs value out of a quoted string
  internal ips61n a() {
    try {
      int q2 = m_cs.a('"');
      int q1 = m_cs.a('"', q2 - 1);
      for (; m_cs.b(q1 - 1) == '\\'; q1 = m_cs.a('"', q1 - 1)) {}
      return ips61n.a(m_cs.a(q1 + 1, q2));
    } catch (Exception ) {
      return ips61n.a("");
    }
  }

  // unmask un-"tokenizes" masked quotes and returns the quoted value
  internal static ips61n a(ips61n s) {
    ips61n quote = ips61n.a("" + '\\' + "" + '"');
    int i = s.f(ips61n.a(quote));
    if (i != -1) {
      int k = 0;
      ips61n ret = ips61n.a("");
      // Copies each stretch before a backslash-quote pair, appends a plain quote, then resumes two
      // characters later.
      while (i != -1) {
        ret = ips61n.a(ret, ips61n.a(s.a(k, i)));
        ret = ips61n.a("" + ips61n.a(ret) + '"');
        k = i + 2;
        i = s.b(ips61n.a(quote), k);
      }
      return ips61n.a(ret, ips61n.a(s.a(k)));
    } else {
      return s;
    }
  }

  //This method returns a value that indicates whether there are any more
  //parameters in the line.
  internal bool c() {
    bool ret = m_pos < m_len;
    return ret;
  }
}
} // namespace
