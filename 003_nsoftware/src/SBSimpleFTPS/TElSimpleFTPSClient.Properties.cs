using System;

namespace SBSimpleFTPS {
  public partial class TElSimpleFTPSClient:SBSocketClient.TElBaseSocketClient {
    
    // Uploads selected file or all files from selected directory to server
    public void UploadFiles(string LocalPath, string LocalMask,
      string RemotePath, SBTypes.TSBFileTransferMode Mode,
      SBTypes.TSBFileCopyMode CopyMode, bool CaseSensitive,
      SBTypes.TSBCaseConversion CaseConversion, bool Recursive) {
      int I, j;
      string UploadName;
      string FullRPath;
      string CancellationMsg;
      int CancellationErrCode;
      bool IsCancellationExceptionOccured;
      string RPath;
      bool NotDone;
      bool OpCriteriaNotMet;
      int Result;
      object Obj;
      FileSystemContext Context = default(FileSystemContext);
      Context.FSAdapter = CurrentFSAdapter();
      var FSAdapter = Context.FSAdapter;
      SBCustomFSAdapter.TElVFSEntryInformationList SearchResult = null;
      SBStringList.TElStringList FilesToDelete = null;
      SBStringList.TElStringList EmptyDirList = null;
      SBStringList.TElStringList NonEmptyDirList = null;
      SBStringList.TElStringList WorkingStringList = null;

      IsCancellationExceptionOccured = false;
      CancellationErrCode = 0;
      CancellationMsg = SBStrUtils.__Global.EmptyString;
      // FilesToDelete exists only in copy-and-delete-on-completion mode. Every later use of it is
      // guarded by the same mode check.
      if (CopyMode == SBTypes.TSBFileCopyMode.fcmCopyAndDeleteOnCompletion)
        FilesToDelete = new SBStringList.TElStringList();
      try {
        // FCreatedPaths is a field rebuilt for each call and freed in the finally block below.
        FCreatedPaths = new SBStringList.TElStringList();
        EmptyDirList = new SBStringList.TElStringList();
        NonEmptyDirList = new SBStringList.TElStringList();
        try {
          // A non-zero result raises an adapter error, so SearchResult is read only after a
          // successful enumeration.
          Result = FSAdapter.EnumDirectoryEntries( LocalPath,
            LocalMask, Recursive, out SearchResult);
          try {
            if (Result != 0)
              SBCustomFSAdapter.__Global.RaiseVFSAdapterError( Result, LocalPath);
            for (I = 0; I < SearchResult.Count; I ++) {
              if (SearchResult[I].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory) {
                UploadName = SearchResult[I].FullName;
                // A separator is appended so the prefix tests below match only entries inside this
                // directory. Without it, "a" would also match a sibling such as "ab\file".
                if (!SBStrUtils.__Global.StringEndsWith( UploadName, new string(FSAdapter.PathSeparator, 1))
                  && !SBStrUtils.__Global.StringEndsWith( UploadName, new string(FSAdapter.PathSeparator2, 1)))
                  UploadName += new string(FSAdapter.PathSeparator, 1);
                EmptyDirList.Add(UploadName);
              }
            }
            if (!CopyEmptyDirs) {
              for (I = 0; I < EmptyDirList.Count; I ++) {
                for (j = 0; j < SearchResult.Count; j ++) {
                  // A directory counts as non-empty when some entry's full name starts with its
                  // name, including the trailing separator added above. For example, "a\" matches
                  // "a\x.txt" but not "ab\x.txt".
                  if (SBStrUtils.__Global.StringIndexOf( SearchResult[j].FullName, EmptyDirList[I]) == 0) {
                    NonEmptyDirList.Add(EmptyDirList[I]);
                    break;
                  }
                }
              }
            }
            // Either every directory or only non-empty ones are created on the server before any
            // file is uploaded.
            if (FCopyEmptyDirs)
              WorkingStringList = EmptyDirList;
            else
              WorkingStringList = NonEmptyDirList;
            for (I = 0; I < WorkingStringList.Count; I ++) {
              UploadName = WorkingStringList[I];
              // Case conversion changes only the remote path; the local name used to read the file
              // keeps its case.
              if (CaseConversion == SBTypes.TSBCaseConversion.sccLower)
                RPath = UploadName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
              else if (CaseConversion == SBTypes.TSBCaseConversion.sccUpper)
                RPath = UploadName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
              else
                RPath = UploadName;
              // RemotePath and the relative name are joined with exactly one '/'.
              if (!SBStrUtils.__Global.StringEndsWith( RemotePath, new string('/', 1)))
                FullRPath = RemotePath + "/" + RPath;
              else
                FullRPath = RemotePath + RPath;
              // Local separators are turned into '/' across the whole path. For example, with '\'
              // as separator, RemotePath "/up" and name "a\b.txt" give "/up/a/b.txt".
              if (FSAdapter.PathSeparator != '/')
                FullRPath = SBStrUtils.__Global.StringReplace( FullRPath, new string(FSAdapter.PathSeparator, 1), new string('/', 1));
              NotDone = false;
              OpCriteriaNotMet = false;
              if (!DirectoryExists(FullRPath))
                ConditionallyCreateRemoteDirectory(FullRPath, ref NotDone, ref OpCriteriaNotMet);
              // When the operation criteria are not met, the whole upload ends here without error.
              if (OpCriteriaNotMet)
                return;
              // The remote directory was not created, so every pending entry under it is dropped
              // from SearchResult, and every later directory under it from WorkingStringList.
              // Nothing is then uploaded into a directory that does not exist.
              if (NotDone) {
                // The index advances only when nothing was removed, because Remove shifts the next
                // entry into slot j.
                for (j = 0; j < SearchResult.Count;) {
                  if (IsEntryInDirectory(ref Context, SearchResult[j], UploadName))
                    SearchResult.Remove(j);
                  else
                    j ++;
                }
                for (j = I + 1; j < WorkingStringList.Count;) {
                  if (MatchesDirectoryPrefix(ref Context, WorkingStringList[j], UploadName))
                    WorkingStringList.RemoveAt(j);
                  else
                    j ++;
                }
              }
            }
            // Directory entries were handled above; this loop uploads only files.
            for (I = 0; I < SearchResult.Count; I ++) {
              if (SearchResult[I].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory)
                continue;
              UploadName = SearchResult[I].FullName;
              if (CaseConversion == SBTypes.TSBCaseConversion.sccLower)
                RPath = SBStrUtils.__Global.StringToLower(UploadName);
              else if (CaseConversion == SBTypes.TSBCaseConversion.sccUpper)
                RPath = SBStrUtils.__Global.StringToUpper(UploadName);
              else
                RPath = UploadName;
              if (!SBStrUtils.__Global.StringEndsWith( RemotePath, new string('/', 1)))
                FullRPath = RemotePath + "/" + RPath;
              else
                FullRPath = RemotePath + RPath;
              if (FSAdapter.PathSeparator != '/')
                FullRPath = SBStrUtils.__Global.StringReplace( FullRPath, new string(FSAdapter.PathSeparator, 1), new string('/', 1));
              try {
                NotDone = false;
                OpCriteriaNotMet = false;
                // The per-file event runs before the transfer and may skip the file (NotDone) or
                // end the call (OpCriteriaNotMet).
                DoFileOperation( TSBFtpFileOperation.ffoUploadFile,
                  FullRPath, LocalPath + new string(FSAdapter.PathSeparator, 1) +
                  UploadName, ref NotDone, ref OpCriteriaNotMet);
                if (OpCriteriaNotMet)
                  return;
                if (!NotDone) {
                  bool LocalError = false;
                  try {
                    InternalUploadFile( LocalPath + new string(FSAdapter.PathSeparator, 1) +
                      UploadName, FullRPath, Mode, -1, true);
                  } catch (EElFTPInternalMultipleFileOperationCancellationException E) {
                    if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                      SBDumper.__Global.Dumper().WriteException( SBDumper.TSBDumperDetailLevel.ddlDebug,
                        InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "UploadFiles", E);
                    return;
                  } catch (Exception E) {
                    // DefaultExceptionHandler decides first whether the error must always
                    // propagate, regardless of OperationErrorHandling.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                      throw;
                    if (OperationErrorHandling == SBTypes.TSBOperationErrorHandling.oehStopOnFailure)
                      throw;
                    // In modes that continue after failure, the error is remembered for the final
                    // throw and reported for this file.
                    LocalError = true;
                    IsCancellationExceptionOccured = true;
                    CancellationMsg = E.Message;
                    if (E is SBBaseClasses.ESecureBlackboxError)
                      CancellationErrCode = (E as SBBaseClasses.ESecureBlackboxError).ErrorCode;
                    else
                      CancellationErrCode = -1;
                  }
                  // NotDone is cleared so that after DoFileOperationResult it reflects only the
                  // handler's request to stop.
                  NotDone = false;
                  // FOpCriteriaNotMet is a field, distinct from the local flag. When it is set,
                  // this file is reported as failed with code 116740 and its local copy is kept.
                  if (FOpCriteriaNotMet) {
                    LocalError = true;
                    CancellationErrCode = 116740;
                  }
                  // A local file is deleted only after a successful upload: at once in immediate
                  // mode, or after the whole loop in on-completion mode.
                  if (!LocalError) {
                    if (CopyMode == SBTypes.TSBFileCopyMode.fcmCopyAndDeleteImmediate)
                      FSAdapter.FileDelete(LocalPath + new string(FSAdapter.PathSeparator, 1) + UploadName);
                    else if (CopyMode == SBTypes.TSBFileCopyMode.fcmCopyAndDeleteOnCompletion)
                      FilesToDelete.Add(LocalPath + new string(FSAdapter.PathSeparator, 1) + UploadName);
                  }
                  if (LocalError)
                    DoFileOperationResult( TSBFtpFileOperation.ffoUploadFile,
                      FullRPath, LocalPath + new string(FSAdapter.PathSeparator, 1) + UploadName,
                      CancellationErrCode, CancellationMsg, ref NotDone);
                  else
                    DoFileOperationResult( TSBFtpFileOperation.ffoUploadFile,
                      FullRPath, LocalPath + new string(FSAdapter.PathSeparator, 1) + UploadName,
                      0, "", ref NotDone);
                  if (NotDone)
                    return;
                }
              }  finally {
                // The per-file strings are released on every path, including the early returns.
                SBUtils.__Global.ReleaseString(ref UploadName);
                SBUtils.__Global.ReleaseString(ref FullRPath);
                SBUtils.__Global.ReleaseString(ref RPath);
              }
            }
          }  finally {
            // FreeAndNil takes a ref object, so the list goes through Obj and the resulting null
            // is copied back.
            Obj = SearchResult;
            SBUtils.__Global.FreeAndNil(ref Obj);
            SearchResult = (SBCustomFSAdapter.TElVFSEntryInformationList)Obj;
          }
          // Deferred deletions run only when the loop finished without an early return.
          if (CopyMode == SBTypes.TSBFileCopyMode.fcmCopyAndDeleteOnCompletion)
            for (I = 0; I < FilesToDelete.Count; I ++)
              FSAdapter.FileDelete(FilesToDelete[I]);
          // The last recorded error is thrown after the deferred deletions, unless errors are
          // being ignored.
          if (IsCancellationExceptionOccured && OperationErrorHandling != SBTypes.TSBOperationErrorHandling.oehIgnoreErrors)
            throw new EElFTPSError( CancellationErrCode, CancellationMsg);
        }  finally {
          Obj = FCreatedPaths;
          SBUtils.__Global.FreeAndNil(ref Obj);
          FCreatedPaths = (SBStringList.TElStringList)Obj;
          Obj = EmptyDirList;
          SBUtils.__Global.FreeAndNil(ref Obj);
          EmptyDirList = (SBStringList.TElStringList)Obj;
          Obj = NonEmptyDirList;
          SBUtils.__Global.FreeAndNil(ref Obj);
          NonEmptyDirList = (SBStringList.TElStringList)Obj;
        }
      }  finally {
        // FilesToDelete is freed only in the mode that created it.
        if (CopyMode == SBTypes.TSBFileCopyMode.fcmCopyAndDeleteOnCompletion) {
          Obj = FilesToDelete;
          SBUtils.__Global.FreeAndNil(ref Obj);
          FilesToDelete = (SBStringList.TElStringList)Obj;
        }
      }
    }
    
