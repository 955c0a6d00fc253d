/*
 * Manages a zip archive: it keeps the password, the encryption choice, the archive comment and
 * per-entry comments, and it opens archives from the file named by cw or from an in-memory byte
 * array. It creates archives by streaming each selected file through a writer, appends files
 * (single or wildcard) by reopening the archive as an ipz71y, and deletes entries matching a
 * pattern. The field dr holds the open archive and is shared by every operation, so o() or an
 * append must run before the hooks that use it. The flag d, read through ipz71ao, stops the copy
 * loops and makes appends abort and creation delete its output.
 */
namespace nsoftware.core
{
  using System;
  using System.IO;
  using nsoftware.core.j2cs;

  internal class ipz71bd : ipz71bu,  ipz71v
  {
    /// <summary>
    /// Replaced by o() with an ipz71b7 and by appends with an ipz71y; n(), e(), b() and t() use it
    /// without a null check.
    /// </summary>
    protected internal ipz71b7 dr;

    public void a(byte[] data, int offset, int length)
    {
      a(data, length, cw, cu);
    }

    /// <summary>
    /// Reads the same d flag that addEntry, p() and the append loops check between chunks and
    /// entries.
    /// </summary>
    internal bool j()
    {
      bool cancelled =  ((ipz71ao)this).d;
      return cancelled;
    }

    /// <summary>
    /// When this is non-null and non-empty, o() reads the archive from these bytes instead of cw,
    /// and append and delete are refused with codes 121 and 122; h(value) clears it.
    /// </summary>
    private byte[] archiveData = null;

    /// <summary>
    /// Per-entry comments, indexed like db/dc/dd, resized in c(count) and loadEntries.
    /// </summary>
    protected internal ipz71a dt = new ipz71a();

    /// <summary>
    /// Archive comment passed to writers and ipz71y, and reloaded from archive.ik in loadEntries.
    /// </summary>
    protected internal ipz71i du = ipz71i.a("");

    /// <summary>
    /// dv is copied onto each new entry and exposed as the "markastext" setting.
    /// </summary>
    internal bool dv = false;

    /// <summary>
    /// dw is checked by p() to allow a password while ipz71ao's m flag is set; setting
    /// "enablestreamingencryption".
    /// </summary>
    internal bool dw = false;

    /// <summary>
    /// dx is passed to writer.b and ipz71y.a; d(int) also sets it and "aesgenerateuniquekeys"
    /// exposes it.
    /// </summary>
    internal bool dx = false;

    private ipz71i password = ipz71i.a("");

    /// <summary>
    /// 0 makes addEntry store a checksum computed from the file; any other value is stored on the
    /// entry through e(...).
    /// </summary>
    private int encryptionAlgorithm = 0;

    /// <summary>
    /// The owner is stored in f only when it is an ipz71az; otherwise f is left unset.
    /// </summary>
    public ipz71bd(Object owner, Object context) : base(context)
    {
      if (owner is ipz71az)
      {
        ((ipz71ao)this).f = (ipz71az)owner;
      }
      return;
    }

    public override void c(int count)
    {
      base.c(count);
      // Keeps the comment list the same length as the base lists resized by base.c.
      dt.b(count);
    }

    public ipz71i q()
    {
      ipz71i result = password;
      return result;
    }

    public virtual void d(ipz71i value)
    {
      // Null is stored as an empty string, so later password.c("") checks never see null.
      if (value == null)
      {
        value = ipz71i.a("");
      }

      if (ai())
      {
        e(125, ipz71i.a("Component is busy."));
      }

      password = value;
    }

    public int k()
    {
      int result = encryptionAlgorithm;
      return result;
    }

    /// <summary>
    /// Value 1 clears dx, 2 and 3 set it, and any other value is stored while dx keeps its previous
    /// state; for example d(3) stores 3 and sets dx to true.
    /// </summary>
    public void d(int value)
    {
      encryptionAlgorithm = value;
      if (value == 1)
      {
        dx = false;
      }

      if (value == 2)
      {
        dx = true;
      }

      if (value == 3)
      {
        dx = true;
      }

      return;
    }

