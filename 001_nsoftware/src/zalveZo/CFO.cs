/*
 * Sends compressed output through one of two writers picked once by mode: 0 selects a CFu, any
 * other value a CFh. The chosen writer is started in the constructor, takes data through M and is
 * completed by tE.
 */
using System;
using System.Threading.Tasks;

namespace zalveZo
{
  internal sealed class CFO
  {
    private int mode = 0;
    CFu rawWriter = null;
    CFh framedWriter = null;

    /// <summary>
    /// Only the writer for the given mode is created and the other stays null. Its R or H runs at
    /// once, before any data can reach M.
    /// </summary>
    public CFO(COS output, Ctu options, long length, int mode)
    {
      this.mode = mode;
      if (mode == 0) {
        this.rawWriter = new CFu(output, options, length);
        this.rawWriter.R();
      }
      else {
        this.framedWriter = new CFh(output, options);
        this.framedWriter.H();
      }

    }

    public async Task M(byte[] data, int offset, int count)
    {
      if (mode == 0) {
        await this.rawWriter.e(data, offset, count);
        return;
      }
      await this.framedWriter.s(data, offset, count);
    }

    /// <summary>
    /// Call once after the last M. In mode 0, K runs synchronously and nothing is awaited.
    /// </summary>
    public async Task tE()
    {
      if (mode == 0) {
        this.rawWriter.K();
        return;
      }
      await this.framedWriter.K();
    }
  }
}
