using ipc220B;
using System;
using System.Net.Sockets;
using System.Threading;
using System.Collections;

namespace ipc220B
{
  internal abstract class    Qjj  : jAQ    , jWT

  {

    /// <summary>
    /// 0 when EE connects in blocking mode, 1 otherwise; V and G only touch the owner's error and
    /// call jAb.L while it is 0.
    /// </summary>
    private int connectMode = 0;
    private bool optionFlag1 = false;

    protected jSz meb = null;
    protected Socket mec = null;
    protected Socket med = null;





    protected bool mee = false;
    protected bool F = true;
    protected int mef = 0;
    protected bool t = true;



    /// <summary>
    /// Circular receive buffer. One slot is always left free, so mei equal to S means empty, and
    /// 65537 bytes hold at most 65536 unread bytes.
    /// </summary>
    protected byte[] meg = null;
    protected byte[] meh = null;


    /// <summary>
    /// mei is where unread data starts, j is how far the current scan has got, and S is where the
    /// next received byte goes. All three are indexes into meg, and they wrap through x.
    /// </summary>
    protected int mei = 0;
    protected int j = 0;
    protected int S = 0;
    /// <summary>
    /// Connection state. The blocking connect waits for 1, and O sets 2 after a zero-length
    /// receive. ProcessBuffer finishes the close once the buffer drains in state 2, and skips
    /// receive-driven passes in state 0.
    /// </summary>
    protected int r = 0;
    /// <summary>
    /// Set by O once any data has been received. nR reads it to choose where the first stream data
    /// comes from.
    /// </summary>
    protected bool E = false;
    protected bool i = false;

    protected Thread mej = null;
    protected jAv mek = null;

    protected bool mel = false;
    protected bool mem = false;

    protected bool w = false;
    protected bool men = true;

    private bool optionFlag2 = false;
    private bool optionFlag3 = false;

    private bool singleLineMode = false;
    private int maxLineLength = 2048;
    private int readLimit = 0;
    /// <summary>
    /// CR (13) or LF (10) that ended the last single-line chunk, or -1. ProcessBuffer holds it
    /// until more data shows whether an LF follows a CR.
    /// </summary>
    private int lastEolChar = -1;

    /// <summary>
    /// meq is the byte count for the current rate window, which starts at rateWindowStart. mes is
    /// when the window was last reset, and mer totals all received bytes.
    /// </summary>
    protected long meq = 0;
    protected long mer = 0;
    private long bandwidthLimit = 0;
    private long rateWindowStart = 0;
    protected long mes = 0;
    private bool processing = false;




    private byte[] eol = jAQ.A;
    private bool closeAfterStream = false;
    private bool finishStreamOnStop = false;

    /// <summary>
    /// h means the next O hands the stream the data in meg at mei rather than in mex. y means the
    /// stream has ended and O must detach it.
    /// </summary>
    protected bool h = false;
    protected bool y = false;
    protected jWH mew = null;
    protected byte[] mex = null;
    /// <summary>
    /// Last value taken from mew.bl(). W and K refresh it, and O clears it when a finished stream
    /// is detached.
    /// </summary>
    private Hashtable streamInfo = null;

    public Qjj(jSz owner, Socket socket, Object syncRoot) : base(syncRoot)
    {
      meb = owner;
      med = socket;
      meg = new byte[65537];
    }
    public override void wh(bool disposing)
    {
      meb = null;
      med = null;
      base.wh(disposing);
    }

    public void bP(Object socket)
    {
      EE(false, false);
      mec = null;
      med = (Socket)socket;
    }
    public Object nt()
    {
      return mec;
    }
    public void nJ(bool enabled)
    {
      lock(l)
      {
        t = enabled;
        if (enabled)
        {
          qo();
        }
      }
    }

    public bool no()
    {
      return optionFlag2;
    }
    public void bJ(bool value)
    {
      optionFlag2 = value;
    }
    public bool ny()
    {
      return optionFlag3;
    }
    public void nE(bool value)
    {
      optionFlag3 = value;
    }
    public bool nP()
    {
      return singleLineMode;
    }
    public void nF(bool value)
    {
      lock(l)
      {
        singleLineMode = value;
        if (t)
        {
          qo();
        }
      }
    }

