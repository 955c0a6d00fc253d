/*
 * Typed list of TRM signed parts: Sx makes new TRM items, Sv makes an empty TRZ, s casts the item
 * from c(index), and CR refuses to copy from anything but another TRZ.
 */
using System.Collections;
using System.Collections.Generic;
namespace sbx200d
{
  [Cg("OfficeSignedPartList", "OfficeSignedPart")]
  public class TRZ : gj, IList
  {
    public override gj Sv()
    {
      return new TRZ();
    }

    public override gH Sx()
    {
      return new TRM();
    }

    public TRM s(int index)
    {
      TRZ list = this;
      return (TRM)list.c(index);
    }

    public TRZ() : base()
    {
    }
    public override void SU()
    {
      base.SU();
    }

    public override void CR(gj source)
    {
      if (!(source is TRZ))
        ga.y();
      base.CR(source);
    }
  }
}