    public ipz71i m()
    {
      ipz71i result = du;
      return result;
    }

    public void c(ipz71i value)
    {
      if (value == null)
      {
        value = ipz71i.a("");
      }

      du = value;
    }

    public void a(int index, ipz71i comment)
    {
      if (comment == null)
      {
        comment = ipz71i.a("");
      }

      // Valid indexes are 0 to da - 1; for da = 4, index 4 reaches e with code 117.
      if (index < 0 || index >= da)
      {
        e(117, ipz71i.a("Index out of range."));
      }

      dt.a(index, comment);
    }

    public ipz71i a(int index)
    {
      ipz71i result;
      // Out-of-range reads return an empty string instead of an error; a null stored comment
      // becomes ipz71a3.d.
      if (index < 0 || index >= da)
      {
        result = ipz71i.a("");
      }
      else
      {
        result = (ipz71i)dt.c(index);
        result = result == null ? ipz71a3.d : result;
      }

      return result;
    }

    /// <summary>
    /// An empty password yields a zero-length array; otherwise the bytes come from ipz71a0.b when
    /// ipz71ao's c is empty, or from ipz71a0.a with both values.
    /// </summary>
    private byte[] getPasswordBytes()
    {
      byte[] result;
      if (password.c(""))
      {
        result = new byte[0];
      }
      else if (((ipz71ao)this).c.c(""))
      {
        result = ipz71a0.b(password);
      }
      else
      {
        result = ipz71a0.a(ipz71i.a(password), ipz71i.a(((ipz71ao)this).c));
      }

      return result;
    }

    public void d(bool value)
    {
      dv = value;
    }

    public bool v()
    {
      bool result =  dv;
      return result;
    }

    public void a(bool value)
    {
      dw = value;
    }

    public bool l()
    {
      bool result =  dw;
      return result;
    }

    public void b(bool value)
    {
      dx = value;
    }

    public bool u()
    {
      bool result =  dx;
      return result;
    }

    public override void h(ipz71i value)
    {
      base.h(value);
      // Any base.h call drops the in-memory bytes, so the next o() falls back to cw.
      archiveData = null;
    }

    /// <summary>
    /// aa() and ah() run before the bytes are kept, and cw is emptied so later operations do not
    /// also use a file name.
    /// </summary>
    public void a(byte[] data)
    {
      if (ai())
      {
        e(125, ipz71i.a("Component is busy."));
      }

      try
      {
        aa();
        ah();
        archiveData = data;
        cw = ipz71i.a("");
      }
      catch (IOException ex)
      {
        a(ex);
      }

      return;
    }

    public void b(byte[] data, int offset, int length)
    {
      a(ipz71a0.b(data, offset, length));
    }

    /// <summary>
    /// For the three names handled here, setting.a() true means a read, returned as "True" or
    /// "False" by C# bool-to-string conversion; otherwise setting.d() is applied and an empty
    /// string returned; other names go to base.i.
    /// </summary>
    protected internal override ipz71i i(ipz71ah setting)
    {
      ipz71i result;
      if (setting.a(ipz71i.a("markastext")))
      {
        if (setting.a())
        {
          result = ipz71i.a("" + v());
        }
        else
        {
          d(setting.d());
          result = ipz71i.a("");
        }
      }
      else if (setting.a(ipz71i.a("enablestreamingencryption")))
      {
        if (setting.a())
        {
          result = ipz71i.a("" + l());
        }
        else
        {
          a(setting.d());
          result = ipz71i.a("");
        }
      }
      else if (setting.a(ipz71i.a("aesgenerateuniquekeys")))
      {
        if (setting.a())
        {
          result = ipz71i.a("" + u());
        }
        else
        {
          b(setting.d());
          result = ipz71i.a("");
        }
      }
      else
      {
        result = base.i(setting);
      }

      return result;
    }

    /// <summary>
    /// Reads the file in cq-sized chunks until ipz71n returns -1, feeding each chunk to ipz71bz,
    /// and returns its b() result.
    /// </summary>
    private long computeChecksum(ipz71i path)
    {
      ipz71n input = new ipz71n(ipz71i.a(path));
      byte[] buffer = new byte[(int)cq];
      int count = 0;
      ipz71bz checksum = new ipz71bz();
      while ((count = input.a(buffer, 0, cq)) != -1)
      {
        checksum.a(buffer, 0, count);
      }

      input.f();
      long result = checksum.b();
      return result;
    }