    // Removes file from server
    public void RemoveFile(string Filename) {
      Delete(Filename);
    }
    
    // Removes selected file or all files from selected directory on server
    public void RemoveFiles(string Path, string Mask, bool CaseSensitive, bool Recursive) {
      int I, j;
      string RemovePath;
      bool NotDone;
      bool IsCancellationExceptionOccured;
      string CancellationMsg;
      int CancellationErrCode;
      SBExprEval.TElBuiltinExpressionEvaluator ExpressionChecker = null;
      string CurDir;
      string RegexMask = null;
      SBStringList.TElStringList AllowedNames;
      System.Text.RegularExpressions.Regex regexp = null;
      SBLists.ArrayList List;
      SBStringList.TElStringList MaskList = null;
      SBStringList.TElStringTokenizer Parser = null;
      string SExpr;
      bool MatchOK;
      TElFTPFileInfo CurrentFile;
      object Obj;

      // An empty Path returns without doing anything. This also guarantees that Path has a last
      // character for the check below.
      if (SBStrUtils.__Global.StringIsEmpty(Path))
        return;
      SExpr = "";
      IsCancellationExceptionOccured = false;
      CancellationErrCode = 0;
      CancellationMsg = SBStrUtils.__Global.EmptyString;
      AllowedNames = new SBStringList.TElStringList();
      // The "expr:" prefix selects expression matching, and 5 is its length. For example,
      // "expr:FileSize > 100" gives the expression "FileSize > 100".
      if (SBStrUtils.__Global.StringStartsWith( Mask, "expr:", true)) {
        SExpr = SBStrUtils.__Global.StringSubstring( Mask, 5, Mask.Length - 5);
        ExpressionChecker = new SBExprEval.TElBuiltinExpressionEvaluator();
        ExpressionChecker.Expression = SExpr;
        MaskList = null;
        Parser = null;
      } else if (SBStrUtils.__Global.StringStartsWith( Mask, "regex:", true)) {
        // The "regex:" prefix selects a regular expression, and 6 is its length. For example,
        // "regex:^log" gives the pattern "^log".
        RegexMask = SBStrUtils.__Global.StringSubstring( Mask, 6, Mask.Length - 6);
        // An invalid pattern makes the Regex constructor throw here, before anything is listed or
        // deleted.
        regexp = new System.Text.RegularExpressions.Regex(RegexMask);
        MaskList = null;
        Parser = null;
      } else {
        RegexMask = SBStrUtils.__Global.EmptyString;
        // A plain mask is split on '|', and a file matches if any part matches. For example,
        // "*.txt|*.log" gives two masks.
        Parser = new SBStringList.TElStringTokenizer();
        Parser.Delimiters = new string('|', 1);
        Parser.SourceString = Mask;
        MaskList = Parser.GetAll();
      }
      try {
        if (Path[ Path.Length - 1] != '/')
          CurDir = Path + '/';
        else
          CurDir = Path;
        List = new SBLists.ArrayList();
        try {
          // The server's current directory is changed for the listing and restored in the finally
          // block, so callers see the same working directory afterwards.
          string PrevDir = GetCurrentDir();
          try {
            Cwd(Path);
            if (ExtMLSTSupported)
              MLSD(List);
            else
              GetFileList("", List);
            for (I = 0; I < List.Count; I ++) {
              CurrentFile = List[I] as TElFTPFileInfo;
              // The slot is cleared so the entry is owned only by CurrentFile, which is freed on
              // every path through the loop body.
              List[I] = null;
              // The ".", ".." and "/" entries are skipped so recursion never re-enters the same
              // directory or climbs to its parent.
              if (CurrentFile.Name == new string('.', 1) || CurrentFile.Name == ".." || CurrentFile.Name == new string('/', 1)) {
                Obj = CurrentFile;
                SBUtils.__Global.FreeAndNil(ref Obj);
                CurrentFile = (TElFTPFileInfo)Obj;
                continue;
              }
              try {
                // Entries with FileType 1 are treated as directories. Their contents are removed
                // by recursion first, and only then is the directory itself removed.
                if (CurrentFile.FileType == 1) {
                  if (!Recursive) {
                    Obj = CurrentFile;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                    CurrentFile = (TElFTPFileInfo)Obj;
                    continue;
                  }
                  // A root Path of "/" is joined without an extra slash, so a child becomes
                  // "/name" rather than "//name".
                  if (Path != new string('/', 1))
                    CurDir = Path + "/" + CurrentFile.Name;
                  else
                    CurDir = Path + CurrentFile.Name;
                  RemoveFiles( CurDir, Mask, CaseSensitive, Recursive);
                  RemoveDir(CurDir);
                  SBUtils.__Global.ReleaseString(ref CurDir);
                } else {
                  // The mode is picked from which of SExpr and RegexMask is non-empty, so only one
                  // matching method applies to each file.
                  if (!SBStrUtils.__Global.StringIsEmpty(SExpr)) {
                    // The variables are cleared and refilled for every file, so the expression
                    // always sees the current file's name, size, times and the current UTC time.
                    ExpressionChecker.Variables.Clear();
                    ExpressionChecker.Variables.Add( "CurrentTime", SBDateUtils.__Global.DateTimeUtcNow());
                    ExpressionChecker.Variables.Add( "FileName", CurrentFile.Name);
                    ExpressionChecker.Variables.Add( "FileSize", CurrentFile.Size);
                    ExpressionChecker.Variables.Add( "FileCTime", CurrentFile.CreationDate);
                    ExpressionChecker.Variables.Add( "FileMTime", CurrentFile.ModificationDate);
                    // The expression must evaluate to a boxed bool, otherwise the cast throws.
                    MatchOK = (bool)ExpressionChecker.ResultValue;
                  } else if (!SBStrUtils.__Global.StringIsEmpty(RegexMask))
                    MatchOK = regexp.IsMatch(CurrentFile.Name);
                  else {
                    MatchOK = false;
                    for (j = 0; j < MaskList.Count; j ++) {
                      if (SBStrUtils.__Global.FilenameMatchesMask( CurrentFile.Name, MaskList[j], CaseSensitive)) {
                        MatchOK = true;
                        break;
                      }
                    }
                  }
                  // Only names are collected here. Deletion happens after the listing has finished
                  // and the directory has been restored, using full paths built from Path.
                  if (MatchOK)
                    AllowedNames.Add(CurrentFile.Name);
                }
                Obj = CurrentFile;
                SBUtils.__Global.FreeAndNil(ref Obj);
                CurrentFile = (TElFTPFileInfo)Obj;
              }  finally {
                Obj = CurrentFile;
                SBUtils.__Global.FreeAndNil(ref Obj);
                CurrentFile = (TElFTPFileInfo)Obj;
              }
            }
          }  finally {
            try {
              Cwd(PrevDir);
            } catch (Exception E) {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                throw;
            }
            SBUtils.__Global.ReleaseString(ref PrevDir);
          }
        }  finally {
          Obj = List;
          SBUtils.__Global.FreeAndNil(ref Obj);
          List = (SBLists.ArrayList)Obj;
        }
        for (I = 0; I < AllowedNames.Count; I ++) {
          NotDone = false;
          bool OpCriteriaNotMet = false;
          // A slash is added only when Path does not already end with one. For example, "/up" and
          // "a.txt" give "/up/a.txt".
          if (Path.Length > 0 && Path[ Path.Length - 1] != '/')
            RemovePath = Path + "/" + AllowedNames[I];
          else
            RemovePath = Path + AllowedNames[I];
          try {
            // DoFileOperation may set NotDone to skip this file, or OpCriteriaNotMet to end the
            // whole call.
            DoFileOperation( TSBFtpFileOperation.ffoDeleteFile,
              RemovePath, "", ref NotDone, ref OpCriteriaNotMet);
            if (OpCriteriaNotMet)
              return;
            if (!NotDone) {
              bool LocalError = false;
              try {
                Delete(RemovePath);
              } catch (Exception E) {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                  throw;
                // In stop-on-failure mode the first failed delete propagates at once. In other
                // modes the error is recorded and the loop goes on.
                if (OperationErrorHandling == SBTypes.TSBOperationErrorHandling.oehStopOnFailure)
                  throw;
                LocalError = true;
                IsCancellationExceptionOccured = true;
                CancellationMsg = E.Message;
                if (E is SBBaseClasses.ESecureBlackboxError)
                  CancellationErrCode = (E as SBBaseClasses.ESecureBlackboxError).ErrorCode;
              }
              // NotDone is reset so that after DoFileOperationResult it holds only the handler's
              // request to stop.
              NotDone = false;
              if (LocalError)
                DoFileOperationResult( TSBFtpFileOperation.ffoDeleteFile,
                  RemovePath, "", CancellationErrCode, CancellationMsg, ref NotDone);
              else
                DoFileOperationResult( TSBFtpFileOperation.ffoDeleteFile,
                  RemovePath, "", 0, "", ref NotDone);
              if (NotDone)
                return;
            }
          }  finally {
            SBUtils.__Global.ReleaseString(ref RemovePath);
          }
        }
      }  finally {
        Obj = regexp;
        SBUtils.__Global.FreeAndNil(ref Obj);
        regexp = (System.Text.RegularExpressions.Regex)Obj;
        Obj = AllowedNames;
        SBUtils.__Global.FreeAndNil(ref Obj);
        AllowedNames = (SBStringList.TElStringList)Obj;
        Obj = MaskList;
        SBUtils.__Global.FreeAndNil(ref Obj);
        MaskList = (SBStringList.TElStringList)Obj;
        Obj = Parser;
        SBUtils.__Global.FreeAndNil(ref Obj);
        Parser = (SBStringList.TElStringTokenizer)Obj;
        Obj = ExpressionChecker;
        SBUtils.__Global.FreeAndNil(ref Obj);
        ExpressionChecker = (SBExprEval.TElBuiltinExpressionEvaluator)Obj;
        SBUtils.__Global.ReleaseString(ref RegexMask);
        SBUtils.__Global.ReleaseString(ref SExpr);
      }
      // After all files are processed, the last recorded error is thrown as EElFTPSError unless
      // the error handling mode ignores errors.
      if (IsCancellationExceptionOccured && OperationErrorHandling != SBTypes.TSBOperationErrorHandling.oehIgnoreErrors)
        throw new EElFTPSError( CancellationErrCode, CancellationMsg);
    }
    
