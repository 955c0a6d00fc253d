using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Archiving {
  /// <summary>
  /// State every archive engine shares: the archive file or stream, the busy state (bak: 0 idle,
  /// 1 archive read, 2 or more writing), the stop flag and the byte counters of an operation.
  /// </summary>
  internal abstract class IStateGuard {
    public static readonly int baw = 16384;

    protected internal StreamWrapper N;
    protected internal string bbe = "";
    protected internal bool bam;
    protected internal int bak;
    protected internal long bbc;
    protected internal long bbd;
    protected internal bool bbb;
    protected internal StreamWrapper bar;
    protected internal bool bao = true;
    protected internal string hashAlgorithm = "";
    private bool writeToProgressEvent;

    /// <summary>Busy while writing.</summary>
    public bool M() { return bak >= 2; }

    public void M(int code, string message) { throw new ArchiveException(code, message); }

    public void c() {
      bak = 0;
      bam = false;
    }

    /// <summary>Name of the hash computed over each file written; empty for none.</summary>
    public string d() { return hashAlgorithm; }

    public string MU() { return bbe; }

    public bool Mq() { return writeToProgressEvent; }

    public void FF(bool value) { writeToProgressEvent = value; }

    public long Ms() { return bbd; }

    /// <summary>Whether a stop was asked for.</summary>
    public bool q() { return bam; }

    /// <summary>Rethrows any failure as an ArchiveException.</summary>
    protected internal void X(Exception ex) {
      if (ex is ArchiveException) throw (ArchiveException) ex;
      throw new ArchiveException(ex);
    }
  }

  /// <summary>
  /// Base of the multi-entry archive engines: the entry list (ayg) and the write flags (ayh),
  /// events to the component (bax), and the file work shared by compressing and extracting.
  /// </summary>
  internal abstract class ArchiveCore : IStateGuard {
    protected internal ObjectList ayg = new ObjectList();
    protected internal bool[] ayh = new bool[0];
    protected internal string bal = "";
    protected internal IPasswordEvents bax;
    /// <summary>Folder files are extracted to, with its trailing separator.</summary>
    protected internal string ayf = "";
    /// <summary>Names left out of the operation (wildcards, several separated by '|').</summary>
    protected internal string ayi = "";
    /// <summary>Whether extraction writes directories and attributes to disk.</summary>
    protected internal bool bap = true;
    /// <summary>Default answer to "overwrite an existing file".</summary>
    protected internal bool baz;
    protected internal int bba = 4;
    private readonly object owner;

    protected ArchiveCore(object owner) { this.owner = owner; }

    public abstract ObjectList GetEntries();
    protected internal abstract void AddEntry();
    public abstract Task SaveAsync();
    public abstract void Save();
    public abstract Task ScanAsync();
    public abstract void Scan();
    protected internal abstract void SetEntryPassword(int index);
    protected internal abstract void FinishReading();
    protected internal abstract Task WaitForReaderAsync();
    protected internal abstract void EndReader();
    protected internal abstract void ExtractEntry(int index);
    protected internal abstract Task ExtractEntryAsync(int index);
    protected internal abstract void CloseReaderIfOpen();

    public virtual void SetFileName(string fileName) {
      if (((IStateGuard) this).M()) M(125, "Component is busy.");
      bbe = fileName ?? "";
      N = null;
    }

    public string G() { return bal; }

    public void v(string charset) { bal = charset ?? ""; }

    protected internal virtual Task<string> HandlePropertyAsync(OptionRequest request) {
      throw new ArchiveException(124, "Unknown configuration setting.");
    }

    /// <summary>Drops the caller's archive stream.</summary>
    public new void M() { N = null; }

    public virtual Task ResetAsync() {
      ResetState();
      return Task.CompletedTask;
    }

    public virtual void Reset() { ResetState(); }

    private void ResetState() {
      CloseReaderIfOpen();
      ayg.Clear();
      ayh = new bool[0];
      N = null;
      bar = null;
      bbe = "";
      ayf = "";
      ayi = "";
      bbc = bbd = 0;
      c();
    }

    /// <summary>
    /// Gets a write ready: every entry not left out is flagged, entries without a file or stream
    /// become named entries, and bbd takes the bytes to write. False when there is nothing to write.
    /// </summary>
    protected internal bool BO() {
      if (bbe.Length == 0 && bar == null && !bbb) M(119, "A valid archive filename must be specified.");
      bam = false;
      bbc = 0;
      bbd = 0;
      ayh = new bool[ayg.Count];
      int count = 0;
      for (int i = 0; i < ayg.Count; i++) {
        IEntry entry = (IEntry) ayg[i];
        if (d(i)) continue;
        if (ArchiveHelpers.W(entry.MM()) && entry.MB() == null) {
          entry.v(false);
          if (entry.K().EndsWith("/", StringComparison.Ordinal)) entry.q(entry.h() | 16);
          if (entry.G() == 0) entry.n(TimeConverter.R(DateTimeUtil.q()));
        }
        ayh[i] = true;
        count++;
        bbd += SourceLength(entry);
      }
      return count > 0;
    }

    /// <summary>Flags the entries not written yet, for a write that continues an open archive.</summary>
    protected internal void L() {
      bool[] flags = new bool[ayg.Count];
      for (int i = 0; i < ayg.Count; i++) {
        flags[i] = !((IEntry) ayg[i]).s() && !d(i);
        if (flags[i]) bbd += SourceLength((IEntry) ayg[i]);
      }
      ayh = flags;
    }

    private static long SourceLength(IEntry entry) {
      if (entry.MB() != null) return entry.MB().V.CanSeek ? entry.MB().V.Length : 0L;
      return File.Exists(entry.MM()) ? new FileInfo(entry.MM()).Length : 0L;
    }

    /// <summary>Whether entry index is left out by ayi.</summary>
    protected internal bool d(int index) {
      return !ArchiveHelpers.W(ayi) && g(((IEntry) ayg[index]).K(), ayi, false);
    }

    /// <summary>Whether name matches filter: wildcards * and ?, alternatives separated by '|'.</summary>
    protected internal bool g(string name, string filter, bool caseSensitive) {
      if (ArchiveHelpers.W(filter)) return false;
      foreach (string part in filter.Split('|')) {
        string pattern = "^" + Regex.Escape(part.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$";
        if (Regex.IsMatch(name, pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase)) return true;
      }
      return false;
    }

    /// <summary>Whether the file is the archive itself, which is never compressed into it.</summary>
    protected internal bool V(string path, int index) {
      if (ArchiveHelpers.W(path) || bbe.Length == 0) return false;
      if (!string.Equals(Path.GetFullPath(path), Path.GetFullPath(bbe), StringComparison.Ordinal)) return false;
      u("File cannot be compressed to itself.", 112, index, path, true);
      return true;
    }

    /// <summary>Whether the entry's name stays inside the folder it is extracted to.</summary>
    protected internal bool e(int index) {
      string name = ((IEntry) ayg[index]).K();
      if (name.StartsWith("/", StringComparison.Ordinal) || name.StartsWith("\\", StringComparison.Ordinal) || name.Contains(":")) return false;
      int depth = 0;
      foreach (string part in name.Split('/', '\\')) {
        if (part == "..") depth--;
        else if (part.Length > 0 && part != ".") depth++;
        if (depth < 0) return false;
      }
      return true;
    }

    protected internal bool Lr(string path) { return !ArchiveHelpers.W(path) && Directory.Exists(path); }

    /// <summary>DOS attributes of a file on disk; the directory bit is added for directories.</summary>
    protected internal int d(ArchiveFile file, bool directory) {
      int attributes = (int) File.GetAttributes(file.EJ()) & 0x37;
      return directory ? attributes | 16 : attributes;
    }

    /// <summary>Applies the read-only, hidden, system and archive bits to an extracted file.</summary>
    protected internal void v(ArchiveFile file, int attributes) {
      if (!File.Exists(file.EJ())) return;
      int bits = attributes & 0x27;
      File.SetAttributes(file.EJ(), bits == 0 ? FileAttributes.Normal : (FileAttributes) bits);
    }

    /// <summary>The name as stored: forward slashes.</summary>
    protected internal string Fl(string name) { return name.Replace('\\', '/'); }

    /// <summary>The relative path an entry extracts to.</summary>
    protected internal string FN(string name) {
      string path = name.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
      int colon = path.IndexOf(':');
      if (colon >= 0) path = path.Substring(colon + 1);
      return path.TrimStart(Path.DirectorySeparatorChar);
    }

    protected internal void NN(int delay) {
      if (delay > 0) Thread.Sleep(delay);
    }

    protected internal async Task Nw(int delay) {
      if (delay > 0) await Task.Delay(delay);
    }

    /// <summary>Progress event. With WriteToProgressEvent set, the first length bytes of data go with it.</summary>
    protected internal void M(byte[] data, int length, string name, long bytes) {
      if (bax == null) return;
      byte[] payload = null;
      if (data != null && Mq()) payload = ArchiveHelpers.M(data, 0, length);
      int percent = bbd > 0 ? (int) Math.Min(100L, bytes * 100L / bbd) : 0;
      bax.FireProgress(payload, name, bytes, percent);
    }

    protected internal void q(int index, bool[] skip) {
      if (bax != null) bax.FireBeginFile(index, skip);
    }

    protected internal void FI(int index) {
      if (bax != null) bax.FireEndFile(index);
    }

    protected internal void p(string[] names, bool[] overwrite) {
      if (bax != null) bax.FireOverwrite(names, overwrite);
    }

    /// <summary>Error event; the operation stops unless the handler skips it.</summary>
    protected internal void V(string message, int code, int index, string name) {
      u(message, code, index, name, false);
    }

    protected internal void u(string message, int code, int index, string name, bool skip) {
      bool[] ignore = { skip };
      if (bax != null) bax.FireError(message, code, index, name, ignore);
      if (!ignore[0]) throw new ArchiveException(code, message);
    }

    /// <summary>
    /// Extracts one entry's data: to target when given, else to ayf + path. An existing file is
    /// replaced only when the overwrite answer allows it. False when the entry was skipped.
    /// </summary>
    protected internal bool V(string path, string name, StreamWrapper source, long modified, int index, StreamWrapper target) {
      string file = null;
      Stream output = OpenTarget(path, name, index, target, out file);
      if (output == null) {
        source.BN();
        return false;
      }
      byte[] buffer = new byte[baw];
      int read;
      try {
        while (!bam && (read = source.a(buffer, 0, baw)) != -1) {
          output.Write(buffer, 0, read);
          bbc += read;
          M(buffer, read, name, bbc);
          NN(0);
        }
      } finally {
        source.BN();
        if (target == null) output.Dispose();
        else output.Flush();
      }
      return FinishTarget(file, modified);
    }

    protected internal async Task<bool> M(string path, string name, StreamWrapper source, long modified, int index, StreamWrapper target) {
      string file = null;
      Stream output = OpenTarget(path, name, index, target, out file);
      if (output == null) {
        source.BN();
        return false;
      }
      byte[] buffer = new byte[baw];
      int read;
      try {
        while (!bam && (read = await source.d(buffer, 0, baw)) != -1) {
          await output.WriteAsync(buffer, 0, read);
          bbc += read;
          M(buffer, read, name, bbc);
          await Nw(0);
        }
      } finally {
        source.BN();
        if (target == null) output.Dispose();
        else await output.FlushAsync();
      }
      return FinishTarget(file, modified);
    }

    private Stream OpenTarget(string path, string name, int index, StreamWrapper target, out string file) {
      file = null;
      if (target != null) return target.V;
      file = ayf + path;
      if (File.Exists(file)) {
        string[] names = { file };
        bool[] overwrite = { baz };
        p(names, overwrite);
        file = names[0];
        if (!overwrite[0] && File.Exists(file)) {
          u("File already exists.", 114, index, name, true);
          return null;
        }
        if (File.Exists(file)) File.SetAttributes(file, FileAttributes.Normal);
      }
      string folder = Path.GetDirectoryName(Path.GetFullPath(file));
      if (!Directory.Exists(folder) && !new ArchiveFile(folder).EE()) M(113, "Failed to create necessary directories.");
      return new FileStream(file, FileMode.Create, FileAccess.Write);
    }

    private bool FinishTarget(string file, long modified) {
      if (bam) {
        if (file != null) new ArchiveFile(file).mP();
        return false;
      }
      if (file != null && modified > 0) File.SetLastWriteTimeUtc(file, new DateTime(TimeConverter.R(modified), DateTimeKind.Utc));
      return true;
    }
  }
}