    /// <summary>
    /// Returns the written entry, or null when d stops the copy, in which case writer.a() is not
    /// called and the caller skips recording sizes.
    /// </summary>
    private ipz71a addEntry(ipz71i entryName, ipz71i filePath, int attributes, ipz71i comment, ipz71aq writer)
    {
      // Progress events are sent only when writing through an ipz71an.
      bool reportProgress = writer is ipz71an;
      ipz71a entry = new ipz71a(entryName);
      entry.b(new ipz71p(ipz71i.a(filePath)).j());
      entry.c(attributes);
      entry.a(comment);
      entry.b(v());
      ipz71n input;
      byte[] buffer;
      int count;
      // When g(filePath) holds, the entry is written with zero values and no data is read from the
      // path.
      if (g(filePath))
      {
        entry.f(0);
        entry.b(10);
        entry.a(0);
        entry.d(0);
        writer.a(entry);
      }
      else
      {
        // With ipz71ao's l at 0 the entry gets f(0) and b(10); otherwise f(8) and l is passed to
        // the writer.
        if (((ipz71ao)this).l == 0)
        {
          entry.f(0);
          entry.b(10);
        }
        else
        {
          entry.f(8);
          writer.a(((ipz71ao)this).l);
        }

        if (!password.c(""))
        {
          entry.c(true);
          if (encryptionAlgorithm == 0)
          {
            entry.c(this.computeChecksum(filePath));
          }
          else
          {
            entry.e(encryptionAlgorithm);
          }
        }

        // Files larger than ipz71k.a are flagged on the entry before its header is written.
        if (new ipz71p(ipz71i.a(filePath)).i() > ipz71k.a)
        {
          entry.a(true);
        }

        writer.a(entry);
        input = new ipz71n(ipz71i.a(filePath));
        buffer = new byte[(int)cq];
        count = 0;
        // Each chunk adds to cu, then is written and followed by r(0); the d check stops before
        // the next read.
        while ((count = input.a(buffer, 0, cq)) != -1 && !((ipz71ao)this).d)
        {
          cu += count;
          if (reportProgress)
          {
            a((byte[])null, 0, cw, cu);
          }

          writer.a(buffer, 0, count);
          r(0);
        }

        input.f();
        if (((ipz71ao)this).d)
        {
          return null;
        }

        writer.a();
      }

      return entry;
    }

    /// <summary>
    /// Calls p(index) before and o(index) only after a completed entry; entries for which a(path,
    /// index) holds are skipped and no sizes are recorded.
    /// </summary>
    protected internal virtual void a(int index, ipz71aq writer)
    {
      p(index);
      if (a((ipz71i)dc.c(index), index))
      {
      }
      else
      {
        int attributes = ((ipz71b3)dd.c(index)).a();
        ipz71a entry = addEntry((ipz71i)db.c(index), (ipz71i)dc.c(index), attributes, a(index), writer);
        if (!((ipz71ao)this).d)
        {
          // Sizes from the written entry are kept in cy/cz so later reads of index report the
          // stored values.
          cy[index] = entry.a();
          cz[index] = entry.p();
          o(index);
        }
      }

      return;
    }

