// Written from its callers (Core.SftpComponent creates and drives it; absent from every file): TElSimpleSFTPClient,
// the SFTP client over one SSH session. It derives from TElSSHBaseClient (socket, TElSSHClient, message loop), opens a
// "sftp" subsystem channel and runs the first-commit TElSftpClient over it, whose synchronous calls wait through this
// client's message loop. Operations: directory listing (with mask and file/directory filter), upload/download of files and
// streams (all transfer modes against an existing target), absolute path, attributes, mkdir/rmdir/remove/rename, existence and size, and
// the multi-file upload/download/removal by mask (recursive, copy modes, case conversion, OperationErrorHandling).
// The connection settings, user-auth settings, negotiated algorithms and session events are the base client's. The SFTP
// settings the engine only passes on (versions, block sizes, text mode, charsets, file times, keep-alive, server executable
// locations, ...) are held. Symbolic links (SSH_FXP_SYMLINK), extension commands (SSH_FXP_EXTENDED), hard links and statvfs
// over OpenSSH's hardlink@openssh.com and statvfs@openssh.com, the home directory over its "home-directory", and SSH commands
// on an "exec" channel beside the SFTP one; the other extended queries (hash, space, temp folder), which OpenSSH's server
// does not offer, raise "unsupported".
using System;
using System.IO;
using SBSftpCommon;
using SBSSHCommon;
using SBTypes;

namespace SBSimpleSftp
{
	public class TElSimpleSFTPClient : SBSSHBaseClient.TElSSHBaseClient
	{
		const int SFTP_ERROR_UNSUPPORTED = 1048577;
		// SFTP v3 open flags (pflags).
		const int FXF_READ = 1, FXF_WRITE = 2, FXF_CREAT = 8, FXF_TRUNC = 16;

		protected internal SBSftp.TElSftpClient FSftpClient;
		protected internal TElSSHTunnelConnection FConnection;
		protected internal int FTunnelErrorCode;
		protected internal SBUtils.TSBErrorEvent FOnSftpError;
		protected internal TSBProgressEvent FOnProgress;
		protected internal TSBSftpFileOperationEvent FOnFileOperation;
		protected internal TSBSftpFileOperationResultEvent FOnFileOperationResult;

		public TElSimpleSFTPClient() : base()
		{
			FOnError = (Sender, ErrorCode) =>
			{
				if (FOnSftpError != null)
					FOnSftpError(this, ErrorCode, true, false);
			};
			SFTPServerExecutableLocations = new SBStringList.TElStringList();
			PipelineLength = 32;
			UploadBlockSize = 32256;
			DownloadBlockSize = 65536;
		}

		#region events

		public new event SBUtils.TSBErrorEvent OnError { add { FOnSftpError += value; } remove { FOnSftpError -= value; } }
		public event TSBProgressEvent OnProgress { add { FOnProgress += value; } remove { FOnProgress -= value; } }
		public event TSBSftpFileOperationEvent OnFileOperation { add { FOnFileOperation += value; } remove { FOnFileOperation -= value; } }
		public event TSBSftpFileOperationResultEvent OnFileOperationResult { add { FOnFileOperationResult += value; } remove { FOnFileOperationResult -= value; } }
		/// <summary>Asked for a new target name (ftmSaveWithNewName, ftmRenameExistingTarget).</summary>
		public event TSBSftpFileNameChangeNeededEvent OnFileNameChangeNeeded;
		// Held: the socket reports no status.
		public event SBSocket.TSBSocketStatusEvent OnSocketStatus;

		#endregion

		#region settings

