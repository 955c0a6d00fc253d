/*
 * Sets a, b and c to 0, 1 and 2 for SslResource.
 */
namespace nsoftware.core {
  internal class SslResource : ips81e0 {
    /// <summary>
    /// Runs once, before SslResource is first used.
    /// </summary>
    static SslResource() {
      a = 0;
      b = 1;
      c = 2;
    }
  }
}