    public byte[] qF()
    {
      lock(l)
      {
        return eol;
      }
    }
    public void nD(byte[] value)
    {
      lock(l)
      {
        eol = value;
        if (t)
        {
          qo();
        }
      }
    }

    public int nh()
    {
      lock(l)
      {
        return maxLineLength;
      }
    }
    /// <summary>
    /// Growing past the buffer size copies the unread bytes to the start of a new value+1 array and
    /// rebases the indexes. For example, with mei=65000, S=100 and j=65010 in a 65537 array,
    /// count=637, scan=10, and afterwards mei=0, j=10, S=637.
    /// </summary>
    public void nt(int value)
    {
      lock(l)
      {
        if (value >= meg.Length)
        {
          int count = x(S, -mei);
          int scan = x(j, -mei);
          byte[] grown = new byte[value + 1];
          d(grown, count);
          meg = grown;
          mei = 0;
          j = scan;
          S = count;
        }
        maxLineLength = value;
        if (t)
        {
          qo();
        }
      }
    }

    public int qt()
    {
      lock(l)
      {
        return readLimit;
      }
    }
    public void ng(int value)
    {
      lock(l)
      {
        readLimit = value;
        if (t)
        {
          qo();
        }
      }
    }

    public bool qE()
    {
      return mel;
    }
    /// <summary>
    /// Clearing mem here means the auto-close in ProcessBuffer's finally block needs mem set again
    /// after this call.
    /// </summary>
    public void nP(bool value)
    {
      mem = false;
      mel = value;
    }

    public bool qi()
    {
      return w;
    }
    public void nh(bool value)
    {
      w = value;
    }

    public int qv()
    {
      return mef;
    }

    public bool nq()
    {
      return optionFlag1;
    }
    public void bk(bool value)
    {
      optionFlag1 = value;
    }
    public long nb()
    {
      return bandwidthLimit;
    }
    public void bu(long value)
    {
      bandwidthLimit = value;
    }
    public bool nn()
    {
      return men;
    }
    public void bR(bool value)
    {
      men = value;
    }
    public Hashtable W()
    {
      if (mew != null) streamInfo = mew.bl();
      return streamInfo;
    }

    /// <summary>
    /// Runs a delivery pass that ignores the connection state, so new settings apply to data
    /// already buffered.
    /// </summary>
    public void qo()
    {
      ProcessBuffer(true);
    }
    /// <summary>
    /// With connect true, the blocking mode polls meb.vE until state 1 and throws 1120 if mec
    /// becomes null first. If any jAv occurs, the code notes whether a closed connection still had
    /// buffered data before K clears it, so that nz is reported only in that case. With connect
    /// false, the call does nothing when already disconnected.
    /// </summary>
    public void EE(bool connect, bool blocking)
    {
      if (connect)
      {
        connectMode = blocking ? 0 : 1;
        mee = false;
        try
        {
          qg();
          if (connectMode == 0)
          {
            while (!U())
            {
              if (mec == null)
                throw new jAv(1120, "Connection dropped by remote host.");
              meb.vE();
            }
          }
        }
        catch (jAv ex)
        {
          bool pendingData = r == 2 && e();
          K();
          if (pendingData) nz(mek);
          throw ex;
        }
      }
      else
      {
        if (mec == null)
          return;
        K();
        nz(mek);
      }
    }

    public void nu(byte[] buffer)
    {
      tw(buffer, 0, buffer.Length);
    }
    public void tw(byte[] buffer, int offset, int count)
    {
      lock(l)
      {
        if (mec == null)
          throw new jAv(1117, "Action impossible while not connected.");
      }
      I(buffer, offset, count, 1, F);
    }

