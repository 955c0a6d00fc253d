/*
 * Holds one XML attribute's name, value, prefix and raw value in mutable fields. It matches itself
 * against plain or prefixed name strings, compares with other attributes, renders as quoted text
 * and copies itself.
 */
using Vhw = CertificateTools.TextBuffer;
using VPc = AeadCipher.CloneableBase;
using System;

namespace norviNor {
    internal sealed class XmlAttr : VPc {
      internal string Name;

      internal string Value;

      internal string Prefix;

      internal string RawValue;

      public XmlAttr(string name, string value, string prefix, string rawValue) {
        Name = name;
        Value = value;
        Prefix = prefix;
        RawValue = rawValue;
      }

      public XmlAttr() {
        Name = "";
        Value = "";
        Prefix = "";
        RawValue = "";
      }

      public string GetName() {
        return Name;
      }

      public string GetValue() {
        return Value;
      }

      public void SetValue(string v) {
        Value = v;
      }

      public string GetPrefix() {
        return Prefix;
      }

      public string GetRawValue() {
        return RawValue;
      }

      public bool Matches(string n) {
        // A colon after index 0 marks a qualified query, compared to Prefix:Name, so "x:id"
        // matches prefix "x", name "id". A leading colon falls through to the plain-name check.
        if (n.IndexOf(":", System.StringComparison.Ordinal) > 0) {
          return n.Equals(Prefix + ":" + Name);
        }
        else return n.Equals(Name);
      }

      public override bool Equals(object o) {
        // Strings go to Matches, so attr.Equals("id") can be true.
        if (o is string) {
          return Matches((string) o);
        }
        else if (o is XmlAttr) {
          XmlAttr other = (XmlAttr) o;
          // Prefix and RawValue take no part in attribute-to-attribute equality.
          return Value.Equals(other.Value)
              && Name.Equals(other.Name);
        }
        else {
          return base.Equals(o);
        }
      }

      public override int GetHashCode() {
        return base.GetHashCode();
      }

      public override string ToString() {
        Vhw builder = new Vhw();
        if (Prefix.Length > 0) {
          builder.Append(Prefix + ":");
        }
        // A double quote inside RawValue switches the delimiter to single quotes, so raw a"b
        // renders as name='a"b'.
        char q = RawValue.IndexOf("\"", System.StringComparison.Ordinal) >= 0 ? '\'' : '"';
        builder.Append(Name + "=" + q + RawValue + q);
        return builder.ToString();
      }

      public override object Clone() {
        // Field-by-field copy; the clone shares the same four string instances.
        return MemberwiseClone();
      }
    }
}
