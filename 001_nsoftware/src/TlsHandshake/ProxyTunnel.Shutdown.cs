/*
 * Shuts down by passing the current remote host and port to SetValueAsync.
 */
using System.Threading.Tasks;

namespace TlsHandshake
{
  internal partial class ProxyTunnel : ExpectSession, ISslEvents
    {
    public virtual async Task ShutdownAsync2() {
      await SetValueAsync(GetRemoteHost(), GetRemotePort()).ConfigureAwait(false);
    }
      }
  }
