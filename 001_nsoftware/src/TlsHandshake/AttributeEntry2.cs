/*
 * Holds one XML-style attribute as a local name, namespace URI, prefix and value, and can render
 * it as text. It can be compared either to a qualified name string or to another entry. The
 * parameterless constructor sets every field to an empty string.
 */
using System;

namespace TlsHandshake {
  internal class AttributeEntry2 : CancellableBase {
    #region Fields
    internal string LocalName;
    internal string NamespaceUri;
    internal string Prefix;
    internal string Value;
    #endregion

    #region Constructors 
    public AttributeEntry2(string localName, string namespaceUri, string prefix, string value) {
      LocalName = localName;
      NamespaceUri = namespaceUri;
      Prefix = prefix;
      Value = value;
    }

    public AttributeEntry2() {
      LocalName = "";
      NamespaceUri = "";
      Prefix = "";
      Value = "";
    }
    #endregion

    #region Public Methods 
    public string GetLocalName() {
      return LocalName;
    }
    public void SetLocalName(string value) {
      LocalName = value;
    }

    public string GetNamespaceUri() {
      return NamespaceUri;
    }
    public void SetNamespaceUri(string value) {
      NamespaceUri = value;
    }

    public string GetPrefix() {
      return Prefix;
    }

    public string GetValue() {
      return Value;
    }
    public void SetValue(string value) {
      Value = value;
    }

    /// <summary>
    /// With a colon after the first character, the name must equal "Prefix:LocalName", or the bare
    /// LocalName when there is no prefix; otherwise only LocalName is compared. For Prefix "x" and
    /// LocalName "id", both "x:id" and "id" match, but "y:id" does not.
    /// </summary>
    public bool Matches(string name) {
      if (name.IndexOf(":", StringComparison.Ordinal) > 0) {
        return name.Equals(Prefix + ":" + LocalName) || (Prefix.Length == 0 && name.Equals(LocalName));
      }
      return name.Equals(LocalName);
    }

    /// <summary>
    /// Two entries are equal when their namespace URI and local name match, even if their prefixes
    /// differ.
    /// </summary>
    public override bool Equals9(object name) {
      if (name is String) {
        return Matches((string)name);
      }
      else if (name is AttributeEntry2) {
        AttributeEntry2 other = (AttributeEntry2)name;
        return NamespaceUri.Equals(other.NamespaceUri) && LocalName.Equals(other.LocalName);
      }
      return base.Equals9(name);
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }
    #endregion

    #region Overrides 

    public override string ToString() {
      Common.TextBuilder builder = new Common.TextBuilder();
      if (Prefix.Length > 0) {
        builder.AppendString(Prefix + ":");
      }
      // Single quotes are used only when the value contains a double quote, so Value `a"b` renders
      // as id='a"b'.
      char quote = (Value.IndexOf("\"", StringComparison.Ordinal) >= 0) ? '\'' : '"';
      builder.AppendString(LocalName + "=" + quote + Value + quote);
      return builder.ToText();
    }

    /// <summary>
    /// The copy is shallow, but since every field is a string, setting a field on the clone leaves
    /// the original unchanged.
    /// </summary>
    public override object Clone() {
      return this.MemberwiseClone();
    }

    #endregion
  }
}