    public void Fh(byte[] buffer, int offset, int count, int flags)
    {
      I(buffer, offset, count, flags, true);
    }
    /// <summary>
    /// When mee has not been set since the last send, a non-blocking send calls G and fails with
    /// 135. mee is cleared before every send goes ahead.
    /// </summary>
    public void I(byte[] buffer, int offset, int count, int flags, bool blocking)
    {
      lock(l)
      {
        if (!mee && !blocking)
        {
          G();
          throw new jAv(135, "Operation would block.");
        }
        mee = false;
      }

      meb.d(0, buffer, offset, count);

      if (mew != null)
        mew.Fq(buffer, offset, count, flags);
      else
        Fi(buffer, offset, count, flags, blocking);
    }

    /// <summary>
    /// Copies count bytes starting at mei into target, splitting the copy when the data runs past
    /// the end of meg. For example, with length 10, mei=8 and count 5, it copies 2 bytes from index
    /// 8 and then 3 from index 0.
    /// </summary>
    protected void d(byte[] target, int count)
    {
      if (S > mei)
      {
        Array.Copy(meg, mei, target, 0, count);
      }
      else
      {
        if (!(mei + count > meg.Length))
        {
          Array.Copy(meg, mei, target, 0, count);
        }
        else
        {
          Array.Copy(meg, mei, target, 0, meg.Length - mei);
          int tail = count - (meg.Length - mei);
          Array.Copy(meg, 0, target, meg.Length - mei, tail);
        }
      }
    }

    /// <summary>
    /// Scans forward from j, one position per pass, for the terminator, stopping as soon as
    /// termLength bytes are no longer available. The length cap is maxLineLength, lowered to
    /// readLimit when that is positive. It is checked before each match, so reaching the cap yields
    /// exactly limit bytes and leaves found false. On a match, the chunk leaves out the terminator
    /// and j moves past it. If meh is set it is reused, and the real length goes to meb.lha. Null
    /// means more data is needed.
    /// </summary>
    protected byte[] L(byte[] terminator, ref bool found)
    {
      int next = j;
      int step = 0;
      int termLength = terminator.Length;
      byte[] result = null;

      int limit = nh();
      if (qt() > 0)
      {
        limit = Math.Min(qt(), limit);
      }

      while ((next = to(j, step, termLength)) != -1)
      {
        j = next;

        if (limit > 0)
        {
          int available = x(j, -mei);
          if (available == limit)
          {
            if (meh != null)
            {
              result = meh;
              meb.lha = limit;
            }
            else
            {
              result = new byte[limit];
            }
            d(result, limit);
            break;
          }
        }

        int pos = j;
        int matched = 0;
        while (matched < termLength && meg[pos] == terminator[matched])
        {
          pos = x(pos, 1);
          matched++;
        }
        if (matched == termLength)
        {
          // With mei=0 and "ab\r\n" buffered, a match at j=2 gives pos=4 and a length of 4-0-2=2.
          int length = x(pos, -mei) - termLength;
          if (meh != null)
          {
            result = meh;
            meb.lha = length;
          }
          else
          {
            result = new byte[length];
          }
          d(result, length);
          j = pos;
          found = true;
          break;
        }
        step = 1;
      }

      return result;
    }

    /// <summary>
    /// Returns start+step, wrapped, if at least needed unread bytes begin there, and -1 otherwise.
    /// </summary>
    protected int to(int start, int step, int needed)
    {
      int next = x(start, step);
      return x(S, -next) >= needed ? next : -1;
    }
    /// <summary>
    /// Wraps by a single buffer length, so delta must lie within plus or minus meg.Length.
    /// </summary>
    protected int x(int index, int delta)
    {
      int result = index + delta;
      if (result < 0)
        result = result + meg.Length;
      else if (!(result < meg.Length))
        result = result - meg.Length;
      return result;
    }

    /// <summary>
    /// Single-line split: the first CR or LF ends the chunk. It is left out of the result and j
    /// moves past it.
    /// </summary>
    protected byte[] x()
    {
      int next = j;
      int step = 0;
      byte[] result = null;

      while ((next = to(j, step, 1)) != -1)
      {
        j = next;
        int ch = meg[j];
        if (ch == 10 || ch == 13)
        {
          j = x(j, 1);
          int length = x(j, -mei) - 1;
          if (meh != null)
          {
            result = meh;
            meb.lha = length;
          }
          else
          {
            result = new byte[length];
          }

          d(result, length);
          lastEolChar = ch;
          break;
        }
        step = 1;
      }

      return result;
    }

