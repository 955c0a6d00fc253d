/*
 * Splits a string on a delimiter using ordinal matching: each F call returns the next piece, and E
 * returns everything after the current piece. Null inputs are treated as empty.
 */
using System;
using nsoftware.IPWorks;

namespace ipw240T {

  internal sealed class IXt {

    private String s;
    private String delim;
    private int start = 0;
    private int next = -1;
    internal IXt(String s, String delim) {
      this.s = (s != null) ? s : "";
      this.delim = (delim != null) ? delim : "";
    }

    internal String F() {
      // Math.Max keeps start advancing by at least one character when delim is empty.
      start = (next < 0) ? 0 : next + Math.Max(delim.Length, 1);
      if (start < s.Length) {
        next = s.IndexOf(delim, start, System.StringComparison.Ordinal);
        if (next == -1) next = s.Length;
        return IKq.si(s, start, next);
      }
      return "";
    }

    internal String E() {
      int from = (next < 0) ? 0 : next + Math.Max(delim.Length, 1);
      if (from < s.Length) return IKq.sJ(s, from);
      return "";
    }
  }
}
