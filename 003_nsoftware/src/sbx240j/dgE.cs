/*
 * Edits Zip, self-extracting Zip and Tar archives (plain, gzip- or bzip2-compressed), and writes
 * single-file GZip or BZip2 archives, through one writer object held in archive. The pending
 * contents live in files, where each entry carries an action code such as add, keep, update or
 * delete. AX, fL, ff and fC build the writer with CreateArchiveObject, and ReloadFileList fills
 * files from the writer's directory. The add, update and remove methods then change only files.
 * AF, AT and dF apply the encryption settings, replay files onto the writer in WriteChanges,
 * compress, and reload the list. While compressing, the writer calls the Zip, Tar, GZip and BZip2
 * handlers here; they look entries up in files, supply stream or buffer data, and pass progress,
 * password, key and prompt requests to owner when one is set.
 */
using System;
using System.IO;
using System.Collections;
using SBBaseClasses;
using SBX509;
using SBLists;
using SBArcBase;
using SBArcZip;
using SBArcTar;
using SBArcGZip;
using SBArcBZip2;
using SBTarEntities;
using SBDiskFSAdapter;
using SBCustomFSAdapter;

namespace sbx240J {
  #region dgE
  [aY("ArchiveWriter", 8706, "")]
  public class dgE : ER {

    /// <summary>
    /// Archive type codes. CreateArchiveObject accepts them and stores them in archiveType. Zero is
    /// not among them: ResetState sets it, and CreateArchiveObject sets it before the switch, so
    /// m() returns 0 until a writer has been configured.
    /// </summary>
    private const int ArchiveTypeZip = 1;
    private const int ArchiveTypeGZip = 2;
    private const int ArchiveTypeBZip2 = 3;
    private const int ArchiveTypeTar = 4;
    private const int ArchiveTypeTarGZip = 5;
    private const int ArchiveTypeTarBZip2 = 6;
    private const int ArchiveTypeSFX = 7;

    /// <summary>
    /// Encryption type codes checked by o. For Zip and SFX, both EncryptionDefault and
    /// EncryptionNone turn encryption off. For every other archive type, AF and AT accept only
    /// these two codes.
    /// </summary>
    private const int EncryptionDefault = 0;
    private const int EncryptionNone = 1;
    private const int EncryptionGeneric = 2;
    private const int EncryptionWinZip = 3;
    private const int EncryptionStrong = 4;

    /// <summary>
    /// Where an entry's content comes from at save time. SourceFile reads the entry's local path.
    /// SourceStream reads the single shared fileStream. SourceBuffer reads the single shared
    /// fileData.
    /// </summary>
    private const int SourceFile = 0;
    private const int SourceStream = 1;
    private const int SourceBuffer = 2;

    /// <summary>
    /// Action codes kept in each entry's f field. Value 4 is not used. WriteChanges skips both
    /// ActionIgnore and ActionDelete for entries whose V is not set.
    /// </summary>
    private const int ActionAdd = 0;
    private const int ActionKeep = 1;
    private const int ActionUpdate = 2;
    private const int ActionDelete = 3;
    private const int ActionIgnore = 5;

    /// <summary>
    /// Compared with the FileType of entries that the disk adapter enumerates in B and x. Any other
    /// file type is left out.
    /// </summary>
    private const int EntryTypeFile = 1;
    private const int EntryTypeDirectory = 2;
    
    /// <summary>
    /// Set only when the component given to the constructor is a dgR. Every handler and
    /// WriteChanges check it for null, so without an owner no events are raised and the
    /// prepare-file step is skipped.
    /// </summary>
    protected dgR owner;
    
    /// <summary>
    /// Null while no archive is open. AX, fL, ff and fC call ap.LS when it is already set, and dH
    /// sets it back to null.
    /// </summary>
    protected TElBaseArchive archive;
    
    /// <summary>
    /// One of the ArchiveType codes, or 0. Every switch on it decides which writer class archive is
    /// cast to, so it must match the object actually stored in archive.
    /// </summary>
    protected int archiveType;
    
    /// <summary>
    /// Defaults to 6 in ResetState. CreateArchiveObject copies it into the writer, so a change made
    /// through v after an archive is open takes effect only when the next writer is created.
    /// </summary>
    protected uint compressionLevel;
    
    /// <summary>
    /// Defaults to 8 in ResetState. Only the Zip and SFX writers receive it, and only when they are
    /// created.
    /// </summary>
    protected uint compressionAlgorithm;
    
    /// <summary>
    /// Read only at save time, by ApplyEncryptionSettings and by the type check in AF and AT.
    /// </summary>
    protected int encryptionType;
    
    /// <summary>
    /// Converted by dgo.CL for Strong encryption. For WinZip encryption it also decides the AES key
    /// size when encryptionKeyLength is 0.
    /// </summary>
    protected String encryptionAlgorithm;
    
    protected uint encryptionKeyLength;
    
    /// <summary>
    /// Given to the Zip writer as its Password only for Generic, WinZip or Strong encryption;
    /// otherwise the writer keeps decryptionPassword.
    /// </summary>
    protected String encryptionPassword;
    
    protected String extraValue;
    
    protected dYm encryptionCertificate;
    
    /// <summary>
    /// Set by fL to the opened path, and to empty by AX, ff and fC. Saving compares the target name
    /// with it, ignoring case, to choose between an in-place Compress() and Compress(fileName).
    /// AddBZip2Entry also takes its entry name from it.
    /// </summary>
    protected String openedFileName;
    
    /// <summary>
    /// One stream shared by every SourceStream entry. The Zip handler hands this stream to the
    /// entry directly, while the Tar handler copies it into a new MemoryStream. ResetState drops
    /// the reference without releasing the stream.
    /// </summary>
    protected System.IO.Stream fileStream;
    
    /// <summary>
    /// One buffer shared by every SourceBuffer entry. ResetState sets it to an empty array, and c
    /// replaces it with CloneArray of the caller's array.
    /// </summary>
    protected byte[] fileData;
    
    /// <summary>
    /// A copy owned by this object, made in Ar. AF and AT throw ao while it is non-null.
    /// </summary>
    protected dYm signingCertificate;
    
    /// <summary>
    /// The internal list that encryptionCertificates normally points to. AA fills it and clears it;
    /// it is never replaced until fy releases it.
    /// </summary>
    protected dYj encryptionCertificatesStore;
    
    /// <summary>
    /// Either the internal store or null; AA sets it to null only when it is given null.
    /// </summary>
    protected dYj encryptionCertificates;
    
    /// <summary>
    /// Given to the Zip writer as its initial Password when the writer is created.
    /// ZipPasswordNeeded also returns it after the owner's event, so the owner can change it while
    /// that event runs.
    /// </summary>
    protected String decryptionPassword;
    
    protected dYj decryptionCertificatesStore;
    
    /// <summary>
    /// Same pattern as encryptionCertificates. ZipPrivateKeyNeeded searches the store itself, not
    /// this reference.
    /// </summary>
    protected dYj decryptionCertificates;
    
    /// <summary>
    /// Built by fC from the caller's bytes and opened by the writer. dH releases it, and nothing
    /// else clears it.
    /// </summary>
    protected System.IO.Stream bytesStream;
    
    /// <summary>
    /// The pending entry list that every add, update, remove and save method works on. Its P flag
    /// is raised only around Clear and is lowered in a finally block.
    /// </summary>
    protected dgq files;
    
    /// <summary>
    /// Tar header options, defaulting to true, true and false. CreateArchiveObject copies them into
    /// Tar writers only, and only when the writer is created; u and Lj reach them by property name.
    /// </summary>
    protected Boolean usePax;
    
    protected Boolean useUStar;
    
    protected Boolean forceUStar;
    
    protected Boolean overwrite;
    
    /// <summary>
    /// Reachable only through the named-property methods u and Lj.
    /// </summary>
    protected String tempPath;
    
    /// <summary>
    /// Applied to the Zip, Tar and GZip writers when they are created, and only when it is not
    /// empty; the BZip2 writer never receives it.
    /// </summary>
    protected String filenamesCharset;
    
    /// <summary>
    /// Returns the component to its defaults. Any open archive is closed first, because dH also
    /// clears files and releases the writer and bytesStream. The certificate stores are emptied in
    /// place rather than replaced, so encryptionCertificates and decryptionCertificates keep
    /// pointing at them if they did before.
    /// </summary>
    private void ResetState() {
      if (archive != null) {
        dH();
      }
      H(null);
      // Ar(null) releases the current signing certificate and, because the value is null, creates
      // no new one.
      Ar(null);
      fileStream = null;
      encryptionCertificatesStore.Clear();
      decryptionCertificatesStore.Clear();
      archiveType = 0;
      encryptionType = 0;
      // Defaults: compression algorithm 8, level 6, no encryption, PAX and UStar headers on,
      // forced UStar off, and no overwrite.
      compressionAlgorithm = 8;
      compressionLevel = 6;
      encryptionKeyLength = 0;
      openedFileName = "";
      encryptionAlgorithm = "";
      extraValue = "";
      encryptionPassword = "";
      decryptionPassword = "";
      overwrite = false;
      tempPath = "";
      fileData = SBUtils.__Global.EmptyArray();
      usePax = true;
      useUStar = true;
      forceUStar = false;
      filenamesCharset = "";
    }
    
