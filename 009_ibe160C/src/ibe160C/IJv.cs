/*
 * Describes one element of a segment definition, which becomes a composite once components are
 * added. IJE fills it from schema keys, and the getters return the constructor defaults for any
 * key that was absent.
 */
namespace ibe160C
{
  internal sealed class IJv : uK
  {
    private bool required;
    private int repeat;
    private int minLength;
    private int maxLength;
    private int count;
    private string id = "";
    private string name = "";
    private string description = "";
    private string dataType = "";
    private EngineArrayList qualifiers = new EngineArrayList();
    private EngineArrayList components = new EngineArrayList();

    /// <summary>
    /// Defaults are minimum length 0, maxLength -1, not required, repeat 1 and count 1. An element
    /// that names none of these keys still has defined values.
    /// </summary>
    public IJv()
    {
      this.minLength = 0;
      this.maxLength = -1;
      this.required = false;
      this.repeat = 1;
      this.count = 1;
    }

    public string A()
    {
      return this.dataType;
    }

    public void U(string value)
    {
      this.dataType = value;
    }

    public string w()
    {
      return this.id;
    }

    public void K(string value)
    {
      this.id = value;
    }

    public string m()
    {
      return this.name;
    }

    public void H(string value)
    {
      this.name = value;
    }

    public string d()
    {
      return this.description;
    }

    public void q(string value)
    {
      this.description = value;
    }

    public bool H()
    {
      return this.required;
    }

    public void T(string value)
    {
      // After trimming and Iul.j, only 1/yes/true and 0/no/false are accepted. Example: " 1 "
      // becomes "1" and sets required. Any other text throws code 202 and leaves required
      // unchanged.
      string str = Iul.j(value.Trim());
      if ((str.Equals("1")) || (str.Equals("yes")) || (str.Equals("true"))) {
        this.required = true;
      } else {
        if ((str.Equals("0")) || (str.Equals("no")) || (str.Equals("false"))) {
          this.required = false;
        }
        else
          throw new EdiEngineException(202, "Error parsing boolean value.");
      }
    }

    public int n()
    {
      return this.repeat;
    }

    public void P(int value)
    {
      this.repeat = value;
    }

    public int G()
    {
      return this.minLength;
    }

    public void y(int value)
    {
      this.minLength = value;
    }

    public int e()
    {
      return this.maxLength;
    }

    public void F(int value)
    {
      this.maxLength = value;
    }

    public int b()
    {
      return this.count;
    }

    public void v(int value)
    {
      this.count = value;
    }

    public bool i()
    {
      return this.components.j() > 0;
    }

    public int r()
    {
      return this.components.j();
    }

    public IJv d(int index)
    {
      // An index outside the list returns null instead of throwing. UO follows the same rule for
      // qualifiers.
      if ((index < 0) || (index >= this.components.j())) {
        return null;
      }
      return (IJv)this.components.T(index);
    }

    public void i(IJv component)
    {
      this.components.Add(component);
      // An element with components carries no data type of its own, so a datatype read earlier is
      // cleared here. A datatype key read after this call still sets one.
      this.dataType = "";
    }

    public void Z(IJu qualifier) {
      this.qualifiers.Add(qualifier);
    }

    public int q()
    {
      return this.qualifiers.j();
    }

    public IJu UO(int index)
    {
      if ((index < 0) || (index >= this.qualifiers.j())) {
        return null;
      }
      return (IJu)this.qualifiers.T(index);
    }
  }
}
