using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Collections;

namespace lorrezo{
/// <summary>
/// Received bytes live in the ring buffer lna: S is the first unread byte, lnb the next write
/// position and M the scan position. All three stay within [0, lna.Length).
/// </summary>
internal abstract class Cka : oeV, ozm {
  //members
  protected odo		lmt = null;

  protected Socket 	lmu = null;
  protected Socket  lmv = null;
  protected bool    lmw = false;
  protected bool    lmx = true;
  protected int     lmy = 0;
  protected bool    lmz = true;

  private int       connectionType;  //connection type: 0-establish, 1-accept
  private bool      userFlag;

  protected byte[]  lna = null;
  protected byte[]  d = null;
  protected int S = 0;
  protected int M = 0;
  protected int lnb = 0;
  protected int lnc = 0;
  protected bool lnd = false;
  protected bool lne = false;	//received EOF from server while BF_REUSEADDR
  protected Thread  lnf = null;
  protected oeJ  lng = null;

  protected bool    lnh = false;  //Eagaing CloseReq
  protected bool    lni = false;  //got FIN while Eagaing
  protected bool    lnj = false;  //request to read protocol after connect/accept
  protected bool b = true;
  private bool optionA = false;

  private bool optionB = false;
  private bool eolDelimited = false;
  private int bufferLimit = 2048;
  private int readLimit = 0;
  private int pendingEol = -1;
  protected long lno = 0; //current bytes transferred
  protected long lnp = 0; //total bytes transferred
  private long maxTransferRate = 0;   //MaxTransferRate - bytes/second, 0 - unlimited
  private long rateMark = 0;    //last MaxTransferRate measurement timer mark, elapsed msecs
  protected long lnr = 0; //MaxTransferRate measuring
  private bool processing = false;
  private byte[] delimiter = keq;
  private bool dropLeftovers = false;
  private bool abortTransform = false;

  protected bool C = false;
  protected bool lnt = false;
  protected ozp lnu = null;
  protected byte[] p = null;

  private Hashtable  transformInfo = null;


  /// <summary>
  /// The receive buffer has one spare byte so that 65536 bytes fit.
  /// </summary>
  public Cka(odo m, Socket s, Object o) : base(o) {
    this.lmt = m;
    lmv = s;

    //create internal buffers
    lna = new byte[65536+1];
  }

  public override void uM(bool b) {
    lmt = null;
    lmv = null;

    base.uM(b);
  }

  public void ko(object o) {
    qb(false, false);

    //the accpeted socket is either closed or closed=false
    lmu = null;
    lmv = (Socket) o;
  }
	
  public object kl() {
    return lmu;
  }

  public void dY(bool value) {
    lock(this.Y) {
      lmz = value;
      if (lmz) xw();
    }
  }


  public bool dw() {
    return optionA;
  }
  
  public void kY(bool value) {
    optionA = value;
  }

  public bool dY() {
    return optionB;
  }
  
  public void kC(bool value) {
    optionB = value;
  }

  public bool du() {
    return eolDelimited;
  }
  
  public void kn(bool value) {
    lock(this.Y) {
      eolDelimited = value;
      if (lmz) xw();
    }
  }
    

  public byte[] dp() {
    lock(this.Y) {
      return delimiter;
    }
  }
  
  public void dq(byte[] value) {
    lock(this.Y) {
      delimiter = value;
      if (lmz) xw();
    }
  }

  public int db() {
    lock(this.Y) {
      return bufferLimit;
    }
  }
  
  public void kf(int value) {
    lock(this.Y) {
      // The buffer only grows, to value+1 to keep the spare slot.
      if (value >= lna.Length) {
        int count = Q(lnb, -S);
        int scan = Q(M, -S);
        byte[] grown = new byte[value+1];
        e(grown, count);
        lna = grown;
        S = 0;
        M = scan;
        lnb = count;
      }
      bufferLimit = value;
      if (lmz)  xw();
    }
  }

  public int dl() {
    lock(this.Y) {
      return readLimit;
    }
  }
  
  public void dG(int value) {
    lock(this.Y) {
      readLimit = value;
      if (lmz)  xw();
    }
  }
  

  public bool dS() {
    return lnh;
  }
  
  public void @do(bool value) {
    lni = false;
    lnh = value;
  }

  public bool dR() {
    return lnj;
  }
  
  public void dM(bool value) {
    lnj = value;
  }

  
  public int xi() {
    return lmy;
  }

  public bool @do() {
    return userFlag;
  }
  