    /// <summary>
    /// Builds a new writer for type and copies the current settings into it, then wires the
    /// writer's events to the handlers below. archiveType is cleared before the switch and set to
    /// type only at the end, so an exception thrown inside the switch leaves it at 0.
    /// </summary>
    protected void CreateArchiveObject(int type) {
      archiveType = 0;
      switch (type) {
        case ArchiveTypeZip: {
          // The Zip writer's Password starts as decryptionPassword. ApplyEncryptionSettings
          // replaces it with encryptionPassword only for Generic, WinZip or Strong encryption.
          archive = new TElZipWriter((TSBComponentBase) null);
          ((TElZipWriter) archive).CompressionLevel = compressionLevel;
          ((TElZipWriter) archive).CompressionAlgorithm = compressionAlgorithm;
          ((TElZipWriter) archive).Password = decryptionPassword;
          ((TElZipWriter) archive).OnCompressionStart += ZipCompressionStart;
          ((TElZipWriter) archive).OnCompressionFinished += ZipCompressionFinished;
          ((TElZipWriter) archive).OnProgress += ZipProgress;
          ((TElZipWriter) archive).OnPasswordNeeded += ZipPasswordNeeded;
          ((TElZipWriter) archive).OnPrivateKeyNeeded += ZipPrivateKeyNeeded;
          ((TElZipWriter) archive).OnUserActionNeeded += ZipUserActionNeeded;
          // The charset is set only when one was given, so otherwise the writer keeps its own
          // default.
          if (!String.IsNullOrEmpty(filenamesCharset)) {
            ((TElZipWriter) archive).FilenamesCharset = filenamesCharset;
          }
          break;
        }
        // Configured like the Zip case, plus SFX output with a stub taken from a resource named
        // "CONSOLE". Every other switch in this class treats SFX and Zip as the same case.
        case ArchiveTypeSFX: {
          archive = new TElZipWriter((TSBComponentBase) null);
          ((TElZipWriter) archive).SFXEnabled = true;
          ((TElZipWriter) archive).StubSource = TSBZIPStubSource.ssResource;
          ((TElZipWriter) archive).StubName = "CONSOLE";
          ((TElZipWriter) archive).CompressionLevel = compressionLevel;
          ((TElZipWriter) archive).CompressionAlgorithm = compressionAlgorithm;
          ((TElZipWriter) archive).Password = decryptionPassword;
          ((TElZipWriter) archive).OnCompressionStart += ZipCompressionStart;
          ((TElZipWriter) archive).OnCompressionFinished += ZipCompressionFinished;
          ((TElZipWriter) archive).OnProgress += ZipProgress;
          ((TElZipWriter) archive).OnPasswordNeeded += ZipPasswordNeeded;
          ((TElZipWriter) archive).OnPrivateKeyNeeded += ZipPrivateKeyNeeded;
          ((TElZipWriter) archive).OnUserActionNeeded += ZipUserActionNeeded;
          if (!String.IsNullOrEmpty(filenamesCharset)) {
            ((TElZipWriter) archive).FilenamesCharset = filenamesCharset;
          }
          break;
        }
        // The three Tar cases differ only in CompressionMethod: cmNone here, cmGZip and cmBZip2
        // below. All three share the same header options and handlers.
        case ArchiveTypeTar: {
          archive = new TElTarWriter((TSBComponentBase) null);
          ((TElTarWriter) archive).CompressionMethod = TSBTarCompressMethod.cmNone;
          ((TElTarWriter) archive).CompressionLevel = compressionLevel;
          ((TElTarWriter) archive).UsePax = usePax;
          ((TElTarWriter) archive).UseUStar = useUStar;
          ((TElTarWriter) archive).ForceUStar = forceUStar;
          ((TElTarWriter) archive).OnCompressionStart += TarCompressionStart;
          ((TElTarWriter) archive).OnCompressionFinished += TarCompressionFinished;
          ((TElTarWriter) archive).OnProgress += TarProgress;
          ((TElTarWriter) archive).OnUserActionNeeded += TarUserActionNeeded;
          if (!String.IsNullOrEmpty(filenamesCharset)) {
            ((TElTarWriter) archive).FilenamesCharset = filenamesCharset;
          }
          break;
        }
        case ArchiveTypeTarGZip: {
          archive = new TElTarWriter((TSBComponentBase) null);
          ((TElTarWriter) archive).CompressionMethod = TSBTarCompressMethod.cmGZip;
          ((TElTarWriter) archive).CompressionLevel = compressionLevel;
          ((TElTarWriter) archive).UsePax = usePax;
          ((TElTarWriter) archive).UseUStar = useUStar;
          ((TElTarWriter) archive).ForceUStar = forceUStar;
          ((TElTarWriter) archive).OnCompressionStart += TarCompressionStart;
          ((TElTarWriter) archive).OnCompressionFinished += TarCompressionFinished;
          ((TElTarWriter) archive).OnProgress += TarProgress;
          ((TElTarWriter) archive).OnUserActionNeeded += TarUserActionNeeded;
          if (!String.IsNullOrEmpty(filenamesCharset)) {
            ((TElTarWriter) archive).FilenamesCharset = filenamesCharset;
          }
          break;
        }
        case ArchiveTypeTarBZip2: {
          archive = new TElTarWriter((TSBComponentBase) null);
          ((TElTarWriter) archive).CompressionMethod = TSBTarCompressMethod.cmBZip2;
          ((TElTarWriter) archive).CompressionLevel = compressionLevel;
          ((TElTarWriter) archive).UsePax = usePax;
          ((TElTarWriter) archive).UseUStar = useUStar;
          ((TElTarWriter) archive).ForceUStar = forceUStar;
          ((TElTarWriter) archive).OnCompressionStart += TarCompressionStart;
          ((TElTarWriter) archive).OnCompressionFinished += TarCompressionFinished;
          ((TElTarWriter) archive).OnProgress += TarProgress;
          ((TElTarWriter) archive).OnUserActionNeeded += TarUserActionNeeded;
          if (!String.IsNullOrEmpty(filenamesCharset)) {
            ((TElTarWriter) archive).FilenamesCharset = filenamesCharset;
          }
          break;
        }
        // The GZip and BZip2 writers get only progress and user-action handlers, with no
        // compression start or finish events. For these types WriteChanges raises the before and
        // after compress events itself.
        case ArchiveTypeGZip: {
          archive = new TElGZipWriter((TSBComponentBase) null);
          ((TElGZipWriter) archive).CompressionLevel = compressionLevel;
          ((TElGZipWriter) archive).OnProgress += GZipProgress;
          ((TElGZipWriter) archive).OnUserActionNeeded += GZipUserActionNeeded;
          if (!String.IsNullOrEmpty(filenamesCharset)) {
            ((TElGZipWriter) archive).FilenamesCharset = filenamesCharset;
          }
          break;
        }
        // Unlike the other writers, the BZip2 writer is given no filenames charset.
        case ArchiveTypeBZip2: {
          archive = new TElBZip2Writer((TSBComponentBase) null);
          ((TElBZip2Writer) archive).CompressionLevel = compressionLevel;
          ((TElBZip2Writer) archive).OnProgress += BZip2Progress;
          ((TElBZip2Writer) archive).OnUserActionNeeded += BZip2UserActionNeeded;
          break;
        }
        default: {
          // Reached for any code outside 1 to 7, including 0.
          ap.LS(40894467, "Unsupported archive type");
          break;
        }
      }
      archiveType = type;
    }
    
    /// <summary>
    /// Rebuilds files from the writer's current contents, after AX, fL, ff or fC open an archive
    /// and after every save. Every entry added here gets ActionKeep, so changes queued before a
    /// save are replaced by the saved state.
    /// </summary>
    protected void ReloadFileList() {
      files.P = true;
      try {
        files.Clear();
      }
      finally {
        files.P = false;
      }
      switch (archiveType) {
        case ArchiveTypeZip:
        case ArchiveTypeSFX: {
          // Zip and SFX share one directory walk, and the three Tar types share another.
          AddZipEntries(((TElZipWriter) archive).Directory);
          break;
        }
        case ArchiveTypeTar:
        case ArchiveTypeTarGZip:
        case ArchiveTypeTarBZip2: {
          AddTarEntries(((TElTarWriter) archive).Directory);
          break;
        }
        case ArchiveTypeGZip: {
          AddGZipEntry((TElGZipWriter) archive);
          break;
        }
        case ArchiveTypeBZip2: {
          // BZip2 has no directory, so its single entry is named from the last component of
          // openedFileName. That name is empty after ff or fC, and also after AX.
          AddBZip2Entry((TElBZip2Writer) archive, openedFileName);
          break;
        }
      }
    }
    
    /// <summary>
    /// Adds a directory entry for path, then for each ancestor in turn, stopping at the first one
    /// that files already holds (compared with the case flag true) or when the path becomes empty.
    /// For example, if files holds "a", then "a/b/c" adds "a/b/c" and "a/b", finds "a" and stops.
    /// The recursion happens only after a new entry is added.
    /// </summary>
    protected void AddParentDirectories(String path) {
      if (!SBStrUtils.__Global.StringIsEmpty(path)) {
        Boolean found = false;
        Int32 last = files.get_Count() - 1;
        Int32 index = 0;
        // Loop pattern used throughout this class: last becomes an exclusive bound, and the whole
        // loop is skipped when the list is empty.
        if (index <= last) {
          last = last + 1;
          do {
            if (SBStrUtils.__Global.StringEquals(files.k(index).jv(), path, true)) {
              found = true;
              break;
            }
            index = index + 1;
          }
          while (!(index == last));
        }
        if (!found) {
          dgN entry = new dgN();
          try {
            entry.fja = path;
            entry.L = SourceFile;
            entry.f = ActionAdd;
            entry.I = true;
            entry.fji = true;
            files.Add(entry);
          }
          finally {
            object obj = entry;
            ap.fQ(ref obj);
          }
          AddParentDirectories(SBStrUtils.__Global.PathCutLastComponent(path));
        }
      }
    }
    
    /// <summary>
    /// Returns the first entry whose jv() equals path, or null. It uses the two-argument
    /// StringEquals, whereas AddParentDirectories and the compression handlers pass true as a third
    /// argument.
    /// </summary>
    protected dgN FindFile(String path) {
      dgN result = null;
      Int32 last = files.get_Count() - 1;
      Int32 index = 0;
      if (index <= last) {
        last = last + 1;
        do {
          if (SBStrUtils.__Global.StringEquals(files.k(index).jv(), path)) {
            result = files.k(index);
            break;
          }
          index = index + 1;
        }
        while (!(index == last));
      }
      return result;
    }
    
    /// <summary>
    /// Walks the Zip directory tree depth-first: each child is added before its own children, and
    /// each entry is marked ActionKeep.
    /// </summary>
    protected void AddZipEntries(TElZipArchiveDirectoryEntry directory) {
      Int32 last = directory.EntriesCount - 1;
      Int32 index = 0;
      if (index <= last) {
        last = last + 1;
        do {
          dgN entry = new dgN();
          try {
            entry.H(directory[index]);
            entry.f = ActionKeep;
            entry.fji = true;
            files.Add(entry);
          }
          finally {
            object obj = entry;
            ap.fQ(ref obj);
          }
          // Recursing here puts a directory's contents in files directly after the directory
          // itself.
          if (directory[index].IsDirectory) {
            AddZipEntries(directory[index]);
          }
          index = index + 1;
        }
        while (!(index == last));
      }
    }
    
    /// <summary>
    /// The same depth-first walk as AddZipEntries, but over the Tar writer's directory, filling
    /// each entry through r instead of H.
    /// </summary>
    protected void AddTarEntries(TElTarArchiveDirectoryEntry directory) {
      Int32 last = directory.EntriesCount - 1;
      Int32 index = 0;
      if (index <= last) {
        last = last + 1;
        do {
          dgN entry = new dgN();
          try {
            entry.r(directory[index]);
            entry.f = ActionKeep;
            entry.fji = true;
            files.Add(entry);
          }
          finally {
            object obj = entry;
            ap.fQ(ref obj);
          }
          if (directory[index].IsDirectory) {
            AddTarEntries(directory[index]);
          }
          index = index + 1;
        }
        while (!(index == last));
      }
    }
    
    /// <summary>
    /// A GZip archive holds one entry, built from the writer's Attributes. When Attributes is null,
    /// ap.LS is called with "Invalid archive" and nothing is added.
    /// </summary>
    protected void AddGZipEntry(TElGZipWriter writer) {
      if (writer.Attributes != null) {
        dgN entry = new dgN();
        try {
          entry.A(writer.Attributes);
          entry.f = ActionKeep;
          entry.fji = true;
          files.Add(entry);
        }
        finally {
          object obj = entry;
          ap.fQ(ref obj);
        }
      }
      else {
        ap.LS(40894477, "Invalid archive");
      }
    }
    
    /// <summary>
    /// Builds the only BZip2 entry from the writer and a display name, and marks it ActionKeep.
    /// </summary>
    protected void AddBZip2Entry(TElBZip2Writer writer, String fileName) {
      dgN entry = new dgN();
      try {
        entry.D(writer, SBStrUtils.__Global.PathLastComponent(fileName));
        entry.f = ActionKeep;
        entry.fji = true;
        files.Add(entry);
      }
      finally {
        object obj = entry;
        ap.fQ(ref obj);
      }
    }
    
