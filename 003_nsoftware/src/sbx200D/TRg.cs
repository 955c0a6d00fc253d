/*
 * Typed list of TRC signatures: Sx makes new TRC items, Sv makes an empty TRg, n casts the item
 * from c(index), and CR refuses to copy from anything but another TRg.
 */
using System.Collections;
using System.Collections.Generic;
namespace sbx200d
{
  [Cg("OfficeSignatureList", "OfficeSignature")]
  public class TRg : gj, IList
  {
    public override gj Sv()
    {
      return new TRg();
    }

    public override gH Sx()
    {
      return new TRC();
    }

    public TRC n(int index)
    {
      TRg list = this;
      return (TRC)list.c(index);
    }

    public TRg() : base()
    {
    }
    public override void SU()
    {
      base.SU();
    }

    public override void CR(gj source)
    {
      if (!(source is TRg))
        ga.y();
      base.CR(source);
    }
  }
}
