// Written from its callers: the SFTP server protocol the "sftp" subsystem runs (absent from every file; the
// first-commit SBSimpleSFTPServer and SBSftpHandler units name TElSFTPServer). SFTP version 3 (draft-ietf-secsh-filexfer-02):
// INIT/VERSION, OPEN/READ/WRITE/CLOSE, OPENDIR/READDIR, STAT/LSTAT/FSTAT, SETSTAT/FSETSTAT (size and times), MKDIR/RMDIR,
// REMOVE, RENAME and REALPATH, over the local file system rooted at BaseDir. Each request is offered first to OnBefore
// (its Action: 1 the server does it, 2 the OnCustom handler does it, 3 refused), then done, then reported to OnAfter.
using System;
using System.Collections.Generic;
using System.IO;
using SBSSHCommon;
using SBSftpCommon;

namespace SBSftpServer
{
	/// <summary>One file-system request handed to the custom handler; Status takes the ost* result (1 OK).</summary>
	public class TElSFTPServerRequest
	{
		public int Operation;
		public string Path, NewPath, Handle;
		public int Modes, Access, Count;
		public long Offset;
		public byte[] Data;
		public int Status;
		public TElSftpFileInfo Entry;
	}

	public delegate void TSBSFTPBeforeEvent(object Sender, int Operation, string Path, string NewPath, ref int Action);
	public delegate void TSBSFTPCustomEvent(object Sender, TElSFTPServerRequest Request);
	public delegate void TSBSFTPAfterEvent(object Sender, int Operation, string Path, string NewPath, int Status);
	public delegate void TSBSFTPTranslatePathEvent(object Sender, string Path, ref string LocalPath);

	public class TElSFTPServer
	{
		// Request types (the SSH_FXP_* numbers) and status codes (SSH_FX_*).
		public const int SSH_FXP_INIT = 1, SSH_FXP_OPEN = 3, SSH_FXP_CLOSE = 4, SSH_FXP_READ = 5, SSH_FXP_WRITE = 6, SSH_FXP_LSTAT = 7,
			SSH_FXP_FSTAT = 8, SSH_FXP_SETSTAT = 9, SSH_FXP_FSETSTAT = 10, SSH_FXP_OPENDIR = 11, SSH_FXP_READDIR = 12, SSH_FXP_REMOVE = 13,
			SSH_FXP_MKDIR = 14, SSH_FXP_RMDIR = 15, SSH_FXP_REALPATH = 16, SSH_FXP_STAT = 17, SSH_FXP_RENAME = 18;
		const int FX_OK = 0, FX_EOF = 1, FX_NO_SUCH_FILE = 2, FX_PERMISSION_DENIED = 3, FX_FAILURE = 4, FX_OP_UNSUPPORTED = 8;
		// Actions and statuses as the component's constants (fra*, ost*).
		// Custom operations with no request type of their own: the next entry of a listing and the listing's end.
		public const int OpFindNext = 112, OpFindClose = 111;
		public const int ActionAuto = 1, ActionCustom = 2, ActionAbort = 3;
		public const int ostOk = 1, ostNoSuchFile = 2, ostAccessDenied = 3, ostWriteProtect = 4, ostUnsupported = 5, ostInvalidParameter = 6, ostEOF = 7;

		class THandle
		{
			public string Path, LocalPath, CustomHandle;
			public bool Custom, Directory;
			public FileStream Stream;
			public Queue<TElSftpFileInfo> Entries;
			public bool Upload;
		}

		readonly TElSSHTunnelConnection FChannel;
		readonly Dictionary<string, THandle> FHandles = new Dictionary<string, THandle>();
		byte[] FBuffer = new byte[0];
		int FNextHandle;

		public string BaseDir = "";
		public bool ReadOnly;
		public int MinVersion, MaxVersion = 6, Version;
		public TSBSFTPBeforeEvent OnBefore;
		public TSBSFTPCustomEvent OnCustom;
		public TSBSFTPAfterEvent OnAfter;
		public TSBSFTPTranslatePathEvent OnTranslatePath;

		public TElSFTPServer(TElSSHTunnelConnection Channel)
		{
			FChannel = Channel;
		}