    /// <summary>
    /// Copies encryptionType into the Zip writer just before WriteChanges runs. Archive types other
    /// than Zip and SFX are ignored here, because AF and AT already accept only Default or None
    /// encryption for them.
    /// </summary>
    protected void ApplyEncryptionSettings() {
      switch (archiveType) {
        case ArchiveTypeZip:
        case ArchiveTypeSFX: {
          switch (encryptionType) {
            case EncryptionDefault:
            case EncryptionNone: {
              ((TElZipWriter) archive).Encrypt = false;
              break;
            }
            case EncryptionGeneric: {
              ((TElZipWriter) archive).Encrypt = true;
              ((TElZipWriter) archive).WinZipEncryption = false;
              ((TElZipWriter) archive).StrongEncryption = false;
              ((TElZipWriter) archive).Password = encryptionPassword;
              break;
            }
            case EncryptionWinZip: {
              ((TElZipWriter) archive).Encrypt = true;
              ((TElZipWriter) archive).WinZipEncryption = true;
              ((TElZipWriter) archive).StrongEncryption = false;
              // An explicit key length takes priority; otherwise the AES key size is derived from
              // the algorithm name with dgo.CL and then dgo.CC.
              if (encryptionKeyLength != 0) {
                ((TElZipWriter) archive).WinZipAesKeySize = encryptionKeyLength;
              }
              else {
                ((TElZipWriter) archive).WinZipAesKeySize = dgo.CC(dgo.CL(encryptionAlgorithm));
              }
              ((TElZipWriter) archive).Password = encryptionPassword;
              break;
            }
            case EncryptionStrong: {
              ((TElZipWriter) archive).Encrypt = true;
              ((TElZipWriter) archive).WinZipEncryption = false;
              ((TElZipWriter) archive).StrongEncryption = true;
              ((TElZipWriter) archive).StrongEncryptionInfo.EncryptionAlgorithm = dgo.CL(encryptionAlgorithm);
              // Strong encryption always sets the algorithm, but sets the key length only when one
              // was given, so 0 leaves the writer's own value.
              if (encryptionKeyLength > 0) {
                ((TElZipWriter) archive).StrongEncryptionInfo.KeyLength = encryptionKeyLength;
              }
              ((TElZipWriter) archive).Password = encryptionPassword;
              break;
            }
          }
          break;
        }
      }
    }
    
    /// <summary>
    /// Replays files onto the writer. It works on a copy of the list sorted by dmY, so files itself
    /// keeps its order. Entries with V set are changed only for ActionDelete or ActionUpdate. Other
    /// entries are added unless they are ActionIgnore or ActionDelete. Zip and Tar data is read
    /// later by the compression handlers, while GZip and BZip2 are compressed here to fileName, or
    /// to stream when fileName is empty.
    /// </summary>
    protected void WriteChanges(String fileName, System.IO.Stream stream) {
      if (archive == null) {
        ap.LS(1048579, "The archive is not opened");
      }
      // An empty list is reported through ap.LS, so an archive with nothing queued is not saved.
      if (files.get_Count() == 0) {
        ap.LS(40894472, "Not set files for archive");
      }
      ArrayList sorted = new ArrayList();
      try {
        Int32 last = files.get_Count() - 1;
        Int32 index = 0;
        if (index <= last) {
          last = last + 1;
          do {
            sorted.Add(files.k(index));
            index = index + 1;
          }
          while (!(index == last));
        }
        sorted.Sort(new dmY());
        last = sorted.Count - 1;
        index = 0;
        if (index <= last) {
          last = last + 1;
          do {
            dgN file = (dgN) sorted[index];
            // The owner may rewrite the source kind, the local path and the action of each entry.
            // They are passed as one-element arrays and read back into the entry after
            // FirePrepareFile returns.
            if (owner != null) {
              Int32[] source = ap.fK(file.L);
              String[] localPath = ap.Cf(file.jp());
              Int32[] action = ap.fK(file.f);
              owner.FirePrepareFile(file.jv(), file.jK(), source, localPath, action);
              file.L = ap.fW(source);
              file.Y(ap.CC(localPath));
              file.f = ap.fW(action);
            }
            if (file.V) {
              if (file.f == ActionDelete) {
                switch (archiveType) {
                  case ArchiveTypeZip:
                  case ArchiveTypeSFX: {
                    if (file.jI()) {
                      // A directory is removed only while its writer entry has no children, so a
                      // directory that still holds entries survives a delete. A file entry is
                      // removed directly.
                      TElZipArchiveDirectoryEntry zipEntry = ((TElZipWriter) archive).Directory.EntryWithPath(file.jv());
                      if ((zipEntry != null) && (zipEntry.EntriesCount == 0)) {
                        ((TElZipWriter) archive).Remove(file.jv());
                      }
                    }
                    else {
                      ((TElZipWriter) archive).Remove(file.jv());
                    }
                    break;
                  }
                  case ArchiveTypeTar:
                  case ArchiveTypeTarGZip:
                  case ArchiveTypeTarBZip2: {
                    if (file.jI()) {
                      TElTarArchiveDirectoryEntry tarEntry = ((TElTarWriter) archive).Directory.EntryWithPath(file.jv());
                      if ((tarEntry != null) && (tarEntry.EntriesCount == 0)) {
                        ((TElTarWriter) archive).Remove(file.jv());
                      }
                    }
                    else {
                      ((TElTarWriter) archive).Remove(file.jv());
                    }
                    break;
                  }
                }
              }
              else if (file.f == ActionUpdate) {
                // Only non-directory entries for which D() returns true are rewritten. The old
                // writer entry is removed and a new one is added under the writer root when jU()
                // is empty, or under MakeDir(jU()) otherwise.
                if (!file.jI() && file.D()) {
                  switch (archiveType) {
                    case ArchiveTypeZip:
                    case ArchiveTypeSFX: {
                      ((TElZipWriter) archive).Remove(file.jv());
                      TElZipArchiveDirectoryEntry zipDirectory;
                      if (SBStrUtils.__Global.StringIsEmpty(file.jU())) {
                        zipDirectory = ((TElZipWriter) archive).Directory;
                      }
                      else {
                        zipDirectory = ((TElZipWriter) archive).MakeDir(file.jU());
                      }
                      TElZipArchiveDirectoryEntry zipEntry;
                      switch (file.L) {
                        case SourceStream: {
                          // The empty MemoryStream is only a placeholder. At compression time,
                          // ZipCompressionStart finds the entry in files and sets the input to
                          // fileStream.
                          System.IO.MemoryStream buffer = new System.IO.MemoryStream();
                          try {
                            zipEntry = ((TElZipWriter) archive).Add(zipDirectory, buffer, file.jS());
                          }
                          finally {
                            object obj = buffer;
                            ap.fQ(ref obj);
                          }
                          break;
                        }
                        case SourceBuffer: {
                          // The empty array is a placeholder as well; ZipCompressionStart later
                          // sets InputData to fileData.
                          zipEntry = ((TElZipWriter) archive).Add(zipDirectory, SBUtils.__Global.EmptyArray(), 0, 0, file.jS());
                          break;
                        }
                        default: {
                          // The entry is added from the local file, and its stored name is then
                          // reset to the last part of jv(). If jv() is "docs/readme.txt", the
                          // stored name becomes "readme.txt", whatever the local file is called.
                          zipEntry = ((TElZipWriter) archive).Add(zipDirectory, file.jp());
                          zipEntry.FileName = SBStrUtils.__Global.ZipPathLastComponent(file.jv());
                          break;
                        }
                      }
                      if (zipEntry != null) {
                        file.q(zipEntry);
                      }
                      break;
                    }
                    case ArchiveTypeTar:
                    case ArchiveTypeTarGZip:
                    case ArchiveTypeTarBZip2: {
                      ((TElTarWriter) archive).Remove(file.jv());
                      TElTarArchiveDirectoryEntry tarDirectory;
                      if (SBStrUtils.__Global.StringIsEmpty(file.jU())) {
                        tarDirectory = ((TElTarWriter) archive).Directory;
                      }
                      else {
                        tarDirectory = ((TElTarWriter) archive).MakeDir(file.jU());
                      }
                      switch (file.L) {
                        case SourceStream: {
                          System.IO.MemoryStream buffer = new System.IO.MemoryStream();
                          try {
                            ((TElTarWriter) archive).Add(tarDirectory, buffer, file.jS(), 0, (TElUStarTarHeader) null);
                          }
                          finally {
                            object obj = buffer;
                            ap.fQ(ref obj);
                          }
                          break;
                        }
                        case SourceBuffer: {
                          ((TElTarWriter) archive).Add(tarDirectory, SBUtils.__Global.EmptyArray(), 0, 0, file.jS(), 0, (TElUStarTarHeader) null);
                          break;
                        }
                        default: {
                          TElTarArchiveDirectoryEntry tarEntry = ((TElTarWriter) archive).Add(tarDirectory, file.jp(), 0, (TElUStarTarHeader) null);
                          tarEntry.FileName = SBStrUtils.__Global.ZipPathLastComponent(file.jv());
                          break;
                        }
                      }
                      break;
                    }
                  }
                }
              }
            }
            else {
              // New entries marked ActionIgnore or ActionDelete are never written, so removing an
              // entry that is not yet in the writer only needs a change to files.
              switch (file.f) {
                case ActionIgnore:
                case ActionDelete: {
                  break;
                }
                default: {
                  // New directory entries are created with MakeDir. Only the Zip case copies fjb
                  // into the modification time when jE() is not empty, and only the Zip case
                  // passes the result to q.
                  if (file.jI()) {
                    switch (archiveType) {
                      case ArchiveTypeZip:
                      case ArchiveTypeSFX: {
                        TElZipArchiveDirectoryEntry zipDirectoryEntry = ((TElZipWriter) archive).MakeDir(file.jv());
                        if (!SBStrUtils.__Global.StringIsEmpty(file.jE())) {
                          zipDirectoryEntry.FileDateModified = file.fjb;
                        }
                        if (zipDirectoryEntry != null) {
                          file.q(zipDirectoryEntry);
                        }
                        break;
                      }
                      case ArchiveTypeTar:
                      case ArchiveTypeTarGZip:
                      case ArchiveTypeTarBZip2: {
                        ((TElTarWriter) archive).MakeDir(file.jv());
                        break;
                      }
                    }
                  }
                  else {
                    switch (archiveType) {
                      case ArchiveTypeZip:
                      case ArchiveTypeSFX: {
                        TElZipArchiveDirectoryEntry zipDirectory;
                        // New files go under the writer root when jU() is empty, and otherwise
                        // under a directory made from jU(). The placeholder, data and naming rules
                        // are the same as in the update branch.
                        if (SBStrUtils.__Global.StringIsEmpty(file.jU())) {
                          zipDirectory = ((TElZipWriter) archive).Directory;
                        }
                        else {
                          zipDirectory = ((TElZipWriter) archive).MakeDir(file.jU());
                        }
                        TElZipArchiveDirectoryEntry zipEntry;
                        switch (file.L) {
                          case SourceStream: {
                            System.IO.MemoryStream buffer = new System.IO.MemoryStream();
                            try {
                              zipEntry = ((TElZipWriter) archive).Add(zipDirectory, buffer, file.jS());
                            }
                            finally {
                              object obj = buffer;
                              ap.fQ(ref obj);
                            }
                            break;
                          }
                          case SourceBuffer: {
                            zipEntry = ((TElZipWriter) archive).Add(zipDirectory, SBUtils.__Global.EmptyArray(), 0, 0, file.jS());
                            break;
                          }
                          default: {
                            zipEntry = ((TElZipWriter) archive).Add(zipDirectory, file.jp());
                            zipEntry.FileName = SBStrUtils.__Global.ZipPathLastComponent(file.jv());
                            break;
                          }
                        }
                        if (!SBStrUtils.__Global.StringIsEmpty(file.jE())) {
                          zipEntry.FileDateModified = file.fjb;
                        }
                        if (zipEntry != null) {
                          file.q(zipEntry);
                        }
                        break;
                      }
                      // New Tar files follow the same rules. tarEntry first holds the parent
                      // directory and is then reused for the added entry before its time is set.
                      case ArchiveTypeTar:
                      case ArchiveTypeTarGZip:
                      case ArchiveTypeTarBZip2: {
                        TElTarArchiveDirectoryEntry tarEntry;
                        if (SBStrUtils.__Global.StringIsEmpty(file.jU())) {
                          tarEntry = ((TElTarWriter) archive).Directory;
                        }
                        else {
                          tarEntry = ((TElTarWriter) archive).MakeDir(file.jU());
                        }
                        switch (file.L) {
                          case SourceStream: {
                            System.IO.MemoryStream buffer = new System.IO.MemoryStream();
                            try {
                              tarEntry = ((TElTarWriter) archive).Add(tarEntry, buffer, file.jS(), 0, (TElUStarTarHeader) null);
                            }
                            finally {
                              object obj = buffer;
                              ap.fQ(ref obj);
                            }
                            break;
                          }
                          case SourceBuffer: {
                            tarEntry = ((TElTarWriter) archive).Add(tarEntry, SBUtils.__Global.EmptyArray(), 0, 0, file.jS(), 0, (TElUStarTarHeader) null);
                            break;
                          }
                          default: {
                            tarEntry = ((TElTarWriter) archive).Add(tarEntry, file.jp(), 0, (TElUStarTarHeader) null);
                            tarEntry.FileName = SBStrUtils.__Global.ZipPathLastComponent(file.jv());
                            break;
                          }
                        }
                        if (!SBStrUtils.__Global.StringIsEmpty(file.jE())) {
                          tarEntry.FileDateModified = file.fjb;
                        }
                        break;
                      }
                      // GZip and BZip2 are compressed here, once per entry, because AF and AT call
                      // Compress only for Zip and Tar after WriteChanges returns. For the same
                      // reason, the before and after events are raised here and not from writer
                      // callbacks.
                      case ArchiveTypeGZip: {
                        if (owner != null) {
                          owner.FireBeforeCompressFile(file.jv(), file.jK(), file.L);
                        }
                        switch (file.L) {
                          case SourceStream: {
                            if (fileStream == null) {
                              ap.LS(1048577, "No file stream provided");
                            }
                            ((TElGZipWriter) archive).Add(fileStream, file.jv());
                            break;
                          }
                          case SourceBuffer: {
                            // fileData is copied into a MemoryStream that is rewound to 0, so the
                            // writer reads the buffer from its start.
                            System.IO.MemoryStream buffer = new System.IO.MemoryStream();
                            try {
                              SBStreams.__Global.StreamWrite(buffer, fileData);
                              SBStreams.__Global.SetStreamPosition(buffer, 0L);
                              ((TElGZipWriter) archive).Add(buffer, file.jv());
                            }
                            finally {
                              object obj = buffer;
                              ap.fQ(ref obj);
                            }
                            break;
                          }
                          default: {
                            ((TElGZipWriter) archive).Add(file.jp());
                            break;
                          }
                        }
                        if (!SBStrUtils.__Global.StringIsEmpty(file.jE())) {
                          ((TElGZipWriter) archive).Attributes.ModifyTime = file.fjb;
                        }
                        // Choosing the target: if fileName matches openedFileName (ignoring case),
                        // the writer compresses in place; if it is another name, the writer
                        // compresses to that name; if it is empty, as it is from AT, the writer
                        // compresses to stream.
                        if (!SBStrUtils.__Global.StringIsEmpty(fileName)) {
                          if (SBStrUtils.__Global.StringEquals(fileName, openedFileName, true)) {
                            ((TElGZipWriter) archive).Compress();
                          }
                          else {
                            ((TElGZipWriter) archive).Compress(fileName);
                          }
                        }
                        else {
                          ((TElGZipWriter) archive).Compress(stream);
                        }
                        if (owner != null) {
                          owner.FireAfterCompressFile(file.jv(), file.jK(), file.L);
                        }
                        break;
                      }
                      // Same flow as GZip, except that the BZip2 Add calls take no entry name and
                      // the modification time is not copied.
                      case ArchiveTypeBZip2: {
                        if (owner != null) {
                          owner.FireBeforeCompressFile(file.jv(), file.jK(), file.L);
                        }
                        switch (file.L) {
                          case SourceStream: {
                            if (fileStream == null) {
                              ap.LS(1048577, "No file stream provided");
                            }
                            ((TElBZip2Writer) archive).Add(fileStream);
                            break;
                          }
                          case SourceBuffer: {
                            System.IO.MemoryStream buffer = new System.IO.MemoryStream();
                            try {
                              SBStreams.__Global.StreamWrite(buffer, fileData);
                              SBStreams.__Global.SetStreamPosition(buffer, 0L);
                              ((TElBZip2Writer) archive).Add(buffer);
                            }
                            finally {
                              object obj = buffer;
                              ap.fQ(ref obj);
                            }
                            break;
                          }
                          default: {
                            ((TElBZip2Writer) archive).Add(file.jp());
                            break;
                          }
                        }
                        if (!SBStrUtils.__Global.StringIsEmpty(fileName)) {
                          if (SBStrUtils.__Global.StringEquals(fileName, openedFileName, true)) {
                            ((TElBZip2Writer) archive).Compress();
                          }
                          else {
                            ((TElBZip2Writer) archive).Compress(fileName);
                          }
                        }
                        else {
                          ((TElBZip2Writer) archive).Compress(stream);
                        }
                        if (owner != null) {
                          owner.FireAfterCompressFile(file.jv(), file.jK(), file.L);
                        }
                        break;
                      }
                    }
                  }
                  break;
                }
              }
            }
            index = index + 1;
          }
          while (!(index == last));
        }
      }
      finally {
        // The sorted copy is released even when replaying an entry throws. The entries themselves
        // still belong to files.
        object obj = sorted;
        ap.fQ(ref obj);
      }
    }
    