  public void kE(bool value) {
    userFlag = value;
  }
  
  public long dq() {
    return maxTransferRate;
  }
  
  public void kd(long value) {
    maxTransferRate = value;
  }

  public bool dG() {
    return b;
  }
  
  public void kx(bool value) {
    b = value;
  }

  public Hashtable r() {
    if (lnu != null) transformInfo = lnu.kk();
    return transformInfo;
  }

  public void xw() {
    processInput(true);
  }

  public void qb(bool b, bool server) {
    if (b == true) {
      connectionType = server ? 0 : 1;
      lmw = false;

      //establish connection/accept
      try {
        xH();
        if (connectionType == 0) {
          //block until CC message is received or an error occurs
          while (!N()) {
            // lmu becomes null when the connection drops while waiting.
            if (lmu == null) throw new oeJ(1120, "Connection dropped by remote host.");
            lmt.bS();
          }
        }

      }catch (oeJ e) {
      	// Computed before e() runs. The disconnect is reported only if FIN arrived while unread
      	// data remained; the original error is then rethrown.
      	bool abortive = lnc == 2 && W();
        this.e();
        if (abortive) dj(lng);
        throw e;
      }
    }else {

      //in case we are already disconnected...
      if (lmu == null) return;
      e();
      dj(lng);
    }
  }

  public void dd(byte[] buffer) {
    ij(buffer, 0, buffer.Length);
  }

  public void ij(byte[] buffer, int offset, int count) {
    lock(this.Y) {
      if (lmu == null) {
         throw new oeJ(1117, "Action impossible while not connected.");
      }
    }
    
    g(buffer, offset, count, 1, lmx);
  }
  
  //The variation of Send used exclusively by the server when dispatching connection events
  public void ii(byte[] buffer, int offset, int count, int txType) {
    g(buffer, offset, count, txType, true);    
  }

  public void g(byte[] buffer, int offset, int count, int txType, bool blocking) {
    lock(this.Y) {
      // lmw allows one nonblocking send and is cleared by that send. Without it, a nonblocking
      // send calls J() and fails with 135.
      if (lmw == false && blocking == false) {
        J();
        throw new oeJ(135, "Operation would block.");
      }
      if (lmw == true) lmw = false;
    }

    lmt.r(0, buffer, offset, count);
    
    //note: the transformation layer isn't in effect until the protocol is ready
    if (lnu != null) lnu.wv(buffer, offset, count, txType);
    else wd(buffer, offset, count, txType, blocking);
  }


  //
  //Methods to handle received data
  //
  
  //copy the bytes that are inbetween the start and end indexes
  protected void e(byte[] buffer, int length)
  {
    // When lnb is past S the data is contiguous; otherwise it may wrap to index 0.
    if (lnb > S)
    {
       System.Array.Copy(lna, S, buffer, 0, length);
    }
    else
    {
      if (S + length <= lna.Length)
      {
	System.Array.Copy(lna, S, buffer, 0, length);
      }
      else
      {
	System.Array.Copy(lna, S, buffer, 0, lna.Length - S);
	int count = length - (lna.Length - S);
	System.Array.Copy(lna, 0, buffer, (lna.Length - S), count);
      }
    }
  }

  protected byte[] F(byte[] delim, ref bool eofFound)
  {
    int newLineIndex = M;
    int i = 0;
    int newLineCharsLength = delim.Length;
    byte[] buffer = null;
    int maxLineLength = db();  //db() could be changed by user in the event

    if (this.dl() > 0) {
        maxLineLength = Math.Min(this.dl(), maxLineLength);
    }

    while ((newLineIndex = g(M, i, newLineCharsLength)) != -1)
    {
      M = newLineIndex;

      // When the scanned span reaches the cap, that many bytes are handed out without a delimiter
      // and eofFound stays false. This test runs before the match, so a delimiter starting exactly
      // at the cap is not consumed with this chunk.
      if (maxLineLength > 0 && Q(M, -S) == maxLineLength)
      {
				if (this.d != null) { buffer = this.d; lmt.kqq = maxLineLength; } else buffer = new byte[maxLineLength];
				e(buffer, maxLineLength);
				break;
			}

      int testLFI = M;
      int j = 0;
      while (j < newLineCharsLength && lna[testLFI] == delim[j])
      {
        testLFI = Q(testLFI, 1);
        j++;
      }


      if (j == newLineCharsLength)
      {
        // The length excludes the delimiter. M then moves past it, so the delimiter is dropped
        // from the stream.
        int length = Q(testLFI, -S) - newLineCharsLength;
        if (this.d != null) { buffer = this.d; lmt.kqq = length; } else buffer = new byte[length];
        e(buffer, length);
        M = testLFI;
        eofFound = true;
        break;
      }

      // The first pass tests M itself; later passes advance one byte.
      i = 1;
    }
    return buffer;
  }

