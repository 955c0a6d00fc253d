/*
 * Wsclient compression choices: none at zero or deflate at one.
 */
namespace nsoftware.@async.GardeLia {
  public enum WsclientCompressionMethods
  {
    cmNone = 0,
    cmDeflate = 1,
  }

}
