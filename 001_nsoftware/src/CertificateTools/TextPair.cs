/*
 * Holds two text values and orders pairs by the first value, using the second only on a tie,
 * either with or without regard to case.
 */
using System;
namespace CertificateTools {
  
  internal class TextPair : System.ICloneable {
    
    private  TextBuffer  first = new  TextBuffer ();
    
    private  TextBuffer  second = new  TextBuffer ();

    public TextPair() {
    }

    public TextPair(string e, string o) {
      this.first.Set(e);
      this.second.Set(o);
    }

    public string GetFirst() {
      return this.first.GetString();
    }

    public void SetFirst(string e) {
      this.first.Set(e);
    }

    public void SetFirstAt(string e, int o) {
      this.first.SetAt(e, o);
    }

    public void ReplaceFirst(string e, string o) {
      this.first.Replace(e, o);
    }

    public string GetSecond() {
      return this.second.GetString();
    }

    public void SetSecond(string e) {
      this.second.Set(e);
    }

    public void SetSecondToInt(int e) {
      // The buffer is cleared first, so the number replaces any earlier text instead of following
      // it.
      this.second.Clear();
      this.second.AppendInt(e);
    }

    public void SetSecondToLong(long e) {
      this.second.SetLong(e);
    }

    public virtual object Clone() {
      // Make a shallow copy of the current Object
      return this.MemberwiseClone();
    }

    internal void AppendSecond(string e) {
      this.second.Append(e);
    }

    internal int CompareTo(TextPair e, bool o) {
      return TextPair.CompareTextPairs(this.first.GetString(), this.second.GetString(), e.first.GetString(), e.second.GetString(), o);
    }

    /// <summary>
    /// The flag ce picks TextBuffer.CompareIgnoreCase over TextBuffer.Compare for both fields. The
    /// result for the first fields decides unless it is 0; for example, ("a","z") against ("b","a")
    /// is ordered by "a" versus "b" alone.
    /// </summary>
    internal static int CompareTextPairs(string e, string o, string @as, string by, bool ce) {
      int  dn;
      if ((ce == false)) {
        dn = TextBuffer.Compare(e, @as);
      }
      else {
        dn = TextBuffer.CompareIgnoreCase(e, @as);
      }
      if ((dn == 0)) {
        if ((ce == false)) {
          return TextBuffer.Compare(o, by);
        }
        return TextBuffer.CompareIgnoreCase(o, by);
      }
      return dn;
    }
  }
}