  /// <summary>
  /// Returns start+offset, wrapped, or -1 when fewer than end bytes lie between it and lnb. With
  /// end 0 it always advances.
  /// </summary>
  protected int g(int start, int offset, int end)
  {
    int mod = Q(start, offset);
    return (Q(lnb, -mod) >= end) ? mod : -1;
  }

  /// <summary>
  /// Wraps by at most one buffer length, so |len| must stay below lna.Length. With length 65537,
  /// Q(5, -10) is 65532.
  /// </summary>
  protected int Q(int value, int len)
  {
    int newPos = value + len;
    if (newPos < 0)
    {
      newPos += lna.Length;
    }
    else if (newPos >= lna.Length)
    {
      newPos -= lna.Length;
    }
    return newPos;
  }

  protected byte[] X()
  {
    int start = M;
    int offset = 0;
    byte[] buffer = null;

    while ((start = g(M, offset, 1)) != -1)
    {
      M = start;
      int curChar = lna[M];
      if (curChar == 10 || curChar == 13)
      {
        M = Q(M, 1);

        // M is already past the CR or LF, so one is subtracted to leave it out.
        int length = Q(M, -S) - 1;
        if (this.d != null) { buffer = this.d; lmt.kqq = length; } else buffer = new byte[length];
        e(buffer, length);

        pendingEol = curChar;
        break;
      }

      offset = 1;
    }
    return buffer;
  }

  protected byte[] s()
  {
    byte[] buffer;

    int maxReadLength = db();
    if (this.dl() > 0) {
        maxReadLength = Math.Min(this.dl(), maxReadLength);
    }

    // With enough buffered, exactly the cap is handed out. Otherwise, if a delimiter is set, null
    // is returned to wait for more data.
    if (Q(lnb, -S) >= maxReadLength)
    {
      if (this.d != null) { buffer = this.d; lmt.kqq = maxReadLength; } else buffer = new byte[maxReadLength];
      e(buffer, maxReadLength);
      M = Q(S, maxReadLength);
      return buffer;
    }
    else if (delimiter.Length == 0) //w/o delimiter just read what's available from the buffer
    {
      int length = Q(lnb, -S);
      if (this.d != null) { buffer = this.d; lmt.kqq = length; } else buffer = new byte[length];
      e(buffer, length);
      M = lnb;

      return buffer;
    }

    return null;
  }

  /// <summary>
  /// Free space for the next contiguous write at lnb; it never wraps past the end. One slot always
  /// stays empty so that S == lnb means empty, not full. With length 65537, S = 0 and lnb = 0 this
  /// gives 65536.
  /// </summary>
  protected int m()
  {
    int spaceFree;
    if (lnb >= S)
    {
      spaceFree = lna.Length - lnb;
      if (S == 0) spaceFree -= 1;
    }
    else
    {
      spaceFree = S - lnb - 1;
    }

    return spaceFree;
  }

  protected bool W()
  {
    return (S != lnb);
  }

  protected bool N() {
    lock (this.Y) {
      return lnc == 1;
    }
  }

  protected void e() {
      lock(this.Y) {
	      if (lnu != null) {

          // The layer's kd() is skipped when lnc is 0 or 2.
          if (lnc != 0 && lnc != 2) lnu.kd();  //harmles - CryptX suppresses errors

          transformInfo = lnu.kk();
          lnu = null;

          p = null;
          lnt = C = false;

	      }
	      xu();
	    }
  }

  protected void c() {

    if (connectionType == 0) {
      oen.s(this.Y);
    }

    lmt.K(0);
    dE(null);
    if (lmu != null) {
      xM();
    }
  }

  /// <summary>
  /// For connectionType 0, only the first error is kept in lmt.R.
  /// </summary>
  protected void g(oeJ e) {
    if (connectionType == 0) {
      if (lmt.R == null) {
        lmt.R = e;
      }
    }

    dE(e);
      oen.s(this.Y);
  }

  protected void P() {
    long curval = currentRate();
    if (curval < 0) {
      return;
    }

    // Spins on lmt.bS() until the measured rate drops to the limit.
    while (curval > maxTransferRate) {
      lmt.bS();
      curval = currentRate();
    }
  }

