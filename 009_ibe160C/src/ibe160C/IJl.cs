/*
 * Holds one parsed schema: its release, its document type, the list of top-level loops, and the
 * segment table that T(tag) searches by tag.
 */
using System.Collections;

namespace ibe160C
{
  internal sealed class IJl : uK
  {
    private Hashtable segments;
    private string documentType = "";
    private string release = "";
    private EngineArrayList transactionSets = new EngineArrayList();

    public string T()
    {
      return this.documentType;
    }

    public void v(string value)
    {
      this.documentType = value;
    }

    public string q()
    {
      return this.release;
    }

    public void C(string value)
    {
      this.release = value;
    }

    public IJn w(int index)
    {
      return (IJn)this.transactionSets.T(index);
    }

    public int x()
    {
      return this.transactionSets.j();
    }

    public void b(EngineArrayList value)
    {
      this.transactionSets = value;
    }

    public void x(Hashtable value)
    {
      this.segments = value;
    }

    /// <summary>
    /// segments stays unset until x(Hashtable) is called, which ParseSchema does before it returns
    /// the schema.
    /// </summary>
    public IJC T(string tag)
    {
      return (IJC)wx.M(this.segments, tag);
    }
  }
}
