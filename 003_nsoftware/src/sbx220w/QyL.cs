/*
 * Holds a name/value string pair in the public fields B and V, plus an extra string R and an int
 * P. Each field can be reached directly, through a get/set method pair, or through a second
 * wrapper layer that calls those methods. ko copies only B and V from another QyL, so R and P keep
 * their own values. Lj returns a fresh, empty instance.
 */
using SBUtils;
using SBConstants;
using System.Security.Cryptography;

namespace sbx220w
{
  [zG("StringNameValuePair", 2305, "")]
  public class QyL:zs
  {
    public string B;
    
    public string l()
    {
      return B;
    }
    
    public void O(string value)
    {
      B = value;
    }
    
    public string V;
    
    public string Q()
    {
      return V;
    }
    
    public void H(string value)
    {
      V = value;
    }
    
    public string R;
    
    public string f()
    {
      return R;
    }
    
    public void S(string value)
    {
      R = value;
    }
    
    public int P;
    
    public int M()
    {
      return P;
    }
    
    public void U(int value)
    {
      P = value;
    }
    
    /// <summary>
    /// Calls zE.Y() when item is not a QyL, then reads B and V from it.
    /// </summary>
    public override void ko(zs item)
    {
      if (!(item is QyL))
        zE.Y();
      B = (item as QyL).B;
      V = (item as QyL).V;
    } // Copy
    
    public override zs Lj()
    {
      return new QyL();
    } // NewItem
    
    /// <summary>
    /// B and V start as empty strings, while R stays null and P stays 0.
    /// </summary>
    public QyL():base()
    {
      B = "";
      V = "";
    }
    
    [zf("", true)]
    public QyL(string name, string value):base()
    {
      B = name;
      V = value;
    }
    
    public override void Lu()
    {
      base.Lu();
    }

    /// <summary>
    /// Wrapper chain: i reads B through l, J reads V through Q, M(string) sets V through H, Y and W
    /// reach R through f and S, and n and x reach P. Note that M() returns P while M(string) sets
    /// V.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public string i() {
      QyL _this = this;
      return _this.l();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string J() {
      QyL _this = this;
      return _this.Q();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void M(string tuIn) {
      QyL _this = this;
      _this.H(tuIn);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string Y() {
      QyL _this = this;
      return _this.f();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void W(string tuIn) {
      QyL _this = this;
      _this.S(tuIn);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int n() {
      QyL _this = this;
      return _this.M();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void x(int tuIn) {
      QyL _this = this;
      _this.U(tuIn);
    }
}
}
