/*
 * Holds a name, two long values and a flag, set only by the constructors and read through getters.
 */
using RoY = AeadCipher.CloneableBase;
namespace melnoLor {
  using System;

  internal sealed class ExchangeProperty : RoY {
    private string name;
    private long firstValue;
    private long secondValue;
    private bool flag;

    /// <summary>
    /// Arguments are stored unchecked, so a null propertyName makes GetName return null.
    /// </summary>
    public ExchangeProperty(string propertyName, long first, long second, bool isSet) {
      name = propertyName;
      firstValue = first;
      secondValue = second;
      flag = isSet;
    }

    public ExchangeProperty() {
      name = "";
      firstValue = 0L;
      secondValue = 0L;
      flag = false;
    }

    public string GetName() {
      return name;
    }

    public long GetFirstValue() {
      return firstValue;
    }

    public long GetSecondValue() {
      return secondValue;
    }

    public bool GetFlag() {
      return flag;
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy: the copy shares the name string reference and gets its
    /// own copies of the long and bool fields.
    /// </summary>
    public override Object Clone() {
      return MemberwiseClone();
    }

  }

}
