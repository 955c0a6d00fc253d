/*
 * Keeps a list of XrG entries in step with the child nodes of r. Add, Insert, Clear, TM, TB and Wo
 * change both r and the list, while c adds to the list only, for entries whose nodes are already
 * in r.
 */
namespace norviNor
{
  internal sealed class Xrk : VOe, System.ICloneable
  {
    internal Vwn r;
    internal Xrk(Vwn parent)
    {
      r = parent;
    }

    /// <summary>
    /// If children are title, id, entry, this returns 2, so Insert(1) places the node at child
    /// index 3; with no entry child it returns 0.
    /// </summary>
    private int FirstEntryIndex()
    {
      int index = 0;
      int count = r.P();
      for (; index < count; index++)
      {
        if (r.yW(index).U().Equals("entry"))
        {
          break;
        }
      }
      return index == count ? 0 : index;
    }

    public override void Insert(int index, object value)
    {
      int offset = this.FirstEntryIndex();
      r.h(((XrG)value).A(), offset + index);
      base.Insert(index, value);
    }

    public override int Add(object value)
    {
      r.yV(((XrG)value).A());
      return base.Add(value);
    }

    public void c(object value)
    {
      base.Add(value);
    }

    /// <summary>
    /// Removes every "entry" child from r before clearing the list, so other children stay in
    /// place.
    /// </summary>
    public override void Clear()
    {
      while (r.yG("entry") != null) r.yf("entry");
      base.Clear();
    }
    
    internal override bool TM(object value)
    {
      r.yM(((XrG)value).A());
      return base.TM(value);
    }

    internal override void TB(int index)
    {
      int offset = this.FirstEntryIndex();
      r.yB(offset + index);
      base.TB(index);
    }

    internal override void Wo(object value, int index)
    {
      int offset = this.FirstEntryIndex();
      r.h(((XrG)value).A(), offset + index);
      base.Wo(value, index);
    }
  }
}
