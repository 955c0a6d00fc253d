/*
 * A qualifier is a name plus two lists filled one pair per entry. Code q(i) and description P(i)
 * therefore belong together, and l() counts the entries.
 */
namespace ibe160C
{
  internal sealed class IJu : uK
  {
    private string name = "";

    private EngineArrayList codes = new EngineArrayList();

    private EngineArrayList descriptions = new EngineArrayList();

    public string F()
    {
      return this.name;
    }

    public void r(string value)
    {
      this.name = value;
    }

    public string P(int index)
    {
      return (string)this.descriptions.T(index);
    }

    public void x(string value)
    {
      this.descriptions.Add(value);
    }

    public string q(int index)
    {
      return (string)this.codes.T(index);
    }

    public void T(string value)
    {
      this.codes.Add(value);
    }

    public int l()
    {
      return this.codes.j();
    }
  }
}