    // Removes all files in List
    public void RemoveFiles(SBStringList.TElStringList List) {
      int I;
      string CancellationMsg;
      int CancellationErrCode;
      bool NotDone;
      bool OpCriteriaNotMet;

      // A null list returns without doing anything.
      if (List == null)
        return;
      CancellationErrCode = 0;
      CancellationMsg = SBStrUtils.__Global.EmptyString;
      // Each name is passed to Delete exactly as given. No path joining or mask matching is done
      // here.
      for (I = 0; I < List.Count; I ++) {
        NotDone = false;
        OpCriteriaNotMet = false;
        DoFileOperation(TSBFtpFileOperation.ffoDeleteFile, List[I], "", ref NotDone, ref OpCriteriaNotMet);
        if (OpCriteriaNotMet)
          return;
        if (!NotDone)
        {
          var LocalError = false;
          try {
            Delete(List[I]);
          }  catch (Exception E) {
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
              throw;
            if (OperationErrorHandling == SBTypes.TSBOperationErrorHandling.oehStopOnFailure)
              throw;
            // This overload does not rethrow after the loop. Outside stop-on-failure mode,
            // failures reach the caller only through DoFileOperationResult.
            LocalError = true;
            CancellationMsg = E.Message;
            if (E is SBBaseClasses.ESecureBlackboxError)
              CancellationErrCode = (E as SBBaseClasses.ESecureBlackboxError).ErrorCode;
            else
              CancellationErrCode = -1;
          }
          NotDone = false;
          if (LocalError)
            DoFileOperationResult( TSBFtpFileOperation.ffoDeleteFile,
              List[I], "", CancellationErrCode, CancellationMsg, ref NotDone);
          else
            DoFileOperationResult( TSBFtpFileOperation.ffoDeleteFile,
              List[I], "", 0, "", ref NotDone);
          if (NotDone)
            return;
        }
      }
    }
    