    /// <summary>
    /// Called by the Zip writer before each entry is compressed. An entry with no InputPath was
    /// added from a stream or buffer placeholder, so its source kind is looked up in files (case
    /// flag true), and an entry not found there is skipped by setting process to false. An entry
    /// with an InputPath is treated as SourceFile, even if the prepare step changed its source.
    /// </summary>
    protected void ZipCompressionStart(Object sender, TElZipArchiveDirectoryEntry entry, ref Boolean process) {
      if (!(entry.IsDirectory)) {
        Int32 source;
        if (SBStrUtils.__Global.StringIsEmpty(entry.InputPath)) {
          dgN file = null;
          Int32 last = files.get_Count() - 1;
          Int32 index = 0;
          if (index <= last) {
            last = last + 1;
            do {
              if (SBStrUtils.__Global.StringEquals(files.k(index).jv(), entry.Path, true)) {
                file = files.k(index);
                break;
              }
              index = index + 1;
            }
            while (!(index == last));
          }
          if (file == null) {
            process = false;
            return;
          }
          source = file.L;
        }
        else {
          source = SourceFile;
        }
        if (owner != null) {
          owner.FireBeforeCompressFile(entry.Path, ((Int64) entry.FileSize), source);
        }
        switch (source) {
          case SourceStream: {
            if (fileStream == null) {
              ap.LS(1048578, "Neither output filename nor output stream have been provided");
            }
            entry.InputStream = fileStream;
            // FileSize is taken from fileStream.Length, so fileStream must support Length; a
            // non-seekable .NET stream throws NotSupportedException here.
            entry.FileSize = ((UInt64) entry.InputStream.Length);
            break;
          }
          case SourceBuffer: {
            entry.InputData = fileData;
            // A null fileData gives the entry size 0.
            entry.FileSize = ((UInt64) (fileData != null ? fileData.Length : 0));
            break;
          }
        }
      }
    }
    
    /// <summary>
    /// The source kind is worked out from the entry's own inputs rather than from files: an
    /// InputPath gives SourceFile, otherwise an InputStream gives SourceStream, and otherwise the
    /// source is SourceBuffer.
    /// </summary>
    protected void ZipCompressionFinished(Object sender, TElZipArchiveDirectoryEntry entry) {
      if (!(entry.IsDirectory)) {
        if (owner != null) {
          Int32 source;
          if (!SBStrUtils.__Global.StringIsEmpty(entry.InputPath)) {
            source = SourceFile;
          }
          else if (entry.InputStream != null) {
            source = SourceStream;
          }
          else {
            source = SourceBuffer;
          }
          owner.FireAfterCompressFile(entry.Path, ((Int64) entry.FileSize), source);
        }
      }
    }
    
    /// <summary>
    /// cancel goes to the owner inside a Boolean array from ap.Ca and is read back with ap.CL, so a
    /// cancel set by the owner reaches the writer. Without an owner, cancel keeps the writer's
    /// value.
    /// </summary>
    protected void ZipProgress(Object sender, Int64 processed, Int64 total, Int64 overallProcessed, Int64 overallTotal, ref Boolean cancel) {
      if (owner != null) {
        Boolean[] cancelFlag = ap.Ca(cancel);
        owner.FireProgress(processed, total, overallProcessed, overallTotal, cancelFlag);
        cancel = ap.CL(cancelFlag);
      }
    }
    
    /// <summary>
    /// The owner is expected to set decryptionPassword during the event. That value is returned.
    /// The cancel flag is read back as the owner set it.
    /// </summary>
    protected void ZipPasswordNeeded(Object sender, Object entry, ref String password, ref Boolean cancel) {
      if (owner != null) {
        String path;
        // Only a Zip directory entry supplies a path; for any other object, the owner gets an
        // empty path.
        if (entry is TElZipArchiveDirectoryEntry) {
          path = ((TElZipArchiveDirectoryEntry) entry).Path;
        }
        else {
          path = "";
        }
        Boolean[] cancelFlag = ap.Ca(cancel);
        owner.FireDecryptionPasswordNeeded(path, cancelFlag);
        password = decryptionPassword;
        cancel = ap.CL(cancelFlag);
      }
    }
    
