/*
 * Shared base for compression components built on vz: it keeps the operation settings and a busy
 * state, prepares output paths and copies archive entries to disk or to streams. Before an
 * operation, fx() checks the state and the output, running the archive path through D(), which
 * consults the overwrite event and the read-only rules. W() and its async twin s() pump one
 * entry's input stream into a file or a supplied stream, firing progress events and checking size
 * and CRC. Afterwards they delete the file on abort or stamp its time. Errors either throw CpJ
 * directly or go through the error event, whose handler can cancel the throw, and Y() maps
 * config() names onto these fields.
 */
#pragma warning disable warnings
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

namespace zalveZo
{
  /// <summary>
  ///   Base class to provide common functionality for compression component.
  /// </summary>
  internal abstract class CFX : vz
  {
    #region Constants and Types

#pragma warning disable 0414
    /// <summary>
    /// Size of the copy buffer used by W and s; static, so it is shared by every instance.
    /// </summary>
    protected internal static int BufferSize = 4096;
    /// <summary>
    /// Local directory separator, used by J, T and M.
    /// </summary>
    protected internal static char dirsep = Cpp.cS();
    #endregion

    #region Protected Internal Fields

    protected internal long _progress = 0;
    /// <summary>
    /// H() treats 2 and 3 as busy; n() returns the state to STATE_IDLE.
    /// </summary>
    protected internal int state = STATE_IDLE;
    protected internal string encoding = "";
    protected internal bool aborted = false;
    protected internal bool deletefileonabort = true;
    protected internal bool closestreamaftercompress = true;
    protected internal bool closestreamafterextract = true;
    protected internal bool writetofile = true;
    protected internal bool modifiedtime = true;
    protected internal COS _Activestream = null;
    protected internal COS _Inputstream = null;
    protected internal bool checkstreamsize = false;

    protected internal string _sevenzfilehashalgorithm = "";
    protected internal bool checkforlocks = false;

    /// <summary>
    /// 0 forces case-insensitive, 1 forces case-sensitive, and any other value (default 2) follows
    /// the platform through M().
    /// </summary>
    private int filenamescasesensitive = 2;

    /// <summary>
    /// When null, every event method below does nothing, so cancel arrays keep the values their
    /// callers seeded.
    /// </summary>
    internal Cth eventSink = null;

    protected internal bool overwritefilessetting = true;
    protected internal bool makeparentdirectories = false;
    protected internal bool overwritereadonlyfiles = false;
    /// <summary>
    /// Kept in the range 0 to 6 by H(int).
    /// </summary>
    protected internal int _compressionlevel = 4;
    protected internal bool streamoutput = false;

    /// <summary>
    /// Reset by fx() and increased on each read in W and s, so it runs across all entries of one
    /// operation unless a Ctm stream supplies its own count.
    /// </summary>
    protected internal long processedbytes = 0;
    /// <summary>
    /// Divisor for the percentage in B; while it is 0 the percentage stays 0 and W and s fire a
    /// separate 100 percent event after each entry.
    /// </summary>
    protected internal long filetotalbytes = 0;
    protected internal string archivefile = "";

    #endregion

    #region Public Methods

    /// <summary>
    /// Constructor for CFX.
    /// </summary>
    public CFX(object z) : base(z)
    {
      mW(0);
    }
    #endregion

    #region Protected Internal Methods

    protected internal abstract void fO();

    /// <summary>
    /// Setters that must not change mid-operation call this and raise error 125 when it is true.
    /// </summary>
    protected internal bool H()
    {
      return state == 2 || state == 3;
    }

    public bool R()
    {
      return aborted;
    }

    /// <summary>
    /// Passes checkstream as true, so the caller's isDirectory flag is used as given.
    /// </summary>
    protected internal int c(Cpp pfile, bool isDirectory)
    {
      return s(pfile, isDirectory, true);
    }

