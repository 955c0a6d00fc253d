using System;
using System.Collections.Generic;

using System.Windows.Forms;

using nsoftware.IPWorks;

namespace ipw240P {
class dFH {
internal string m_nm = "";
internal string m_v = "";
internal dFN m_st = null;
internal dFN m_e = null;

dFH m_p = null;
List<dFB> m_a = null;
List<dFH> m_h = null;

public bool m_bDir = false;

internal dFH(string name, List<dFB> attrs, dFN s) {
  m_nm = name;
  m_st = s;
  m_a = attrs;
}

internal void SetValue(string t) {
  m_v = t;
}

internal void AddChild(dFH v) {
  if (m_h == null) m_h = new List<dFH>();
  m_h.Add(v);
  // A child's parent is always the last node it was added to.
  v.m_p = this;
}

internal void SetEnd(dFN end) {
  this.m_e = end; 
}}

class dFB {
public string Name;
public string V; //string value, without any quotes

public dFB (string name, string v) {
  Name = name; V = v;
}
}

class dFN {
  public long L;
  public int S;
  public int C;
  public dFN(long lO, int lD, int lC) {
    L = lO; S = lD; C = lC;
  }
}

class dFo {

  public int m_ipwnp = 0;
  public string m_t = "";
  public string m_v = "";
  public dFN m_pst = null;  //The coordinates referring to the start of m_v

  List<dFB> m_a = null;
  
  public dFo(string v, bool bIHTML) {
    m_v = v;
    // The text must hold at least one character, and tags at least two, or indexing throws.
    if (v[0] != '<') {
        m_ipwnp = 7; //PCDATA
    } else {
        if (v[1] == '?') {   //Declaration.  
          m_t = GetStartTagFromString(dxa.sa(v, 2), bIHTML);
          m_ipwnp = 1;
        } else if (v[1] == '!') {  //Comment tag or ignored tag.  This implementation only looks for "--" to start a comment
          // For "<!" tags the text is dropped. Forms other than comment and DOCTYPE keep kind 0.
          m_v = null;
          if (v[2] == '-' && v[3] == '-') { //comment tag
            m_ipwnp = 3;
          } else if (v.StartsWith("<!DOCTYPE", StringComparison.Ordinal)) { //document type tag
            m_ipwnp = 2;
          }
        } else {
          v = dxa.t(v, 1, v.Length - 1); //Remove the enclosing < and >
          if (v[0] == '/') { //closing tag
            m_t = GetStartTagFromString(dxa.sa(v, 1), bIHTML);
            m_ipwnp = 5;
          } else if (v[v.Length - 1] == '/') {  //singleton
            m_t = GetStartTagFromString(dxa.t(v, 0, v.Length - 1), bIHTML);
              m_ipwnp = 6;
            } else {
              m_t = GetStartTagFromString(v, bIHTML); //start tag
              m_ipwnp = 4;
          }
        }
      } //!PCDATA
  }

  public List<dFB> GetAttrs() {
    // The list is built on first call only. For kinds other than declaration, start tag and
    // singleton it stays null, so every call returns null.
    if (m_a == null) ParseAttrs();
    return m_a;
  }

  /// <summary>
  /// The string value in this frame retains attribute text from the tags, and this call parses that text into the attribute list
  /// </summary>
  private void ParseAttrs() {
    if (m_ipwnp != 1 && m_ipwnp != 6 && m_ipwnp != 4) return;

    string a = m_v;
    // This is the first match of the tag name in the raw text. When a prefix was dropped, the name
    // is still found just after that prefix.
    int p = a.IndexOf(m_t, StringComparison.Ordinal);
    a = dxa.sa(a, p + m_t.Length);
    // Declarations and singletons end in two delimiter characters ("?>" or "/>"), start tags in
    // one (">").
    if (m_ipwnp == 1 || m_ipwnp == 6) a = dxa.t(a, 0, a.Length - 2).Trim();
    else a = dxa.t(a, 0, a.Length - 1).Trim();  				//Trim off the tag and its delimiters

    m_a = new List<dFB>();
    while (a.Length > 0) {
      p = a.IndexOf('=');
      // Parsing stops quietly at the first malformed pair and keeps the attributes read so far.
      if (p < 0) return;
      string an = dxa.t(a, 0, p).Trim();
      a = dxa.sa(a, p + 1).Trim();
      if (a.Length == 0) return;
      if (a[0] != '\'' && a[0] != '"') return;  //wrong quote char
      // Only the quote that opened the value closes it, so the other quote char may appear inside.
      p = a.IndexOf(a[0], 1);
      if (p < 0) return;  //no closing quote
      string q = dxa.t(a, 1, p);
      a = dxa.sa(a, p + 1).Trim();
      m_a.Add(new dFB(an, dFy.EN(q)));
    }
  }  //End of ParseAttrs
  
  static int FindEndOfKey(string n) {
    for (int p = 0; p < n.Length; p++) {
        char c = n[p];
        if (c == ' ' || c == '\t' || c == '\r' || c == '\n') return p;
    }
    // -1 means the whole string is the key.
    return -1;
  }  //FindEndOfKey

  static string GetStartTagFromString(string n, bool bIHTML) {
    n = n.Trim(); 
    int p = FindEndOfKey(n); 
    string k = (p < 0) ? n : dxa.t(n, 0, p);
    if (bIHTML && k.Contains(":")) {
        // Only the part up to the first colon is removed.
        k = dxa.sa(k, k.IndexOf(':') + 1);
    }
    return k;
  }  //GetStartTagFromString

}

//end class dFo
}
