/*
 * Runs two stream jobs over shared fields. InitializeAsync calls ExecuteCompressionAsync, which
 * reads a source (baw, or a file at bav) in atj-sized chunks into a BlockEncoder that writes to
 * atg or to a file at base.p. RunCompressionAsync first opens a CompressionPipeline in bax over S
 * or base.p through PrepareWorkerAsync, then ProcessArchiveAsync passes one entry to P under a
 * name built by BuildOutputName. The flag c, checked during the work, is cleared before each run.
 * B is set to 2 or 3 while work runs and back to 1 in finally blocks. ReleaseWorker drops bax when
 * the name or stream changes, so the next run opens a fresh pipeline.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using nsoftware.RalnoLor;

namespace Compression.Bzip2
{
  internal sealed partial class Bzip2Compressor : CompressionBase, ICompressor
  {
    /// <summary>
    /// Two option names are handled here and all others go to the base. For each handled option,
    /// when option.h() is true the current value is returned as text; otherwise option.I() is
    /// stored and an empty string is returned.
    /// </summary>
    protected internal override async System.Threading.Tasks.Task<String> GetOptionValueAsync(OptionSet option)
    {
      if (option.e("writetoprogressevent")) 
      {
        if (option.h())  return js().ToString();
        T(option.I());
        return "";
      }
      else if (option.e("MergeExtractedData")) 
      {
        if (option.h())  return p.ToString();
        p = option.I();
        return "";
      }
      else
      {
          String result = await base.GetOptionValueAsync(option);
          return result;
      }
    }

    public override void ChangeTargetName(string name)
    {
      base.ChangeTargetName(name);

      // OpenWorker only creates a pipeline while bax is null, so releasing it here makes the next
      // run open one for the new name.
      ReleaseWorker();
    }

    public override async System.Threading.Tasks.Task AssignStreamAsync(IBlockSink stream)
    {
      this.S = stream;
      ReleaseWorker();
    }

    public override async System.Threading.Tasks.Task AssignSourceAsync(IBlockSink target)
    {
      atg = target;
    }

    public async System.Threading.Tasks.Task InitializeAsync()
    {
      if (s())
        V(125, "Component is busy.");

      // c is cleared first because the read loop exits as soon as c is true.
      c = false;
      try
      {
        await ExecuteCompressionAsync(false);
      }
      catch (Exception ex)
      {
          throw new CompressionException(ex);
      }
    }

    public async System.Threading.Tasks.Task RunCompressionAsync()
    {
      if (s())
        V(125, "Component is busy.");

      c = false;
      await PrepareWorkerAsync();
      await ProcessArchiveAsync();
      B = 0;
    }

    protected internal override void ReleaseWorker()
    {
      // bax is nulled in finally even if tv throws, so a failed close still allows a fresh
      // OpenWorker.
      if (bax != null)
      {
        try
        {
          bax.tv();
        }
        catch (Exception e)
        {
          throw new CompressionException(e);
        }
        finally
        {
          bax = null;
        }
      }
    }

    public async System.Threading.Tasks.Task PrepareWorkerAsync()
    {
      if (s())
        V(125, "Component is busy.");

      // Either a stream in S or a non-empty base.p is required; otherwise V is called with 119.
      if (this.S == null && ((CompressionBase)this).p.Equals(""))
        V(119, "A valid archive filename must be specified.");

      // i becomes true only after bax.M() finishes, so repeat calls return early;
      // ProcessArchiveAsync clears it in its finally.
      if (i)
        return;
      try
      {
          OpenWorker();
          try
          {
            await bax.M();
          }
          catch (Exception ex)
          {
            throw new CompressionException(ex);
          }
          i = true;
        }
        catch (CompressionException) 
        {
          // After a failure the worker is closed only when S is null, so a caller's stream stays
          // open, but bax is dropped either way.
          if (bax != null)
          {
            if (this.S == null)
            {
              try 
              {
                bax.tv();
              }
              catch (Exception e) 
              {
                throw new CompressionException(e);
              }
            }
            bax = null;
          }
          throw;
        }
    }

    public void WriteBuffer(byte[] dataBuffer, int offset, int count)
    {
      e(dataBuffer, count, base.p, b);
    }

    private async System.Threading.Tasks.Task ExecuteCompressionAsync(bool overwrite)
    {
      // b is the running byte total for this run and is passed to e for each chunk when atn is
      // false.
      b = 0;
      var header = baw;
      var input = atg;
      BlockEncoder outData = null;

      long size = 0;
      // A source given in baw reports its size through tE(); otherwise the size is taken from the
      // file at bav.
      if (header != null)
        size = header.tE();

      try 
      {
        try 
        {
          // G reports through a one-element array; if it sets the flag, the method returns before
          // opening anything, and finally still sets B to 1.
          bool[] cancel = new bool[1];
          G(0, cancel);
          if (cancel[0])
            return;

          ValidateTarget(overwrite);
          if (header == null)
          {
            header = new FileByteStream(bav);
            size = new PathInfo(bav).M();
          }

          ato = size;

          B = 2;
          if (input == null)
            input = base.p.Equals("") ? null : new OutputFile(base.p, overwrite);

          // The encoder receives this as a callback only when atn is true; otherwise the loop
          // calls e itself.
          outData = new BlockEncoder(input, atn ? this : null, size, F);

          byte[] dataBuffer = new byte[atj];
          int count;
          // Each pass reads up to atj bytes. For example, a 10,000-byte source with atj 4096 gives
          // counts 4096, 4096 and 1808, and b ends at 10,000.
          while ((count = await header.q(dataBuffer, 0, atj)) > 0 && !c)
          {
            b += count;

            if (!atn)
              e(null, 0, base.p, b);

            await outData.s(dataBuffer, 0, count);
            await ((ProgressSource)this).J(0);
          }
          header.tv();

          await outData.F();
          // The output is closed only when it was created here (atg is null) or ate is true.
          if (atg == null || ate)
          {
            if (input != null) input.tv();
          }
          
          // If c stopped the run and k is true, PathInfo(base.p).s() is called on the partly
          // written target and c is reset.
          if (c && k)
          {
            new PathInfo(base.p).s();
            c = false;
          }
          C(0);
          await ((ProgressSource)this).J(0);
        } 
        catch (Exception error) 
        {
          // Errors during cleanup are swallowed so that V receives the original error.
          try 
          {
            if (header != null)
              header.tv();

            if (input != null)
            {
              input.tv();
            }

            if (outData != null)
            {
              await outData.F();
            }
          } 
          catch (Exception) 
          {
          }

          V(error);
        }
      } 
      finally 
      {
        B = 1;
      }
    }

    private async System.Threading.Tasks.Task ProcessArchiveAsync()
    {
      long ticks;

      if (this.S == null && ((CompressionBase)this).p.Equals(""))
        V(119, "A valid archive stream or filename must be specified.");

      // bav holds the built name while G and P run; finally restores the saved value.
      string savedName = bav;
      String tempFile = BuildOutputName();
      bav = tempFile;

      try
      {
        b = 0;

        OpenWorker();
        ato = bax.y();
        B = 3;

        bool[] cancel = new bool[1];
        String previousName = bav;
        G(bau, cancel);

        // The name is rebuilt when StringUtil.L(bav, previousName) is false, so a change G makes
        // to bav reaches tempFile.
        if (!StringUtil.L(bav, previousName))
          tempFile = BuildOutputName();

        bool more = cancel[0];
        // When G sets the flag, or when P returns false, SkipRemaining drains the worker instead.
        if (more)
        {
          SkipRemaining();
        }
        else 
        {
          ticks = TickHelper.r(System.DateTime.Now.Ticks);
          bool done = await P(tempFile, tempFile, bax, ticks, 0, bau != 0 && p, null);
          if (!done)
            SkipRemaining();
        }

        if (!c && !more) 
        {
          C(bau);
          await ((ProgressSource)this).J(0);
        }

        // bau counts entries, and BuildOutputName uses it as a prefix for entries after the first.
        bau++;
      }
      catch (Exception ex) 
      {
        Exception e = ex;
        try 
        {
          if (bax != null) bax.tv();
          bax = null;
        } 
        catch (Exception)
        {
        }
        V(e);
      }
      finally 
      {
        bav = savedName;
        B = 1;
        i = false;
      }
    }

    private void ValidateTarget(bool overwrite)
    {
      // The checks apply only when base.p names a file.
      if (!base.p.Equals(""))
      {
        String targetPath;
        String sourcePath;
        if (!overwrite)
        {
          String[] path = new String[1];
          path[0] = base.p;
          // When overwrite is false, u may replace the path through the array slot, and base.p
          // takes that value.
          bool changed = u(path, 0, false);
          base.p = path[0];
        }
        targetPath = new PathInfo(base.p).pi();
        // With a baw source, sourcePath is "", so only a file source at bav can match the target.
        sourcePath = baw == null ? new PathInfo(bav).pi() : "";
        if (targetPath.Equals(sourcePath))
        {
          V(112, "File cannot be compressed to itself.");
        }
      }
    }

    private void SkipRemaining()
    {
      if (bax != null)
      {
        while (true) 
        {
          // The loop calls tm until it returns -1 and has no other exit.
          if (bax.tm() == -1)
            break;
        }
      }
    }

    private void OpenWorker()
    {
      if (bax == null)
      {
        try
        {
          if (this.S != null)
          {
            bax = new CompressionPipeline(this.S, F);
            // Only a pipeline over S receives m through h.
            bax.h(m);
          }
          else if (base.p.Length > 0)
          {
            PathInfo info = new PathInfo(base.p);
            bax = new CompressionPipeline(new FileByteStream(base.p), F);
          }
        }
        catch (IOException e)
        {
          try
          {
            if (bax != null)
            {
              bax.tv();
            }
          }
          catch (Exception)
          {
          }
          throw new CompressionException(e);
        }
        // bau and i are reset only when a new worker is made.
        bau = 0;
        i = false;
      }
    }

    private String BuildOutputName()
    {
      if (L.Length == 0 && bav.Length == 0) return ""; 
      String s = "";
      if (L.Length > 0)
      {
        this.U(L);
        s = L;
      }
      String directory = this.jj(bav);
      // With no L and a non-empty bav, bav is appended unchanged.
      if (L.Length == 0 && bav.Length > 0)
      {
        s += bav;
      }
      else
      {
        bool nameOnly = directory.Length == 0 && bav.Length > 0;
        string filename = this.je(nameOnly ? bav : base.p);

        // The check is case-insensitive, so "Report.BZ2" loses its last four characters and
        // becomes "Report". With bau 2, nameOnly false and p false, the result is L followed by
        // "2_Report".
        if (filename.ToLower(CultureInfo.InvariantCulture).EndsWith(".bz2", StringComparison.Ordinal))
        {
          filename = filename.Substring(0, filename.Length - 4);
        }
        if (bau > 0 && !nameOnly && !p)
        {
          s += bau + "_";
        }
        s += filename;
      }
      // An empty result falls back to "noname".
      if (s.Length == 0) s = "noname";
      return s;
    }

  }
}