		public bool EarlyIdString { get { return FClient.EarlyIdString; } set { FClient.EarlyIdString = value; } }
		public bool UseUTF8 { get { return FClient.UseUTF8; } set { FClient.UseUTF8 = value; } }
		public long TotalBytesSent { get { return FClient.TotalBytesSent; } }
		public long TotalBytesReceived { get { return FClient.TotalBytesReceived; } }
		/// <summary>The negotiated SFTP version (0 before the session).</summary>
		public short Version { get { return FSftpClient != null ? FSftpClient.Version : (short)0; } }
		public short Versions { get; set; }
		public int PipelineLength { get; set; }
		public int UploadBlockSize { get; set; }
		public int DownloadBlockSize { get; set; }
		public bool AutoAdjustTransferBlock { get; set; }
		public int DefaultTransferBlock { get; set; }
		public TSBOperationErrorHandling OperationErrorHandling { get; set; }
		public int KeepAlivePeriod { get; set; }
		public bool ASCIIMode { get; set; }
		public byte[] NewLineConvention { get; set; }
		public byte[] LocalNewLineConvention { get; set; }
		public int SftpBufferSize { get; set; }
		public bool UseUTF8OnV3 { get; set; }
		public string RemoteCharset { get; set; }
		public bool AdjustFileTimes { get; set; }
		public bool PreserveExistingFileTimes { get; set; }
		public bool UseTruncateFlagOnUpload { get; set; }
		public bool TreatZeroSizeAsUndefined { get; set; }
		public SBStringList.TElStringList SFTPServerExecutableLocations { get; private set; }
		/// <summary>Held: the base client uses the web tunnel when its address is set.</summary>
		public bool UseWebTunneling { get; set; }

		#endregion

		#region session

		protected internal override bool GetActive()
		{
			return FClient.Active && FSftpClient != null && FSftpClient.Active;
		}

		/// <summary>
		/// Connects the socket, prepares the "sftp" subsystem channel and starts the SSH session (TElSSHClient.Open, which
		/// begins with the licence check); OpenSession then waits for the session, the channel and the SFTP handshake.
		/// </summary>
		public override void Open()
		{
			FTunnelErrorCode = 0;
			FConnection = null;
			FSftpClient = null;
			base.Open();
			TElSubsystemSSHTunnel Tunnel = new TElSubsystemSSHTunnel(null);
			Tunnel.Subsystem = "sftp";
			Tunnel.TunnelList = FTunnelList;
			Tunnel.OnOpen += (Sender, Conn) => FConnection = Conn;
			Tunnel.OnError += (Sender, Error, Data) => FTunnelErrorCode = Error;
			FTunnel = Tunnel;
			FSftpClient = new SBSftp.TElSftpClient();
			FSftpClient.Tunnel = Tunnel;
			FSftpClient.MessageLoop = () => DoMessageLoop(false);
			FClient.Open();
			OpenSession();
		}

		/// <summary>Open's steps after TElSSHClient.Open: the SSH session, the subsystem channel, then SFTP INIT/VERSION.</summary>
		protected internal void OpenSession()
		{
			while (!FSftpClient.Active && FErrorCode == 0 && FTunnelErrorCode == 0)
				if (!DoMessageLoop(false))
					break;
			if (FErrorCode == 0 && FTunnelErrorCode != 0)
				FErrorCode = FTunnelErrorCode;
			if (!FSftpClient.Active)
			{
				int Code = FErrorCode != 0 ? FErrorCode : 501;
				throw new EElSimpleSFTPClientError(Code, "Connection failed due to error %d", Code);
			}
			FSftpClient.SynchronousMode = true;
		}

		public void Close(bool Silent)
		{
			FSocketSilentClose = Silent;
			try
			{
				FClient.Close(Silent);
			}
			finally
			{
				FSocketSilentClose = false;
			}
			if (FSocket != null)
				FSocket.Close(true);
			FSocket = null;
			FConnection = null;
		}

		void CheckActive()
		{
			if (!Active)
				throw new EElSimpleSFTPClientError(120844, "The SFTP session is not open");
		}

		#endregion

		#region operations

		public string RequestAbsolutePath(string Path)
		{
			CheckActive();
			return FSftpClient.RequestAbsolutePathSync(Path);
		}

