/*
 * Splits a CRLF-separated header block into a list of name/value MBS entries. Lines starting with
 * a space or tab continue the previous line. Static helpers take the name or value from one line,
 * write a list back out, search it by name through MBS.q, and unfold continuation lines.
 */
using System;
using ipworks;
namespace ipw240P {
internal sealed class MWg {
  
  private static bool IsWhitespace(char f) { return (f == ' ' || f == '\t'); }
private string headerText = "";
private eaa headers = new eaa();
internal MWg() {}
  internal MWg(string f) { this.R(f); R(); }
  public void R(string f) { headerText = f; }
  public int s() { return headers.Count; }
public string l(int f) { return ((MBS)headers[f]).V(); }
public string c(int f) {return  ((MBS)headers[f]).X(); }
  public void R() {g(headers, headerText); }
  internal static string b(string f) {
    // A line starting with whitespace is a continuation and has no name; a line with no colon is
    // all name.
    if (f == null || f.Length == 0 || IsWhitespace(f[0])) return "";
    int i = f.IndexOf(':');
    if (i == -1) i = f.Length;
    return euT.Sy(f, 0, i);
}
/// <summary>
/// "Host: a" and "Host:a" both give "a"; no colon gives "", and a continuation line is returned
/// whole.
/// </summary>
internal static string F(string f) {
    if (f == null || f.Length == 0 || IsWhitespace(f[0])) return euT.JC(f, 0);
    int i = f.IndexOf(": ", StringComparison.Ordinal);
    if (i != -1) return euT.JC(f, i + 2);
    i = f.IndexOf(':');
    if (i == -1) return "";
    else return euT.JC(f, i + 1);
}
public static void g(eaa f, string i) { s(f, i, null); }
public static void s(eaa f, string i, string[] j) {
  f.Clear();
  if (i == null || i.Length == 0) return;
  int k = 0;
  while (k < i.Length) {
    // loop over headers.  check for possible multiple lines.
    string l = "";
    // Folded lines are joined with their CRLF kept, stopping at the first CRLF followed by neither
    // a space nor a tab.
    for (;k < i.Length; l = (l + "\r\n")) {
      int m = i.IndexOf("\r\n", k, StringComparison.Ordinal);
      if (m == -1) {
        int n = k;
        k = i.Length;
        l = (l + euT.JC(i, n));
        break;
      }
      l = l + (euT.Sy(i,k, m));
      k = m + 2;
      if (k == i.Length || !IsWhitespace(i[k])) break;
    }
    if (l.Length == 0) continue;
    
    int o = 0;  bool p = false;
    for (; o < l.Length; o++) {
      char q = l[o];
      // A colon inside double quotes does not end the name.
      if (q == '"') p = !p;
      if (q == ':' && !p) break;
    }
    
    // A line with no usable colon is skipped; the message is stored in j[0] when j is given.
    if (o >= l.Length) {
      if (j != null) j[0] = "Invalid header line '" + l + "'.";
      continue;
    }   
    
    string r = (euT.Sy(l, 0, o++)); r = r.Trim();
    while (o < l.Length && IsWhitespace(l[o])) { o++; }
    string t = (euT.JC(l, o)); t = t.Trim();
    if (r.Length == 0) { ((MBS)eaP.X(f)).V(t); }
    else { f.Add(new MBS(r, t)); }
  }
}
public static string m(eaa f) {
  string i = "";
  for (int j = 0; j < f.Count; j++) {
    MBS k = (MBS)f[j];
    // An entry with an empty name is written as " value" with no colon.
    if (k.V().Length > 0) { i = i + (k.V() + ":"); }
    i = i + (" " + k.X() + "\r\n");
  }
  return i;
}
public static bool J(eaa f, string i) {
  for (int j = 0; j < f.Count; j++) {
    MBS k = (MBS)f[j];
    if (k.q(i)) { return true; }
  }
  return false;
}
  public static MBS m(eaa f, string i) {
    if (f == null) return null;
    for (int j = 0; j < f.Count; j++) {
      MBS k = (MBS)f[j];
      if (k.q(i)) { return k; }
    }
    return null;
  }
/// <summary>
/// Removes each CRLF that comes before a space or tab, so "a\r\n b" becomes "a b". A CRLF at the
/// very end is dropped.
/// </summary>
public static string h(string f) {
    string i = "";
    int j = 0;
    while (j < f.Length) {
      int k = f.IndexOf("\r\n", j, StringComparison.Ordinal);
      if (k < 0) {
        i = i + euT.JC(f, j);
        j = f.Length;
      }
      else {
        i = i + euT.Sy(f, j, k);
        j = k + 2;
        if (j < f.Length && !IsWhitespace(f[j])) { i = i + ("\r\n"); }
      }
    }
    return i;
  }
}  
}
