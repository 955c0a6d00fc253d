/*
 * Passes both objects unchanged to the base class to form a pair.
 */
namespace zalveZo {
  internal sealed class PairedObject : Eh
  {
    public PairedObject(object first, object second) : base(first, second)
    {
    }
  }
}
