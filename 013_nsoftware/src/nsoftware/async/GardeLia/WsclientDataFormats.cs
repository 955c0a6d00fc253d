/*
 * Wsclient data formats; values jump from 2 to 9, so integer casts must not assume a contiguous
 * range.
 */
namespace nsoftware.@async.GardeLia {
  public enum WsclientDataFormats
  {
    dfAutomatic = 0,
    dfText = 1,
    dfBinary = 2,
    dfPing = 9,
    dfPong = 10,
  }

}