    /// <summary>
    /// Expands the pattern in a temporary ipz71bd that copies this object's settings, then appends
    /// each matched file to the existing archive.
    /// </summary>
    public void f(ipz71i pattern)
    {
      ipz71bd source = new ipz71bd(((ipz71ao)this).f, new Object());
      source.e(ac());
      source.k(pattern);
      source.dg = dg;
      source.l(ad());
      source.e(ag());
      if (ai())
      {
        e(125, ipz71i.a("Component is busy."));
      }

      try
      {
        try
        {
          source.cu = 0;
          source.cv = 0;
          // Total source size is summed first so the size check below can flag the archive before
          // any entry is added.
          for (int i = 0; i < source.ab(); i++)
          {
            source.cv += source.h(i);
          }

          ((ipz71ao)this).d = false;
          ((ipz71ao)source).d = false;
          // If an archive is already open (cp 1) and dr.l() is false, the open archive is closed
          // and reopened as an ipz71y without reloading entries; otherwise entries are loaded from
          // the new ipz71y.
          if (cp == 1 && !dr.l())
          {
            t();
            dr = new ipz71y(cw, ((ipz71ao)this).c, ((ipz71ao)this).f);
          }
          else
          {
            cp = 1;
            dr = new ipz71y(cw, ((ipz71ao)this).c, ((ipz71ao)this).f);
            loadEntries(dr);
          }

          ((ipz71y)dr).a(dx);
          ((ipz71y)dr).a(m());
          if (new ipz71p(ipz71i.a(cw)).i() + source.cv > ipz71k.a)
          {
            ((ipz71y)dr).b(true);
          }

          // Entry count is checked against 65534; for example 65000 existing plus 600 matched
          // gives 65600, so b(true) is set.
          if (da + source.da > 65534)
          {
            ((ipz71y)dr).b(true);
          }

          cp = 2;
          if (!password.c(""))
          {
            dr.a(getPasswordBytes());
          }

          for (int i = 0; i < source.ab(); i++)
          {
            ipz71p file = new ipz71p(ipz71i.a(source.k(i)));
            int fileAttributes = base.a(file);
            if (!source.j(i) && !a((ipz71i)source.dc.c(i), i))
            {
              int attributes = ((ipz71b3)source.dd.c(i)).a();
              addEntry((ipz71i)source.db.c(i), (ipz71i)source.dc.c(i), attributes, ipz71i.a(""), (ipz71y)dr);
            }
          }

          // A stop request ends with d() instead of a(), and the list is only reloaded through o()
          // when not stopped.
          if (((ipz71ao)this).d)
          {
            ((ipz71y)dr).d();
          }
          else
          {
            ((ipz71y)dr).a();
          }

          t();
          cp = 0;
          if (!((ipz71ao)this).d)
          {
            o();
          }

          ((ipz71ao)this).d = false;
        }
        catch (IOException ex)
        {
          a(ex);
        }
      }
      finally
      {
        // cp is reset to 0 unless an open archive state (1) remains.
        if (cp != 1)
        {
          cp = 0;
        }
      }

      return;
    }

    public void a(ipz71i filePath, ipz71i entryName)
    {
      // Any of * ? < > | routes the path to the wildcard append, and entryName is not used there.
      if (filePath.f("*") != -1 || filePath.f("?") != -1 || filePath.f("<") != -1 || filePath.f(">") != -1 || filePath.f("|") != -1)
      {
        f(filePath);
      }
      else
      {
        if (ai())
        {
          e(125, ipz71i.a("Component is busy."));
        }

        // Appending needs a file on disk, so in-memory archives are refused.
        if (archiveData != null && archiveData.Length != 0)
        {
          e(121, ipz71i.a("Append not supported for in-memory archives."));
        }

        try
        {
          try
          {
            cu = 0;
            ((ipz71ao)this).d = false;
            ipz71p file = new ipz71p(ipz71i.a(filePath));
            if (!file.e())
            {
              throw new IOException(ipz71i.a(ipz71i.a(ipz71i.a(ipz71i.a("File "), filePath), ipz71i.a(" does not exist."))));
            }

            cv = file.i();
            int attributes = base.a(file);
            if (cp == 1 && !dr.l())
            {
              t();
              dr = new ipz71y(cw, ((ipz71ao)this).c, ((ipz71ao)this).f);
            }
            else
            {
              cp = 1;
              dr = new ipz71y(cw, ((ipz71ao)this).c, ((ipz71ao)this).f);
              loadEntries(dr);
            }

            ((ipz71y)dr).a(m());
            if (new ipz71p(ipz71i.a(cw)).i() + new ipz71p(ipz71i.a(filePath)).i() > ipz71k.a)
            {
              ((ipz71y)dr).b(true);
            }

            // Uses da + 1 >= 65534, so an archive already holding 65533 entries is flagged.
            if (da + 1 >= 65534)
            {
              ((ipz71y)dr).b(true);
            }

            cp = 2;
            if (!password.c(""))
            {
              dr.a(getPasswordBytes());
            }

            addEntry(entryName, filePath, attributes, ipz71i.a(""), (ipz71y)dr);
            if (((ipz71ao)this).d)
            {
              ((ipz71y)dr).d();
            }
            else
            {
              ((ipz71y)dr).a();
            }

            t();
            cp = 0;
            if (!((ipz71ao)this).d)
            {
              o();
            }

            ((ipz71ao)this).d = false;
          }
          catch (IOException ex)
          {
            a(ex);
          }
        }
        finally
        {
          if (cp != 1)
          {
            cp = 0;
          }
        }
      }

      return;
    }