    // Removes all files in List
    public void RemoveFiles(string[] List) {
      int I;
      // The temporary list is always freed, even when a delete throws.
      SBStringList.TElStringList files = new SBStringList.TElStringList();

      try {
        // A null array yields an empty list, so no operation is performed.
        if (List != null)
          for (I = 0; I < List.Length; I ++)
            files.Add(List[I]);
        RemoveFiles(files);
      }  finally {
        object Obj = files;
        SBUtils.__Global.FreeAndNil(ref Obj);
        files = (SBStringList.TElStringList)Obj;
      }
    }
    
    /// <summary>
    /// <para>Returns the numeric ID of the cipher suite selected for this connection.</para>
    /// </summary>
    public short CipherSuite {
      get {
        return GetCipherSuite();
      }
    }
    
    /// <summary>
    /// <para>Returns the numeric ID of the compression algorithm selected for this connection.</para>
    /// </summary>
    public short CompressionAlgorithm {
      get {
        return GetCompressionAlgorithm();
      }
    }
    
    /// <summary>
    /// <para>Use this property to enable or disable the use of individual ciphersuites.</para>
    /// </summary>
    /// <param name="Index">Denotes the type of the cipher suite.</param>
    [System.Runtime.CompilerServices.IndexerName("CipherSuites")]
    public bool this[short Index] {
      get {
        return GetCipherSuites(Index);
      }
      set {
        SetCipherSuites(Index, value);
      }
    }
    
