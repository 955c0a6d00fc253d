/*
 * Reads data through one of two decoders picked once by the constructor's mode: 0 wraps the source
 * in dPz, any other value in dPI, and the unused field stays null. Each read and setup call is
 * forwarded to whichever decoder was built. In mode 0, V() has to finish before X() returns
 * anything but 0, because X() reports the length that V() reads.
 */
namespace ipw240P
{
  using System;
  internal sealed class dPg : dSy
  {
    /// <summary>
    /// Kept for X() in non-zero modes and for yD(), which closes it directly instead of going
    /// through the decoder.
    /// </summary>
    dSy innerStream = null;
    int mode = 0;
    dPz snappyStream = null;
    dPI alternateStream = null;
    bool closeInner = false;
    public dPg(dSy stream, int streamMode)
    {
      this.innerStream = stream;
      mode = streamMode;
      if (streamMode == 0)
      {
        snappyStream = new dPz(stream);
      }
      else
      {
        alternateStream = new dPI(stream);
      }
    }
    public override int yQ()
    {
      if (mode == 0)
      {
        return snappyStream.yQ();
      }
      else
      {
        return alternateStream.yQ();
      }
    }
    public override int a(byte[] buffer, int offset, int count)
    {
      if (mode == 0)
      {
        return snappyStream.a(buffer, offset, count);
      }
      else
      {
        return alternateStream.a(buffer, offset, count);
      }
    }
    public async override System.Threading.Tasks.Task<int> O(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken)
    {
      if (mode == 0)
      {
        return await snappyStream.O(buffer, offset, count, cancellationToken);
      }
      else
      {
        return await alternateStream.O(buffer, offset, count, cancellationToken);
      }
    }
    public async System.Threading.Tasks.Task V()
    {
      if (mode == 0)
      {
        snappyStream.w();
      }
      else
      {
        await alternateStream.b();
      }
    }
    public long X()
    {
      if (mode == 0)
      {
        return snappyStream.V();
      }
      else
      {
        return this.innerStream.yE();
      }
    }
    /// <summary>
    /// Stored here for yD() and also passed on to the chosen decoder.
    /// </summary>
    public void R(bool value)
    {
      closeInner = value;
      if (mode == 0)
      {
        snappyStream.s(value);
      }
      else
      {
        alternateStream.b(value);
      }
    }
    public override void yD()
    {
      if (closeInner)
      {
        try
        {
          this.innerStream.yD();
        }
        catch (System.IO.IOException ex)
        {
          throw new dxQ(ex);
        }
      }
    }
  }
}