    /// <summary>
    /// Fallback split, used when no terminator match is available. It returns limit bytes when at
    /// least that many are buffered, or everything buffered when eol is empty, and null otherwise.
    /// </summary>
    protected byte[] L()
    {
      int limit = nh();
      if (qt() > 0)
      {
        limit = Math.Min(qt(), limit);
      }

      byte[] result;
      int available = x(S, -mei);
      if (limit > 0 && available >= limit)
      {
        if (meh != null)
        {
          result = meh;
          meb.lha = limit;
        }
        else
        {
          result = new byte[limit];
        }
        d(result, limit);
        j = x(mei, limit);
        return result;
      }
      if (eol.Length == 0)
      {
        int remaining = x(S, -mei);
        if (meh != null)
        {
          result = meh;
          meb.lha = remaining;
        }
        else
        {
          result = new byte[remaining];
        }
        d(result, remaining);
        j = S;
        return result;
      }
      return null;
    }

    /// <summary>
    /// Contiguous free space from S, which is what tF can copy in one step. When mei is 0 the last
    /// slot is held back so that S never lands on mei.
    /// </summary>
    protected int N()
    {
      int space;
      if (S >= mei)
      {
        space = meg.Length - S;
        if (mei == 0)
        {
          space = space - 1;
        }
      }
      else
      {
        space = mei - S - 1;
      }
      return space;
    }

    protected bool e()
    {
      return mei != S;
    }

    protected bool U()
    {
      lock(l)
      {
        return r == 1;
      }
    }

    /// <summary>
    /// The stream is asked to finish through bX only while the connection state is neither 0 nor 2.
    /// The subclass's qP runs last, under the lock.
    /// </summary>
    protected void K()
    {
      lock(l)
      {
        if (mew != null)
        {
          if (r != 0 && r != 2)
          {
            mew.bX();
          }

          streamInfo = mew.bl();
          mew = null;
          mex = null;
          y = h = false;
        }

        qP();
      }
    }
    protected void V()
    {
      if (connectMode == 0)
      {
        jAb.L(l);
      }

      meb.hv(0);

      nk(null);

      if (mec != null)
      {
        qD();
      }
    }
    protected void G(jAv error)
    {
      if ((connectMode == 0) && (((jAQ)meb).E == null))
      {
        ((jAQ)meb).E = error;
      }
      nk(error);

      jAb.L(l);
    }