    /// <summary>
    /// <para>Use this property to set priority of individual cipher suites.</para>
    /// </summary>
    /// <param name="Index">Denotes the type of the cipher suite.</param>
    [System.Runtime.CompilerServices.SpecialName]
    public int get_CipherSuitePriorities(short Index) {
      return GetCipherSuitePriority(Index);
    }
    
    /// <summary>
    /// <para>Use this property to set priority of individual cipher suites.</para>
    /// </summary>
    /// <param name="Index">Denotes the type of the cipher suite.</param>
    [System.Runtime.CompilerServices.SpecialName]
    public void set_CipherSuitePriorities(short Index, int value) {
      SetCipherSuitePriority(Index, value);
    }
    
    /// <summary>
    /// <para>This property controls what ECC curves are supported by this object.</para>
    /// </summary>
    /// <param name="Index"><para>Denotes the type of the ECC curve.</para></param>
    [System.Runtime.CompilerServices.SpecialName]
    public bool get_ECCurves(int Index) {
      return GetECCurve(Index);
    }
    
    /// <summary>
    /// <para>This property controls what ECC curves are supported by this object.</para>
    /// </summary>
    /// <param name="Index"><para>Denotes the type of the ECC curve.</para></param>
    [System.Runtime.CompilerServices.SpecialName]
    public void set_ECCurves(int Index, bool value) {
      SetECCurve(Index, value);
    }
    
