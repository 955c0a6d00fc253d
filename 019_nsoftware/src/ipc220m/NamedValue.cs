/*
 * Holds a name string and a value string, each in its own WyJ field, plus an integer kind that
 * defaults to 2 unless the three-argument constructor supplies it. Equals compares names, values
 * and kind, while Clone and GetHashCode defer to the runtime and base class.
 */
using System;

namespace ipc220m {
internal sealed class NamedValue : WyI
  {
    private int kind;

    private WyJ name = new WyJ();

    private WyJ value = new WyJ();

    // Constructors
    public NamedValue()
    {
      kind = 2;
    }

    public NamedValue(string nameText, string valueText)
    {
      name.X(nameText);
      value.X(valueText);
      kind = 2;
    }

    public NamedValue(string nameText, string valueText, int kindValue)
    {
      name.X(nameText);
      value.X(valueText);
      kind = kindValue;
    }

    // Properties
    public string GetName()
    {
      return name.Y();
    }

    public void SetName(string nameText)
    {
      name.X(nameText);
    }

    public string GetValue()
    {
      return value.Y();
    }

    public void SetValue(string valueText)
    {
      value.X(valueText);
    }

    public int GetKind()
    {
      return kind;
    }

    public void SetKind(int kindValue)
    {
      kind = kindValue;
    }

    // Methods
    public override object Clone()
    {
      // MemberwiseClone copies field references, so the clone shares the same two WyJ objects with
      // the original; only kind is held separately.
      return MemberwiseClone();
    }

    public override bool Equals(object other)
    {
      if (other is NamedValue)
      {
        NamedValue entry = (NamedValue)other;
        // Kind takes part in equality, so matching name and value with kinds 2 and 3 compare
        // unequal.
        return entry.name.ii(name.t()) && entry.value.ii(value.t()) && entry.kind == kind;
      }
      else
      {
        return base.Equals(other);
      }
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
  }
}