		public void RequestAttributes(string Path, bool FollowSymLinks, TElSftpFileAttributes Attributes)
		{
			CheckActive();
			FSftpClient.RequestAttributesSync(Path, FollowSymLinks).CopyTo(Attributes);
		}

		public void SetAttributes(string Path, TElSftpFileAttributes Attributes)
		{
			CheckActive();
			FSftpClient.SetAttributesSync(Path, Attributes);
		}

		public byte[] OpenDirectory(string Path)
		{
			CheckActive();
			return FSftpClient.OpenDirectorySync(Path);
		}

		public void CloseHandle(byte[] Handle)
		{
			CheckActive();
			FSftpClient.CloseHandleSync(Handle);
		}

		/// <summary>Adds the entries of Path matching Mask (TElSftpFileInfo, with Path set) to List.</summary>
		public void ListDirectory(string Path, SBLists.ArrayList List, string Mask, bool CaseSensitive, bool IncludeFiles, bool IncludeDirectories)
		{
			byte[] Handle = OpenDirectory(Path);
			try
			{
				TElSftpFileInfo[] Entries;
				while ((Entries = FSftpClient.ReadDirectorySync(Handle)) != null)
					foreach (TElSftpFileInfo Entry in Entries)
					{
						bool IsDir = Entry.Attributes.Directory;
						if ((IsDir ? IncludeDirectories : IncludeFiles) && SBStrUtils.__Global.FilenameMatchesMask(Entry.Name, Mask, CaseSensitive))
						{
							Entry.Path = Path.EndsWith("/") ? Path + Entry.Name : Path + "/" + Entry.Name;
							List.Add(Entry);
						}
					}
			}
			finally
			{
				FSftpClient.CloseHandleSync(Handle);
			}
		}

		public void MakeDirectory(string Path, TElSftpFileAttributes Attributes)
		{
			CheckActive();
			FSftpClient.MakeDirectorySync(Path, Attributes);
		}

		public void RemoveDirectory(string Path)
		{
			CheckActive();
			FSftpClient.RemoveDirectorySync(Path);
		}

		public void RemoveFile(string Path)
		{
			CheckActive();
			FSftpClient.RemoveFileSync(Path);
		}

		public void RenameFile(string OldPath, string NewPath)
		{
			CheckActive();
			FSftpClient.RenameFileSync(OldPath, NewPath);
		}

		/// <summary>The remote entry's attributes, or null when it does not exist.</summary>
		TElSftpFileAttributes StatOrNull(string Path)
		{
			CheckActive();
			try
			{
				return FSftpClient.RequestAttributesSync(Path, true);
			}
			catch (EElSFTPError E)
			{
				// SSH_FX_NO_SUCH_FILE.
				if (E.ErrorCode == 119808 + 2)
					return null;
				throw;
			}
		}

		public bool FileExists(string Path)
		{
			TElSftpFileAttributes A = StatOrNull(Path);
			return A != null && !A.Directory;
		}

		public bool DirExists(string Path)
		{
			TElSftpFileAttributes A = StatOrNull(Path);
			return A != null && A.Directory;
		}

		public long GetFileSize(string Path)
		{
			CheckActive();
			return FSftpClient.RequestAttributesSync(Path, true).Size;
		}

		#endregion

		#region transfers

		public void UploadFile(string LocalFile, string RemoteFile, bool Overwrite)
		{
			UploadFile(LocalFile, RemoteFile, Overwrite ? TSBFileTransferMode.ftmOverwrite : TSBFileTransferMode.ftmSkip, -1L);
		}

		public void UploadFile(string LocalFile, string RemoteFile, TSBFileTransferMode Mode, long RestartFrom)
		{
			using (FileStream Source = new FileStream(LocalFile, FileMode.Open, FileAccess.Read))
				Transfer(TSBSftpFileOperation.sfoUploadFile, Source, RemoteFile, LocalFile, Mode);
		}