    /// <summary>
    /// <para>Use this property to enable or disable the use of individual compression algorithms.</para>
    /// </summary>
    /// <param name="Index">Denotes the type of the compression algorithm.</param>
    [System.Runtime.CompilerServices.SpecialName]
    public bool get_CompressionAlgorithms(short Index) {
      return GetCompressionAlgorithms(Index);
    }
    
    /// <summary>
    /// <para>Use this property to enable or disable the use of individual compression algorithms.</para>
    /// </summary>
    /// <param name="Index">Denotes the type of the compression algorithm.</param>
    [System.Runtime.CompilerServices.SpecialName]
    public void set_CompressionAlgorithms(short Index, bool value) {
      SetCompressionAlgorithms(Index, value);
    }
    
    /// <summary>
    /// <para>Details which TLS/SSL version (if any) has been successfully negotiated on the connection.</para>
    /// </summary>
    public short Version {
      get {
        return GetVersion();
      }
    }
    
    /// <summary>
    /// <para>Returns the last command reply.</para>
    /// </summary>
    public string LastReceivedReply {
      get {
        return FLastGotString;
      }
    }
    
    /// <summary>
    /// <para>Displays whether the server supports MODE Z (compressed mode) extension.</para>
    /// </summary>
    public bool ModeZSupported {
      get {
        return FModeZSupported;
      }
    }
    
    /// <summary>
    /// <para>Displays whether the server supports MLST and MLSD extension.</para>
    /// </summary>
    public bool ExtMLSTSupported {
      get {
        return FExtMLSTSupported;
      }
    }
    
    /// <summary>
    /// <para>Displays whether the server supports MDTM extension.</para>
    /// </summary>
    public bool ExtMDTMSupported {
      get {
        return FExtMDTMSupported;
      }
    }
    
    /// <summary>
    /// <para>Displays whether the server supports MFMT extension.</para>
    /// </summary>
    public bool ExtMFMTSupported {
      get {
        return FExtMFMTSupported;
      }
    }
    
    /// <summary>
    /// <para>Displays whether the server supports SIZE extension.</para>
    /// </summary>
    public bool ExtSIZESupported {
      get {
        return FExtSIZESupported;
      }
    }
    
    /// <summary>
    /// <para>Displays whether the server supports REST extension.</para>
    /// </summary>
    public bool ExtRESTSupported {
      get {
        return FExtRESTSupported;
      }
    }
    
    /// <summary>
    /// <para>Displays whether the server supports XCRC extension.</para>
    /// </summary>
    public bool ExtXCRCSupported {
      get {
        return FExtXCRCSupported;
      }
    }
    
    /// <summary>
    /// <para>Displays whether the server supports XMD5 extension.</para>
    /// </summary>
    public bool ExtXMD5Supported {
      get {
        return FExtXMD5Supported;
      }
    }
    
    /// <summary>
    /// <para>Displays whether the server supports XSHA1 extension.</para>
    /// </summary>
    public bool ExtXSHA1Supported {
      get {
        return FExtXSHA1Supported;
      }
    }
    
    /// <summary>
    /// <para>Displays whether the server supports OPTS UTF8 extension.</para>
    /// </summary>
    public bool ExtOPTSUTF8Supported {
      get {
        return FExtOPTSUTF8Supported;
      }
    }
    
    /// <summary>
    /// <para>Displays whether the server supports HOST extension.</para>
    /// </summary>
    public bool ExtHOSTSupported {
      get {
        return FExtHOSTSupported;
      }
    }
    
    /// <summary>
    /// <para>Sets the EOL marker to use.</para>
    /// </summary>
    public byte[] LocalNewLineConvention {
      get {
        return FLocalNewLineConvention;
      }
      set {
        // The caller's array is stored as is, so later changes to it are seen here.
        FLocalNewLineConvention = value;
      }
    }
    
    /// <summary>
    /// <para>Enables or disables use of the UTF-8 encoding.</para>
    /// </summary>
    public bool UseUTF8IfAvailable {
      get {
        return FUseUTF8IfAvailable;
      }
      set {
        FUseUTF8IfAvailable = value;
      }
    }
    
    /// <summary>
    /// <para>Denotes the total number of bytes sent.</para>
    /// </summary>
    public long TotalBytesSent {
      get {
        return FTotalBytesSent;
      }
    }
    
    /// <summary>
    /// <para>Denotes the total number of bytes received.</para>
    /// </summary>
    public long TotalBytesReceived {
      get {
        return FTotalBytesReceived;
      }
    }
    
    /// <summary>
    /// <para>Displays the number of bytes sent in the data connection.</para>
    /// </summary>
    public long TotalDataBytesSent {
      get {
        return FTotalDataBytesSent;
      }
    }
    
    /// <summary>
    /// <para>Displays the number of bytes received in the data connection.</para>
    /// </summary>
    public long TotalDataBytesReceived {
      get {
        return FTotalDataBytesReceived;
      }
    }
    
    /// <summary>
    /// <para>Use this property to access the control connection parameters.</para>
    /// </summary>
    public SBSSLCommon.TElSSLConnectionInfo ControlConnectionInfo {
      get {
        return GetControlConnectionInfo();
      }
    }
    
    /// <summary>
    /// <para>Use this property to access the data connection parameters.</para>
    /// </summary>
    public SBSSLCommon.TElSSLConnectionInfo DataConnectionInfo {
      get {
        return GetDataConnectionInfo();
      }
    }
    
