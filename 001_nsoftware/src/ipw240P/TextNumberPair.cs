/*
 * Holds a mutable string and integer pair, read with g and X and changed with i and o. The default
 * text is empty and the default number is zero. Clone makes a member-wise copy.
 */
using dxN = AeadCipher.CloneableBase;
using System;

namespace ipw240P {
  internal sealed class TextNumberPair : dxN {
    private string text; // Type String
    private int number; //Type int

    public TextNumberPair() : this("", 0) {}

    public TextNumberPair(string aValue) : this(aValue, 0) {}

    public TextNumberPair(string aValue, int aValue1) {
      this.text = aValue;
      number = aValue1;
    }

    public string g() {
      return this.text;
    }

    public int X() {
      return number;
    }

    public void i(string aValue) {
      this.text = aValue;
    }

    public void o(int aValue) {
      number = aValue;
    }

    public override Object Clone() {
      return MemberwiseClone();
    }
  }
}