    /// <summary>
    /// Rewrites the archive without entries whose name matches the pattern, except those also
    /// matching df.
    /// </summary>
    public void b(ipz71i pattern)
    {
      if (ai())
      {
        e(125, ipz71i.a("Component is busy."));
      }

      if (archiveData != null && archiveData.Length != 0)
      {
        e(122, ipz71i.a("Delete not supported for in-memory archives."));
      }

      try
      {
        // Reloads first so da, db and dr reflect the archive on disk before selection.
        o();
        dr.j();
        cp = 2;
        bool[] selected = new bool[(int)da];
        for (int i = 0; i < da; i++)
        {
          selected[i] = a((ipz71i)db.c(i), pattern, false) && !a((ipz71i)db.c(i), df, false);
        }

        // The selection array is indexed like db; dr.a receives it together with this object.
        dr.a(selected, this);
        cp = 1;
        if (!((ipz71ao)this).d)
        {
          o();
        }

        ((ipz71ao)this).d = false;
      }
      catch (IOException ex)
      {
        if (cp != 1)
        {
          cp = 0;
        }

        a(ex);
      }

      return;
    }

    /// <summary>
    /// Writes a new archive from all entries whose de flag is set; returns early when s() is false.
    /// </summary>
    public override void p()
    {
      ipz71aq writer = null;
      try
      {

        if (!s())
        {
          return;
        }

        cp = 2;
        ipz71p archiveFile = cw.c("") ? null : new ipz71p(ipz71i.a(cw));
        // With ipz71ao's m set, an ipz71m is used, with no output when cw is empty; otherwise an
        // ipz71an over cw opened "rw".
        if (((ipz71ao)this).m && archiveFile == null)
        {
          writer = new ipz71m(null, ((ipz71ao)this).c, this);
        }
        else if (((ipz71ao)this).m)
        {
          writer = new ipz71m(new ipz71d(archiveFile), ((ipz71ao)this).c, this);
        }
        else
        {
          writer = new ipz71an(new ipz71c(archiveFile, ipz71i.a("rw")), ((ipz71ao)this).c);
        }

        writer.c(true);
        writer.a(du);
        if (cv > ipz71k.a)
        {
          writer.a(true);
        }

        if (da >= 65534)
        {
          writer.a(true);
        }

        writer.b(dx);
        // A password with m set and dw false stops with code 106 before any entry is written.
        if (!password.c("") && ((ipz71ao)this).m && !dw)
        {
          e(106, ipz71i.a("Streaming not supported while encrypting zip files."));
        }

        writer.a(getPasswordBytes());
        for (int i = 0; i < da; i++)
        {
          if (de[i] && !((ipz71ao)this).d)
          {
            a(i, writer);
          }
        }

        if (!((ipz71ao)this).d)
        {
          writer.b();
        }

        // c() runs even after a stop; b() runs only when not stopped.
        writer.c();
      }
      catch (Exception ex)
      {
        // The writer is closed with errors ignored, IOException goes to a(ex), ipz71b0 is rethrown
        // and any other exception is replaced by a generic ipz71b0.
        try
        {
          if (writer != null)
          {
            writer.c();
          }
        }
        catch (Exception)
        {
        }

        cp = 0;
        if (ex is IOException)
        {
          a((IOException)ex);
        }
        else
        {
          if (ex is ipz71b0)
          {
            throw (ipz71b0)ex;
          }
          else
          {
            throw new ipz71b0(ipz71i.a("Unknown exception type"));
          }
        }
      }

      cp = 0;
      // After a stop the partial file at cw is deleted, ignoring errors, and x() resets password,
      // comment and text flag.
      if (((ipz71ao)this).d)
      {
        try
        {
          new ipz71p(ipz71i.a(cw)).c();
        }
        catch (Exception)
        {
        }

        x();
      }

      return;
    }

