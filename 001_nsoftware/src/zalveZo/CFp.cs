/*
 * Reads compressed input by delegating every call to one inner reader chosen by mode: CFm for 0,
 * CFl for any other value. s must run before reading to handle the stream's header, and B reports
 * a length that depends on the mode. Closing is controlled by a flag that is passed down to the
 * inner reader too.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Threading;

namespace zalveZo
{
  internal sealed class CFp : COS
  {
    private COS source = null;
    private int mode = 0;

    private CFm rawReader = null;
    private CFl framedReader = null;

    private bool closeSource = false;

    /// <summary>
    /// Only the selected reader is created; the other field stays null.
    /// </summary>
    public CFp(COS source, int mode) : base()
    {
      this.source = source;
      this.mode = mode;
      if (mode == 0) {
        this.rawReader = new CFm(source);
      }
      else {
        this.framedReader = new CFl(source);
      }

    }

    public override int Sf()
    {
      if (mode == 0) {
        return rawReader.Sf();
      }
      else {
        return framedReader.Sf();
      }
    }

    public override int j(byte[] buffer, int offset, int count)
    {
      if (mode == 0) {
        return rawReader.j(buffer, offset, count);
      }
      else {
        return framedReader.j(buffer, offset, count);
      }
    }

    public async override Task<int> N(byte[] buffer, int offset, int count, CancellationToken token)
    {
      if (mode == 0) {
        return await rawReader.N(buffer, offset, count, token);
      }
      return await framedReader.N(buffer, offset, count, token);
    }


    /// <summary>
    /// In mode 0 this reads the uncompressed-length header through K.
    /// </summary>
    public async Task s()
    {
      if (mode == 0)
        rawReader.K();
      else
        await framedReader.y();
    }

    /// <summary>
    /// Mode 0 gives the length parsed by s, or 0 before it runs. Other modes return the source's
    /// own Sv.
    /// </summary>
    public long B()
    {
      if (mode == 0)
        return rawReader.R();
      return source.Sv();
    }

    /// <summary>
    /// Stores the flag here and forwards it to the inner reader.
    /// </summary>
    public void s(bool close)
    {
      this.closeSource = close;
      if (mode == 0) {
        rawReader.a(close);
      }
      else {
        framedReader.o(close);
      }
    }

    /// <summary>
    /// Closes this object's source only when s(true) was called; the inner reader's St is not
    /// invoked.
    /// </summary>
    public override void St()
    {
      if (closeSource) {
        try {
          source.St();
        }
        catch (IOException e) {
          throw new CpJ(e);
        }

      }

    }
  }
}