    /// <summary>
    /// <para>Returns the socket used to communicate with the remote host on the control connection.</para>
    /// </summary>
    public SBSocket.TElSocket Socket {
      get {
        return FSocket;
      }
    }
    
    /// <summary>
    /// <para>Returns the socket used to communicate with the remote host on the data connection.</para>
    /// </summary>
    public SBSocket.TElSocket DataSocket {
      get {
        return FDataSocket;
      }
    }
    
    /// <summary>
    /// <para>Provides access to the secure channel which is used for the communication over the control connection.</para>
    /// </summary>
    public SBSSLClient.TElSSLClient SSLClient {
      get {
        return FClient;
      }
    }
    
    /// <summary>
    /// <para>Provides access to the secure channel which is used for the communication over the data connection.</para>
    /// </summary>
    public SBSSLClient.TElSSLClient DataSSLClient {
      get {
        return FDataClient;
      }
    }
    
    /// <summary>
    /// <para>Use this property to select the authentication mode which is applied upon connection.</para>
    /// </summary>
    public short AuthCmd {
      get {
        return FAuthCmd;
      }
      set {
        FAuthCmd = value;
      }
    }
    
    /// <summary>
    /// <para>Holds the username string as passed during the logon phase.</para>
    /// </summary>
    public string Username {
      get {
        return FUsername;
      }
      set {
        FUsername = value;
      }
    }
    
    /// <summary>
    /// <para>Holds the password string as passed during the logon phase.</para>
    /// </summary>
    public string Password {
      get {
        return FPassword;
      }
      set {
        FPassword = value;
      }
    }
    
    /// <summary>
    /// <para>Holds the virtual host name to pass during the logon phase.</para>
    /// </summary>
    public string VirtualHostName {
      get {
        return FVHostName;
      }
      set {
        FVHostName = value;
      }
    }
    
    /// <summary>
    /// <para>Holds the information that can be passed to the server during the login phase.</para>
    /// </summary>
    public string AccountInfo {
      get {
        return FAccountInfo;
      }
      set {
        FAccountInfo = value;
      }
    }
    
    /// <summary>
    /// <para>Determines whether passive or active communication is used for transferring data over the connected data channel.</para>
    /// </summary>
    public bool PassiveMode {
      get {
        return FPassiveMode;
      }
      set {
        FPassiveMode = value;
      }
    }
    
    /// <summary>
    /// <para>Sets the username to use for SRP authentication.</para>
    /// </summary>
    public string SRPUsername {
      get {
        return GetSRPUsername();
      }
      set {
        SetSRPUsername(value);
      }
    }
    
    /// <summary>
    /// <para>Sets the password to use for SRP authentication.</para>
    /// </summary>
    public string SRPPassword {
      get {
        return GetSRPPassword();
      }
      set {
        SetSRPPassword(value);
      }
    }
    
    /// <summary>
    /// <para>Specifies whether server certificates are validated automatically.</para>
    /// </summary>
    public bool AutoValidateCertificates {
      get {
        return GetAutoValidateCertificates();
      }
      set {
        SetAutoValidateCertificates(value);
      }
    }
    
    /// <summary>
    /// <para>Use this property to set whether the file data will be transported in binary or text mode.</para>
    /// </summary>
    public short TransferType {
      get {
        return FTransferType;
      }
      set {
        FTransferType = value;
      }
    }
    
    /// <summary>
    /// <para>Determines whether TLS/SSL support should be used upon connection.</para>
    /// </summary>
    public bool UseSSL {
      get {
        return FUseSSL;
      }
      set {
        FUseSSL = value;
      }
    }
    
    /// <summary>
    /// <para>Determines whether MODE Z (compressed transfer) option is enabled.</para>
    /// </summary>
    public bool ModeZ {
      get {
        return FModeZ;
      }
      set {
        SetModeZ(value);
      }
    }
    
    /// <summary>
    /// <para>Sets the compression level used in compressed transfer mode.</para>
    /// </summary>
    public byte ModeZLevel {
      get {
        return FZCompressionLevel;
      }
      set {
        FZCompressionLevel = value;
      }
    }
    
    /// <summary>
    /// <para>Use this property to specify the SSL/TLS protocol versions supported for the given connection.</para>
    /// </summary>
    public short Versions {
      get {
        return GetVersions();
      }
      set {
        SetVersions(value);
      }
    }
    
    /// <summary>
    /// <para>Use this property to define the custom Certificate Storage for peer certificate validation.</para>
    /// </summary>
    public SBCustomCertStorage.TElCustomCertStorage CertStorage {
      get {
        return GetCertStorage();
      }
      set {
        SetCertStorage(value);
      }
    }
    
    /// <summary>
    /// <para>Use this property to set or retrieve the certificates used for client authentication.</para>
    /// </summary>
    public SBCustomCertStorage.TElCustomCertStorage ClientCertStorage {
      get {
        return GetClientCertStorage();
      }
      set {
        SetClientCertStorage(value);
      }
    }
    
    /// <summary>
    /// <para>Technical property for internal use.</para>
    /// </summary>
    public SBSSLCommon.TSBSSLMode SSLMode {
      get {
        return FSSLMode;
      }
      set {
        FSSLMode = value;
      }
    }
    
    /// <summary>
    /// <para>Use this property to control whether the data channel should be encrypted and authenticate as the control channel.</para>
    /// </summary>
    public bool EncryptDataChannel {
      get {
        return FEncryptDataChannel;
      }
      set {
        FEncryptDataChannel = value;
      }
    }
    