    /// <summary>
    /// Called when the writer needs a private key for one of the listed recipient identifiers. For
    /// each identifier in turn, the owner is told whether any decryption certificate matches it,
    /// and the first matching certificate is then cloned into the writer's certificate before
    /// returning. For example, with identifiers X then Y and a certificate matching only Y, X is
    /// reported as not found, Y is reported as found, and Y's certificate is cloned.
    /// </summary>
    protected void ZipPrivateKeyNeeded(Object sender, Object entry, TElByteArrayList identifiers, TElX509Certificate certificate) {
      if (owner != null) {
        Int32 last = identifiers.Count - 1;
        Int32 index = 0;
        if (index <= last) {
          last = last + 1;
          do {
            Boolean found = false;
            Int32 certLast = decryptionCertificatesStore.get_Count() - 1;
            Int32 certIndex = 0;
            if (certIndex <= certLast) {
              certLast = certLast + 1;
              do {
                if (SBBufferUtils.__Global.CompareMem(decryptionCertificatesStore.w(certIndex).sA().GetZIPCertIdentifier(), identifiers[index])) {
                  found = true;
                  break;
                }
                certIndex = certIndex + 1;
              }
              while (!(certIndex == certLast));
            }
            // This report comes before the second search, so an identifier is reported even when
            // nothing matches it and the loop moves on.
            owner.FireRecipientFound(SBBufferUtils.__Global.BinaryToString(identifiers[index]), found);
            certLast = decryptionCertificatesStore.get_Count() - 1;
            certIndex = 0;
            if (certIndex <= certLast) {
              certLast = certLast + 1;
              do {
                if (SBBufferUtils.__Global.CompareMem(decryptionCertificatesStore.w(certIndex).sA().GetZIPCertIdentifier(), identifiers[index])) {
                  decryptionCertificatesStore.w(certIndex).sA().Clone(certificate, true);
                  return;
                }
                certIndex = certIndex + 1;
              }
              while (!(certIndex == certLast));
            }
            index = index + 1;
          }
          while (!(index == last));
        }
      }
    }
    
    /// <summary>
    /// The default answer for the owner is built from overwrite with dgo.Cd. The owner's choice is
    /// converted back with dgo.CI; the Tar, GZip and BZip2 handlers use CM, CO and CT for the same
    /// step.
    /// </summary>
    protected void ZipUserActionNeeded(Object sender, Int32 action, String message, TElZipArchiveDirectoryEntry entry, String details, ref Int32 userAction) {
      if (owner != null) {
        Int32[] userActions = ap.fK(dgo.Cd(overwrite));
        String path;
        if (entry != null) {
          path = entry.Path;
        }
        else {
          path = "";
        }
        owner.FireActionNeeded(action, path, details, message, userActions);
        userAction = dgo.CI(ap.fW(userActions));
      }
    }
    
    /// <summary>
    /// The Tar counterpart of ZipCompressionStart. Unlike the Zip handler, it always looks the
    /// entry up in files (case flag true) and skips entries that are not found, whether or not they
    /// came from a local file.
    /// </summary>
    protected void TarCompressionStart(Object sender, TElTarArchiveDirectoryEntry entry, ref Boolean process) {
      if (!(entry.IsDirectory)) {
        dgN file = null;
        Int32 last = files.get_Count() - 1;
        Int32 index = 0;
        if (index <= last) {
          last = last + 1;
          do {
            if (SBStrUtils.__Global.StringEquals(files.k(index).jv(), entry.Path, true)) {
              file = files.k(index);
              break;
            }
            index = index + 1;
          }
          while (!(index == last));
        }
        if (file == null) {
          process = false;
          return;
        }
        if (owner != null) {
          owner.FireBeforeCompressFile(entry.Path, ((Int64) entry.FileSize), file.L);
        }
        switch (file.L) {
          case SourceStream: {
            if (fileStream == null) {
              ap.LS(1048578, "Neither output filename nor output stream have been provided");
            }
            // The whole of fileStream, from offset 0 for Length bytes, is copied into a new
            // MemoryStream that is rewound before its size is read. Each Tar entry therefore gets
            // its own copy of the same data.
            entry.InputStream = new System.IO.MemoryStream();
            SBStreams.__Global.CopyStream(fileStream, entry.InputStream, 0L, fileStream.Length, true);
            entry.InputStream.Position = 0L;
            entry.FileSize = ((UInt64) entry.InputStream.Length);
            break;
          }
          case SourceBuffer: {
            // fileData is written into the entry's existing InputStream, and its length, or 0 when
            // it is null, becomes the entry size.
            entry.InputStream.Write(fileData, 0, fileData != null ? fileData.Length : 0);
            entry.FileSize = ((UInt64) (fileData != null ? fileData.Length : 0));
            break;
          }
        }
      }
    }
    
    /// <summary>
    /// Raises the after-compress event for the first list entry with the same path (case flag
    /// true). The reported size and source come from that list entry's jK() and L, not from the
    /// writer entry.
    /// </summary>
    protected void TarCompressionFinished(Object sender, TElTarArchiveDirectoryEntry entry) {
      if (!(entry.IsDirectory)) {
        if (owner != null) {
          Int32 last = files.get_Count() - 1;
          Int32 index = 0;
          if (index <= last) {
            last = last + 1;
            do {
              if (SBStrUtils.__Global.StringEquals(files.k(index).jv(), entry.Path, true)) {
                owner.FireAfterCompressFile(entry.Path, files.k(index).jK(), files.k(index).L);
                break;
              }
              index = index + 1;
            }
            while (!(index == last));
          }
        }
      }
    }
    
    /// <summary>
    /// Same forwarding as ZipProgress.
    /// </summary>
    protected void TarProgress(Object sender, Int64 processed, Int64 total, Int64 overallProcessed, Int64 overallTotal, ref Boolean cancel) {
      if (owner != null) {
        Boolean[] cancelFlag = ap.Ca(cancel);
        owner.FireProgress(processed, total, overallProcessed, overallTotal, cancelFlag);
        cancel = ap.CL(cancelFlag);
      }
    }
    
    /// <summary>
    /// Like ZipUserActionNeeded, except that the path comes from the entry only when it is a Tar
    /// directory entry, and the answer is converted with dgo.CM.
    /// </summary>
    protected void TarUserActionNeeded(Object sender, Int32 action, String message, Object entry, String details, ref Int32 userAction) {
      if (owner != null) {
        Int32[] userActions = ap.fK(dgo.Cd(overwrite));
        String path;
        if (entry is TElTarArchiveDirectoryEntry) {
          path = ((TElTarArchiveDirectoryEntry) entry).Path;
        }
        else {
          path = "";
        }
        owner.FireActionNeeded(action, path, details, message, userActions);
        userAction = dgo.CM(ap.fW(userActions));
      }
    }
    
    /// <summary>
    /// A GZip archive holds a single file, so processed and total are also passed as the overall
    /// counts.
    /// </summary>
    protected void GZipProgress(Object sender, Int64 processed, Int64 total, ref Boolean cancel) {
      if (owner != null) {
        Boolean[] cancelFlag = ap.Ca(cancel);
        owner.FireProgress(processed, total, processed, total, cancelFlag);
        cancel = ap.CL(cancelFlag);
      }
    }
    
    /// <summary>
    /// There is no entry object here, so the owner always receives an empty path.
    /// </summary>
    protected void GZipUserActionNeeded(Object sender, Int32 action, String message, String details, ref Int32 userAction) {
      if (owner != null) {
        Int32[] userActions = ap.fK(dgo.Cd(overwrite));
        owner.FireActionNeeded(action, "", details, message, userActions);
        userAction = dgo.CO(ap.fW(userActions));
      }
    }
    
    /// <summary>
    /// Same as GZipProgress: the per-file counts also stand for the overall counts.
    /// </summary>
    protected void BZip2Progress(Object sender, Int64 processed, Int64 total, ref Boolean cancel) {
      if (owner != null) {
        Boolean[] cancelFlag = ap.Ca(cancel);
        owner.FireProgress(processed, total, processed, total, cancelFlag);
        cancel = ap.CL(cancelFlag);
      }
    }
    
    /// <summary>
    /// Same as GZipUserActionNeeded, except that the answer is converted with dgo.CT.
    /// </summary>
    protected void BZip2UserActionNeeded(Object sender, Int32 action, String message, String details, ref Int32 userAction) {
      if (owner != null) {
        Int32[] userActions = ap.fK(dgo.Cd(overwrite));
        owner.FireActionNeeded(action, "", details, message, userActions);
        userAction = dgo.CT(ap.fW(userActions));
      }
    }
    
    public Int32 m() { return archiveType;}
    
    /// <summary>
    /// The level is stored as a uint, so a negative value wraps: v(-1) stores 4294967295, and U
    /// then casts it back to -1.
    /// </summary>
    public Int32 U() { return ((Int32) compressionLevel);}
    public void v(Int32 value) { compressionLevel = ((UInt32) value);}
    
    public Int32 F() { return encryptionType;}
    
    /// <summary>
    /// Accepts codes 0 to 4 and calls ap.LS with "Unsupported encryption type" for anything else.
    /// The stored value is used only when saving.
    /// </summary>
    public void o([aH("ArchiveEncryptionType")] Int32 value) {
      switch (value) {
        case EncryptionDefault:
        case EncryptionNone:
        case EncryptionGeneric:
        case EncryptionWinZip:
        case EncryptionStrong: {
          break;
        }
        default: {
          ap.LS(40894479, "Unsupported encryption type");
          break;
        }
      }
      encryptionType = value;
    }

    public String H() { return encryptionAlgorithm;}
    public void q(String value) { encryptionAlgorithm = value;}

    public String w() { return encryptionPassword;}
    public void D(String value) { encryptionPassword = value;}

    public dYm k() { return encryptionCertificate;}
    public void H(dYm value) {
    }

    public System.IO.Stream i() { return fileStream;}
    public void p(System.IO.Stream value) { fileStream = value;}

    public byte[] p() { return fileData;}
    /// <summary>
    /// CloneArray is called here, and its result is what SourceBuffer entries read at save time.
    /// </summary>
    public void c(byte[] value) { fileData = SBBufferUtils.__Global.CloneArray(value);}

    public dYm c() { return signingCertificate;}
    /// <summary>
    /// The current certificate is released first. A new dYm is made and filled by cloning value
    /// only when value is not null, so passing null creates no certificate and lets AF and AT run.
    /// </summary>
    public void Ar(dYm value) {
      object obj = signingCertificate;
      ap.fQ(ref obj);
      signingCertificate = (dYm) obj;
      if (value != null) {
        signingCertificate = new dYm();
        value.sA().Clone(signingCertificate.sA(), true);
      }
    }
    
    public dYj o() { return encryptionCertificates;}
    /// <summary>
    /// Setting the same reference does nothing. A non-null value is passed to the internal store's
    /// Lh, and the public reference then points at the store. Null empties the store and sets the
    /// public reference to null.
    /// </summary>
    public void AA(dYj value) {
      if (!ReferenceEquals(value, encryptionCertificates)) {
        if (value != null) {
          encryptionCertificatesStore.Lh(value);
          encryptionCertificates = encryptionCertificatesStore;
        }
        else {
          encryptionCertificatesStore.Clear();
          encryptionCertificates = null;
        }
      }
    }

    public String q() { return decryptionPassword;}
    public void AW(String value) { decryptionPassword = value;}
    
