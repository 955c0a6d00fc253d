/*
 * Keeps a typed list of mmX items. EP and El create a fresh list and a fresh item for zt, and yf
 * accepts only another mmE as its copy source.
 */
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Sockets;

namespace sbx220x
{
  [Eg("CRLList", "CRL")]
  public class mmE : zt
  {
    protected internal mmX v(int index)
    {
      // The as cast turns an entry of any other type into null.
      return ((zt) this).v(index) as mmX;
    }

    public override zt EP()
    {
      return (zt) new mmE();
    }

    public override zn El()
    {
      return (zn) new mmX();
    }

    public mmE()
    {
    }

    public override void Es()
    {
      base.Es();
    }

    public override void yf(zt source)
    {
      if (!(source is mmE))
        zQ.o();
      base.yf(source);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public mmX e(int index)
    {
      return this.v(index);
    }
  }
}