		public void UploadStream(Stream Source, string RemoteFile, bool Overwrite)
		{
			UploadStream(Source, RemoteFile, Overwrite ? TSBFileTransferMode.ftmOverwrite : TSBFileTransferMode.ftmSkip, -1L);
		}

		public void UploadStream(Stream Source, string RemoteFile, TSBFileTransferMode Mode, long RestartFrom)
		{
			Transfer(TSBSftpFileOperation.sfoUploadFile, Source, RemoteFile, "", Mode);
		}

		public void DownloadFile(string RemoteFile, string LocalFile, bool Overwrite)
		{
			DownloadFile(RemoteFile, LocalFile, Overwrite ? TSBFileTransferMode.ftmOverwrite : TSBFileTransferMode.ftmSkip, -1L);
		}

		public void DownloadFile(string RemoteFile, string LocalFile, TSBFileTransferMode Mode, long RestartFrom)
		{
			// The local file is made only once the remote one opened, so a failed download leaves no empty file.
			Transfer(TSBSftpFileOperation.sfoDownloadFile, null, RemoteFile, LocalFile, Mode);
		}

		public void DownloadStream(string RemoteFile, Stream Target, bool Overwrite)
		{
			DownloadStream(RemoteFile, Target, Overwrite ? TSBFileTransferMode.ftmOverwrite : TSBFileTransferMode.ftmSkip, -1L);
		}

		public void DownloadStream(string RemoteFile, Stream Target, TSBFileTransferMode Mode, long RestartFrom)
		{
			Transfer(TSBSftpFileOperation.sfoDownloadFile, Target, RemoteFile, "", Mode);
		}