  protected void J(int nRead) {
    try {
      if (nRead > 0) {
        lnp += nRead;

        if (lnu != null) {
            // If no data had arrived yet (C), the first read landed in lna at S; later reads come
            // through p. The layer delivers the plain bytes itself, so nRead is zeroed.
            if (C) { lnu.id(lna, S, nRead); C = false; }
            else lnu.id(p, 0, nRead);

            nRead = 0; //cryptx flips the buffers
        }

        // Once the transformation has ended, leftover bytes in p are moved into lna and the layer
        // is detached.
        if (lnt) {
            //we may have one left over buffer for a corner case DG => DG - e.g. message with two digests
            if (p != null)  Array.Copy(p, 0, lna, lnb, nRead);
            else nRead = 0;
            
            lnt = false;
            transformInfo = null;
            lnu = null;
            p = null;
	    }
        
        // Raw received bytes are reported only when no transformation layer handled them.
        if (lnu == null) lmt.r(1, lna, lnb, nRead);
	    
        lnb = Q(lnb, nRead);
        lnd = true; //we received data, could return true if head's too
      }else {
      	// A read of zero or fewer bytes is taken as FIN.
      	if (lnc != 0) lnc = 2; //got FIN while not closing
      }
      
      xw();
    }catch {

    }
	}

  private void processInput(bool processLeftOvers) {

    // Nothing is handed out while lnc is 0.
    if (processLeftOvers && lnc == 0) return;

    //prevent reentrance, Poll calls are made on the same socket
    if (processing || (lmt.kgt != null && Thread.CurrentThread != lmt.kgt)) {
      oen.s(this.Y);
      return;
    }

    processing = true;

    try {
      //read in bytes

      Socket temps = lmu;

      // Stops when a callback replaces or clears the socket.
      while (temps == lmu) {

      //process internal buffer
      //follows by an EOL AND we are not expecting an EOL
        
          if (pendingEol != -1) {
            // The pending CR/LF state is kept until more data arrives.
            if (!W()) break;
            // A CR-ended line followed by LF counts as one line end. The LF is skipped here, on a
            // later pass, because it may not have arrived when the line was handed out.
            if (pendingEol == 13 && lna[M] == 10) 
              S = M = g(M, 1, 0); //corner case of two chars but one count

            pendingEol = -1;
          }
          
        if (lmz == false) break;

        //we need to process also if there's a delim but no data we don't return the line (separator alone)
        if (W()) {

            if (du()) {
                //delimit with CRLF
                byte[] buffer = X();
                if (buffer != null)
                {
                  S = M;
                  // The reusable buffer d may be longer than the data, so the real count comes
                  // from lmt.kqq.
                  lmt.K(buffer == this.d ? lmt.kqq : buffer.Length);
                  qY(buffer, true);
                  // Looping again delivers every complete unit already buffered. Settings changed
                  // in the callback apply on the next pass.
                  continue;
                }
            }

            if (delimiter.Length != 0) {
                bool eofFound = false;
                //Delimit with every 'delim'
                byte[] buffer = F(delimiter, ref eofFound);
                if (buffer != null)
                {
                  S = M;
                  lmt.K(buffer == this.d ? lmt.kqq : buffer.Length);
                  qY(buffer, eofFound);
                  continue;
                }
            }
            
            //no delimiter is used so just return what is available
            //in a buffer the same size as MaxLineLength
            byte[] dBuf = s();
            if (dBuf != null)
            {
              S = M;
              lmt.K(dBuf == this.d ? lmt.kqq : dBuf.Length);
              qY(dBuf, false);
              continue;
            }
        }

        if (processLeftOvers && lnc == 2) //closing, drop the leftovers
        {
          S = M = lnb;
        }
        
        break;
      }
    }finally {
        processing = false;

        // A pending close that already saw FIN finishes only once all buffered data has been
        // consumed.
        if (lnh && lni && !W()) {
            lni = false;
            qb(false, false);
        }
    }


    // After FIN, the connection is torn down and reported once the buffer is empty. lng is then
    // cleared.
    if (processLeftOvers && lnc == 2 && !W()) {

      e();
      dj(lng);
      lng = null;

    }


    //ok, we're done processing data, if connected and getting closed then close
    //another side effect of this code is that we immediately close on FIN on local
    //side rather than returning BytesTransfer = 0 on recvs until they use Close
    //this was done to simplify lingerClose for local side
    if (processLeftOvers && lnc == 1)  xo();

  }

