/*
 * Sealed subclass of DVS that only forwards its four constructors to the base.
 */
namespace ipz220c {
  internal sealed class DDe : DVS {
    public DDe() { }
    public DDe(string g) : base(g) { }
    public DDe(string g, string j) : base(g, j) { }
    public DDe(string g, DGm j) : base(g, j) { }
  }
}
