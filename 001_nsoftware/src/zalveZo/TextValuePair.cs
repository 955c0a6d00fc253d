/*
 * Holds a mutable text and integer pair with getters and setters, and copies it through Clone.
 */
using Cpd = AeadCipher.CloneableBase;
#pragma warning disable CS0219

namespace zalveZo {
  #region TextValuePair

  internal sealed class TextValuePair : Cpd {
    private string text;
    private int value;

    /// <summary>
    /// Defaults to empty text and a value of zero.
    /// </summary>
    public TextValuePair() : this("", 0) { }

    public TextValuePair(string text) : this(text, 0) { }

    public TextValuePair(string text, int value) {
      this.text = text;
      this.value = value;
    }

    public string GetText() {
      return this.text;
    }

    public int GetValue() {
      return this.value;
    }

    public void SetText(string text) {
      this.text = text;
    }

    public void SetValue(int value) {
      this.value = value;
    }

    /// <summary>
    /// MemberwiseClone copies both fields, so setting either field on the copy leaves the original
    /// unchanged.
    /// </summary>
    public override object Clone() {
      return this.MemberwiseClone();
    }
  }
  #endregion TextValuePair
}