  private long currentRate() {
    lock (this.Y) {
      long now = CGY.s();

      //reset the counts every minute
      if (now - lnr > 60*1000) {
        lnr = rateMark = now;
        lno = 0;
      }

      // -1 means unlimited, so P() returns without waiting.
      if (maxTransferRate <= 0)  return -1;
      if (now - rateMark <= 0)   return 0;
      if (lno < 0) lno = 0; //we rotated bytes awhile back

      // Bytes per second since rateMark: 50000 bytes over 2000 ms gives 25000.
      return (long) (lno / ((double)(now - rateMark) / 1000));
    }
  }

  //Exceptional methods

  protected virtual bool K() {
    throw new System.NotSupportedException();
  }

  protected virtual void xH() {
    throw new System.NotSupportedException();
  }

  protected virtual void xu() {
    throw new System.NotSupportedException();
  }

  public virtual void xo() {
    throw new System.NotSupportedException();

  }

  public virtual void wd(byte[] buffer, int offset, int count, int txType, bool blocking) {
    throw new System.NotSupportedException();
  }

  public virtual void dE(oeJ e) {
    lmt.He(e);
  }

  public virtual void dj(oeJ e) {
    if (lmt != null) lmt.Ht(e);
  }

  public virtual void qY(byte[] b, bool eol) {
    lmt.J(b, eol);
  }

  public virtual void uY(oeJ e) {
    lmt.HQ(e);
  }

  public virtual void xM() {
    lmt.tt();
  }

  public virtual void J() {
    lmt.tQ();
  }

  public virtual void qk(int ca, byte[] b) {
    lmt.@if(ca, b);
  }

  /// <summary>
  /// Takes at most the free contiguous space and returns the count taken; the caller must resend
  /// the rest. With 100 free and s = 300, 100 are copied.
  /// </summary>
  public int ib(byte[] b, int o, int s) {
    int nb = Math.Min(s, this.m());
    Array.Copy(b, o ,lna, lnb, nb);
    lmt.r(1, b, o, nb);
    lnb = Q(lnb, nb);
    xw();
    return nb;
  }

  public void wb(byte[] b, int o, int s, int tt, int key) {
    wd(b, o, s, tt, true);
    lmy = key;
  }

  public void bp(byte[] m) {
    qk(lmy, m);
  }

  public void bl(oeJ s) {
    //no signals in .net
  }

  public void kA() {
  }

  /// <summary>
  /// Marks the transformation as ended, so the next J() copies leftovers from p. With throwexc and
  /// dropLeftovers, lnc becomes 2 and the remaining data is discarded.
  /// </summary>
  public void bS(bool throwexc) {
    lock (this.Y) {
      lnt = true;
      C = false;
      if (lnu != null) {
          transformInfo = lnu.kk();
          lnu = null;
      }
      oen.s(this.Y);
    }

    if (throwexc && dropLeftovers) lnc = 2; //drop the leftovers
  }

  public void kw() {
    lmt.bS();
  }

  public ozp xG() {
    return lnu;
  }

  public void du(bool value) {
    dropLeftovers = value;
  }

  public bool dZ() {
    return dropLeftovers;
  }

  public void dH(bool value) {
    abortTransform = value;
  }

  public bool dv() {
    return abortTransform;
  }

  /// <summary>
  /// The socket stays blocking while a transformation layer is active; xq() restores lmx. If data
  /// was already received, xo() is called at once.
  /// </summary>
  public void dx(ozp e) {
    lmu.Blocking = true;

    p = new byte[20480];
    // C makes the layer's first input be read straight into lna.
    C = !lnd;
    lnt = false;

    lnu = e;
    lnu.Yd(this);

    if (lnd) {
        processing = false;
        xo();
    }
  }

  /// <summary>
  /// Detaches the transformation layer, then waits under the lock until lnu is null.
  /// </summary>
  public void xq() {
    lock (this.Y) {
      if (lnu != null) {
          if (abortTransform) lnu.kd();   //we become immediately unresponsive
	  else {
	    //give it a chance to cleanup itself
	    transformInfo = lnu.kk();
	    lnu = null;
	    lnt = true;
	    C = false;
	  }
      }
	    
      //wait until the transformation stream is ok to terminate
      while (lnu != null) lmt.bS();
    }

    if (lmu != null) lmu.Blocking = lmx;
  }

  public bool xA() {
    return lnd;
  }

  public void db(bool value) {
    lnd = value;
  }
}



} //namespace lorrezo
