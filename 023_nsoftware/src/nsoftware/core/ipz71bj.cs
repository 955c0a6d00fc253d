/*
 * Compresses one file into a .gz-style stream and extracts its entries one by one. The reader, an
 * ipz71e over the file cw, is opened lazily by openArchive and discarded when the archive name
 * changes or an IO error occurs, together with entryIndex and headerRead, which track position.
 * j() reads the next header once, filling entryName, fileName and modifiedTime; m() extracts that
 * entry and advances; q() repeats both while l() reports more. p() writes fileName through an
 * ipz71t, stopping and deleting the output when d is set.
 */
namespace nsoftware.core
{
  using System;
  using System.IO;
  using nsoftware.core.j2cs;

  internal class ipz71bj : ipz71ao,  ipz71v
  {
    /// <summary>
    /// Position of the current entry; used in default output names and p/o calls, reset to 0 when
    /// the reader opens.
    /// </summary>
    private int entryIndex = 0;

    /// <summary>
    /// True once j() consumed the current header; m() clears it so the next j() reads the next one.
    /// </summary>
    private bool headerRead = false;

    private ipz71e reader = null;

    protected internal ipz71i dn = ipz71i.a("");

    private ipz71i entryName = ipz71i.a("");

    private ipz71i fileName = ipz71i.a("");

    private long modifiedTime = 0;

    /// <summary>
    /// The owner is stored in f only when it is an ipz71o.
    /// </summary>
    public ipz71bj(Object owner, Object context) : base(context)
    {
      if (owner is ipz71o)
      {
        base.f = (ipz71o)owner;
      }
      return;
    }

    public void a(byte[] data, int offset, int length)
    {
      a(data, length, cw, cu);
    }

    public ipz71i k()
    {
      ipz71i result = entryName;
      return result;
    }

    public void b(ipz71i value)
    {
      if (ai())
      {
        e(125, ipz71i.a("Component is busy."));
      }

      entryName = s(value);
    }

    public ipz71i n()
    {
      ipz71i result = fileName;
      return result;
    }

    /// <summary>
    /// Blocked only while cp is 2, unlike the entry name, which checks ai().
    /// </summary>
    public void c(ipz71i value)
    {
      if (cp == 2)
      {
        e(125, ipz71i.a("Component is busy."));
      }

      fileName = q(value);
    }

    /// <summary>
    /// Does nothing while a reader exists; an empty cw leaves the reader null so l() returns false,
    /// and an open failure is passed to a wrapped in ipz71bx.
    /// </summary>
    private void openArchive()
    {
      if (reader == null)
      {
        if (cw.c() > 0)
        {
          try
          {
            reader = new ipz71e(new ipz71n(ipz71i.a(cw)));
          }
          catch (IOException ex)
          {
            try
            {
              if (reader != null)
              {
                reader.f();
              }
            }
            catch (IOException)
            {
            }

            reader = null;
            a(new ipz71bx(ex));
          }
        }
        else
        {
          reader = null;
        }

        entryIndex = 0;
        headerRead = false;
      }

      return;
    }

    public bool l()
    {
      openArchive();
      bool result = reader != null ? reader.h() : false;
      return result;
    }

    /// <summary>
    /// Closing here forces openArchive to reopen from the new name; the finally nulls the reader
    /// even when closing throws.
    /// </summary>
    public override void e(ipz71i value)
    {
      base.e(value);
      if (reader != null)
      {
        try
        {
          try
          {
            reader.f();
          }
          catch (IOException ex)
          {
            throw new ipz71bx(ex);
          }
        }
        finally
        {
          reader = null;
        }
      }

      return;
    }

    /// <summary>
    /// Appends cr when the given path is non-empty and does not end in / or \, so "out" gains cr
    /// while "out/" is kept; the check uses the original path, not q(path).
    /// </summary>
    public void a(ipz71i path)
    {
      dn = q(path);
      if (!path.c("") && !d(path))
      {
        dn = ipz71i.a(ipz71i.a(dn) + ipz71ao.cr);
      }

      return;
    }

    public ipz71i o()
    {
      ipz71i result = dn;
      return result;
    }

    protected internal bool d(ipz71i path)
    {
      char last;
      bool result;
      if (path.c() == 0)
      {
        result = false;
      }
      else
      {
        last = path.b(path.c() - 1);
        result = last == '/' || last == '\\';
      }

      return result;
    }

    public long i()
    {
      long result = ipz71b.a(modifiedTime);
      return result;
    }

