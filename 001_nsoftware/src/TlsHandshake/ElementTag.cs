/*
 * Parses a space-separated tag such as `a x="1"` into a name plus parallel lists of attribute
 * names and values, and renders it back inside brackets; the lists share indices, so an insert
 * must go into both at the same position.
 */
using System;
using Common;

namespace TlsHandshake {
  internal class ElementTag {
    private String tagName = "";
    private ObjectList attributeNames = new ObjectList();
    private ObjectList attributeValues = new ObjectList();

    public ElementTag() {
    }

    public bool Parse(String text) {
      // A lone dash counts as a valid tag and changes nothing.
      if ("-".Equals(text)) {
        return true;
      }
      String[] parts = StringUtil.Split(text, " ");
      tagName = parts[0];
      {
        int separator;
        for (int index = 1; index < parts.Length; index++) {
          separator = parts[index].IndexOf("=", StringComparison.Ordinal);
          // Rejects a part whose '=' is missing, first or last.
          if (separator <= 0 || separator >= parts[index].Length - 1) {
            return false;
          }
          String name = StringUtil.Substring(parts[index], 0, separator);
          String quoted = StringUtil.Substring(parts[index], separator + 1);
          int length = quoted.Length;
          // Values must be quoted and non-empty: `"1"` (length 3) passes, `""` (length 2) fails,
          // and a value with a space is split apart and fails. Attributes stored before a failing
          // part stay in the lists.
          if (length <= 2 || quoted[0] != '"' || quoted[length - 1] != '"') {
            return false;
          }
          attributeNames.Add((System.Object)name);
          attributeValues.Add((System.Object)StringUtil.Substring(quoted, 1, length - 1));
        }
      }
      return true;
    }
    public String ToString16() {
      String result = "[" + tagName;
      for (int index = 0; index < attributeNames.Count; index++) {
        result = result + " " + attributeNames[index] + "=\"" + attributeValues[index] + "\"";
      }
      result += "]";
      return result;
    }
    public String GetAttributeName(int index) { return (String)(attributeNames[index]); }
    public void InsertAttributeName(String name, int index) { attributeNames.InsertAt(name, index); }
    public String GetAttributeValue(int index) { return (String)(attributeValues[index]); }
    public void InsertAttributeValue(String value, int index) { attributeValues.InsertAt(value, index); }
    public String GetTagName() { return tagName; }
    public void SetTagName(String name) { tagName = name; }
    public int GetAttributeCount() { return attributeNames.Count; }
    /// <summary>
    /// Removes from both lists so their indices stay aligned.
    /// </summary>
    public void RemoveAttribute(int index) {
      attributeNames.RemoveItem(index);
      attributeValues.RemoveItem(index);
    }
  }
}