		/// <summary>
		/// One file: OnFileOperation (skip/cancel), the transfer mode against an existing target (ftmSkip: left alone;
		/// ftmOverwriteIfDiffSize: left alone when the sizes agree; ftmAppendToEnd: the source goes after the target's end;
		/// ftmResume: the source goes on from the target's size; ftmSaveWithNewName / ftmRenameExistingTarget: OnFileNameChangeNeeded
		/// names the new target / the name the existing one is renamed to, the file is skipped when it gives none), the
		/// transfer in blocks with OnProgress, then OnFileOperationResult with the error code (0 on success); errors raise
		/// after it. For a download with no Local stream, LocalFile is created.
		/// </summary>
		void Transfer(TSBSftpFileOperation Operation, Stream Local, string RemoteFile, string LocalFile, TSBFileTransferMode Mode)
		{
			CheckActive();
			bool Upload = Operation == TSBSftpFileOperation.sfoUploadFile;
			bool Skip = false, Cancel = false;
			if (FOnFileOperation != null)
				FOnFileOperation(this, Operation, RemoteFile, LocalFile, ref Skip, ref Cancel);
			if (Skip || Cancel)
				return;
			long TargetSize = -1;
			if (Upload)
			{
				TElSftpFileAttributes A = StatOrNull(RemoteFile);
				TargetSize = A == null ? -1 : A.Size;
			}
			else if (Local != null)
				TargetSize = Local.CanSeek && Local.Length > 0 ? Local.Length : -1;
			else if (File.Exists(LocalFile))
				TargetSize = new FileInfo(LocalFile).Length;
			long SourceOffset = 0;
			bool Append = false;
			if (TargetSize >= 0)
				switch (Mode)
				{
					case TSBFileTransferMode.ftmSkip:
						return;
					case TSBFileTransferMode.ftmOverwriteIfDiffSize:
						long SourceSize = Upload ? (Local.CanSeek ? Local.Length - Local.Position : -1) : FSftpClient.RequestAttributesSync(RemoteFile, true).Size;
						if (SourceSize == TargetSize)
							return;
						break;
					case TSBFileTransferMode.ftmAppendToEnd:
						Append = true;
						break;
					case TSBFileTransferMode.ftmResume:
						Append = true;
						SourceOffset = TargetSize;
						break;
					case TSBFileTransferMode.ftmSaveWithNewName:
					case TSBFileTransferMode.ftmRenameExistingTarget:
						string Target = Upload ? RemoteFile : LocalFile;
						string NewName = Target;
						bool Force = false;
						if (OnFileNameChangeNeeded != null)
							OnFileNameChangeNeeded(this, ref NewName, ref Force);
						if (string.IsNullOrEmpty(NewName) || (NewName == Target && !Force))
							return;
						if (Mode == TSBFileTransferMode.ftmRenameExistingTarget)
						{
							if (Upload)
								RenameFile(RemoteFile, NewName);
							else
								File.Move(LocalFile, NewName);
						}
						else if (Upload)
							RemoteFile = NewName;
						else
							LocalFile = NewName;
						break;
				}
			int ErrorCode = 0;
			string Comment = "";
			try
			{
				byte[] Handle = FSftpClient.OpenFileSync(RemoteFile, Upload ? FXF_WRITE | FXF_CREAT | (Append ? 0 : FXF_TRUNC) : FXF_READ, null);
				bool OwnLocal = Local == null;
				try
				{
					long Total, ReadOffset = SourceOffset, WriteOffset = Append ? TargetSize : 0;
					if (Upload)
					{
						if (SourceOffset > 0)
							Local.Seek(SourceOffset, SeekOrigin.Current);
						Total = Local.CanSeek ? Local.Length - Local.Position : -1;
					}
					else
					{
						FSftpClient.RequestAttributesSync(Handle);
						Total = FSftpClient.FLastSyncAttributes.Size - SourceOffset;
						if (OwnLocal)
							Local = new FileStream(LocalFile, Append ? FileMode.Append : FileMode.Create, FileAccess.Write);
						else if (Append)
							Local.Seek(0, SeekOrigin.End);
					}
					int BlockSize = Math.Max(1, Upload ? UploadBlockSize : DownloadBlockSize) * Math.Max(1, PipelineLength);
					byte[] Buffer = new byte[BlockSize];
					long Done = 0;
					while (!Cancel)
					{
						int Count;
						if (Upload)
						{
							Count = Local.Read(Buffer, 0, BlockSize);
							if (Count <= 0)
								break;
							FSftpClient.WriteSync(Handle, WriteOffset + Done, Buffer, 0, Count);
						}
						else
						{
							Count = FSftpClient.ReadSync(Handle, ReadOffset + Done, Buffer, 0, BlockSize);
							if (Count <= 0)
								break;
							Local.Write(Buffer, 0, Count);
						}
						Done += Count;
						if (FOnProgress != null)
							FOnProgress(this, Total, Done, ref Cancel);
					}
				}
				finally
				{
					if (OwnLocal && Local != null)
						Local.Dispose();
					FSftpClient.CloseHandleSync(Handle);
				}
			}
			catch (SBBaseClasses.ESecureBlackboxError E)
			{
				ErrorCode = E.ErrorCode;
				Comment = E.Message;
				throw;
			}
			finally
			{
				bool CancelAll = false;
				if (FOnFileOperationResult != null)
					FOnFileOperationResult(this, Operation, RemoteFile, LocalFile, ErrorCode, Comment, ref CancelAll);
			}
		}

		#endregion

		#region multi-file operations

		static string JoinRemote(string Dir, string Name)
		{
			return Dir.Length == 0 || Dir.EndsWith("/") ? Dir + Name : Dir + "/" + Name;
		}

		static string ConvertCase(string Name, TSBCaseConversion CaseConversion)
		{
			return CaseConversion == TSBCaseConversion.sccLower ? Name.ToLowerInvariant() : CaseConversion == TSBCaseConversion.sccUpper ? Name.ToUpperInvariant() : Name;
		}