    public dYj z() { return decryptionCertificates;}
    /// <summary>
    /// Like AA, but also does nothing when given the internal store itself. After Au(null), for
    /// instance, passing the store object leaves decryptionCertificates null and the store's
    /// contents unchanged.
    /// </summary>
    public void Au(dYj value) {
      if (!ReferenceEquals(value, decryptionCertificates)) {
        if (!ReferenceEquals(value, decryptionCertificatesStore)) {
          if (value != null) {
            decryptionCertificatesStore.Lh(value);
            decryptionCertificates = decryptionCertificatesStore;
          }
          else {
            decryptionCertificatesStore.Clear();
            decryptionCertificates = null;
          }
        }
      }
    }

    /// <summary>
    /// Reads NewArchive from whichever writer class is open; it is false while no archive is open.
    /// </summary>
    public Boolean dY() { Boolean result = false;
      if (archive != null) {
        if (archive is TElZipWriter) {
          result = ((TElZipWriter) archive).NewArchive;
        }
        else if (archive is TElTarWriter) {
          result = ((TElTarWriter) archive).NewArchive;
        }
        else if (archive is TElBZip2Writer) {
          result = ((TElBZip2Writer) archive).NewArchive;
        }
        else if (archive is TElGZipWriter) {
          result = ((TElGZipWriter) archive).NewArchive;
        }
      }
      return result;
    }

    /// <summary>
    /// Reads Opened from the writer in the same way, and is also false while no archive is open.
    /// </summary>
    public Boolean dx() { Boolean result = false;
      if (archive != null) {
        if (archive is TElZipWriter) {
          result = ((TElZipWriter) archive).Opened;
        }
        else if (archive is TElTarWriter) {
          result = ((TElTarWriter) archive).Opened;
        }
        else if (archive is TElBZip2Writer) {
          result = ((TElBZip2Writer) archive).Opened;
        }
        else if (archive is TElGZipWriter) {
          result = ((TElGZipWriter) archive).Opened;
        }
      }
      return result;
    }

    public dgq dB() { return files;}
    /// <summary>
    /// The same uint cast as the compression level applies to the compression algorithm and, below,
    /// to the encryption key length.
    /// </summary>
    public Int32 dg() { return ((Int32) compressionAlgorithm);}
    public void AM(Int32 value) { compressionAlgorithm = ((UInt32) value);}

    public Int32 dm() { return ((Int32) encryptionKeyLength);}
    public void Ae(Int32 value) { encryptionKeyLength = ((UInt32) value);}

    public String dj() { return extraValue;}
    public void Ab(String value) { extraValue = value;}

    public Boolean dU() { return overwrite;}
    public void Ag(Boolean value) { overwrite = value;}

    /// <summary>
    /// Reads the named settings that have no property of their own, formatting them with fS().fI.
    /// FilenamesCharset falls back to the stored filenamesCharset, and any unknown name goes to
    /// base.Lj.
    /// </summary>
    protected override String Lj(String name) {
      if (ap.LK(name, "EncryptionKeyLength")) {
        return fS().fI(((Int64) dm()));
      }
      else if (ap.LK(name, "UsePax")) {
        return fS().fI(usePax);
      }
      else if (ap.LK(name, "UseUStar")) {
        return fS().fI(useUStar);
      }
      else if (ap.LK(name, "ForceUStar")) {
        return fS().fI(forceUStar);
      }
      else if (ap.LK(name, "TempPath")) {
        return fS().fI(tempPath);
      }
      else if (ap.LK(name, "FilenamesCharset")) {
        if (archive is TElZipReader) {
          return ((TElZipReader) archive).FilenamesCharset;
        }
        else if (archive is TElTarReader) {
          return ((TElTarReader) archive).FilenamesCharset;
        }
        else if (archive is TElGZipReader) {
          return ((TElGZipReader) archive).FilenamesCharset;
        }
        else {
          return fS().fI(filenamesCharset);
        }
      }
      else {
        return base.Lj(name);
      }
    }
    
    /// <summary>
    /// Writes the named settings. EncryptionKeyLength goes through Ae, so it shares the uint cast.
    /// A stored FilenamesCharset reaches the Zip, Tar and GZip writers the next time
    /// CreateArchiveObject runs.
    /// </summary>
    protected override void u(String name, String value) {
      if (ap.LK(name, "EncryptionKeyLength")) {
        Ae(fS().H(value));
      }
      else if (ap.LK(name, "UsePax")) {
        usePax = fS().c(value);
      }
      else if (ap.LK(name, "UseUStar")) {
        useUStar = fS().c(value);
      }
      else if (ap.LK(name, "ForceUStar")) {
        forceUStar = fS().c(value);
      }
      else if (ap.LK(name, "TempPath")) {
        tempPath = fS().w(value);
      }
      else if (ap.LK(name, "FilenamesCharset")) {
        filenamesCharset = fS().w(value);
        if (archive is TElZipReader) {
          ((TElZipReader) archive).FilenamesCharset = filenamesCharset;
        }
        else if (archive is TElTarReader) {
          ((TElTarReader) archive).FilenamesCharset = filenamesCharset;
        }
        else if (archive is TElGZipReader) {
          ((TElGZipReader) archive).FilenamesCharset = filenamesCharset;
        }
      }
      else {
        base.u(name, value);
      }
    }
    
    /// <summary>
    /// Resets the base state first, then this class's own settings, closing any open archive on the
    /// way.
    /// </summary>
    protected override void fj() {
      base.fj();
      ResetState();
    }
    
    /// <summary>
    /// The certificate stores and files must exist before ResetState runs, because it calls Clear
    /// on the stores. Both public certificate references start out pointing at their stores.
    /// </summary>
    public dgE(System.Object component, System.Object context) : base(component, context) {
      if (component is dgR) {
        owner = (dgR) component;
      }
      archive = null;
      bytesStream = null;
      files = new dgq();
      files.I = false;
      encryptionCertificate = null;
      signingCertificate = null;
      encryptionCertificatesStore = new dYj();
      encryptionCertificates = encryptionCertificatesStore;
      decryptionCertificatesStore = new dYj();
      decryptionCertificates = decryptionCertificatesStore;
      ResetState();
    }
    
    /// <summary>
    /// Closes any open archive before releasing the certificates, the stores and files, since dH
    /// still clears files. The base class is released last.
    /// </summary>
    public override void fy() {
      if (archive != null) {
        dH();
      }
      object obj = signingCertificate;
      ap.fQ(ref obj);
      signingCertificate = (dYm) obj;
      obj = encryptionCertificatesStore;
      ap.fQ(ref obj);
      encryptionCertificatesStore = (dYj) obj;
      obj = decryptionCertificatesStore;
      ap.fQ(ref obj);
      decryptionCertificatesStore = (dYj) obj;
      obj = encryptionCertificate;
      ap.fQ(ref obj);
      encryptionCertificate = (dYm) obj;
      obj = files;
      ap.fQ(ref obj);
      files = (dgq) obj;
      base.fy();
    }
    
    /// <summary>
    /// Creates an empty archive of the given type and empties files. If the writer's CreateArchive
    /// throws, dH closes the half-built archive and the exception is passed to EV.l. openedFileName
    /// is left empty, so the first AF to any name uses Compress(fileName).
    /// </summary>
    [ag("CreateNew")]
    public void AX(Int32 type) { if (archive != null) {
        ap.LS(1048579, "The archive is already open");
      }
      CreateArchiveObject(type);
      files.P = true;
      try {
        files.Clear();
      }
      finally {
        files.P = false;
      }
      try {
        switch (archiveType) {
          case ArchiveTypeZip:
          case ArchiveTypeSFX: {
            ((TElZipWriter) archive).CreateArchive();
            break;
          }
          case ArchiveTypeTar:
          case ArchiveTypeTarGZip:
          case ArchiveTypeTarBZip2: {
            ((TElTarWriter) archive).CreateArchive();
            break;
          }
          case ArchiveTypeGZip: {
            ((TElGZipWriter) archive).CreateArchive();
            break;
          }
          case ArchiveTypeBZip2: {
            ((TElBZip2Writer) archive).CreateArchive();
            break;
          }
        }
        openedFileName = "";
      }
      catch (Exception ex) {
        dH();
        EV.l(ex, "Failed to create the archive");
      }
    }
    
    /// <summary>
    /// Opens an existing Zip, SFX or Tar file for editing; GZip and BZip2 are reported as not
    /// modifiable. On success files holds the archive's entries as ActionKeep, and saving to the
    /// same name (ignoring case) rewrites the file in place.
    /// </summary>
    [ag("Open")]
    public void fL(Int32 type, String fileName) {
      if (archive != null) {
        ap.LS(1048579, "The archive is already open");
      }
      switch (type) {
        case ArchiveTypeGZip:
        case ArchiveTypeBZip2: {
          ap.LS(40894473, "This type of archive is not modifying");
          break;
        }
      }
      // The name and existence checks come before CreateArchiveObject, so neither failure leaves a
      // writer in archive.
      if (ap.fb(fileName)) {
        ap.LS(1048577, "The filename is not set");
      }
      if (!(File.Exists(fileName))) {
        ap.LS(40894465, "The archive file does not exist");
      }
      CreateArchiveObject(type);
      try {
        archive.Open(fileName, false);
        openedFileName = fileName;
        ReloadFileList();
      }
      catch (Exception ex) {
        dH();
        EV.l(ex, "Failed to open the archive");
      }
    }
    
    /// <summary>
    /// Opens from a caller's stream. openedFileName stays empty, so a later AF to any named file
    /// writes a new file instead of compressing in place.
    /// </summary>
    [ag("OpenStream")]
    public void ff(Int32 type, System.IO.Stream stream) {
      if (archive != null) {
        ap.LS(1048579, "The archive is already open");
      }
      switch (type) {
        case ArchiveTypeGZip:
        case ArchiveTypeBZip2: {
          ap.LS(40894473, "This type of archive is not modifying");
          break;
        }
      }
      if (stream == null) {
        ap.LS(1048577, "No input stream provided");
      }
      CreateArchiveObject(type);
      try {
        archive.Open(stream);
        openedFileName = "";
        ReloadFileList();
      }
      catch (Exception ex) {
        dH();
        EV.l(ex, "Failed to open the archive");
      }
    }
    
    /// <summary>
    /// An empty or null array is reported. The stream built from data is kept in bytesStream until
    /// dH releases it.
    /// </summary>
    [ag("OpenBytes")]
    public void fC(Int32 type, byte[] data) {
      if (archive != null) {
        ap.LS(1048579, "The archive is already open");
      }
      switch (type) {
        case ArchiveTypeGZip:
        case ArchiveTypeBZip2: {
          ap.LS(40894473, "This type of archive is not modifying");
          break;
        }
      }
      if ((data != null ? data.Length : 0) == 0) {
        ap.LS(1048577, "No input stream provided");
      }
      CreateArchiveObject(type);
      bytesStream = EV.o(data);
      try {
        archive.Open(bytesStream);
        openedFileName = "";
        ReloadFileList();
      }
      catch (Exception ex) {
        dH();
        EV.l(ex, "Failed to open the archive");
      }
    }
    
