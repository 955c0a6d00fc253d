/*
 * Line list for deposits; AddLine wraps each incoming string in a new DepositLine2.
 */
namespace App.Transactions      {
internal sealed class DepositLineList2 : LineGroupBase {
  internal DepositLineList2(object d, string h, string l, string v, string y, int z, int aa, int ab) : base(d, h, l, v, y, z, aa, ab) {
  }




  public override void AddLine(string d) {
    Lines.Add(new DepositLine2(d));
  }
}

}