    /// <summary>
    /// Builds attribute bits from the flags FileInfo reports for pfile.cP(); when checkstream is
    /// false, isDirectory is replaced by pfile.cI(). Example: a hidden read-only directory gives
    /// 0x10 | 0x2 | 0x1 = 0x13.
    /// </summary>
    protected internal int s(Cpp pfile, bool isDirectory, bool checkstream)
    {
      int attrs = 0;

      if (!checkstream) isDirectory = pfile.cI();  //stream

      if (isDirectory)
        attrs |= 0x10; // FILE_ATTRIBUTE_DIRECTORY);

      System.IO.FileAttributes atts = (new System.IO.FileInfo(pfile.cP())).Attributes;

      if ((atts & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden)
        attrs |= 0x2;  // FILE_ATTRIBUTE_HIDDEN

      if ((atts & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
        attrs |= 0x1;  // FILE_ATTRIBUTE_READONLY

      if ((atts & System.IO.FileAttributes.Archive) == System.IO.FileAttributes.Archive)
        attrs |= 0x20; // FILE_ATTRIBUTE_ARCHIVE)

      if ((atts & System.IO.FileAttributes.System) == System.IO.FileAttributes.System)
        attrs |= 0x4;  // FILE_ATTRIBUTE_SYSTEM

      return attrs;
    }

    /// <summary>
    /// The int is cast straight to FileAttributes, which works for values built by s because the
    /// bit values match that enum (Directory 16, Hidden 2, ReadOnly 1, Archive 32, System 4).
    /// </summary>
    protected internal void X(Cpp pfile, int attributes)
    {
      pfile.D((System.IO.FileAttributes)attributes);
    }

    // convenience methods for the various exceptions that can be thrown by methods
    // but also allows subclass access.

    public void c(bool val)
    {
      writetofile = val;
    }


    public string s()
    {
      // this method allows subclass access
      return _sevenzfilehashalgorithm;
    }

    /// <summary>
    /// Always ends by throwing, so callers never continue past it.
    /// </summary>
    protected internal void s(int code, string message)
    {
      onError();
      throw new CpJ(code, message);
    }

    /// <summary>
    /// A CpJ is rethrown unchanged and any other exception is wrapped in a new CpJ; code after a
    /// call to X is never reached.
    /// </summary>
    protected internal void X(System.Exception e)
    {
      onError();
      if (e is CpJ) throw (CpJ)e;

      throw new CpJ(e);
    }

    /// <summary>
    /// Same as the next overload with warning set to false, so the error throws unless the handler
    /// cancels it.
    /// </summary>
    protected internal void s(string description, int code, int opcode, string filename)
    {
      s(description, code, opcode, filename, false);
    }

    /// <summary>
    /// The cancel flag starts as makeparentdirectories OR warning, and the error event handler may
    /// change it. A CpJ is thrown only when the flag ends false. Example: warning true with no sink
    /// returns quietly.
    /// </summary>
    protected internal void s(string description, int code, int opcode, string filename, bool warning)
    {
      bool[] cancel = new bool[] { (makeparentdirectories | warning) };
      B(description, code, opcode, filename, cancel);
      if (!cancel[0])
        throw new CpJ(code, description);
    }
    private void onError()
    {

    }

    /// <summary>
    /// Contains no await, so the assignment completes before the returned task does.
    /// </summary>
    public virtual async Task Uk(COS value)
    {
      _Inputstream = value;
    }

    public virtual void US(COS value)
    {
      _Inputstream = value;
    }

    public virtual async Task<COS> e()
    {
      return _Inputstream;
    }

    public virtual COS u()
    {
      return _Inputstream;
    }

    public virtual async Task Uq(COS value)
    {
      _Activestream = value;
    }

    public virtual void s(COS value)
    {
      _Activestream = value;
    }

    /// <summary>
    /// fO() is called only when an operation is in progress, with IOException ignored, and the
    /// state is then set to idle in every case.
    /// </summary>
    protected internal void n()
    {
      if (state != STATE_IDLE)
      {
        try
        {
          fO();
        }
        catch (System.IO.IOException) { }
      }
      state = STATE_IDLE;
    }

    /// <summary>
    /// When doThrow is set and U is false, fO() runs first with any exception swallowed, so the
    /// base teardown still happens.
    /// </summary>
    public override void h(bool doThrow)
    {
      if (doThrow && !U)
      {
        try
        {
          fO();
        }
        catch (System.Exception) { }
      }
      base.h(doThrow);
    }

    /// <summary>
    /// Example: with the default value 2, the result is true where dirsep is '/' and false where it
    /// is '\\'.
    /// </summary>
    public bool M()
    {
      if (filenamescasesensitive == 0) return false;
      if (filenamescasesensitive == 1) return true;
      return ('/' == dirsep);

    }

    public long B()
    {
      return this.filetotalbytes;
    }

    public int o()
    {
      return _compressionlevel;
    }

    /// <summary>
    /// Out-of-range values are clamped rather than rejected: -3 becomes 0 and 9 becomes 6.
    /// </summary>
    public virtual void H(int value)
    {
      _compressionlevel = value;
      if (_compressionlevel < 0)
        _compressionlevel = 0;
      if (_compressionlevel > 6)
        _compressionlevel = 6;
    }

    public void o(bool value)
    {
      makeparentdirectories = value;
    }

    /// <summary>
    /// Raises error 125 while busy, so the mode cannot switch during a copy.
    /// </summary>
    public void w(bool value)
    {
      if (H()) s(125, "Component is busy.");
      streamoutput = value;
    }

    public bool w()
    {
      return streamoutput;
    }

    protected internal void i(string value)
    {
      encoding = value;
    }

    public virtual void dz(string value)
    {
      if (H())
      {
        s(125, "Component is busy.");
      }

      archivefile = value;
    }

    public string a()
    {
      return archivefile;
    }

    /// <summary>
    /// Only sets the flag; the copy loops in W and s keep reading but skip all processing once it
    /// is set.
    /// </summary>
    public virtual async Task fb()
    {
      aborted = true;
    }

    public virtual void fz()
    {
      aborted = true;
    }

    /// <summary>
    /// read is a one-element array so the overwrite event can rename the target. The return value
    /// means "write this file": a missing file gives true. For an existing file, cancel is seeded
    /// with overwritefilessetting and the handler may change it; writing goes ahead if the path was
    /// changed or cancel ends true.
    /// </summary>
    internal bool D(string[] read, int opcode, bool creatingtempfile)
    {
      bool exists = false;
      string saved = read[0];

      Cpp pfile = new Cpp(read[0]);
      if (!pfile.e())
        exists = true;            // new file
      else
      {
        bool[] cancel = new bool[1];
        cancel[0] = this.overwritefilessetting;

        H(read, cancel);

        exists = !saved.Equals(read[0]) || cancel[0];           // skip if false
      }

      pfile = new Cpp(read[0]);
      // A read-only target is either unflagged and deleted (overwritereadonlyfiles) or refused,
      // with error 112 reported through the error event.
      if (pfile.e() && exists)     // file exists
      {
        if ((pfile.c() & System.IO.FileAttributes.ReadOnly) ==
            System.IO.FileAttributes.ReadOnly)   // file is readonly
        {
          if (this.overwritereadonlyfiles)
          {
            pfile.D(pfile.c() &
                (System.IO.FileAttributes)~0x01);
            pfile.Z();            // delete
          }
          else
          {
            exists = false;
            s("File " + read[0] + " exists and is readonly.", 112, opcode, read[0]);
          }
        }
      }

      // For a real target, parent directories are created and the file is opened and closed once,
      // so an unwritable path fails here with error 112 and false instead of during the copy.
      if (exists && !creatingtempfile)
      {
        try
        {
          this.p(read[0]);
          COg fs = new COg(read[0]);
          fs.St();
        }
        catch (System.IO.IOException e)
        {
          s("Unable to write file: " + CpJ.s(e), 112, opcode, read[0]);
          return false;
        }
      }

      return exists;
    }

    /// <summary> The parent class uses this to ensure that all relevant properties are set.</summary>
    protected internal virtual bool fx()
    {
      if (H())
      {
        s(125, "Component is busy.");
      }

      // Progress and the abort flag are reset for every new operation.
      processedbytes = 0;
      aborted = false;

      // With no archive path there must be an active stream or stream output; otherwise error 119
      // is raised. The method then returns true without touching the disk.
      if (archivefile.Equals(""))
      {
        if (_Activestream == null)
        {
          if (!streamoutput)
          {
            s(119, "No output would be produced. Specify an archive or enable streaming.");
          }
        }

        return true;
      }
      else
      {
        try
        {
          // The archive path goes through D with opcode 0, any name chosen by the overwrite event
          // is kept, and D's answer is returned; an IOException is rethrown as CpJ through X.
          string[] read = new string[1];
          read[0] = archivefile;
          bool x = D(read, 0, false);
          archivefile = read[0];
          if (x)
          {
            this.p(this.archivefile);
          }
          return x;
        }
        catch (System.IO.IOException e)
        {
          X(e);
          return false;
        }
      }
    }

    /// <summary>
    /// Creates the directory part of pDir (from Ec) when it is missing. An empty directory part
    /// does nothing, and a failure raises error 113.
    /// </summary>
    protected internal void p(string pDir)
    {
      string xdr = Ec(pDir);
      if (xdr == null || xdr.Length == 0)
        return;

      Cpp pfile = new Cpp(xdr);

      if (!pfile.e())
      {
        bool result = makeParentDirs(xdr);
        if (!result)
          s(113, "Failed to create necessary directories.");
      }
    }

    /// <summary>
    /// Directory.CreateDirectory creates every missing level; any exception becomes a false result.
    /// </summary>
    private bool makeParentDirs(string p)
    {
      try
      {
        string abs_path = (new Cpp(p)).cP();
        System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(abs_path));
      }
      catch (System.Exception e)
      {
        return false;
      }
      return true;
    }

    internal bool W(string path, string si, COS paia, long date, int fex, bool creatingtempfile, COS an)
    {
      // Without a path there is nowhere to write unless the data is delivered through progress
      // events.
      if (path.Equals("") && !streamoutput) return false;

      // o2 is the caller's stream when given; otherwise it becomes a new file stream below, or
      // stays null when writetofile is false.
      COS o2 = an;

      // Writing to a local file: a target that resolves to the archive itself is refused, D may
      // skip the file (false) or rename it, and the final path is opened through COJ over COg.
      if (!path.Equals("") && this.writetofile && an == null)
      {
        if (!archivefile.Equals(""))
          if (new Cpp(path).cP().Equals(new Cpp(archivefile).cP()))
            throw new System.IO.IOException("Archive may not be overwritten when decompressing.");

        string[] read = new string[1];
        read[0] = path;
        if (!D(read, fex, creatingtempfile))
          return false;

        path = read[0];

        o2 = new COJ(new COg(path, creatingtempfile));
      }

      try
      {
        // we have to do a weird copy from the archive stream to the local file.
        int bytesRead1 = 0;
        byte[] buffer = new byte[BufferSize];
        int retval;

        int arcsizeactual = 0;
        // The expected size from Sv() is compared with the bytes read, to detect a truncated
        // entry.
        if (this.checkstreamsize)
          arcsizeactual = paia.Sv();
        while ((retval = paia.j(buffer, 0, buffer.Length)) > 0   // End of file or IOException
               )
        {
          // After an abort, the loop keeps draining the input but drops the data.
          if (aborted)
            continue;
          // A Ctm stream reports its own position through fd() unless fr() is overridden to return
          // true.
          if (paia is Ctm && !fr())
            processedbytes = ((Ctm)paia).fd();
          else
            processedbytes += retval;  // add bytes read to total.

          // With stream output, the data itself reaches the handler; otherwise only the progress
          // count is sent, with a null buffer.
          if (streamoutput)
            B(buffer, retval, si, processedbytes);
          else
            B(null, 0, si, processedbytes);
          bytesRead1 += retval;

          if (o2 != null)
            o2.r(buffer, 0, retval);

          s(0);
        }
        // With no known total, a single 100 percent event marks the entry as done.
        if (filetotalbytes == 0)
        {
          i(JJ.biy, si, 0, 100);  //Overall progressevent
        }

        // A size mismatch that is not caused by an abort fires error 156 and throws unless the
        // handler cancels it.
        if (this.checkstreamsize && (bytesRead1 != arcsizeactual && !aborted))
        {
          bool[] cancel = new bool[1];
          String message = "Unexpected EOF in archive.";
          B(message, 156, fex, path, cancel);

          if (!cancel[0])
          {
            s(156, message);
          }

        }//of !success

      }
      catch (System.Exception ex)
      {
        // Only an output this method opened is closed; a caller-supplied stream is left open. X
        // then rethrows, so the remaining steps are skipped.
        try
        {
          if (o2 != null && an == null)
            o2.St();
        }
        catch (System.Exception e)
        {
        }

        X(ex);
      }

      // end for each file read from archive

      try
      {
        // Closing the entry stream can raise CpJ 127 for a CRC mismatch, which is reported through
        // the error event (unless aborted) rather than thrown directly; other CpJ codes are
        // rethrown.
        if (!(paia is Ctt) && !(paia is CgW)) paia.St();

      }
      catch (CpJ e)
      {
        try
        {
          if (o2 != null && an == null)
            o2.St();
        }
        catch (System.Exception ex)
        {
        }

        if (e.c() == 127)
        {
          if (!aborted)
            s("The CRC checksum is incorrect.", 127, fex, path);
        }
        else
        {
          throw e;
        }
      }
      // end try-catch (zip stuff)

      if (!path.Equals("") && this.writetofile && an == null)
      {
        // After an abort, the partial file is deleted if deletefileonabort is set, with delete
        // failures ignored. Otherwise the entry's date is applied when modifiedtime is set, and a
        // failure reports error 128.
        o2.St();
        if (aborted && this.deletefileonabort)
        {
          try
          {
            new Cpp(path).Z();
          }
          catch (System.Exception e)
          {
            // couldn't delete it...
          }
        }
        else if (this.modifiedtime)
        {
          try
          {
            bool xx = new Cpp(path).Q(date);
            if (!xx)
              s("Unable to set file date.", 128, fex, path);
          }
          catch (System.Exception e)
          {
            s("Unable to set file date.", 128, fex, path);
          }
        }
      }
      // Also true after an abort; false is returned only for a skipped or unwritable target.
      return true;
    }
    /// <summary> Asynchronously reads an entry from the archive stream and writes it to path,
    ///   or to the given output stream.
    /// </summary>
    /// <param name="path">the path to write to.</param>
    /// <param name="si">the name of the file (for firing events)</param>
    /// <param name="paia">the input stream of the entry</param>
    /// <param name="date">the timestamp to set on the output file</param>
    /// <param name="fex">opcode when firing Exception events</param>
    /// <param name="creatingtempfile">true when a temporary file is written</param>
    /// <param name="an">an output stream to use instead of the local file</param>
    internal async Task<bool> s(string path, string si, COS paia, long date, int fex, bool creatingtempfile, COS an)
    {
      if (path.Equals("") && !streamoutput) return false;

      COS o2 = an;

      if (!path.Equals("") && this.writetofile && an == null)
      {
        if (!archivefile.Equals(""))
          if (new Cpp(path).cP().Equals(new Cpp(archivefile).cP()))
            throw new System.IO.IOException("Archive may not be overwritten when decompressing.");

        string[] read = new string[1];
        read[0] = path;
        if (!D(read, fex, creatingtempfile))
          return false;

        path = read[0];

        o2 = new COJ(new COg(path, creatingtempfile));
      }

      try
      {
        // we have to do a weird copy from the archive stream to the local file.
        int bytesRead1 = 0;
        byte[] buffer = new byte[BufferSize];
        int retval;

        int arcsizeactual = 0;
        if (this.checkstreamsize)
          arcsizeactual = paia.Sv();
        // Same flow as W, except that reading, writing and the per-chunk mG(0) call are awaited;
        // closing and error reporting stay synchronous.
        while ((retval = await paia.qq(buffer, 0, buffer.Length)) > 0   // End of file or IOException
               )
        {
          if (aborted)
            continue;
          if (paia is Ctm && !fr())
            processedbytes = ((Ctm)paia).fd();
          else
            processedbytes += retval;  // add bytes read to total.

          if (streamoutput)
            B(buffer, retval, si, processedbytes);
          else
            B(null, 0, si, processedbytes);
          bytesRead1 += retval;

          if (o2 != null)
            await o2.qm(buffer, 0, retval);

          await mG(0);
        }
        if (filetotalbytes == 0)
        {
          i(JJ.biy, si, 0, 100);  //Overall progressevent
        }

        if (this.checkstreamsize && (bytesRead1 != arcsizeactual && !aborted))
        {
          bool[] cancel = new bool[1];
          String message = "Unexpected EOF in archive.";
          B(message, 156, fex, path, cancel);

          if (!cancel[0])
          {
            s(156, message);
          }

        }//of !success

      }
      catch (System.Exception ex)
      {
        try
        {
          if (o2 != null && an == null)
            o2.St();
        }
        catch (System.Exception e)
        {
        }

        X(ex);
      }

      // end for each file read from archive

      try
      {
        if (!(paia is Ctt) && !(paia is CgW)) paia.St();

      }
      catch (CpJ e)
      {
        try
        {
          if (o2 != null && an == null)
            o2.St();
        }
        catch (System.Exception ex)
        {
        }

        if (e.c() == 127)
        {
          if (!aborted)
            s("The CRC checksum is incorrect.", 127, fex, path);
        }
        else
        {
          throw e;
        }
      }
      // end try-catch (zip stuff)

      if (!path.Equals("") && this.writetofile && an == null)
      {
        o2.St();
        if (aborted && this.deletefileonabort)
        {
          try
          {
            new Cpp(path).Z();
          }
          catch (System.Exception e)
          {
            // couldn't delete it...
          }
        }
        else if (this.modifiedtime)
        {
          try
          {
            bool xx = new Cpp(path).Q(date);
            if (!xx)
              s("Unable to set file date.", 128, fex, path);
          }
          catch (System.Exception e)
          {
            s("Unable to set file date.", 128, fex, path);
          }
        }
      }
      return true;
    }

    // subclasses call this to return a modified copy of options.
    protected internal string J(string options)
    {
      // Example: with dirsep '\\', "a/b/c" becomes "a\\b\\c".
      return options.Replace('/', dirsep);
    }

    /// <summary> Transforms a local path into an entry name: any part up to the last ':' is
    /// removed and the local directory separators are replaced with forward slashes.
    /// </summary>
    protected internal string T(string path)
    {
      // Get the file name by removing the root.
      // 
      int origlength = path.LastIndexOf(':');
      // Example: with dirsep '\\', "C:\\dir\\f.txt" keeps the text after its last ':' and becomes
      // "/dir/f.txt".
      if (!(origlength == -1)) path = CpX.sp(path, origlength + 1);
      // 
      // Manip to make it look like an entry.
      return path.Replace(dirsep, '/');
    }

    /// <summary> Get the path from a full file path.
    /// For @c:/foo/bar.txt, returns @c:/foo
    /// </summary>
    protected internal string Ec(string fullname)
    {
      // Example cases: "/foo" gives "/", "c:/foo" keeps the separator after the drive as "c:/",
      // "c:/foo/bar.txt" gives "c:/foo", and a name without a separator gives "".
      int lastid = this.Eb(fullname);
      if (lastid == 0)
        return CpX.Z(fullname, 0, 1);
      else if (lastid == -1)
        return "";
      else if (lastid > 1 && fullname[lastid - 1] == ':')
        return CpX.Z(fullname, 0, lastid + 1);
      else
        return CpX.Z(fullname, 0, lastid);
    }

    /// <summary> Decodes a string.
    /// Just replaces \[ and \] with [ and ].
    /// </summary>
    /// <param name="in">string to be decoded.</param>
    /// <returns>decoded string.</returns>
    protected internal string EE(string _in)
    {
      // Example: "a\\[1\\]" becomes "a[1]"; other backslashes are left as they are.
      return _in.Replace("\\[", "[").Replace("\\]", "]");
    }

    /// <summary> Get the file name from a full file path.
    /// For @c:/foo/bar.txt, returns bar.txt
    /// </summary>
    protected internal string EX(string s)
    {
      // A name with no separator is returned whole.
      int i = this.Eb(s);
      if (i == -1)
      {
        return s;
      }
      return CpX.sp(s, i + 1);
    }

    /// <summary> Returns the index of the path separator ('\\' or '/') that
    /// occurs latest in the string.
    /// </summary>
    /// <param name="s">the string to search</param>
    /// <returns>the index of the last path separator.</returns>
    protected internal int Eb(string s)
    {
      // Both separators are checked on every platform; the result is -1 when neither occurs.
      int i = s.LastIndexOf('\\');
      int j = s.LastIndexOf('/');
      if (i > j) j = i;
      return j;
    }

    /// <summary>
    /// False by default, so W and s use a Ctm stream's own position for progress.
    /// </summary>
    protected internal virtual bool fr()
    {
      return false;
    }

    #region Constant decelerations

    protected internal const int STATE_IDLE = 0;
    #endregion

    #region Events

    /// <summary>
    /// The percentage uses integer math: 1500 of 6000 bytes gives 25. A partly filled buffer is
    /// copied into an array of exact length, so handlers see only valid bytes. A full or null
    /// buffer is passed as it is.
    /// </summary>
    public void B(byte[] buffer, int bytes_in_buffer, string filename, long length)
    {
      long mypercent = 0;
      if (filetotalbytes != 0) mypercent = 100 * length / filetotalbytes;

      if (bytes_in_buffer != 0 && bytes_in_buffer < buffer.Length)
      {
        byte[] temp = new byte[bytes_in_buffer];
        Array.Copy(buffer, 0, temp, 0, bytes_in_buffer);
        i(temp, filename, length, (int)mypercent);
      }
      else
        i(buffer, filename, length, (int)mypercent);

    }

    protected internal virtual void i(byte[] buffer, string filename, long length, int p)
    {
      if (eventSink != null) eventSink.IY(buffer, filename, length, p);
    }

    /// <summary>
    /// Overwrite event: the handler may replace n[0] with another path or change sup[0]; D reads
    /// both back.
    /// </summary>
    public void H(string[] n, bool[] sup)
    {
      if (eventSink != null) eventSink.fA(n, sup);
    }

    /// <summary>
    /// Error event: the handler may set cancel[0] to true, which stops the caller from throwing.
    /// </summary>
    public void B(string description, int code, int opcode, string filename, bool[] cancel)
    {
      if (eventSink != null) eventSink.mt(description, code, opcode, filename, cancel);
    }

    public void o(int i, bool[] z)
    {
      if (eventSink != null) eventSink.fY(i, z);
    }

    public void D(int value)
    {
      if (eventSink != null) eventSink.Uv(value);
    }

    #endregion

    #endregion

    #region '--- ProcessCommand Start ---

    /// <summary>
    /// For each known setting name, a query (y() true) returns the current value as text, and any
    /// other command stores the supplied value and returns "". Names not matched here are passed to
    /// the base class.
    /// </summary>
    protected internal override async Task<string> Y(Chn command)
    {
      // called when a config() command is given.
      if (command.Uj("encoding"))
      {
        if (command.y()) return encoding;
        i(command.n());
        return "";
      }

      if (command.Uj("overwritereadonlyfiles"))
      {
        if (command.y()) return overwritereadonlyfiles.ToString() ?? "";
        overwritereadonlyfiles = command.s();
        return "";
      }

      if (command.Uj("DeleteOnAbort"))
      {
        if (command.y()) return deletefileonabort.ToString() ?? "";
        deletefileonabort = command.s();
        return "";
      }

      if (command.Uj("CloseStreamAfterCompress"))
      {
        if (command.y()) return closestreamaftercompress.ToString() ?? "";
        closestreamaftercompress = command.s();
        return "";
      }

      if (command.Uj("CloseStreamAfterExtract"))
      {
        if (command.y()) return closestreamafterextract.ToString() ?? "";
        closestreamafterextract = command.s();
        return "";
      }

      if (command.Uj("WriteToFile"))
      {
        if (command.y()) return writetofile.ToString() ?? "";
        writetofile = command.s();
        return "";
      }

      if (command.Uj("PreserveModifiedTime"))
      {
        if (command.y()) return modifiedtime.ToString() ?? "";
        modifiedtime = command.s();
        return "";
      }

      if (command.Uj("fileHashAlgorithm"))
      {
        if (command.y()) return _sevenzfilehashalgorithm ?? "";
        _sevenzfilehashalgorithm = command.H();
        return "";
      }

      if (command.Uj("CheckForFileLocks"))
      {
        if (command.y()) return checkforlocks.ToString() ?? "";
        checkforlocks = command.s();
        return "";
      }

      if (command.Uj("FilenamesCaseSensitive"))
      {
        // Stored as an int, so the 0, 1 or other meaning described for M() applies.
        if (command.y()) return filenamescasesensitive.ToString() ?? "";
        filenamescasesensitive = command.o();
        return "";
      }

      return await base.Y(command);
    }
    #endregion
  }
}
