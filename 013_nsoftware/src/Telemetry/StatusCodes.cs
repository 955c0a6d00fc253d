/*
 * Gives three inherited static members the distinct values 0, 1 and 2.
 */
namespace Telemetry {
  using System.Runtime;
  
  sealed class StatusCodes : StatusBase
  {
    /// <summary>
    /// Runs once, when StatusCodes is first used.
    /// </summary>
    static StatusCodes()
    {
      c = 0;
      K = 1;
      n = 2;
    }
  }
}