		/// <summary>
		/// Runs one item of a multi-file operation under OperationErrorHandling: oehStopOnFailure raises the item's error,
		/// oehTryAllItems keeps the first one (raised when all items are done), oehIgnoreErrors drops it.
		/// </summary>
		void RunItem(Action Item, ref Exception FirstError)
		{
			try
			{
				Item();
			}
			catch (SBBaseClasses.ESecureBlackboxError E)
			{
				if (OperationErrorHandling == TSBOperationErrorHandling.oehStopOnFailure)
					throw;
				if (OperationErrorHandling == TSBOperationErrorHandling.oehTryAllItems && FirstError == null)
					FirstError = E;
			}
		}

		/// <summary>The entries of a remote directory without "." and "..".</summary>
		System.Collections.Generic.List<TElSftpFileInfo> ListEntries(string Path)
		{
			SBLists.ArrayList List = new SBLists.ArrayList();
			ListDirectory(Path, List, "*", true, true, true);
			System.Collections.Generic.List<TElSftpFileInfo> Result = new System.Collections.Generic.List<TElSftpFileInfo>();
			for (int i = 0; i < List.Count; i++)
			{
				TElSftpFileInfo Info = (TElSftpFileInfo)List[i];
				if (Info.Name != "." && Info.Name != "..")
					Result.Add(Info);
			}
			return Result;
		}

		/// <summary>Uploads the local files of LocalPath matching Mask to RemotePath (subdirectories too when Recursive).</summary>
		public void UploadFiles(string LocalPath, string Mask, string RemotePath, TSBFileTransferMode Mode, TSBFileCopyMode CopyMode, bool CaseSensitive, TSBCaseConversion CaseConversion, bool Recursive)
		{
			CheckActive();
			Exception FirstError = null;
			System.Collections.Generic.List<string> Done = new System.Collections.Generic.List<string>();
			UploadDir(LocalPath.Length == 0 ? "." : LocalPath, Mask, RemotePath, Mode, CopyMode, CaseSensitive, CaseConversion, Recursive, Done, ref FirstError);
			if (CopyMode == TSBFileCopyMode.fcmCopyAndDeleteOnCompletion)
				foreach (string F in Done)
					File.Delete(F);
			if (FirstError != null)
				throw FirstError;
		}

		void UploadDir(string LocalDir, string Mask, string RemoteDir, TSBFileTransferMode Mode, TSBFileCopyMode CopyMode, bool CaseSensitive, TSBCaseConversion CaseConversion, bool Recursive, System.Collections.Generic.List<string> Done, ref Exception FirstError)
		{
			foreach (string F in Directory.GetFiles(LocalDir))
			{
				string Name = System.IO.Path.GetFileName(F);
				if (!SBStrUtils.__Global.FilenameMatchesMask(Name, Mask, CaseSensitive))
					continue;
				RunItem(() =>
				{
					UploadFile(F, JoinRemote(RemoteDir, ConvertCase(Name, CaseConversion)), Mode, -1L);
					if (CopyMode == TSBFileCopyMode.fcmCopyAndDeleteImmediate)
						File.Delete(F);
					else
						Done.Add(F);
				}, ref FirstError);
			}
			if (!Recursive)
				return;
			foreach (string D in Directory.GetDirectories(LocalDir))
			{
				string Target = JoinRemote(RemoteDir, ConvertCase(System.IO.Path.GetFileName(D), CaseConversion));
				Exception Error = null;
				RunItem(() => { if (!DirExists(Target)) MakeDirectory(Target, null); }, ref Error);
				if (Error == null)
					UploadDir(D, Mask, Target, Mode, CopyMode, CaseSensitive, CaseConversion, Recursive, Done, ref FirstError);
				else if (FirstError == null)
					FirstError = Error;
			}
		}

