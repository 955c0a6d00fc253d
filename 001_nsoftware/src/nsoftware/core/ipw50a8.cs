/*
 * Transfers one file to or from a remote host over the base ipw50j connection, using replies and
 * headers that start with "C" and carry a mode, a size and a name. DoAction is the single entry
 * point. For a non-zero action it claims currentAction under the ho lock, checks bq() and
 * remoteFile, and runs the download (1) or upload (2) steps. In its finally it clears
 * currentAction, closes localFile and calls ay() before rethrowing any error left in hp. During a
 * download, a(byte[],bool) writes incoming blocks to localFile and counts bytesRemaining down to
 * the announced size, while b(byte[],bool) collects other incoming bytes into errorBuffer for
 * error text.
 */
namespace nsoftware.core
{
  using System;
  using System.IO;
  using j2cs;

  internal class ipw50a8 : ipw50j
  {
    /// <summary>
    /// afz, aga and agb are the action codes DoAction accepts: 0 only calls ay(), 1 downloads and 2
    /// uploads. h(), b() and d() map to them.
    /// </summary>
    internal const int afz = 0;
    internal const int aga = 1;
    internal const int agb = 2;
    internal const int agc = 0;
    internal const int agd = 1;
    /// <summary>
    /// bytesRemaining stays -1 while no download size is known; the data handler then passes blocks
    /// to the base instead of to the file.
    /// </summary>
    private int protocol  = 0, 
      currentAction  = 0, 
      bytesRemaining  = 0;
    private ipw50v 
      fileMode  = ipw50v.a("0600"), 
      remoteFile  = ipw50v.a("");
    private ipw50l localFile;
    private ipw50u listener;
    /// <summary>
    /// errorBuffer is cleared at the start of each transfer and filled by b(byte[],bool); its
    /// contents become the error text when a download reply is rejected.
    /// </summary>
    private ipw50bs errorBuffer = new ipw50bs();
        public ipw50a8(Object A_0, Object A_1) : base(A_1)
        {
            if (A_0 is ipw50u) listener = (ipw50u)(A_0);
        }

        public void h ()
        {
            this.c(1);
        }

        public void b ()
        {
            this.c(0);
        }

        public void d ()
        {
            this.c(2);
        }

        public int f ()
        {
            int result = this.currentAction;
        return result;
    }

    public ipw50v g ()
    {
            ipw50v result = this.fileMode;
        return result;
    }

    public void d (ipw50v A_0)
    {
        this.fileMode = ((A_0 != null) ? A_0 : ipw50q.l);
        return;
    }

    public ipw50v a ()
    {
            ipw50v result = this.remoteFile;
        return result;
    }

    public void a (ipw50v A_0)
    {
        this.remoteFile = ((A_0 != null) ? A_0 : ipw50q.l);
        return;
    }

    public ipw50v i ()
    {
            ipw50v result = this.l();
        return result;
    }

    public void b (ipw50v A_0)
    {
            this.h(A_0);
        return;
    }

    public ipw50v e ()
    {
            ipw50v result = this.j();
        return result;
    }

    public void c (ipw50v A_0)
    {
            this.e(A_0);
        return;
    }

    public int c ()
    {
            int result = this.protocol;
        return result;
    }

    public void b (int A_0)
    {
            int selected = A_0;
            switch (selected)
            {
                // Any value other than 0 or 1 throws 345 and leaves protocol unchanged.
                default:
                {
                    throw new ipw50ax(345);
                }
                case 0:
                {
                    this.ag(512);
                    break;
                }
                case 1:
                {
                    this.ag(514);
                    break;
                }
            }
            // protocol is updated only after ag has accepted the matching value: 512 for 0 and 514
            // for 1.
            this.protocol = A_0;
        return;
    }

    public void c (int A_0)
    {
            this.DoAction(A_0);
        return;
    }

