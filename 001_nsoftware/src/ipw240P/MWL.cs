/*
 * Stores two integers passed to its constructor in private fields.
 */
namespace ipw240P {
internal sealed class MWL {
  private int firstValue = 0;
  private int secondValue = 0;
  internal MWL (int c, int f) { firstValue = c; secondValue = f; }
}
}
