/*
 * Keeps a list of QyL name/value pairs. Lc and Lq supply a new empty list and a new QyL, and R and
 * a cast the item from E(index) to QyL. S looks up a value by name, and Q builds a QyL from a name
 * and value and hands it to i.
 */
using System.Collections;
using SBUtils;
using SBConstants;
using System.Security.Cryptography;

namespace sbx220w
{
  [zr("CStringNameValuePairList", "CStringNameValuePair")]
  public class Qyi:zm, IList
  {
    public override zm Lc()
    {
      return new Qyi();
    }

    public override zs Lq()
    {
      return new QyL();
    }
    
    public QyL R(int index){
      Qyi _this = this;
      return (QyL)_this.E(index);
    }

    public Qyi():base()
    {
    }
    
    public override void Lu() {
      base.Lu();
    }

    /// <summary>
    /// Scans from index 0 and returns the value of the first pair whose name matches under
    /// StringEquals with true as its third argument. No match returns an empty string, which looks
    /// the same as a stored empty value.
    /// </summary>
    public string S(string name) {
      Qyi _this = this;
      string ret = "";
      int i;
      
      i = _this.get_Count()-1;
      for (int L = 0; L <= i; L++) {
        if (SBStrUtils.__Global.StringEquals(_this.R(L).i(), name, true)) {
          ret = _this.R(L).J();
          break;
        }
      }
      
      return ret;
    }

    public int Q(string name, string value){
      Qyi _this = this;
      return _this.i(new QyL(name, value));
    }

    [System.Runtime.CompilerServices.SpecialName]
    public QyL a(int index){
      Qyi _this = this;
      return _this.R(index);
    }
}
}
