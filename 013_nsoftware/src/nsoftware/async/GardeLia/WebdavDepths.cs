/*
 * WebDAV request depth choices, with zero leaving the depth unspecified.
 */
namespace nsoftware.@async.GardeLia {
  public enum WebdavDepths
  {
    dpUnspecified = 0,
    dpResourceOnly = 1,
    dpImmediateChildren = 2,
    dpInfinity = 3,
  }

}