    /// <summary>
    /// cv is the source size cast to int, and error 112 stops compressing when the output and
    /// source paths resolve to the same string.
    /// </summary>
    public void p()
    {
      if (ai())
      {
        e(125, ipz71i.a("Component is busy."));
      }

      try
      {
        try
        {
          if (!s())
          {
            return;
          }

          ipz71i archivePath;
          ipz71i sourcePath;
          if (!cw.c(""))
          {
            archivePath = new ipz71p(ipz71i.a(cw)).f();
            sourcePath = new ipz71p(ipz71i.a(fileName)).f();
            if (archivePath.c(ipz71i.a(sourcePath)))
            {
              e(112, ipz71i.a("File cannot be compressed to itself."));
            }
          }

          cv = (int)new ipz71p(ipz71i.a(fileName)).i();
          cp = 2;
          p(0);
          ipz71g output = cw.c("") ? null : new ipz71d(ipz71i.a(cw));
          ipz71t compressor = new ipz71t(output, base.c, (ipz71v)this);
          ipz71n input = new ipz71n(ipz71i.a(fileName));
          if (entryName.c(""))
          {
            entryName = getDefaultEntryName();
          }

          compressor.a(entryName);
          compressor.a(new ipz71p(ipz71i.a(fileName)).j());
          compressor.c(base.l);
          byte[] buffer = new byte[(int)cq];
          int count;
          // Reading stops on a count of 0 or less or on d; progress events are sent only when m is
          // false.
          while ((count = input.a(buffer, 0, cq)) > 0 && !base.d)
          {
            cu += count;
            if (!base.m)
            {
              a((byte[])null, 0, cw, cu);
            }

            compressor.c(buffer, 0, count);
            r(0);
          }

          input.f();
          ((ipz71g)compressor).f();
          output.f();
          // A stopped compression deletes the output file and clears d.
          if (base.d)
          {
            new ipz71p(ipz71i.a(cw)).c();
            base.d = false;
          }

          cp = 1;
          o(0);
        }
        catch (IOException ex)
        {
          a(ex);
        }
      }
      finally
      {
        cp = 1;
      }

      return;
    }

    /// <summary>
    /// Throws the error returned by ak(), and the finally clears it through base.a(null) even when
    /// there is none.
    /// </summary>
    private void throwPendingError()
    {
      ipz71b0 error = ak();
      try
      {
        if (error != null)
        {
          throw error;
        }
      }
      finally
      {
        base.a((ipz71b0)null);
      }
    }

    /// <summary>
    /// Pending errors are thrown before and after opening, so an open failure stops the loop before
    /// any extraction.
    /// </summary>
    public void q()
    {
      throwPendingError();
      openArchive();
      throwPendingError();
      while (l())
      {
        j();
        m();
      }
    }

    /// <summary>
    /// Extracts the current entry to dn plus fileName, creating dn first, then advances entryIndex
    /// and reports the finished index to o.
    /// </summary>
    public void m()
    {
      base.d = false;
      if (ai())
      {
        e(125, ipz71i.a("Component is busy."));
      }

      if (cw.c(""))
      {
        e(119, ipz71i.a("A valid archive filename must be specified."));
      }

      try
      {
        try
        {
          cu = 0;
          cv = (int)new ipz71p(ipz71i.a(cw)).i();
          openArchive();
          j();
          cp = 3;
          p(entryIndex);
          if (!dn.c(""))
          {
            new ipz71p(ipz71i.a(dn)).h();
          }

          ipz71i outputPath = dn.c() > 0 ? ipz71i.a(dn, fileName) : fileName;
          b(outputPath, entryName, reader, reader.i(), 0);
          reader.b();
          reader.k();
          cp = 1;
          headerRead = false;
          int index;
          entryIndex = (index = entryIndex) + 1;
          o(index);
        }
        catch (IOException ex)
        {
          // After an IO error the reader is dropped, so the next call reopens the archive from its
          // first entry.
          try
          {
            if (reader != null)
            {
              reader.f();
            }
          }
          catch (Exception)
          {
          }

          reader = null;
          a(ex);
        }
      }
      finally
      {
        cp = 0;
      }

      return;
    }

    public void j()
    {
      if (ai())
      {
        e(125, ipz71i.a("Component is busy."));
      }

      if (cw.c(""))
      {
        e(119, ipz71i.a("A valid archive filename must be specified."));
      }

      try
      {
        // The header is read only once per entry; when l() is false the flag is still set, leaving
        // names unchanged.
        if (!headerRead)
        {
          openArchive();
          if (l())
          {
            reader.l();
            entryName = reader.j();
            fileName = getDefaultOutputName();
            modifiedTime = reader.i();
          }

          headerRead = true;
        }
      }
      catch (IOException ex)
      {
        try
        {
          if (reader != null)
          {
            reader.f();
          }
        }
        catch (IOException)
        {
        }

        reader = null;
        throw new ipz71bx(ex);
      }

      return;
    }

    /// <summary>
    /// Uses fileName when set; otherwise cw minus ".gz" when cw is longer than 4 and ends with it,
    /// as "data.gz" gives "data"; otherwise cw plus ".zipped"; t() is applied last.
    /// </summary>
    private ipz71i getDefaultEntryName()
    {
      ipz71i name = ipz71i.a(cw, ipz71i.a(".zipped"));
      if (!fileName.c(""))
      {
        name = fileName;
      }
      else if (cw.c() > 4 && cw.a(cw.c() - 3).Equals(".gz"))
      {
        name = ipz71i.a(cw.a(0, cw.c() - 3));
      }

      ipz71i result = t(name);
      return result;
    }

    /// <summary>
    /// Uses entryName when set; for "in.gz" at index 2 gives "in.2"; otherwise cw, ".", the index
    /// and ".unzipped", as "in.bin" at 0 gives "in.bin.0.unzipped".
    /// </summary>
    private ipz71i getDefaultOutputName()
    {
      ipz71i name = ipz71i.a(ipz71i.a(ipz71i.a(cw, ipz71i.a(".")))
        + entryIndex + ".unzipped");
      if (!entryName.c(""))
      {
        name = entryName;
      }
      else if (cw.c() > 4 && cw.a(cw.c() - 3).Equals(".gz"))
      {
        name = ipz71i.a(cw.a(0, cw.c() - 3) + "." + entryIndex);
      }

      name = t(name);
      ipz71i result = name;
      return result;
    }

    protected internal override void g()
    {
    }
  }


}
