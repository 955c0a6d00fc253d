/*
 * Holds two integers that are set once by the constructor.
 */
using ipw240p;

namespace ipw240p {
internal sealed class Jre {
  private int first = 0;
  private int second = 0;

  internal Jre(int firstValue, int secondValue) {
    first = firstValue;
    second = secondValue;
  }
}

} // end namespace