    /// <summary>
    /// Returns at once when no limit is set, because CurrentRate gives -1. Otherwise it keeps
    /// calling meb.vE until the measured rate drops to bandwidthLimit or below.
    /// </summary>
    protected void c()
    {
      long rate = CurrentRate();
      if (rate < 0)
      {
        return;
      }

      while (rate > bandwidthLimit)
      {
        meb.vE();
        rate = CurrentRate();
      }
    }
    /// <summary>
    /// While a stream is attached, received bytes go to it instead of the buffer, and count becomes
    /// 0. When y marks a finished stream, bytes left in mex are copied into meg at S, wrapping at
    /// the end of the array, and the stream is detached. For example, with S=65530 and count 20, 7
    /// bytes go to the end and 13 go to index 0. A count of 0 or less on an open connection moves
    /// it to state 2.
    /// </summary>
    protected void O(int count)
    {
      try
      {
        if (count > 0)
        {
          mer = mer + (long)count;
          if (mew != null)
          {
            if (h)
            {
              mew.ti(meg, mei, count);
              h = false;
            }
            else
            {
              mew.ti(mex, 0, count);
            }

            count = 0;
          }

          byte[] source = meg;
          int sourceOffset = S;
          if (y)
          {
            if (mex != null)
            {
              int first = Math.Min(count, meg.Length - S);
              Array.Copy(mex, 0, meg, S, first);
              Array.Copy(mex, first, meg, 0, count - first);
              source = mex;
              sourceOffset = 0;
            }
            else
            {
              count = 0;
            }

            y = false;
            streamInfo = null;
            mew = null;
            mex = null;
          }

          if (mew == null)
          {
            meb.d(1, source, sourceOffset, count);
          }

          S = x(S, count);
          E = true;
        }
        else
        {
          if (r != 0)
            r = 2;
        }

        qo();
      }
      catch(Exception)
      {
      }
    }
    /// <summary>
    /// Only one pass runs at a time: a reentrant call, or a call while meb.E names another thread,
    /// only calls jAb.L and returns. The loop stops if mec changes while chunks are being
    /// delivered. Each chunk is consumed by setting mei to j before hv and Ei run.
    /// </summary>
    private void ProcessBuffer(bool fromReceive)
    {
      if (fromReceive && r == 0)
      {
        return;
      }

      if (processing || ((meb.E != null) && (Thread.CurrentThread != meb.E)))
      {
        jAb.L(l);
        return;
      }

      processing = true;

      try
      {
        Object socket = mec;
        while (socket == mec)
        {
          byte[] chunk;

          if (lastEolChar != -1)
          {
            if (!e())
            {
              break;
            }

            // A CR that ended the last single-line chunk swallows one LF that follows it, so CRLF
            // does not produce an extra empty line.
            if ((lastEolChar == 13) && (meg[j] == 10))
            {
              j = x(j, 1);
              mei = j;
            }

            lastEolChar = -1;
          }

          if (!t)
          {
            break;
          }

          if (e())
          {
            if (nP() && ((chunk = x()) != null))
            {
              mei = j;
              meb.hv(chunk == meh ? meb.lha : chunk.Length);

              Ei(chunk, true);
            }
            else if (eol.Length != 0)
            {
              bool found = false;
              chunk = L(eol, ref found);
              if (chunk != null)
              {
                mei = j;
                meb.hv(chunk == meh ? meb.lha : chunk.Length);

                Ei(chunk, found);
              }
              else if ((chunk = L()) != null)
              {
                mei = j;
                meb.hv(chunk == meh ? meb.lha : chunk.Length);

                Ei(chunk, false);
              }
              else
              {
                // The connection has closed and no complete chunk remains, so the partial bytes
                // are dropped.
                if (fromReceive && r == 2)
                {
                  mei = j = S;
                }

                break;
              }
            }
            else if ((chunk = L()) != null)
            {
              mei = j;
              meb.hv(chunk == meh ? meb.lha : chunk.Length);

              Ei(chunk, false);
            }
            else
            {
              if (fromReceive && r == 2)
              {
                mei = j = S;
              }

              break;
            }
          }
          else
          {
            if (fromReceive && r == 2)
            {
              mei = j = S;
            }

            break;
          }
        }
      }
      finally
      {
        processing = false;

        if (mel && mem && !e())
        {
          mem = false;
          EE(false, false);
        }
      }

      // The close is reported only after all buffered data has been delivered.
      if (fromReceive && r == 2 && !e())
      {
        K();
        nz(mek);
        mek = null;
      }
      if (fromReceive && (r == 1))
      {
        qq();
      }
    }
    /// <summary>
    /// Times from Qko.I are divided by 1000 in the rate, so they are treated as milliseconds. The
    /// window resets after more than 60000 of them, even when no limit is set. For example,
    /// meq=50000 over 2000 elapsed gives 25000 per second.
    /// </summary>
    private long CurrentRate()
    {
      lock(l)
      {
        long now = Qko.I();
        if (now - mes > 60000)
        {
          mes = rateWindowStart = now;
          meq = 0;
        }
        if (!(bandwidthLimit > 0))
        {
          return -1;
        }
        if (!(now - rateWindowStart > 0))
        {
          return 0;
        }
        if (meq < 0)
        {
          meq = 0;
        }
        return (long)((double)meq / (((double)(now - rateWindowStart)) / 1000));
      }
    }

