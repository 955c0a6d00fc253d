/*
 * Defines three fixed integer status values, 0 to 2, set once by the static constructor before
 * first use.
 */
using nsoftware.GardeLia;

namespace App.Codes {
  internal sealed class StatusCodes : ValueBase {
    public static readonly int Default;
    public static readonly int Primary;
    public static readonly int Secondary;

    static StatusCodes() {
      Default = 0;
      Primary = 1;
      Secondary = 2;
    }
  }
}