    /// <summary>
    /// Resizes every per-entry list and the cy/cz arrays to archive.io, then fills them from each
    /// entry in order.
    /// </summary>
    private void loadEntries(ipz71b7 archive)
    {
      da = archive.io;
      db.b(da);
      dc.b(da);
      dd.b(da);
      dt.b(da);
      cy = new long[(int)da];
      cz = new long[(int)da];
      for (int i = 0; i < archive.io; i++)
      {
        ipz71a entry = archive.c(i);
        db.a(i, s(entry.i()).a((char)160, (char)225));
        dc.a(i, q(entry.i()).a((char)160, (char)225));
        cy[i] = entry.a();
        cz[i] = entry.p();
        dd.a(i, new ipz71b3(entry.d()));
        dt.a(i, entry.v());
      }

      du = archive.ik;
    }

    /// <summary>
    /// Closes any previous archive, then opens from bytes or from cw; with neither, code 119 is
    /// passed to e.
    /// </summary>
    public override void o()
    {
      if (ai())
      {
        e(125, ipz71i.a("Component is busy."));
      }

      cp = 1;
      try
      {
        if (dr != null)
        {
          t();
        }

        if (archiveData == null || archiveData.Length == 0)
        {
          if (cw.c(""))
          {
            e(119, ipz71i.a("A valid archive filename must be specified."));
          }

          dr = new ipz71b7(cw, ((ipz71ao)this).c, ((ipz71ao)this).f);
        }
        else
        {
          dr = new ipz71b7(archiveData, ((ipz71ao)this).c, ((ipz71ao)this).f);
        }

        loadEntries(dr);
        dr.f();
      }
      catch (IOException ex)
      {
        // On failure, lists are emptied through c(0) and ah() runs before the error is passed to
        // a(ex).
        c(0);
        ah();
        a(ex);
      }

      return;
    }

    protected internal override void n()
    {
      if (!password.c(""))
      {
        dr.a(getPasswordBytes());
      }

      return;
    }

    protected internal override void e()
    {
      dr.j();
      return;
    }

    protected internal override void b()
    {
      dr.f();
      return;
    }

    protected internal void t()
    {
      dr.i();
    }

    /// <summary>
    /// Attributes and time are applied through a(file, l(index)) only when extraction succeeded,
    /// was not stopped and the path is non-empty.
    /// </summary>
    protected internal override void e(int index)
    {
      try
      {
        bool extracted = a((ipz71i)dc.c(index), (ipz71i)db.c(index), dr.d(index), dr.c(index).l(), index);
        if (extracted && !((ipz71ao)this).d && !((ipz71i)dc.c(index)).c(""))
        {
          a(new ipz71p(ipz71i.a(ipz71i.a(cx, (ipz71i)dc.c(index)))), l(index));
        }
      }
      catch (IOException ex)
      {
        a(ex);
      }

      return;
    }

    /// <summary>
    /// Returns 0 unless cp is 1 or 3, and also when looking up the entry throws.
    /// </summary>
    public override long b(int index)
    {
      long result;
      if (cp != 1 && cp != 3)
      {
        result = 0;
      }
      else
      {
        try
        {
          result = ipz71b.a(dr.c(index).l());
        }
        catch (Exception)
        {
          result = 0;
        }
      }

      return result;
    }

    protected internal override void g()
    {
      if (dr != null)
      {
        t();
      }

      return;
    }

    /// <summary>
    /// After base.x, clears password, archive comment and the text flag.
    /// </summary>
    public override void x()
    {
      base.x();
      d(ipz71i.a(""));
      c(ipz71i.a(""));
      d(false);
    }
  }
}