    protected virtual bool d()
    {
      throw new NotSupportedException();
    }
    protected virtual void qg()
    {
      throw new NotSupportedException();
    }
    protected virtual void qP()
    {
      throw new NotSupportedException();
    }
    public virtual void qq()
    {
      throw new NotSupportedException();
    }
    public virtual void Fi(byte[] buffer, int offset, int count, int flags, bool blocking)
    {
      throw new NotSupportedException();
    }

    public virtual void nk(jAv error)
    {
      meb.mx(error);
    }
    public virtual void nz(jAv error)
    {
      if (meb != null)
      {
        meb.ms(error);
      }
    }
    public virtual void Ei(byte[] data, bool eolFound)
    {
      meb.U(data, eolFound);
    }
    public virtual void wJ(jAv error)
    {
      meb.mN(error);
    }
    public virtual void qD()
    {
      meb.rj();
    }
    public virtual void G()
    {
      meb.rS();
    }
    public virtual void ES(int code, byte[] data)
    {
      meb.tq(code, data);
    }

    /// <summary>
    /// Copies only as many bytes as fit contiguously. For example, with 10 free and 25 offered it
    /// copies 10 and returns 10, and the caller must offer the rest again.
    /// </summary>
    public int tF(byte[] buffer, int offset, int count)
    {
      int copied = Math.Min(count, N());
      Array.Copy(buffer, offset, meg, S, copied);

      meb.d(1, buffer, offset, copied);

      S = x(S, copied);
      qo();
      return copied;
    }

    /// <summary>
    /// The code is stored in mef only after Fi returns. vi later passes mef along with the data to
    /// ES.
    /// </summary>
    public void FF(byte[] buffer, int offset, int count, int flags, int code)
    {
      Fi(buffer, offset, count, flags, true);
      mef = code;
    }

    public void vi(byte[] data)
    {
      ES(mef, data);
    }

    public void vS(jAv error)
    {
    }
    public void bw()
    {
    }

    /// <summary>
    /// Called when a stream ends. The next O detaches it and moves any bytes left in mex into the
    /// buffer. If closeAfterStream is set, close also puts the connection into state 2.
    /// </summary>
    public void vm(bool close)
    {
      lock(l)
      {
        y = true;
        h = false;
        if (mew != null)
        {
          streamInfo = mew.bl();
          mew = null;
        }

        jAb.L(l);
      }
      if (close && closeAfterStream)
      {
        r = 2;
      }
    }
    public void bo()
    {
      meb.vE();
    }

    public jWH qn()
    {
      return mew;
    }
    public void nl(bool value)
    {
      closeAfterStream = value;
    }
    public bool qm()
    {
      return closeAfterStream;
    }
    public void ny(bool value)
    {
      finishStreamOnStop = value;
    }
    public bool qS()
    {
      return finishStreamOnStop;
    }
    /// <summary>
    /// The socket is switched to blocking mode and a 20480-byte buffer is allocated for the stream.
    /// If data has already been received, ProcessBuffer is unlocked and the subclass's qq runs at
    /// once.
    /// </summary>
    public void nR(jWH stream)
    {
      mec.Blocking = true;
      mex = new byte[20480];

      h = !E;
      y = false;
      mew = stream;
      mew.vu(this);

      if (E)
      {
        processing = false;
        qq();
      }
    }
    /// <summary>
    /// Either asks the stream to finish or detaches it at once, then waits under the lock, calling
    /// meb.vE, until mew is null. Afterwards the socket's blocking mode goes back to F.
    /// </summary>
    public void qb()
    {
      lock(l)
      {
        if (mew != null)
        {
          if (finishStreamOnStop)
          {
            mew.bX();
          }
          else
          {
            streamInfo = mew.bl();
            mew = null;
            y = true;
            h = false;
          }
        }

        while (mew != null)
        {
          meb.vE();
        }
      }

      if (mec != null) mec.Blocking = F;
    }
    public bool qw()
    {
      return E;
    }
    public void nX(bool value)
    {
      E = value;
    }

  }

}