		/// <summary>Channel data: complete packets (uint32 length, type, body) are answered in order.</summary>
		public void DataReceived(byte[] Data)
		{
			FBuffer = SBBufferUtils.__Global.SBConcatArrays(FBuffer, Data);
			while (FBuffer.Length >= 4)
			{
				int Len = (int)SBSSHUtils.__Global.ReadLength(FBuffer, 0, FBuffer.Length);
				if (FBuffer.Length < 4 + Len)
					break;
				byte[] Packet = SBBufferUtils.__Global.CloneArray(FBuffer, 4, Len);
				FBuffer = SBBufferUtils.__Global.CloneArray(FBuffer, 4 + Len, FBuffer.Length - 4 - Len);
				HandlePacket(Packet);
			}
		}

		/// <summary>Closes what the client left open (the channel or connection ended).</summary>
		public void CloseAll()
		{
			foreach (string H in new List<string>(FHandles.Keys))
				CloseHandle(H);
		}

		static byte[] U32(long V) { return SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)V); }
		static byte[] Str(string S) { return SBSSHUtils.__Global.WriteString(SBStrUtils.__Global.StrToUTF8(S), false); }
		static byte[] Bin(byte[] B) { return SBSSHUtils.__Global.WriteString(B, false); }

		void Send(int Type, uint Id, params byte[][] Parts)
		{
			var L = new List<byte[]>();
			L.Add(new byte[] { (byte)Type });
			if (Type != 2)
				L.Add(U32(Id));
			L.AddRange(Parts);
			byte[] Body = SBBufferUtils.__Global.SBConcatMultipleArrays(L.ToArray());
			FChannel.SendData(SBBufferUtils.__Global.SBConcatArrays(U32(Body.Length), Body));
		}

		void SendStatus(uint Id, int Code, string Message)
		{
			Send(101, Id, U32(Code), Str(Message), Str(""));
		}

		static int ToStatus(int Ost)
		{
			switch (Ost)
			{
				case ostOk: return FX_OK;
				case ostEOF: return FX_EOF;
				case ostNoSuchFile: return FX_NO_SUCH_FILE;
				case ostAccessDenied: case ostWriteProtect: return FX_PERMISSION_DENIED;
				case ostUnsupported: return FX_OP_UNSUPPORTED;
				default: return FX_FAILURE;
			}
		}

		static int ToOst(Exception E)
		{
			if (E is FileNotFoundException || E is DirectoryNotFoundException)
				return ostNoSuchFile;
			if (E is UnauthorizedAccessException)
				return ostAccessDenied;
			return ostInvalidParameter;
		}

		static readonly string[] Messages = { "", "OK", "No such file", "Permission denied", "Write protected", "Operation unsupported", "Failure", "End of file" };

		void SendOst(uint Id, int Ost)
		{
			SendStatus(Id, ToStatus(Ost), Ost >= 1 && Ost <= 7 ? Messages[Ost] : "Failure");
		}

		/// <summary>The virtual path (absolute, or relative to "/") normalised; ".." stops at the root.</summary>
		public static string Normalize(string P)
		{
			var Parts = new List<string>();
			foreach (string S in (P ?? "").Replace('\\', '/').Split('/'))
			{
				if (S.Length == 0 || S == ".") continue;
				if (S == "..") { if (Parts.Count > 0) Parts.RemoveAt(Parts.Count - 1); continue; }
				Parts.Add(S);
			}
			return "/" + string.Join("/", Parts.ToArray());
		}

		string Local(string VirtualPath)
		{
			string Result = Path.Combine(BaseDir, VirtualPath.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
			if (OnTranslatePath != null)
				OnTranslatePath(this, VirtualPath, ref Result);
			return Result;
		}

		int Before(int Op, string P, string NewPath)
		{
			int Action = ActionAuto;
			if (OnBefore != null)
				OnBefore(this, Op, P, NewPath, ref Action);
			return Action;
		}

		void After(int Op, string P, string NewPath, int Ost)
		{
			if (OnAfter != null)
				OnAfter(this, Op, P, NewPath, Ost);
		}

		TElSFTPServerRequest Custom(int Op, string P, string NewPath, string Handle)
		{
			return Custom(new TElSFTPServerRequest { Operation = Op, Path = P, NewPath = NewPath, Handle = Handle });
		}

		TElSFTPServerRequest Custom(TElSFTPServerRequest R)
		{
			R.Status = ostUnsupported;
			if (OnCustom != null)
				OnCustom(this, R);
			return R;
		}

		static TElSftpFileInfo Info(string Name, FileSystemInfo F)
		{
			var I = new TElSftpFileInfo();
			I.Name = Name;
			Attributes(F).CopyTo(I.Attributes);
			bool Dir = F is DirectoryInfo;
			long Size = Dir ? 0 : ((FileInfo)F).Length;
			I.LongName = (Dir ? "drwxr-xr-x" : "-rw-r--r--") + " 1 owner group " + Size.ToString().PadLeft(10) + " " +
				F.LastWriteTimeUtc.ToString("MMM dd HH:mm", System.Globalization.CultureInfo.InvariantCulture) + " " + Name;
			return I;
		}

		static TElSftpFileAttributes Attributes(FileSystemInfo F)
		{
			var A = new TElSftpFileAttributes();
			bool Dir = F is DirectoryInfo;
			A.Size = Dir ? 0 : ((FileInfo)F).Length;
			A.ATime = F.LastAccessTimeUtc;
			A.MTime = F.LastWriteTimeUtc;
			A.Permissions = Dir ? 0x41EDu : 0x81A4u; // S_IFDIR 0755, S_IFREG 0644
			A.IncludedAttributes = 1 | 32 | 64 | 128;
			return A;
		}

		byte[] Name(TElSftpFileInfo I)
		{
			return SBBufferUtils.__Global.SBConcatMultipleArrays(new byte[][] { Str(I.Name), Str(I.LongName), I.Attributes.SaveToBuffer(3) });
		}

		string NewHandle(THandle H)
		{
			string Id = (++FNextHandle).ToString();
			FHandles[Id] = H;
			return Id;
		}

		void HandlePacket(byte[] P)
		{
			int Type = P[0];
			if (Type == SSH_FXP_INIT)
			{
				int ClientVersion = (int)SBSSHUtils.__Global.ReadLength(P, 1, P.Length);
				Version = Math.Min(Math.Min(ClientVersion, MaxVersion), 3);
				if (Version < MinVersion)
				{
					FChannel.Close(false);
					return;
				}
				Send(2, 0, U32(Version));
				return;
			}
			uint Id = SBSSHUtils.__Global.ReadLength(P, 1, P.Length);
			int Index = 5;
			try
			{
				switch (Type)
				{
					case SSH_FXP_OPEN: Open(Id, P, Index); break;
					case SSH_FXP_CLOSE: Close(Id, ReadStr(P, ref Index)); break;
					case SSH_FXP_READ: Read(Id, P, Index); break;
					case SSH_FXP_WRITE: Write(Id, P, Index); break;
					case SSH_FXP_OPENDIR: OpenDir(Id, Normalize(ReadStr(P, ref Index))); break;
					case SSH_FXP_READDIR: ReadDir(Id, ReadStr(P, ref Index)); break;
					case SSH_FXP_STAT: case SSH_FXP_LSTAT: Stat(Id, Normalize(ReadStr(P, ref Index)), null); break;
					case SSH_FXP_FSTAT: FStat(Id, ReadStr(P, ref Index)); break;
					case SSH_FXP_SETSTAT: case SSH_FXP_FSETSTAT: SetStat(Id, Type, P, Index); break;
					case SSH_FXP_REMOVE: case SSH_FXP_RMDIR: case SSH_FXP_MKDIR:
						PathOp(Id, Type, Normalize(ReadStr(P, ref Index)), null); break;
					case SSH_FXP_RENAME:
						string Old = Normalize(ReadStr(P, ref Index));
						PathOp(Id, Type, Old, Normalize(ReadStr(P, ref Index))); break;
					case SSH_FXP_REALPATH:
						string Real = Normalize(ReadStr(P, ref Index));
						var A = new TElSftpFileAttributes();
						A.IncludedAttributes = 0;
						Send(104, Id, U32(1), Str(Real), Str(Real), A.SaveToBuffer(3));
						break;
					default: SendStatus(Id, FX_OP_UNSUPPORTED, "Operation unsupported"); break;
				}
			}
			catch (Exception E)
			{
				SendOst(Id, ToOst(E));
			}
		}

		static string ReadStr(byte[] P, ref int Index)
		{
			byte[] B = SBSSHUtils.__Global.ReadBuffer(P, Index, P.Length);
			Index += 4 + B.Length;
			return SBStrUtils.__Global.UTF8ToStr(B);
		}

		void Open(uint Id, byte[] P, int Index)
		{
			string VP = Normalize(ReadStr(P, ref Index));
			int Flags = (int)SBSSHUtils.__Global.ReadLength(P, Index, P.Length);
			bool Writing = (Flags & (2 | 4 | 8 | 16)) != 0;
			int Op = SSH_FXP_OPEN;
			int Action = Before(Op, VP, Writing ? "w" : "r");
			if (Action == ActionAbort || (Writing && ReadOnly && Action == ActionAuto))
			{
				SendOst(Id, ReadOnly ? ostWriteProtect : ostAccessDenied);
				return;
			}
			var H = new THandle { Path = VP, Upload = Writing };
			if (Action == ActionCustom)
			{
				var R = Custom(new TElSFTPServerRequest { Operation = Op, Path = VP, Modes = Flags & 63, Access = Flags & 7 });
				if (R.Status != ostOk) { SendOst(Id, R.Status); return; }
				H.Custom = true;
				H.CustomHandle = R.Handle;
			}
			else
			{
				H.LocalPath = Local(VP);
				FileMode Mode = (Flags & 8) == 0 ? ((Flags & 16) != 0 ? FileMode.Truncate : FileMode.Open)
					: (Flags & 32) != 0 ? FileMode.CreateNew : (Flags & 16) != 0 ? FileMode.Create : FileMode.OpenOrCreate;
				FileAccess Access = (Flags & 1) != 0 && Writing ? FileAccess.ReadWrite : Writing ? FileAccess.Write : FileAccess.Read;
				H.Stream = new FileStream(H.LocalPath, Mode, Access, FileShare.ReadWrite);
				if ((Flags & 4) != 0)
					H.Stream.Seek(0, SeekOrigin.End);
			}
			Send(102, Id, Str(NewHandle(H)));
		}

		THandle Get(uint Id, string Handle)
		{
			THandle H;
			if (!FHandles.TryGetValue(Handle, out H))
				SendStatus(Id, FX_FAILURE, "Invalid handle");
			return H;
		}

		void Close(uint Id, string Handle)
		{
			THandle H = Get(Id, Handle);
			if (H == null) return;
			SendOst(Id, CloseHandle(Handle));
		}

		int CloseHandle(string Handle)
		{
			THandle H = FHandles[Handle];
			FHandles.Remove(Handle);
			int Ost = ostOk;
			if (H.Custom)
				Ost = Custom(H.Directory ? OpFindClose : SSH_FXP_CLOSE, H.Path, null, H.CustomHandle).Status;
			else if (H.Stream != null)
				H.Stream.Dispose();
			After(H.Directory ? SSH_FXP_OPENDIR : SSH_FXP_OPEN, H.Path, H.Upload ? "w" : "r", Ost);
			return Ost;
		}

		void Read(uint Id, byte[] P, int Index)
		{
			THandle H = Get(Id, ReadStr(P, ref Index));
			if (H == null) return;
			long Offset = (long)SBSSHUtils.__Global.ReadUINT64(P, Index, P.Length);
			int Count = Math.Min((int)SBSSHUtils.__Global.ReadLength(P, Index + 8, P.Length), 0x10000);
			byte[] Data;
			if (H.Custom)
			{
				var R = Custom(new TElSFTPServerRequest { Operation = SSH_FXP_READ, Path = H.Path, Handle = H.CustomHandle, Offset = Offset, Count = Count });
				if (R.Status != ostOk) { SendOst(Id, R.Status); return; }
				Data = R.Data ?? new byte[0];
				if (Data.Length > Count)
					Array.Resize(ref Data, Count);
			}
			else
			{
				H.Stream.Position = Offset;
				Data = new byte[Count];
				int Got = 0, N;
				while (Got < Count && (N = H.Stream.Read(Data, Got, Count - Got)) > 0)
					Got += N;
				Array.Resize(ref Data, Got);
			}
			if (Data.Length == 0)
				SendOst(Id, ostEOF);
			else
				Send(103, Id, Bin(Data));
		}

		void Write(uint Id, byte[] P, int Index)
		{
			THandle H = Get(Id, ReadStr(P, ref Index));
			if (H == null) return;
			long Offset = (long)SBSSHUtils.__Global.ReadUINT64(P, Index, P.Length);
			byte[] Data = SBSSHUtils.__Global.ReadBuffer(P, Index + 8, P.Length);
			if (H.Custom)
			{
				var R = Custom(new TElSFTPServerRequest { Operation = SSH_FXP_WRITE, Path = H.Path, Handle = H.CustomHandle, Offset = Offset, Data = Data });
				SendOst(Id, R.Status);
				return;
			}
			H.Stream.Position = Offset;
			H.Stream.Write(Data, 0, Data.Length);
			SendOst(Id, ostOk);
		}

		void OpenDir(uint Id, string VP)
		{
			int Action = Before(SSH_FXP_OPENDIR, VP, null);
			if (Action == ActionAbort) { SendOst(Id, ostAccessDenied); return; }
			var H = new THandle { Path = VP, Directory = true, Entries = new Queue<TElSftpFileInfo>() };
			if (Action == ActionCustom)
			{
				var R = Custom(SSH_FXP_OPENDIR, VP, null, null);
				if (R.Status != ostOk && R.Status != ostEOF) { SendOst(Id, R.Status); return; }
				H.Custom = true;
				H.CustomHandle = R.Handle;
				if (R.Status == ostOk && R.Entry != null)
					H.Entries.Enqueue(R.Entry);
				else
					H.Entries = null; // the listing is empty
			}
			else
			{
				var D = new DirectoryInfo(Local(VP));
				if (!D.Exists) { SendOst(Id, ostNoSuchFile); return; }
				H.Entries.Enqueue(Info(".", D));
				H.Entries.Enqueue(Info("..", D.Parent ?? D));
				foreach (FileSystemInfo F in D.GetFileSystemInfos())
					H.Entries.Enqueue(Info(F.Name, F));
			}
			Send(102, Id, Str(NewHandle(H)));
		}

		void ReadDir(uint Id, string Handle)
		{
			THandle H = Get(Id, Handle);
			if (H == null) return;
			var Names = new List<byte[]>();
			if (H.Custom && H.Entries != null && H.Entries.Count == 0)
			{
				// The custom handler gives the next entry (FindNext) until it answers EOF.
				var R = Custom(OpFindNext, H.Path, null, H.CustomHandle);
				if (R.Status == ostOk && R.Entry != null)
					H.Entries.Enqueue(R.Entry);
				else if (R.Status != ostEOF) { SendOst(Id, R.Status); return; }
			}
			while (H.Entries != null && H.Entries.Count > 0 && Names.Count < 100)
				Names.Add(Name(H.Entries.Dequeue()));
			if (Names.Count == 0)
			{
				SendOst(Id, ostEOF);
				return;
			}
			Names.Insert(0, U32(Names.Count));
			Send(104, Id, Names.ToArray());
		}

		void Stat(uint Id, string VP, THandle Open)
		{
			int Action = Before(SSH_FXP_STAT, VP, null);
			if (Action == ActionAbort) { SendOst(Id, ostAccessDenied); return; }
			TElSftpFileAttributes A;
			int Ost = ostOk;
			if (Action == ActionCustom)
			{
				var R = Custom(SSH_FXP_STAT, VP, null, Open != null ? Open.CustomHandle : null);
				Ost = R.Status;
				A = R.Entry != null ? R.Entry.Attributes : null;
			}
			else
			{
				string LP = Open != null && Open.LocalPath != null ? Open.LocalPath : Local(VP);
				if (Open != null && Open.Stream != null)
					Open.Stream.Flush();
				FileSystemInfo F = Directory.Exists(LP) ? (FileSystemInfo)new DirectoryInfo(LP) : new FileInfo(LP);
				if (!F.Exists) Ost = ostNoSuchFile;
				A = F.Exists ? Attributes(F) : null;
			}
			After(SSH_FXP_STAT, VP, null, Ost);
			if (Ost != ostOk || A == null)
				SendOst(Id, Ost == ostOk ? ostInvalidParameter : Ost);
			else
				Send(105, Id, A.SaveToBuffer(3));
		}

		void FStat(uint Id, string Handle)
		{
			THandle H = Get(Id, Handle);
			if (H != null)
				Stat(Id, H.Path, H);
		}

		void SetStat(uint Id, int Type, byte[] P, int Index)
		{
			string Raw = ReadStr(P, ref Index);
			THandle H = null;
			if (Type == SSH_FXP_FSETSTAT && (H = Get(Id, Raw)) == null) return;
			string VP = H != null ? H.Path : Normalize(Raw);
			var A = new TElSftpFileAttributes();
			A.LoadFromBuffer(SBBufferUtils.__Global.CloneArray(P, Index, P.Length - Index), P.Length - Index, 3);
			int Action = Before(SSH_FXP_SETSTAT, VP, null);
			if (Action == ActionAbort || (ReadOnly && Action == ActionAuto)) { SendOst(Id, ReadOnly ? ostWriteProtect : ostAccessDenied); return; }
			int Ost = ostOk;
			if (Action == ActionCustom)
				Ost = Custom(SSH_FXP_SETSTAT, VP, null, H != null ? H.CustomHandle : null).Status;
			else
			{
				string LP = H != null && H.LocalPath != null ? H.LocalPath : Local(VP);
				bool Dir = Directory.Exists(LP);
				if (!Dir && !File.Exists(LP)) Ost = ostNoSuchFile;
				else
				{
					if (A.IsAttributeIncluded(1) && !Dir)
					{
						if (H != null && H.Stream != null) H.Stream.SetLength(A.Size);
						else using (var S = new FileStream(LP, FileMode.Open, FileAccess.Write, FileShare.ReadWrite)) S.SetLength(A.Size);
					}
					if (A.IsAttributeIncluded(128))
					{
						if (Dir) Directory.SetLastWriteTimeUtc(LP, A.MTime); else File.SetLastWriteTimeUtc(LP, A.MTime);
					}
					if (A.IsAttributeIncluded(64))
					{
						if (Dir) Directory.SetLastAccessTimeUtc(LP, A.ATime); else File.SetLastAccessTimeUtc(LP, A.ATime);
					}
				}
			}
			After(SSH_FXP_SETSTAT, VP, null, Ost);
			SendOst(Id, Ost);
		}

		/// <summary>REMOVE, RMDIR, MKDIR and RENAME.</summary>
		void PathOp(uint Id, int Type, string VP, string NewPath)
		{
			int Action = Before(Type, VP, NewPath);
			if (Action == ActionAbort || (ReadOnly && Action == ActionAuto)) { SendOst(Id, ReadOnly ? ostWriteProtect : ostAccessDenied); return; }
			int Ost = ostOk;
			if (Action == ActionCustom)
				Ost = Custom(Type, VP, NewPath, null).Status;
			else
			{
				string LP = Local(VP);
				switch (Type)
				{
					case SSH_FXP_REMOVE:
						if (!File.Exists(LP)) Ost = ostNoSuchFile; else File.Delete(LP);
						break;
					case SSH_FXP_RMDIR:
						if (!Directory.Exists(LP)) Ost = ostNoSuchFile; else Directory.Delete(LP, false);
						break;
					case SSH_FXP_MKDIR:
						if (Directory.Exists(LP) || File.Exists(LP)) Ost = ostInvalidParameter; else Directory.CreateDirectory(LP);
						break;
					case SSH_FXP_RENAME:
						string NP = Local(NewPath);
						if (Directory.Exists(NP) || File.Exists(NP)) Ost = ostInvalidParameter;
						else if (Directory.Exists(LP)) Directory.Move(LP, NP);
						else if (File.Exists(LP)) File.Move(LP, NP);
						else Ost = ostNoSuchFile;
						break;
				}
			}
			After(Type, VP, NewPath, Ost);
			SendOst(Id, Ost);
		}
	}
}