        private void DoAction(int A_0)
    {
            if(A_0 == 0)
            {
                this.ay();
            }
            else
            {
        object lockObject = this.ho;
        {
          System.Threading.Monitor.Enter(lockObject);
          try
          {
            // Only one transfer may run at a time. A call made while currentAction is set throws
            // 9305, and because the check and the assignment share the ho lock, two threads cannot
            // both pass.
            if (this.currentAction != 0)
            {
                throw new ipw50ax(9305);
            }
            this.ai();
            this.currentAction = A_0;
          }
          finally
          {
            System.Threading.Monitor.Exit(lockObject);
          }
        }
                try
                {
                    // The local path from bq() and remoteFile must both be non-empty, otherwise
                    // the call throws 306 or 307. These throws still pass through the finally
                    // below, which resets currentAction.
                    if (this.bq().d() == 0)
                    {
                        throw new ipw50ax(306);
                    }
                    if (this.remoteFile.d() == 0)
                    {
                        throw new ipw50ax(307);
                    }
                    this.errorBuffer.c();
                    this.j(ipw50q.q);
                    // Reset before each transfer so the data handler treats incoming bytes as
                    // replies until a download size is parsed.
                    this.bytesRemaining = -1;
                    int action = A_0;
                    switch (action)
                    {
                        case 1:
                        {
                            this.a(ipw50v.a(ipw50v.a(""), this.remoteFile), false);
                            ((ipw50bk)this).g(ipw50j.mw);
                            // When the reply in mu starts with "D", g is called a second time, so
                            // the "C" check applies to the next reply.
                            if (this.mu.g("D"))
                            {
                                ((ipw50bk)this).g(ipw50j.mw);
                            }
                            if (!this.mu.g("C"))
                            {
                                // A reply that does not start with "C" fails with 9311. Its text
                                // is the reply itself when it starts with mv, otherwise whatever
                                // errorBuffer collected.
                                throw new ipw50ax(9311, this.mu.g(ipw50v.a(ipw50j.mv)) ? this.mu : this.errorBuffer.a());
                            }
                            // The size is the text between the first space and the next. For
                            // "C0644 1234 name", sizeStart is 6, sizeEnd is 10 and bytesRemaining
                            // becomes 1234. A non-numeric field becomes 9311 "Invalid server
                            // response".
                            int sizeStart = this.mu.b(' ') + 1;
                            int sizeEnd = this.mu.b(' ', sizeStart);
                            try
                            {
                                this.bytesRemaining = int.Parse(this.mu.a(sizeStart, sizeEnd));
                            }
                            catch (Exception)
                            {
                                throw new ipw50ax(9311, ipw50v.a("Invalid server response"));
                            }
                            try
                            {
                                this.localFile = new ipw50l(ipw50v.a(this.bq()));
                            }
                            catch (System.IO.IOException)
                            {
                                throw new ipw50ax(304);
                            }
                            this.j(ipw50q.j);
                            ((ipw50ao)this).h(ipw50j.mw);
                            ((ipw50ao)this).c(true);
                            this.br();
                            break;
                        }
                        case 2:
                        {
                            this.a(ipw50v.a(ipw50v.a(""), this.remoteFile), false);
                            ipw50t fileInfo = new ipw50t(ipw50v.a(((ipw50bk)this).h));
                            if (fileInfo == null)
                            {
                                throw new ipw50ax(344);
                            }
                            // The upload header sent next is "C" + fileMode + " " + fileInfo.l() +
                            // " " + remoteFile + ipw50q.n, so with the default mode it begins
                            // "C0600 ".
                            this.j(ipw50j.mw);
                            ((ipw50bk)this).g(ipw50bm.c(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("C"), this.fileMode), ipw50v.a(" ")), ipw50v.a(ipw50v.a((object)fileInfo.l()))), ipw50v.a(" ")), this.remoteFile), ipw50q.n)));
                            // Any non-empty reply to the header counts as failure and throws 9311
                            // with that reply.
                            if (this.mu.d() > 0)
                            {
                                throw new ipw50ax(9311, this.mu);
                            }
                            this.af(1);
                            ((ipw50ao)this).f(false);
                            break;
                        }
                    }
                }
                catch (ipw50ax)
                {
                    // The caught error itself is not kept; hp gets a generic message only when
                    // nothing was recorded there yet.
                    if (this.hp == null) this.hp = new ipw50ax(ipw50v.a("Operation not successful. Check permissions."));
                }
                finally
                {
                    // A non-empty nf replaces whatever hp held with error 311 carrying nf's text.
                    if (this.nf.d() > 0) this.hp = new ipw50ax(311, this.nf);
                    lockObject = this.ho;
                    {
                      System.Threading.Monitor.Enter(lockObject);
                      try
                      {
                        this.currentAction = 0;
                        if (this.localFile != null)
                        {
                          try
                          {
                            this.localFile.a();
                          }
                          catch (System.IO.IOException ioError)
                          {
                            // A close failure is recorded as 310 only when no earlier error
                            // exists, so the first cause is the one thrown.
                            if (this.hp == null) this.hp = new ipw50ax(310, ipw50v.a(ioError.Message));
                          }
                        }
                        // hp is copied before ay() runs, and the copy is thrown afterwards; the
                        // inner finally still releases ho.
                        ipw50ax pending = this.hp;
                        this.ay();
                        if (pending != null)
                        {
                            throw pending;
                        }
                      }
                      finally
                      {
                        System.Threading.Monitor.Exit(lockObject);
                      }
                    }
                }
            }
            
    }

        public override void a(byte[] A_0, bool A_1)
    {
        if(this.bytesRemaining == -1)
            {
                base.a(A_0, A_1);
            }
            else
            {
                try
                {
              this.localFile.c(A_0);
                }
                catch(System.IO.IOException)
                {
                    // On a write failure, 310 is recorded once and a(false, 0L) is tried with its
                    // own errors ignored. The block is not counted.
                    if(this.hp == null) this.hp = new ipw50ax(310);
                    try
                    {
                        ((ipw50ao)this).a(false, 0L);
                    }
                    catch(ipw50ax)
                    {
                    }
                    
                    return ;
                }
                // Counts down the announced size. With 1234 bytes expected, blocks of 1000 and 234
                // leave 234 and then 0, and the second block triggers h(mw) and f(false), each
                // with its errors ignored.
                this.bytesRemaining -= A_0.Length;
                if (this.bytesRemaining <= 0)
                {
                    try
                    {
                        ((ipw50ao)this).h(ipw50j.mw);
                    }
                    catch(ipw50ax)
                    {
                    }
                    
                    try
                    {
                        ((ipw50ao)this).f(false);
                    }
                    catch(ipw50ax)
                    {
                    }
                    
                }
            }
            
    }

    public override void b (byte[] A_0, bool A_1)
    {
            // Bytes arriving on this callback go into errorBuffer, which the download check uses
            // as error text.
            this.errorBuffer.e(A_0);
        return;
    }

  }  

}
