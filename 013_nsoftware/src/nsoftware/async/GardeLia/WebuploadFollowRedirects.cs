/*
 * Redirect handling for web uploads, with zero meaning redirects are not followed.
 */
namespace nsoftware.@async.GardeLia {
  public enum WebuploadFollowRedirects
  {
    frNever = 0,
    frAlways = 1,
    frSameScheme = 2,
  }

}
