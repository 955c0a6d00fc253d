/*
 * Manages an archive read from a named file, an in-memory byte array or a supplied source. It
 * loads the archive's central directory into a list of ArchiveEntry items and rewrites the archive
 * to append, overwrite, delete, compact or save entries. The operations share one cached
 * FileHandle and one CentralDirectory: CloseArchive discards both, and GetArchiveStream or
 * ReloadDirectory recreate them on demand. ApplyUpdates, DeleteEntries and RemoveEntries follow
 * the same pattern: busy check, read the directory, build a per-entry bool selection, hand it to
 * ArchiveWriter2, close, then reload unless emr shows the pass was stopped. AbortException ends
 * such passes, and HeaderInfo holds per-item header fields including a digit-coded mode.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace Archiving {
  /// <summary>
  /// Keeps the archive's entries in the inherited item list and holds at most one open handle and
  /// one parsed directory at a time. The source is emv when set, otherwise the file named by end or
  /// the bytes from OpenFromBytes, as chosen in GetArchiveStream.
  /// </summary>
  internal sealed class ArchiveComponent : ArchiveBase2, IByteWriter {
    /// <summary>
    /// Parsed directory as last read; null means nothing is loaded, and CloseArchive clears it
    /// together with the handle.
    /// </summary>
    private CentralDirectory centralDirectory;
    
    /// <summary>
    /// Passes a private copy of the given range to X with the archive name and enb, so later
    /// changes to the caller's array do not reach it. A non-null array with length zero or less is
    /// replaced by ByteConstants.w; a null array is passed on as null.
    /// </summary>
    public void  WriteChunk(byte[] data, int dataOffset, int dataLength) {
      if (data != null) {
        if (dataLength > 0) {
          byte[] temp = new byte[dataLength];
          ArrayCopier.d(data, dataOffset, temp, 0, dataLength);
          data = temp;
        }
        else {
        data = ByteConstants.w;
      }
      }
      X(data, dataLength, end, enb);
    }

    /// <summary>
    /// Like WriteChunk but names the entry by index: an index outside the item list, e.g. -1 or
    /// Y.Count, gives an empty name. Unlike WriteChunk, a null or empty buffer is passed through
    /// unchanged.
    /// </summary>
    public void  SetEntryData(int fileIndex, byte[] buffer, int bufferOffset, int bufferLength) {
      if (buffer != null && bufferLength > 0) {
        // Valid data provided, so use a temporary copy
        byte[] temp = new byte[bufferLength];
        ArrayCopier.d(buffer, bufferOffset, temp, 0, bufferLength);
        buffer = temp;
      }
      string fileName = !(fileIndex >= 0 && fileIndex < Y.Count) ? "" : ((ArchiveItem)Y[fileIndex]).K();
      X(buffer, bufferLength, fileName, enb);
    }

    public string Password() {
      return password;
    }

    /// <summary>
    /// Null is stored as the empty string, so Password() never returns null to the directory and
    /// writer constructors.
    /// </summary>
    public void  SetPassword(string value) {
      password = value == null ? "" : value;
    }

    public int ProgressIndex() {
      return progressIndex;
    }

    public void  SetProgressIndex(int value) {
      progressIndex = value;
    }

    public override void SetCompressionLevel(int value) {
      m = value;
    }

    public override ItemList GetItems() {
      return Y;
    }

    protected internal override void  AddNewItem() {
      Y.Add(new ArchiveEntry());
    }

    /// <summary>
    /// Dropping the in-memory bytes makes GetArchiveStream open the named file instead.
    /// </summary>
    public override void SetArchiveFileName(string value) {
      base.SetArchiveFileName(value);
      archiveBytes = null;
    }

    /// <summary>
    /// Refuses while busy (error 125). After the base reset it keeps the array by reference and
    /// clears the archive name, so the bytes become the source for GetArchiveStream.
    /// </summary>
    public void  OpenFromBytes(byte[] value) {
      if (((ComponentBase)this).d()) h(125, "Component is busy.");
      try {
        base.j();
        X();

        archiveBytes = value;
        end = "";
      } catch (System.IO.IOException ex) {
        v(ex);
      }
    }

    /// <summary>
    /// Handles named settings. For each recognized name, when query.X() is true the current value
    /// is returned as text; otherwise the value from the query is stored and an empty string is
    /// returned. Unrecognized names go to the base class.
    /// </summary>
    protected internal override string GetOrSetProperty(PropertyQuery query) {
      if (query.y("EnableFilter")) {
        if (query.X()) return EnableFilter().ToString();
        SetEnableFilter(query.t());
      }
      else if (query.y("writetoprogressevent")) {
        if (query.X()) return e().ToString();
        X(query.t());
      }
      else if (query.y("EnableHeaderCompression")) {
        if (query.X()) return EnableHeaderCompression().ToString();
        SetEnableHeaderCompression(query.t());
      }
      else if (query.y("EnableHeaderEncryption")) {
        if (query.X()) return EnableHeaderEncryption().ToString();
        SetEnableHeaderEncryption(query.t());
      }
      else if (query.y("TempPath")) {
        if (query.X()) return TempPath();
        SetTempPath(query.y());
      }
      else if (query.y("Files.CompressionLevel")) {
        // The index comes from query.L(); reading happens only when it is below the item count.
        if (query.X() && query.L() < Y.Count) return ((ArchiveItem)Y[query.L()]).c().ToString();
        ((ArchiveItem)Y[query.L()]).d(query.b());
      }
      else if (query.y("InheritPermissions")) {
        if (query.X()) return inheritPermissions.ToString();
        inheritPermissions = query.t();
      }
      else if (query.y("IsEncrypted")) {
        // There is no setter here, so a write request for this name does nothing and returns an
        // empty string.
        if (query.X()) return IsEncrypted().ToString(); // IsEncrypted is read only.
      }
      else if (query.y("BeginFileOnUpdate")) {
        if (query.X()) return beginFileOnUpdate.ToString();
        beginFileOnUpdate = query.t();
      }
      else {
        return base.GetOrSetProperty(query);
      }
      return "";
    }

    protected internal override void NotifyProgress(int i) {
      // nothing to do
    }

    /// <summary>
    /// True as soon as any entry reports MT(); an empty list gives false.
    /// </summary>
    private bool IsEncrypted() {
      for (int i = 0; i < Y.Count; i++) {
        ArchiveEntry file = (ArchiveEntry)Y[i];
        if (file.MT()) return true;
      }
      return false;
    }

    /// <summary>
    /// The context is kept only if it is an ArchiveSource; otherwise emx keeps whatever the base
    /// constructor left.
    /// </summary>
    public ArchiveComponent(object contextIn, object dummy) : base(dummy) {
      if (contextIn is ArchiveSource) {
        emx = (ArchiveSource)contextIn;
      }
    }

    /// <summary>
    /// Defaults used until changed through the setters or GetOrSetProperty.
    /// </summary>
    private bool enableFilter = true;
    private bool enableHeaderCompression = true;
    private bool enableHeaderEncryption = false;
    private string tempPath = "";
    /// <summary>
    /// Set by OpenFromBytes; while it is non-empty, DeleteEntries and RemoveEntries refuse to run.
    /// </summary>
    private byte[] archiveBytes = null;
    private int progressIndex = 0;
    /// <summary>
    /// Cached archive handle shared by all operations; GetArchiveStream creates it lazily, and
    /// CloseArchive or EndUpdate closes it.
    /// </summary>
    private FileHandle archiveHandle = null;
    private bool inheritPermissions = false;
    private string password = "";
    /// <summary>
    /// When true, RemoveEntries applies the path and G checks before selecting an entry.
    /// </summary>
    private bool beginFileOnUpdate = true;

    /// <summary>
    /// Linear scan with string.Equals, which is ordinal and case-sensitive, so "a.txt" and "A.txt"
    /// count as different entries.
    /// </summary>
    public bool ContainsEntry(string f) {
      for (int i = 0; i < Y.Count; i++)
        if (((ArchiveItem)Y[i]).K().Equals(f)) return true;

      return false;
    }

    /// <summary>
    /// Merges the pending item list into the existing archive. A helper component loads the
    /// archive's current entries, and each pending item is classified as new, renamed, modified or
    /// unchanged. Records of modified items are marked in anOverwrite and go through
    /// ArchiveWriter2.X first; then new, renamed and modified items are appended in one pass, and
    /// the directory is reloaded.
    /// </summary>
    public void ApplyUpdates() {
      if (((ComponentBase)this).d()) h(125, "Component is busy.");
      // Requires end to be a valid archive path (error 119).
      if (!new ArchivePath(end).p()) {
        h(119, "A valid archive filename must be specified.");
      }

      bool ok = false;
      try {
        // The helper shares emx, L() and the archive name, so its entry list mirrors the archive
        // while this object's list holds the pending items.
        ArchiveComponent af = new ArchiveComponent(emx, new object());
        af.L(L());
        af.SetArchiveFileName(base.G());

        if (((ComponentBase)this).d()) h(125, "Component is busy.");

        // A previously loaded directory is discarded so the read below starts from a fresh handle.
        if (centralDirectory != null) {
          CloseArchive();
          centralDirectory = null;
        }

        centralDirectory = new CentralDirectory();
        centralDirectory.c(GetArchiveStream(), Password());
        af.LoadEntries(centralDirectory);

        // anAddFile is indexed like the pending items, anOverwrite like the archive's records.
        bool[] anAddFile = new bool[Y.Count];
        bool[] anOverwrite = new bool[centralDirectory.u()];
        bool anyToOverwrite = false;
        int fileCount = 0;

        // determine which files we should actually send
        for (int i = 0; i < Y.Count; i++) {
          anAddFile[i] = false;
          if (!t(i)) {
            ArchiveItem file = (ArchiveItem)Y[i];
            // Items for which t(i) or L(path, i) is true are left out entirely, without the
            // "already exists" notice.
            if (!this.L(file.MM(), i)) {
              bool add = false;
              if (!af.ContainsEntry(file.K())) {
                // doesn't exist in archive
                add = true;
              } else {
                // exists in archive, find out if files need modification
                string oldName = file.K();
                // One-element arrays let v hand back a new name and a modify flag; the flag starts
                // from l.
                string[] newName = new string[]{oldName};
                bool[] change = new bool[]{l};

                v(newName, change);
                bool rename = !oldName.Equals(newName[0]);
                bool modify = change[0];
                if (modify || rename) {
                  // A rename takes priority: the item is added under the new name and no old
                  // record is marked, even when modify is also set.
                  if (rename) {
                    add = true;
                    file.L(newName[0]);
                  } else if (modify) {
                    add = true;
                    // Only the first record with the same stored name is marked. Example: with
                    // records [a, b, a] and item a modified, only record 0 is marked.
                    for (int j = 0; j < centralDirectory.u(); j++) {
                      if (oldName.Equals(centralDirectory.p(j).Y)) {
                        anOverwrite[j] = true;
                        break;
                      }
                    }
                    anyToOverwrite = true;
                  }
                } else {
                  // don't overwrite
                  add = false;
                }
              }

              if (add) {
                anAddFile[i] = true;
                fileCount++;
              } else {
                // Existing items that are neither renamed nor modified are reported with code 133
                // and not added.
                R("File already exists in the archive.", 133, i, file.K());
              }
            }
          }
        }

        // Both handles are closed before writing, so each writer gets a fresh stream from
        // GetArchiveStream.
        af.CloseArchive();
        CloseArchive();

        ArchiveWriter2 amWrite = new ArchiveWriter2(GetArchiveStream(), Password());
        SelectionState ap = new SelectionState(af);
        ap.y(anOverwrite);
        // Uses the same X call that DeleteEntries makes with its marks, here over the records
        // marked in anOverwrite, before the modified items are appended again.
        if (anyToOverwrite) {
          ((ComponentBase)this).Y = 2;
          enb = 0;
          enc = 0;
          amWrite.X(ap, TempPath());
          CloseArchive();
          ((ComponentBase)this).Y = 1;
        }

        if (fileCount > 0) {
          ((ComponentBase)this).Y = 2;

          CloseArchive();

          enb = 0;
          enc = 0;

          // Created after the overwrite pass has been closed, so it reads the archive as that pass
          // left it.
          ArchiveWriter2 msmAppend = new ArchiveWriter2(GetArchiveStream(), Password());
          SelectionState mqRX = new SelectionState(this);
          msmAppend.c(mqRX, TempPath());

          int i = 0;
          // The loop ends early once emr is set, or on AbortException.
          while (i < Y.Count && !emr) {
            if (anAddFile[i]) {
              // Single-element array so G can change the skip decision; n(i) returning false
              // forces a skip with notice 136.
              bool[] isReparse = new bool[]{false};
              ArchiveEntry file = (ArchiveEntry)Y[i];
              // Timestamps are reset to -1 and then refreshed from the source before writing.
              file.ClearTimestamps();
              bool doseek = RefreshEntryAttributes(file);
              if (!n(i)) {
                isReparse[0] = true;
                j("File has relative path outside the root folder.", 136, i, ((ArchiveItem)Y[i]).K(), true);
              }
              G(i, isReparse);

              if (!isReparse[0]) {
                try {
                  msmAppend.d(doseek, i, file.K(), file.h(), file.MB(), file.Ms(), file.G(), file.c());
                  base.o(i);
                } catch (AbortException) {
                  break;
                }
              }
            }
            i++;
          }
          // The closing d() runs only when emr is not set.
          if (!emr) {
            msmAppend.d();
          }
        }
        CloseArchive();

        // Set only after all writes, so the finally block closes the archive only on failure.
        ok = true;
        ((ComponentBase)this).Y = 0;

        // After a stop the directory is not reloaded; emr is cleared for the next call either way.
        if (!emr)
          ReloadDirectory();
        emr = false;
      } catch (System.IO.IOException ex) {
        v(ex);
      } finally {
        if (!(((ComponentBase)this).Y == 1))
          ((ComponentBase)this).Y = 0;

        // if it didn't work succesfully then we need to put things
        // back to how they were.
        if (!ok) {
          try {
            CloseArchive();
          } catch (System.IO.IOException ex) {
            v(ex);
          }
        }
      }
    }

    /// <summary>
    /// For an entry with no MB() value, reads its source path: jh decides doseek, q computes the
    /// attributes, and the path's n() is converted by TimeConverter2.v. Entries with an MB() value
    /// keep their current h() and G() values, written back unchanged, and the method returns false
    /// for them.
    /// </summary>
    private bool RefreshEntryAttributes(ArchiveEntry f) {
      bool doseek = false;

      long seek = f.G();
      int a = f.h();

      if (f.MB() == null) {
        doseek = jh(f.MM());

        a = q(new ArchivePath(f.MM()), doseek);
        seek = TimeConverter2.v(new ArchivePath(f.MM()).n());
      }

      f.A(a);
      f.q(seek);

      return doseek;
    }


    /// <summary>
    /// Rewrites the archive without the entries that M matches against pattern but not against
    /// base.y, then reloads the directory.
    /// </summary>
    public void  DeleteEntries(string pattern) {
      if (((ComponentBase)this).d()) h(125, "Component is busy.");
      // In-memory archives are refused with error 122.
      if (archiveBytes != null && archiveBytes.Length != 0) {
        h(122, "Delete not supported for in-memory archives.");
      }

      try {
        if (centralDirectory != null) {
          CloseArchive();
        }
        // The reload is skipped when ComponentBase.Y is already 1, as ReloadDirectory leaves it.
        if (! (((ComponentBase)this).Y == 1)) {
          ReloadDirectory();
        }

        ArchiveWriter2 amDelete = new ArchiveWriter2(GetArchiveStream(), Password());
        ((ComponentBase)this).Y = 2;
        enb = 0;
        enc = 0;

        bool[] anMark = new bool[Y.Count];
        for (int i = 0; i < Y.Count; i++)
          anMark[i] = M(((ArchiveItem)Y[i]).K(), pattern, false) && !M(((ArchiveItem)Y[i]).K(), base.y, false);

        SelectionState mqRX = new SelectionState(this);
        mqRX.y(anMark);
        amDelete.X(mqRX, TempPath());
        ((ComponentBase)this).Y = 1;

        if (!emr) {
          CloseArchive();
          ReloadDirectory();
        }
        emr = false;
      } catch (System.IO.IOException ex) {
        ((ComponentBase)this).Y = 0;
        v(ex);
      }
    }

    /// <summary>
    /// Saves copies of the pending items, reloads the directory to learn the archive's records,
    /// then restores the pending items and marks record i when its stored name matches pattern and
    /// not base.y. A marked record takes attribute and time values from the pending item at the
    /// same index, so pending item i must describe record i. The marks go through SelectionState.i
    /// to ArchiveWriter2.y.
    /// </summary>
    public void  RemoveEntries(string pattern) {
      if (((ComponentBase)this).d()) h(125, "Component is busy.");
      if (archiveBytes != null && archiveBytes.Length != 0) {
        h(122, "Delete not supported for in-memory archives.");
      }

      ItemList old = new ItemList();
      for (int i = 0; i < Y.Count; i++) {
        try {
          // If Clone throws, the original item is kept by reference, so later changes to it also
          // reach the saved list.
          old.Add(((ArchiveItem)Y[i]).Clone());
        } catch (System.Exception) {
          old.Add((ArchiveItem)Y[i]);
        }
      }

      ReloadDirectory();

      // IO failures here are rethrown as ArchiveException2 instead of being passed to v.
      try {
        CloseArchive();
      } catch (System.IO.IOException ex) {
        throw new ArchiveException2(ex);
      }

      ((ComponentBase)this).Y = 2;

      bool[] amExtract = new bool[Y.Count];
      // tmp holds the reloaded archive records while the pending list is put back in place.
      ItemList tmp = Y;
      Y = old;
      for (int i = 0; i < tmp.Count; i++) {
        ArchiveEntry msg = (ArchiveEntry)tmp[i];
        amExtract[i] = M(msg.K(), pattern, false) && !M(msg.K(), base.y, false);
        if (amExtract[i]) {
          ArchiveEntry msgZ = (ArchiveEntry)Y[i];
          msgZ.ClearTimestamps();

          RefreshEntryAttributes(msgZ);
          // With beginFileOnUpdate false, the n and G checks are skipped and every match stays
          // selected.
          if (beginFileOnUpdate) {
            bool[] isReparse = new bool[]{false};
            if (!n(i)) {
              isReparse[0] = true;
              j("File has relative path outside the root folder.", 136, i, ((ArchiveItem)Y[i]).K(), true);
            }
            G(i, isReparse);
            if (isReparse[0])
              amExtract[i] = false;
          }
        }
      }

      enb = 0;
      enc = 0;
      ArchiveWriter2 amWrite = new ArchiveWriter2(GetArchiveStream(), Password());
      SelectionState af = new SelectionState(this);
      af.i(amExtract);
      amWrite.y(af, TempPath());
      try {
        CloseArchive();
      } catch (System.IO.IOException ex) {
        throw new ArchiveException2(ex);
      }
      ((ComponentBase)this).Y = 1;


      if (!emr)
        ReloadDirectory();
      emr = false;
    }
    
    
    /// <summary>
    /// Both run ExtractEntries: Compact with no pattern, CompactMatching only over entries matching
    /// pattern.
    /// </summary>
    public override void  Compact() {
      ExtractEntries(false, null);
    }

    public override void  CompactMatching(string pattern) {
      ExtractEntries(true, pattern);
    }

    /// <summary>
    /// Writes the entries flagged in w through CreateWriter. The stream is opened with A(), each
    /// flagged entry goes through WriteEntry, and t() finishes it unless stopped. It is closed with
    /// d() only when emu is null or ems is set. If emr ends up set, q() is called on the archive
    /// path, its errors ignored, and the state is reset.
    /// </summary>
    public override void  Save() {
      ArchiveOutputStream outStream = null;
      try {
        // If al() returns false nothing is written.
        if (! al()) return;
        ((ComponentBase)this).Y = 2;

        EntryWriterContext extractingListener = new EntryWriterContext(this);
        outStream = CreateWriter(extractingListener);
        outStream.A();

        for (int i = 0; i < Y.Count; i++) {
          if (w[i] && !emr) {
            WriteEntry(i, outStream, extractingListener);
          }
        }

        if (!emr) outStream.t();

        if (emu == null || ems) outStream.d();
      } catch (System.Exception ex) {
        try {
          // if the stream was ours, and
          //   there are no subsequent exceptions
          // we should close it for them.
          if ((emu == null || ems) && outStream != null)
            outStream.d();
        } catch (System.Exception) {
          // NOTHING: their own stream threw the second exception
        }

        ((ComponentBase)this).Y = 0;

        // IO errors go to v, ArchiveException2 is rethrown as is, and any other exception is
        // wrapped with code 700 and its type name.
        if (ex is System.IO.IOException) {
          v((System.IO.IOException)ex);
        } else if (ex is ArchiveException2) {
          throw (ArchiveException2)ex;
        } else {
          String genericName = ex.GetType().Name;
          String msgx = "Unknown exception type (" + genericName + "): " + ArchiveException2.u(ex);
          throw new ArchiveException2(700, msgx);
        }
      }
      ((ComponentBase)this).Y = 0;
      if (emr) {
        try {
          new ArchivePath(end).q();
        } catch (System.Exception) {
          // Deleting the file could have failed for many reasons, but we don't really care why.
          // If we can't delete it the user will have to do so manually.
        }
        ResetState();
      }
    }

    /// <summary>
    /// Replaces the item list with the archive's current records. Ends with EndUpdate, which closes
    /// the handle but keeps the parsed directory.
    /// </summary>
    public override void ReloadDirectory() {
      if (((ComponentBase)this).d()) h(125, "Component is busy.");
      ((ComponentBase)this).Y = 1;

      try {
        if (centralDirectory != null)
          CloseArchive();

        centralDirectory = new CentralDirectory();
        centralDirectory.c(GetArchiveStream(), Password());
        LoadEntries(centralDirectory);
        EndUpdate();
      } catch (System.Exception ex) {
        // The archive didn't open successfully, so we need to
        // clear the list of files so that we don't end up in
        // an inconsistent state.
        Y.Clear();
        X();

        v(ex);
      }
    }

    /// <summary>
    /// Makes sure a directory and an open handle exist before extraction. A new directory is read
    /// with the password; an existing one is only given the current handle. A stale handle is
    /// closed first so GetArchiveStream reopens it.
    /// </summary>
    protected internal override void  BeginUpdate() {
      if (centralDirectory == null) {
        if (archiveHandle != null) {
          archiveHandle.b();
          archiveHandle = null;
        }

        centralDirectory = new CentralDirectory();
        centralDirectory.c(GetArchiveStream(), Password());
      } else {
        centralDirectory.c(GetArchiveStream());
      }
    }

    /// <summary>
    /// Rewinds and closes the handle, then calls G() on the directory; centralDirectory must not be
    /// null, so BeginUpdate or a directory load has to come first.
    /// </summary>
    protected internal override void EndUpdate() {
      if (archiveHandle != null) {
        archiveHandle.h(0);
        archiveHandle.b();
        archiveHandle = null;
      }

      centralDirectory.G();
    }

    protected internal override void ReleaseDirectory() {
      if (centralDirectory != null)
        CloseArchive();
    }

    /// <summary>
    /// Also clears the password so it is not reused for the next archive.
    /// </summary>
    public override void  ResetState() {
      base.ResetState();

      SetPassword("");
    }

    /// <summary>
    /// Returns the cached handle or opens one: emv first, then the named file read-only when no
    /// bytes are set, otherwise the bytes. An empty name with no bytes and no emv fails with error
    /// 119. Each new handle is positioned at 0, and IO errors become ArchiveException2.
    /// </summary>
    public FileHandle GetArchiveStream() {
      if (archiveHandle != null) {
        return archiveHandle;
      }

      try {
        if (emv != null) {
          archiveHandle = new FileHandle(emv);
        } else if (archiveBytes == null || archiveBytes.Length == 0) {
          if (end.Equals(""))
            h(119, "A valid archive filename must be specified.");

          archiveHandle = new FileHandle(end, "r");
        } else {
          archiveHandle = new FileHandle(archiveBytes);
        }
        archiveHandle.h(0);
      }
      catch (System.IO.IOException ex)
      {
        throw new ArchiveException2(ex);
      }
      return archiveHandle;
    }

    public void  SetEnableFilter(bool value) {
      enableFilter = value;
    }
    
    public bool EnableFilter() {
      return enableFilter;
    }

    public bool EnableHeaderCompression() {
      return enableHeaderCompression;
    }

    public void  SetEnableHeaderCompression(bool value) {
      enableHeaderCompression = value;
    }

    public bool EnableHeaderEncryption() {
      return enableHeaderEncryption;
    }

    public void  SetEnableHeaderEncryption(bool value) {
      enableHeaderEncryption = value;
    }

    public string TempPath() {
      return tempPath;
    }

    public void  SetTempPath(string value) {
      tempPath = value;
    }

    /// <summary>
    /// Chooses the output target in order: emu, then the named archive, then a writer with no
    /// target. Example: with emu null and end "out.zip", the file is opened with mode "rw".
    /// </summary>
    public ArchiveOutputStream CreateWriter(IReadableStore f) {
      ArchivePath temp = end.Equals("") ? null : new ArchivePath(end);

      ArchiveOutputStream a;
      if (emu != null) {
        a = new ArchiveOutputStream(emu, f, TempPath());
      } else if (temp != null) {
        try {
          a = new ArchiveOutputStream(new RandomAccessFile(temp, "rw"), f, TempPath());
        } catch (System.IO.IOException ex) {
          throw new ArchiveException2(ex);
        }
      } else {
        a = new ArchiveOutputStream(f, TempPath());
      }

      return a;
    }

    /// <summary>
    /// Opens the source at the entry's MM() path; a missing file becomes ArchiveException2.
    /// </summary>
    public EntryInputStream OpenEntryStream(int i) {
      ArchiveEntry file = (ArchiveEntry)Y[i];
      try {
        return new EntryInputStream(file.MM());
      } catch (System.IO.FileNotFoundException ex) {
        throw new ArchiveException2(ex);
      }
    }

    /// <summary>
    /// Rebuilds the item list with one ArchiveEntry per directory record in record order, so item i
    /// matches record i. A T of 0 leaves q unset; both names get U+00A0 replaced with U+00E1, and
    /// each entry receives the current password.
    /// </summary>
    private void LoadEntries(CentralDirectory f) {
      Y.Clear();
      for (int a = f.u(), i = 0; i < a; i ++) {
        EntryRecord temp = f.p(i);

        AddNewItem();
        ArchiveEntry current = (ArchiveEntry)Y[i];

        if (temp.T != 0)
          current.q(TimeConverter2.v(temp.T));
        current.L(base.G(temp.Y).Replace('\u00A0','\u00E1'));
        current.p(e(temp.Y).Replace('\u00A0', '\u00E1'));
        current.f(temp.o);
        current.M(temp.D);
        current.A(temp.eur);
        current.IV(this.password);
        current.In(temp.r);
        current.j(temp.B);
      }
    }

    /// <summary>
    /// Marks entries in a SelectionTracker, passes the selected folder entries to the directory one
    /// at a time with e, then lets n process the whole selection with the temp path and archive
    /// handle. With sethook the marks come from the pattern; otherwise tracker.d() is called.
    /// AbortException ends the work quietly, and any other failure clears the item list.
    /// </summary>
    private void  ExtractEntries(bool sethook, string newprefix) {
      if (((ComponentBase)this).d()) h(125, "Component is busy.");
      try {
        emr = false;
        if (! (((ComponentBase)this).Y == 1)) {
          ReloadDirectory();
        }
        this.BeginUpdate();

        enb = 0;
        enc = 0;

        SelectionTracker amReadFileInfo = new SelectionTracker(this);
        IndexList2 f540 = new IndexList2();

        if (sethook)  {
          for (int i = 0; i < Y.Count; i ++) {
            ArchiveEntry file = (ArchiveEntry)Y[i];
            bool add = M(file.K(), newprefix, false) && !M(file.K(), base.y, false);
            amReadFileInfo.Bx(i, add);

            // Map any Folders present in the subset to be extracted.
            if (add && file.Ms() == 0)
              f540.A(i);
          }
        } else {
          amReadFileInfo.d();
          for (int i = 0; i < Y.Count; i ++) {
            ArchiveEntry file = (ArchiveEntry)Y[i];
            // Map any Folders present in the subset to be extracted.
            if (file.Ms() == 0)
              f540.A(i);
          }
        }

        // An entry is unmarked when its h() shares any bit with base.u. Example: u = 2 and h() = 3
        // give 3 & 2 = 2, so it is unmarked; h() = 5 gives 0 and it stays. Entries already in f540
        // stay there.
        if (base.u != 0) {
            for (int i = 0; i < Y.Count; i ++)
            {
              ArchiveEntry file = (ArchiveEntry)Y[i];
              bool fileattribsok = (file.h() & base.u) == 0;

              if (!fileattribsok) {
                amReadFileInfo.Bx(i, false);
              }

            }
          }

        amReadFileInfo.X();


        try {
          if (! f540.M()) {
            for (int j = 0; j < f540.s(); j ++) {
              if (emr)
                break;

              // When s() is true, entries whose h() has the 16 bit set are skipped in this loop.
              if (this.s()) {
                ArchiveEntry file = (ArchiveEntry)Y[f540.M(j)];
                if ((file.h() & 16) == 16) {
                  continue;
                }
              }

              centralDirectory.e(amReadFileInfo, f540.M(j));
            }
          }

          // Runs even if the folder loop broke on emr.
          centralDirectory.n(amReadFileInfo, TempPath(), GetArchiveStream());
        }
        catch (AbortException) {
          // the extraction has been interrupted
        }


        EndUpdate();
      } catch (System.Exception ex) {
        // The archive didn't open successfully, so we need to
        // clear the list of files so that we don't end up in
        // an inconsistent state.
        Y.Clear();
        X();

        v(ex);
      }
    }


    /// <summary>
    /// Writes one entry through outStream.L, skipping it when L(path, index), the n check or G
    /// flags it. When emr is not set, the returned record's B, o, D and r values are copied back
    /// into the entry and base.o is called.
    /// </summary>
    private void WriteEntry(int fileIndex, ArchiveOutputStream outStream, IReadableStore extractListener) {
      ArchiveEntry file = (ArchiveEntry)Y[fileIndex];
      bool wasReparse = RefreshEntryAttributes(file);

      bool[] isReparse = new bool[] { this.L(file.MM(), fileIndex) };
      if (!n(fileIndex)) {
        isReparse[0] = true;
        j("File has relative path outside the root folder.", 136, fileIndex, ((ArchiveItem)Y[fileIndex]).K(), true);
      }
      G(fileIndex, isReparse);

      if (isReparse[0])
        return;

      try
      {
        EntryRecord ret = outStream.L(extractListener, wasReparse, fileIndex, file.K(), file.h(), file.MB(), file.Ms(), file.G());
        if (!emr)
        {
          file.j(ret.B);
          file.f(ret.o);
          file.M(ret.D);
          file.In(ret.r);
          base.o(fileIndex);
        }
      }
      catch (AbortException) {
        // the extraction has been interrupted - NO MORE TO DO, RETURN
      }
    }


    /// <summary>
    /// Forgets the parsed directory and closes the handle; both are recreated on next use.
    /// </summary>
    private void CloseArchive() {
      centralDirectory = null;
      if (archiveHandle != null) {
        archiveHandle.b();
        archiveHandle = null;
      }
    }
  }



  /// <summary>
  /// Carries code 310; the write and extract loops catch it to end a pass without reporting a
  /// failure.
  /// </summary>
  internal sealed class AbortException : ArchiveException2		{
    public AbortException(string a) : base(310, a)		{
    }
  }

  internal sealed class ArchiveEntry : ArchiveItem {
    /// <summary>
    /// -1 until SetIndex is called.
    /// </summary>
    private int index = -1;

    public ArchiveEntry() : base() {
    }

    public ArchiveEntry(string str) : base(str) {
    }

    public ArchiveEntry(string str, string str2) : base(str, str2) {
    }

    public ArchiveEntry(String filename, ArchiveStream2 openFile) : base(filename, openFile) {
    }

    public void SetIndex(int value) {
      index = value;
    }

    public int GetIndex() {
      return index;
    }

    /// <summary>
    /// Sets f and M to -1; LoadEntries and WriteEntry fill the same two from a record's o and D.
    /// </summary>
    public void ClearTimestamps() {
      f(-1L);
      M(-1L);
    }

    /// <summary>
    /// Shallow copy: reference fields such as arrays are shared with the original.
    /// </summary>
    public override object Clone() {
      return this.MemberwiseClone();
    }
  }


  /// <summary>
  /// Header fields for one item, including an 8-byte mode filled through ArchiveItem.n.
  /// </summary>
  internal sealed class HeaderInfo {
    public String Label;
    public long CreatedTicks;
    public long ModifiedTicks;
    public long AccessedTicks;
    public long Offset;
    public String Comment = "";
    public String Password = "";
    public bool IsSealed = false;
    public bool IsReadOnly = false;
    public byte[] modeBytes = null;

    /// <summary>
    /// Starts from the fixed three-byte mode passed through SetMode.
    /// </summary>
    public HeaderInfo() {
      modeBytes = new byte[8];
      SetMode(new byte[]{0x36, 0x34, 0x34});
    }

    internal void SetMode(byte[] l) {
      ArchiveItem.n(l, modeBytes);
    }

    /// <summary>
    /// Reads bytes 4 to 6 as ASCII digits and sets the lowest bit of any nonzero one. Example: '4'
    /// becomes '5', '2' becomes '3', '7' stays '7', and '0' is left as is.
    /// </summary>
    internal void NormalizeMode() {
      if (modeBytes[4] - '0' > 0) modeBytes[4] = (byte)('0' + ((modeBytes[4] - '0') | 1));
      if (modeBytes[5] - '0' > 0) modeBytes[5] = (byte)('0' + ((modeBytes[5] - '0') | 1));
      if (modeBytes[6] - '0' > 0) modeBytes[6] = (byte)('0' + ((modeBytes[6] - '0') | 1));
    }
  }
}