		/// <summary>Downloads the remote files of RemotePath matching Mask to LocalPath (subdirectories too when Recursive).</summary>
		public void DownloadFiles(string RemotePath, string Mask, string LocalPath, TSBFileTransferMode Mode, TSBFileCopyMode CopyMode, bool CaseSensitive, TSBCaseConversion CaseConversion, bool Recursive)
		{
			CheckActive();
			Exception FirstError = null;
			System.Collections.Generic.List<string> Done = new System.Collections.Generic.List<string>();
			DownloadDir(RemotePath.Length == 0 ? "." : RemotePath, Mask, LocalPath, Mode, CopyMode, CaseSensitive, CaseConversion, Recursive, Done, ref FirstError);
			if (CopyMode == TSBFileCopyMode.fcmCopyAndDeleteOnCompletion)
				foreach (string F in Done)
					RunItem(() => RemoveFile(F), ref FirstError);
			if (FirstError != null)
				throw FirstError;
		}

		void DownloadDir(string RemoteDir, string Mask, string LocalDir, TSBFileTransferMode Mode, TSBFileCopyMode CopyMode, bool CaseSensitive, TSBCaseConversion CaseConversion, bool Recursive, System.Collections.Generic.List<string> Done, ref Exception FirstError)
		{
			Directory.CreateDirectory(LocalDir);
			foreach (TElSftpFileInfo Entry in ListEntries(RemoteDir))
			{
				string Source = JoinRemote(RemoteDir, Entry.Name);
				string Target = System.IO.Path.Combine(LocalDir, ConvertCase(Entry.Name, CaseConversion));
				if (Entry.Attributes.Directory)
				{
					if (Recursive)
						DownloadDir(Source, Mask, Target, Mode, CopyMode, CaseSensitive, CaseConversion, Recursive, Done, ref FirstError);
				}
				else if (SBStrUtils.__Global.FilenameMatchesMask(Entry.Name, Mask, CaseSensitive))
					RunItem(() =>
					{
						DownloadFile(Source, Target, Mode, -1L);
						if (CopyMode == TSBFileCopyMode.fcmCopyAndDeleteImmediate)
							RemoveFile(Source);
						else
							Done.Add(Source);
					}, ref FirstError);
			}
		}

		/// <summary>Removes the remote files of Path matching Mask (in subdirectories too when Recursive), with OnFileOperation/OnFileOperationResult per file.</summary>
		public void RemoveFiles(string Path, string Mask, bool CaseSensitive, bool Recursive)
		{
			CheckActive();
			Exception FirstError = null;
			RemoveDir(Path, Mask, CaseSensitive, Recursive, ref FirstError);
			if (FirstError != null)
				throw FirstError;
		}

		void RemoveDir(string Dir, string Mask, bool CaseSensitive, bool Recursive, ref Exception FirstError)
		{
			foreach (TElSftpFileInfo Entry in ListEntries(Dir))
			{
				string Target = JoinRemote(Dir, Entry.Name);
				if (Entry.Attributes.Directory)
				{
					if (Recursive)
						RemoveDir(Target, Mask, CaseSensitive, Recursive, ref FirstError);
					continue;
				}
				if (!SBStrUtils.__Global.FilenameMatchesMask(Entry.Name, Mask, CaseSensitive))
					continue;
				bool Skip = false, Cancel = false;
				if (FOnFileOperation != null)
					FOnFileOperation(this, TSBSftpFileOperation.sfoDeleteFile, Target, "", ref Skip, ref Cancel);
				if (Cancel)
					return;
				if (Skip)
					continue;
				RunItem(() =>
				{
					int ErrorCode = 0;
					string Comment = "";
					try
					{
						RemoveFile(Target);
					}
					catch (SBBaseClasses.ESecureBlackboxError E)
					{
						ErrorCode = E.ErrorCode;
						Comment = E.Message;
						throw;
					}
					finally
					{
						if (FOnFileOperationResult != null)
							FOnFileOperationResult(this, TSBSftpFileOperation.sfoDeleteFile, Target, "", ErrorCode, Comment, ref Cancel);
					}
				}, ref FirstError);
				if (Cancel)
					return;
			}
		}

		#endregion

		#region unsupported

		static Exception Unsupported(string Operation)
		{
			return new EElSimpleSFTPClientError(SFTP_ERROR_UNSUPPORTED, Operation + " is not supported");
		}