    /// <summary>
    /// Queues a local file for the archive path. For GZip and BZip2, a second entry is reported
    /// through ap.LS; for other types, the parent directory entries are queued first. The entry is
    /// released only if setting it up throws; on success it is handed to files.fX, whose result is
    /// returned.
    /// </summary>
    [ag("AddFile")]
    public Int32 fd(String path, String localFile) { if (archive == null) {
        ap.LS(1048579, "The archive is not opened");
      }
      if (!(File.Exists(localFile))) {
        ap.LS(40894465, "The source file does not exist");
      }
      switch (archiveType) {
        case ArchiveTypeGZip:
        case ArchiveTypeBZip2: {
          if (files.get_Count() > 0) {
            ap.LS(40894474, "This type of archive can contain only one file");
          }
          break;
        }
        default: {
          AddParentDirectories(SBStrUtils.__Global.ZipPathCutLastComponent(path));
          break;
        }
      }
      dgN entry = new dgN();
      try {
        entry.fja = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
        entry.Y(localFile);
        entry.L = SourceFile;
        entry.f = ActionAdd;
        entry.fji = true;
      }
      catch (Exception) {
        object obj = entry;
        ap.fQ(ref obj);
        throw;
      }
      return files.fX(entry);
    }
    
    /// <summary>
    /// Queues an entry with no local file whose content comes from fileStream at save time. Every
    /// such entry reads that one shared stream.
    /// </summary>
    [ag("AddVirtual")]
    public Int32 Al(String path) { if (archive == null) {
        ap.LS(1048579, "The archive is not opened");
      }
      if (ap.fb(path)) {
        ap.LS(1048578, "The source filename is empty");
      }
      switch (archiveType) {
        case ArchiveTypeGZip:
        case ArchiveTypeBZip2: {
          if (files.get_Count() > 0) {
            ap.LS(40894474, "This type of archive can contain only one file");
          }
          break;
        }
        default: {
          AddParentDirectories(SBStrUtils.__Global.ZipPathCutLastComponent(path));
          break;
        }
      }
      dgN entry = new dgN();
      try {
        entry.fja = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
        entry.L = SourceStream;
        entry.f = ActionAdd;
        entry.fji = true;
      }
      catch (Exception) {
        object obj = entry;
        ap.fQ(ref obj);
        throw;
      }
      return files.fX(entry);
    }
    
    /// <summary>
    /// Queues entries from the local disk. A localPath containing * or ? is split at the last
    /// EV.w() into a directory and a mask; without a separator, the directory is empty and the
    /// whole text is the mask. An existing directory without wildcards is enumerated with mask "*"
    /// under basePath plus the directory's own last name, and an entry for that folder is also
    /// queued.
    /// </summary>
    [ag("AddFiles")]
    public void B(String path, String localPath, Boolean recursive) {
      TElVFSEntryInformationList entries = null;
      String directory = null;
      String mask;
      if (archive == null) {
        ap.LS(1048579, "The archive is not opened");
      }
      switch (archiveType) {
        case ArchiveTypeGZip:
        case ArchiveTypeBZip2: {
          if (files.get_Count() > 0) {
            ap.LS(40894474, "This type of archive can contain only one file");
          }
          break;
        }
      }
      String basePath = SBStrUtils.__Global.ZipTrimLeadingSlash(path);
      TElDiskFileSystemAdapter adapter = new TElDiskFileSystemAdapter();
      try {
        if ((SBStrUtils.__Global.StringIndexOf(localPath, '*') >= 0) || (SBStrUtils.__Global.StringIndexOf(localPath, '?') >= 0)) {
          Int32 separator = SBStrUtils.__Global.StringLastIndexOf(localPath, EV.w());
          if (!(separator < 0)) {
            directory = SBStrUtils.__Global.StringSubstring(localPath, 0, separator + 1);
            mask = SBStrUtils.__Global.StringSubstring(localPath, separator + 1);
          }
          else {
            directory = "";
            mask = localPath;
          }
        }
        else {
          switch (archiveType) {
            case ArchiveTypeGZip:
            case ArchiveTypeBZip2: {
              break;
            }
            default: {
              if (adapter.DirectoryExists(localPath)) {
                dgN folder = new dgN();
                try {
                  basePath = SBStrUtils.__Global.ZipPathConcatenate(SBStrUtils.__Global.ZipTrimLeadingSlash(path), SBStrUtils.__Global.PathLastComponent(localPath));
                  folder.fja = basePath;
                  folder.Y(directory);
                  folder.L = SourceFile;
                  folder.f = ActionAdd;
                  folder.I = true;
                  folder.fji = true;
                  files.Add(folder);
                }
                finally {
                  object obj = folder;
                  ap.fQ(ref obj);
                }
              }
              break;
            }
          }
          directory = localPath;
          mask = "*";
        }
        // A non-zero enumeration result is passed to ap.LS as its error code.
        Int32 result = adapter.EnumDirectoryEntries(directory, mask, recursive, out entries);
        if (result != 0) {
          ap.LS(result, "Failed to enumerate directory");
        }
        Int32 last = entries.Count - 1;
        Int32 index = 0;
        if (index <= last) {
          last = last + 1;
          do {
            Boolean include;
            // Files are always accepted; directories are accepted except for GZip and BZip2; every
            // other file type is dropped.
            if (((Int32) entries[index].FileType) == EntryTypeFile) {
              include = true;
            }
            else if (((Int32) entries[index].FileType) == EntryTypeDirectory) {
              switch (archiveType) {
                case ArchiveTypeGZip:
                case ArchiveTypeBZip2: {
                  include = false;
                  break;
                }
                default: {
                  include = true;
                  break;
                }
              }
            }
            else {
              include = false;
            }
            // Directories are queued only in recursive mode; files pass whether or not the call is
            // recursive.
            if (include && (recursive || (((Int32) entries[index].FileType) != EntryTypeDirectory))) {
              Boolean addParents;
              // Parent chains are added only for masks other than "*" and "*.*", and never for
              // single-file types. With mask "*.txt" and a FullName of sub plus a.txt, for
              // example, the directory for basePath joined with sub is added along with any
              // missing ancestors.
              switch (mask) {
                case "*":
                case "*.*": {
                  addParents = false;
                  break;
                }
                default: {
                  switch (archiveType) {
                    case ArchiveTypeGZip:
                    case ArchiveTypeBZip2: {
                      addParents = false;
                      break;
                    }
                    default: {
                      addParents = true;
                      break;
                    }
                  }
                  break;
                }
              }
              if (addParents) {
                AddParentDirectories(SBStrUtils.__Global.ZipPathConcatenate(basePath, SBStrUtils.__Global.PathCutLastComponent(entries[index].FullName)));
              }
              dgN entry = new dgN();
              try {
                // The archive name joins basePath and FullName with archive-path rules, while the
                // local path joins directory and FullName with disk-path rules.
                entry.fja = SBStrUtils.__Global.ZipPathConcatenate(basePath, entries[index].FullName);
                entry.Y(SBStrUtils.__Global.PathConcatenate(directory, entries[index].FullName));
                entry.L = SourceFile;
                entry.f = ActionAdd;
                entry.fji = true;
                if (((Int32) entries[index].FileType) == EntryTypeDirectory) {
                  entry.I = true;
                }
                files.Add(entry);
                // A GZip or BZip2 archive takes only the first accepted entry, so the method
                // returns at once; the finally blocks still release the entry, the list and the
                // adapter.
                switch (archiveType) {
                  case ArchiveTypeGZip:
                  case ArchiveTypeBZip2: {
                    return;
                  }
                }
              }
              finally {
                object obj = entry;
                ap.fQ(ref obj);
              }
            }
            index = index + 1;
          }
          while (!(index == last));
        }
      }
      finally {
        object obj = entries;
        ap.fQ(ref obj);
        obj = adapter;
        ap.fQ(ref obj);
      }
    }
    
    [ag("AddEmptyDir")]
    public Int32 Aj(String path) { if (archive == null) {
        ap.LS(1048579, "The archive is not opened");
      }
      if (ap.fb(path)) {
        ap.LS(1048578, "The source folder name is empty");
      }
      switch (archiveType) {
        case ArchiveTypeGZip:
        case ArchiveTypeBZip2: {
          ap.LS(40894480, "This type of archive cannot contain folders");
          break;
        }
        default: {
          AddParentDirectories(SBStrUtils.__Global.ZipPathCutLastComponent(path));
          break;
        }
      }
      dgN entry = new dgN();
      try {
        entry.fja = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
        entry.L = SourceFile;
        entry.f = ActionAdd;
        entry.I = true;
        entry.fji = true;
      }
      catch (Exception) {
        object obj = entry;
        ap.fQ(ref obj);
        throw;
      }
      return files.fX(entry);
    }
    
    /// <summary>
    /// Points an existing entry at a new local file for the next save. Only entries with V set can
    /// be updated; a missing path or an entry without V is reported.
    /// </summary>
    [ag("UpdateFile")]
    public void fI(String path, String localFile) { if (archive == null) {
        ap.LS(1048579, "The archive is not opened");
      }
      if (!(File.Exists(localFile))) {
        ap.LS(40894465, "The source file does not exist");
      }
      switch (archiveType) {
        case ArchiveTypeGZip:
        case ArchiveTypeBZip2: {
          ap.LS(40894473, "This type of archive is not modifying");
          break;
        }
      }
      dgN file = FindFile(SBStrUtils.__Global.ZipPathNormalizeSlashes(path));
      if (file != null) {
        if (!(file.V)) {
          ap.LS(40894476, "Cannot update new file in archive");
        }
        file.Y(localFile);
        file.L = SourceFile;
        file.f = ActionUpdate;
      }
      else {
        ap.LS(40894475, "The specified file was not found in archive");
      }
    }
    
    /// <summary>
    /// Like fI, but the new content will come from fileStream when the archive is saved.
    /// </summary>
    [ag("UpdateVirtual")]
    public void AS(String path) { if (archive == null) {
        ap.LS(1048579, "The archive is not opened");
      }
      switch (archiveType) {
        case ArchiveTypeGZip:
        case ArchiveTypeBZip2: {
          ap.LS(40894473, "This type of archive is not modifying");
          break;
        }
      }
      dgN file = FindFile(SBStrUtils.__Global.ZipPathNormalizeSlashes(path));
      if (file != null) {
        if (!(file.V)) {
          ap.LS(40894476, "Cannot update new file in archive");
        }
        file.L = SourceStream;
        file.f = ActionUpdate;
      }
      else {
        ap.LS(40894475, "The specified file was not found in archive");
      }
    }
    