    /// <summary>
    /// <para>This property value determines the size used for allocating data buffers.</para>
    /// </summary>
    public int FTPBufferSize {
      get {
        return FFTPBufferSize;
      }
      set {
        SetFTPBufferSize(value);
      }
    }
    
    /// <summary>
    /// <para>This property value determines the size used for allocating the buffer for reading data from the text files.</para>
    /// </summary>
    public int FTPTextBufferSize {
      get {
        return FFTPTextBufferSize;
      }
      set {
        SetFTPTextBufferSize(value);
      }
    }
    
    /// <summary>
    /// <para>This property determines the size of the write buffer.</para>
    /// </summary>
    public int FTPWriteBufferSize {
      get {
        return FFTPWriteBufferSize;
      }
      set {
        SetFTPWriteBufferSize(value);
      }
    }
    
    /// <summary>
    /// <para>Set this property to connect to a FTP server through a proxy.</para>
    /// </summary>
    public TElFTPProxySettings ProxySettings {
      get {
        return FProxySettings;
      }
      set {
        SetProxySettings(value);
      }
    }
    
    /// <summary>
    /// <para>Sets or retrieves the amount of time (in milliseconds) to wait during the data transfers before aborting the transfer.</para>
    /// </summary>
    public int TransferTimeout {
      get {
        return FTransferTimeout;
      }
      set {
        FTransferTimeout = value;
      }
    }
    
    /// <summary>
    /// <para>Sets or retrieves the amount of time (in milliseconds) to wait before polling a control channel for new events during the data transfers.</para>
    /// </summary>
    public int CtlPollInterval {
      get {
        return FCtlPollInterval;
      }
      set {
        FCtlPollInterval = value;
      }
    }
    
    /// <summary>
    /// <para>Holds the list of TLS extensions to be sent to the server.</para>
    /// </summary>
    public SBSSLCommon.TElClientSSLExtensions Extensions {
      get {
        return GetExtensions();
      }
    }
    
    /// <summary>
    /// <para>Exposes TLS extensions that have come from the server.</para>
    /// </summary>
    public SBSSLCommon.TElCustomSSLExtensions PeerExtensions {
      get {
        return GetPeerExtensions();
      }
    }
    
    /// <summary>
    /// <para>Use this property to select the local network bind parameters for the control connection.</para>
    /// </summary>
    public SBSocket.TElClientSocketBinding CommandSocketBinding {
      get {
        return GetSocketBinding();
      }
      set {
        SetSocketBinding(value);
      }
    }
    
    /// <summary>
    /// <para>Use this property to select the local network bind parameters for the data connection.</para>
    /// </summary>
    public SBSocket.TElClientSocketBinding DataSocketBinding {
      get {
        return FDataSocketBinding;
      }
      set {
        SetDataSocketBinding(value);
      }
    }
    
    /// <summary>
    /// <para>Specifies the adapter to perform filesystem operations over.</para>
    /// </summary>
    public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter {
      get {
        return FFileSystemAdapter;
      }
      set {
        SetFileSystemAdapter(value);
      }
    }
    
    /// <summary>
    /// <para>Specifies the interval (in seconds) in which the control connection keeps alive during executing long FTP operations.</para>
    /// </summary>
    public int TransferKeepAliveInterval {
      get {
        return FTransferKeepAliveInterval;
      }
      set {
        FTransferKeepAliveInterval = value;
      }
    }
    
    /// <summary>
    /// <para>Specifies the timeout for the data connection </para>
    /// </summary>
    public int ListenTimeout {
      get {
        return FListenTimeout;
      }
      set {
        FListenTimeout = value;
      }
    }
    
    /// <summary>
    /// <para>Enables or disables the capability of SIZE command.</para>
    /// </summary>
    public bool UseSIZECmd {
      get {
        return FUseSIZECmd;
      }
      set {
        FUseSIZECmd = value;
      }
    }
    
    /// <summary>
    /// <para>Enables or disables the capability of FEAT command.</para>
    /// </summary>
    public bool UseFEATCmd {
      get {
        return FUseFEATCmd;
      }
      set {
        FUseFEATCmd = value;
      }
    }
    
    /// <summary>
    /// <para>This property value determines the component's behavior when PASV response is received from the server</para>
    /// </summary>
    public bool AdjustPasvAddress {
      get {
        return FAdjustPasvAddress;
      }
      set {
        FAdjustPasvAddress = value;
      }
    }
    
    /// <summary>
    /// <para>Use this property to enable or disable the use of SSL/TLS session resumption.</para>
    /// </summary>
    public bool UseSSLSessionResumption {
      get {
        return FUseSSLSessionResumption;
      }
      set {
        FUseSSLSessionResumption = value;
      }
    }
    
    /// <summary>
    /// <para>Use this property to select how the component deals with detected unsecure renegotiation attempts.</para>
    /// </summary>
    public SBSSLCommon.TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode {
      get {
        return GetRenegotiationAttackPreventionMode();
      }
      set {
        SetRenegotiationAttackPreventionMode(value);
      }
    }
    
    /// <summary>
    /// <para>Use this property to specify what number of data connections must be used in the concurrent transfers.</para>
    /// </summary>
    public int ConcurrentConnections {
      get {
        return FConcurrentConnections;
      }
      set {
        FConcurrentConnections = value;
      }
    }
    
    /// <summary>
    /// <para>Use this property to set the file size threshold for concurrent downloads.</para>
    /// </summary>
    public long MinSizeForConcurrentDownload {
      get {
        return FMinSizeForConcurrentDownload;
      }
      set {
        FMinSizeForConcurrentDownload = value;
      }
    }
  }
}