		public void RequestFileHash(string Path, int HashAlgorithm, TElSftpCheckFileReply Reply) { throw Unsupported("RequestFileHash"); }
		public void QueryAvailableSpace(string Path, TElSftpSpaceAvailableReply Reply) { throw Unsupported("QueryAvailableSpace"); }
		public void RequestTempFolder(TElSftpFileInfo Info) { throw Unsupported("RequestTempFolder"); }
		public void RenegotiateCiphers() { FClient.RenegotiateCiphers(); }

		#endregion

		#region links, extensions and commands

		byte[] Str(string S) { return SBSSHUtils.__Global.WriteString(FSftpClient.EncodeString(S), false); }

		public void CreateSymLink(string LinkPath, string TargetPath)
		{
			CheckActive();
			FSftpClient.CreateSymLinkSync(LinkPath, TargetPath);
		}

		public void CreateHardLink(string LinkPath, string TargetPath)
		{
			CheckActive();
			FSftpClient.ExtensionSync("hardlink@openssh.com", SBBufferUtils.__Global.SBConcatArrays(Str(TargetPath), Str(LinkPath)));
		}

		public void ExtensionCmd(string Extension, byte[] Data, Stream Reply)
		{
			CheckActive();
			byte[] Result = FSftpClient.ExtensionSync(Extension, Data);
			Reply.Write(Result, 0, Result.Length);
		}

		public void QueryStatVFS(string Path, TElSftpStatVFSReply Reply)
		{
			CheckActive();
			Reply.ReplyData = FSftpClient.ExtensionSync("statvfs@openssh.com", Str(Path));
			Reply.LoadFromBuffer();
		}

		/// <summary>OpenSSH's "home-directory" extension, answered by an SSH_FXP_NAME.</summary>
		public void QueryHomeDirectory(string User, TElSftpFileInfo Info)
		{
			CheckActive();
			FSftpClient.ExtensionSync("home-directory", Str(User));
			Info.Path = FSftpClient.FLastSyncNames[0].Name;
		}

		public byte[] ExecuteSSHCommand(string Command)
		{
			byte[] StdErrData = null;
			return ExecuteSSHCommand(Command, true, ref StdErrData);
		}

		public byte[] ExecuteSSHCommand(string Command, ref byte[] StdErrData)
		{
			return ExecuteSSHCommand(Command, false, ref StdErrData);
		}

		/// <summary>Runs Command on an "exec" channel of the session; its output (with stderr when Redirect) once the channel closes.</summary>
		byte[] ExecuteSSHCommand(string Command, bool Redirect, ref byte[] StdErrData)
		{
			CheckActive();
			MemoryStream Output = new MemoryStream(), Errors = Redirect ? Output : new MemoryStream();
			bool Closed = false;
			int Error = 0;
			TElCommandSSHTunnel Tunnel = new TElCommandSSHTunnel(null);
			Tunnel.Command = Command;
			Tunnel.AutoOpen = false;
			Tunnel.TunnelList = FTunnelList;
			Tunnel.OnOpen += (Sender, Conn) =>
			{
				Conn.OnData = (S, Data) => Output.Write(Data, 0, Data.Length);
				Conn.OnExtendedData = (S, Data) => Errors.Write(Data, 0, Data.Length);
				Conn.OnClose = (S, CloseType) => Closed = true;
			};
			Tunnel.OnError += (Sender, Code, Data) => Error = Code;
			try
			{
				Tunnel.Open(null);
				while (!Closed && Error == 0 && DoMessageLoop(false)) { }
			}
			finally
			{
				Tunnel.TunnelList = null;
			}
			int Code = Error != 0 ? Error : FErrorCode != 0 ? FErrorCode : 501;
			if (!Closed)
				throw new EElSimpleSFTPClientError(Code, "Failed to open SSH tunnel due to error %d", Code);
			StdErrData = Errors.ToArray();
			return Output.ToArray();
		}

		#endregion
	}
}
