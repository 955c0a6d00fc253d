/*
 * Declares an internal interface of connection operations plus a process-wide static dictionary
 * mapping strings to integers.
 */
using System.Collections.Generic;
using nsoftware.IPWorks;

namespace ipw200L {
  internal interface IConnectionHandler {
    void SetEnabled(bool enabled);
    void Write(byte[] buffer, int offset, int count);
    void HandleCode(int code);
    void Start();
    void Stop();
    void Log(string message);
    bool Accepts(string value);
    void Reset();
    bool IsReady();
  }

  internal sealed class Registry {
    /// <summary>
    /// Starts null, so it must be assigned before any lookup or add.
    /// </summary>
    internal static Dictionary<string, int> Entries;
  }
}