    /// <summary>
    /// Brings the entries under path in line with a local folder or mask. Entries found on disk and
    /// having V set become ActionUpdate. Missing ones are queued as new entries only when
    /// addMissing is set. With removeMissing, ActionKeep entries under basePath are then marked for
    /// deletion.
    /// </summary>
    [ag("UpdateFiles")]
    public void x(String path, String localPath, Boolean addMissing, Boolean removeMissing, Boolean recursive) {
      TElVFSEntryInformationList entries = null;
      String directory;
      String mask;
      if (archive == null) {
        ap.LS(1048579, "The archive is not opened");
      }
      switch (archiveType) {
        case ArchiveTypeGZip:
        case ArchiveTypeBZip2: {
          ap.LS(40894473, "This type of archive is not modifying");
          break;
        }
      }
      String basePath = SBStrUtils.__Global.ZipTrimLeadingSlash(path);
      TElDiskFileSystemAdapter adapter = new TElDiskFileSystemAdapter();
      try {
        if ((SBStrUtils.__Global.StringIndexOf(localPath, '*') >= 0) || (SBStrUtils.__Global.StringIndexOf(localPath, '?') >= 0)) {
          Int32 separator = SBStrUtils.__Global.StringLastIndexOf(localPath, EV.w());
          if (!(separator < 0)) {
            directory = SBStrUtils.__Global.StringSubstring(localPath, 0, separator + 1);
            mask = SBStrUtils.__Global.StringSubstring(localPath, separator + 1);
          }
          else {
            directory = "";
            mask = localPath;
          }
        }
        else {
          switch (archiveType) {
            case ArchiveTypeGZip:
            case ArchiveTypeBZip2: {
              break;
            }
            default: {
              if (adapter.DirectoryExists(localPath)) {
                basePath = SBStrUtils.__Global.ZipPathConcatenate(SBStrUtils.__Global.ZipTrimLeadingSlash(path), SBStrUtils.__Global.PathLastComponent(localPath));
              }
              break;
            }
          }
          directory = localPath;
          mask = "*";
        }
        Int32 result = adapter.EnumDirectoryEntries(directory, mask, recursive, out entries);
        if (result != 0) {
          ap.LS(result, "Failed to enumerate directory");
        }
        Int32 last = entries.Count - 1;
        Int32 index = 0;
        if (index <= last) {
          last = last + 1;
          do {
            switch (((Int32) entries[index].FileType)) {
              case EntryTypeFile:
              case EntryTypeDirectory: {
                if (recursive || (((Int32) entries[index].FileType) != EntryTypeDirectory)) {
                  // This lookup is case-sensitive and joins with archive slashes, as the names of
                  // added entries below do.
                  dgN file = FindFile(SBStrUtils.__Global.ZipPathConcatenate(basePath, entries[index].FullName));
                  if (file != null) {
                    if (file.V) {
                      file.Y(SBStrUtils.__Global.PathConcatenate(directory, entries[index].FullName));
                      file.L = SourceFile;
                      file.f = ActionUpdate;
                      // Entries that already exist but lack V are left unchanged, which means they
                      // also escape the removeMissing pass below.
                      file.fjh = entries[index].DateModified;
                    }
                  }
                  else if (addMissing) {
                    switch (mask) {
                      case "*":
                      case "*.*": {
                        break;
                      }
                      default: {
                        AddParentDirectories(SBStrUtils.__Global.ZipPathConcatenate(basePath, SBStrUtils.__Global.PathCutLastComponent(entries[index].FullName)));
                        break;
                      }
                    }
                    file = new dgN();
                    try {
                      file.fja = SBStrUtils.__Global.ZipPathConcatenate(basePath, entries[index].FullName);
                      file.Y(SBStrUtils.__Global.PathConcatenate(directory, entries[index].FullName));
                      file.L = SourceFile;
                      file.f = ActionAdd;
                      file.fji = true;
                      files.Add(file);
                    }
                    finally {
                      object obj = file;
                      ap.fQ(ref obj);
                    }
                  }
                }
                break;
              }
            }
            index = index + 1;
          }
          while (!(index == last));
        }
      }
      finally {
        object obj = entries;
        ap.fQ(ref obj);
        obj = adapter;
        ap.fQ(ref obj);
      }
      // Any entry still marked ActionKeep was not matched on disk above, because matched entries
      // with V were switched to ActionUpdate. For example, with docs/a.txt and docs/b.txt in the
      // archive and only a.txt on disk, b.txt is the one marked ActionDelete.
      if (removeMissing) {
        files.P = true;
        try {
          Int32 last = files.get_Count() - 1;
          Int32 index = 0;
          if (index <= last) {
            last = last + 1;
            do {
              if (files.k(index).f == ActionKeep) {
                if (files.k(index).jI()) {
                  // Directories qualify when they equal basePath in non-recursive mode. In
                  // recursive mode they must start with basePath plus a normalized separator, so
                  // the basePath directory itself is not matched in that mode.
                  if ((!recursive && SBStrUtils.__Global.StringEquals(files.k(index).jv(), basePath, true)) || (recursive && SBStrUtils.__Global.StringStartsWith(files.k(index).jv(), SBStrUtils.__Global.ZipPathNormalizeSlashes(String.Concat(basePath, "\\")), true))) {
                    files.k(index).f = ActionDelete;
                  }
                }
                else {
                  String parentPath = SBStrUtils.__Global.ZipPathCutLastComponent(files.k(index).jv());
                  // A file qualifies when its parent path matches basePath under the same two
                  // rules and its last name component matches mask.
                  if (((!recursive && SBStrUtils.__Global.StringEquals(parentPath, basePath, false)) || (recursive && SBStrUtils.__Global.StringStartsWith(parentPath, SBStrUtils.__Global.ZipPathNormalizeSlashes(String.Concat(basePath, "\\")), false))) && SBStrUtils.__Global.ZipPathMatchesMask(SBStrUtils.__Global.ZipPathLastComponent(files.k(index).jv()), mask, false)) {
                    files.k(index).f = ActionDelete;
                  }
                }
              }
              index = index + 1;
            }
            while (!(index == last));
          }
        }
        finally {
          files.P = false;
        }
      }
    }
    
    /// <summary>
    /// Matches every entry's jv() against mask. Entries for which jH() returns true are dropped
    /// from files, and the index stays put because the next entry shifts into its place. The others
    /// are marked ActionDelete so that WriteChanges removes them from the writer.
    /// </summary>
    [ag("Remove")]
    public void Ay(String mask) {
      if (archive == null) {
        ap.LS(1048579, "The archive is not opened");
      }
      if (ap.fb(mask)) {
        ap.LS(1048578, "The source filename is empty");
      }
      Int32 index = 0;
      while (true) {
        if (index >= files.get_Count()) {
          break;
        }
        if (SBStrUtils.__Global.PathMatchesMask(files.k(index).jv(), mask, false)) {
          if (files.k(index).jH()) {
            files.RemoveAt(index);
          }
          else {
            files.k(index).f = ActionDelete;
            index = index + 1;
          }
        }
        else {
          index = index + 1;
        }
      }
    }
    
    /// <summary>
    /// Saves to fileName. Signing throws ao. Encryption other than Default or None is reported for
    /// every type except Zip and SFX. After WriteChanges, Zip and Tar are compressed in place when
    /// fileName equals openedFileName (ignoring case), so "A.ZIP" after opening "a.zip" rewrites
    /// the opened file; GZip and BZip2 were already written inside WriteChanges.
    /// </summary>
    [ag("Save")]
    public void AF(String fileName) {
      if (signingCertificate != null) {
        throw new ao("Archive signing not yet implemented");
      }
      if (ap.fb(fileName)) {
        ap.LS(1048577, "The filename is not set");
      }
      switch (archiveType) {
        case ArchiveTypeZip:
        case ArchiveTypeSFX: {
          break;
        }
        default: {
          switch (encryptionType) {
            case EncryptionDefault:
            case EncryptionNone: {
              break;
            }
            default: {
              ap.LS(1048577, "Unsupported encryption type");
              break;
            }
          }
          break;
        }
      }
      ApplyEncryptionSettings();
      WriteChanges(fileName, null);
      if (SBStrUtils.__Global.StringEquals(fileName, openedFileName, true)) {
        switch (archiveType) {
          case ArchiveTypeZip:
          case ArchiveTypeSFX: {
            ((TElZipWriter) archive).Compress();
            break;
          }
          case ArchiveTypeTar:
          case ArchiveTypeTarGZip:
          case ArchiveTypeTarBZip2: {
            ((TElTarWriter) archive).Compress();
            break;
          }
        }
      }
      else {
        switch (archiveType) {
          case ArchiveTypeZip:
          case ArchiveTypeSFX: {
            ((TElZipWriter) archive).Compress(fileName);
            break;
          }
          case ArchiveTypeTar:
          case ArchiveTypeTarGZip:
          case ArchiveTypeTarBZip2: {
            ((TElTarWriter) archive).Compress(fileName);
            break;
          }
        }
      }
      // Reloading makes files reflect the saved writer, so every entry returns to ActionKeep and a
      // second save does not repeat the queued changes.
      ReloadFileList();
    }
    
    /// <summary>
    /// The stream counterpart of AF. WriteChanges gets an empty name, so GZip and BZip2 are written
    /// to stream inside it, while Zip and Tar are compressed to stream afterwards.
    /// </summary>
    [ag("SaveStream")]
    public void AT(System.IO.Stream stream) {
      if (signingCertificate != null) {
        throw new ao("Archive signing not yet implemented");
      }
      switch (archiveType) {
        case ArchiveTypeZip:
        case ArchiveTypeSFX: {
          break;
        }
        default: {
          switch (encryptionType) {
            case EncryptionDefault:
            case EncryptionNone: {
              break;
            }
            default: {
              ap.LS(1048577, "Unsupported encryption type");
              break;
            }
          }
          break;
        }
      }
      ApplyEncryptionSettings();
      WriteChanges("", stream);
      switch (archiveType) {
        case ArchiveTypeZip:
        case ArchiveTypeSFX: {
          ((TElZipWriter) archive).Compress(stream);
          break;
        }
        case ArchiveTypeTar:
        case ArchiveTypeTarGZip:
        case ArchiveTypeTarBZip2: {
          ((TElTarWriter) archive).Compress(stream);
          break;
        }
      }
      ReloadFileList();
    }
    
    [ag("SaveBytes")]
    public byte[] dF() { System.IO.MemoryStream buffer = new System.IO.MemoryStream();
      try {
        AT(buffer);
        return (EV.n(buffer));
      }
      finally {
        object obj = buffer;
        ap.fQ(ref obj);
      }
    }
    
    /// <summary>
    /// Empties files, releases any stream built by fC, and closes and releases the writer, leaving
    /// archive null so that another archive can be opened. It calls archive.Close() directly;
    /// ResetState and fy check archive for null first.
    /// </summary>
    [ag("Close")]
    public void dH() { files.P = true;
      try {
        files.Clear();
      }
      finally {
        files.P = false;
      }
      object obj;
      if (bytesStream != null) {
        obj = bytesStream;
        ap.fQ(ref obj);
        bytesStream = null;
      }
      archive.Close();
      obj = archive;
      ap.fQ(ref obj);
      archive = null;
    }
    
    /// <summary>
    /// Returns the single WY instance, which Lj and u use to convert named setting values.
    /// </summary>
    public override aS.XY fS() {
      return WY.Instance;
    }
    
    /// <summary>
    /// Factory for this component: fu reports dgE as its type and X builds a new dgE from a
    /// component and a context. The other overrides only call the base class.
    /// </summary>
    public class WY : ER.Xg {
      
      internal readonly static dgE.WY Instance = new dgE.WY();
      
      public WY() {
      }
      
      public override Type fu() {
        return typeof(dgE);
      }
      
      static WY() {
      }
      
      public override Object X(Object component, Object context) {
        return new dgE(component, context);
      }
      
      public override void fX() {
        base.fX();
      }
      
      public override void fK() {
        base.fK();
      }
    }
  }
  #endregion
}
