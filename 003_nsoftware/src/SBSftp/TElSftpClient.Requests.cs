// Written from its callers (the simple SFTP client TElSimpleSFTPClient, SBSimpleSftp, written from Core.SftpComponent):
// the SFTP v3 requests of TElSftpClient absent from every file besides the ones TElSftpStream and the managers send
// (TElSftpClient.Protocol.cs): OPENDIR/READDIR with their NAME reply, REALPATH, STAT/LSTAT, SETSTAT, MKDIR, RMDIR, REMOVE and
// RENAME, READLINK and SYMLINK, and EXTENDED with its EXTENDED_REPLY (the OpenSSH extensions), each waiting through MessageLoop
// as the synchronous calls of TElSftpClient.Protocol.cs do.
using System;
using SBSftpCommon;

namespace SBSftp
{
	public partial class TElSftpClient
	{
		const byte SSH_FXP_LSTAT = 7, SSH_FXP_SETSTAT = 9, SSH_FXP_OPENDIR = 11, SSH_FXP_READDIR = 12, SSH_FXP_MKDIR = 14,
			SSH_FXP_RMDIR = 15, SSH_FXP_REALPATH = 16, SSH_FXP_STAT = 17, SSH_FXP_RENAME = 18, SSH_FXP_NAME = 104,
			SSH_FXP_READLINK = 19, SSH_FXP_SYMLINK = 20, SSH_FXP_EXTENDED = 200, SSH_FXP_EXTENDED_REPLY = 201;

		protected internal TElSftpFileInfo[] FLastSyncNames;
		protected internal TElSftpFileAttributes FLastSyncAttributes;
		protected internal byte[] FLastSyncExtReply;

		/// <summary>SSH_FXP_NAME: count, then name, long name and attributes of each entry.</summary>
		void ParseName(byte[] P, uint Id)
		{
			TSBSftpRequestInfo Request;
			PopRequest(Id, out Request);
			int Count = (int)SBSSHUtils.__Global.ReadLength(P, 5, P.Length);
			TElSftpFileInfo[] Names = new TElSftpFileInfo[Count];
			int i = 9;
			for (int n = 0; n < Count; n++)
			{
				TElSftpFileInfo Info = new TElSftpFileInfo();
				byte[] Name = SBSSHUtils.__Global.ReadBuffer(P, i, P.Length);
				i += 4 + Name.Length;
				byte[] LongName = SBSSHUtils.__Global.ReadBuffer(P, i, P.Length);
				i += 4 + LongName.Length;
				Info.Name = DecodeString(Name);
				Info.LongName = DecodeString(LongName);
				i += Info.Attributes.LoadFromBuffer(SBBufferUtils.__Global.CloneArray(P, i, P.Length - i), P.Length - i, (int)FSFTPVersion);
				Names[n] = Info;
			}
			if (FOnDirectoryListing != null && !FSynchronousMode)
				FOnDirectoryListing(this, Names);
			if (FSynchronousMode)
			{
				FLastSyncError = 0;
				FLastSyncNames = Names;
				FSyncRequestComplete = FSyncRequest;
			}
		}

		protected internal byte[] OpenDirectorySync(string Path)
		{
			BeginSync(TElSftpOperation.soOpenDirectory);
			PushOpenRequest(0);
			SendRequest(SSH_FXP_OPENDIR, Str(EncodeString(Path)));
			WaitSync();
			return FLastSyncHandle;
		}

		/// <summary>The next entries of an open directory; null at its end.</summary>
		protected internal TElSftpFileInfo[] ReadDirectorySync(byte[] Handle)
		{
			BeginSync(TElSftpOperation.soReadDirectory);
			FLastSyncNames = null;
			SendRequest(SSH_FXP_READDIR, Str(Handle));
			WaitSync(StatusErrorBase + SSH_FX_EOF);
			return FLastSyncError == 0 ? FLastSyncNames : null;
		}

		protected internal string RequestAbsolutePathSync(string Path)
		{
			BeginSync(TElSftpOperation.soRequestAbsolutePath);
			SendRequest(SSH_FXP_REALPATH, Str(EncodeString(Path)));
			WaitSync();
			return FLastSyncNames[0].Name;
		}

		protected internal TElSftpFileAttributes RequestAttributesSync(string Path, bool FollowSymLinks)
		{
			BeginSync(TElSftpOperation.soRequestAttributes);
			SendRequest(FollowSymLinks ? SSH_FXP_STAT : SSH_FXP_LSTAT, Str(EncodeString(Path)));
			WaitSync();
			return FLastSyncAttributes;
		}

		protected internal void SetAttributesSync(string Path, TElSftpFileAttributes Attributes)
		{
			BeginSync(TElSftpOperation.soSetAttributes);
			SendRequest(SSH_FXP_SETSTAT, Str(EncodeString(Path)), Attributes.SaveToBuffer((int)FSFTPVersion));
			WaitSync();
		}

		protected internal void MakeDirectorySync(string Path, TElSftpFileAttributes Attributes)
		{
			BeginSync(TElSftpOperation.soMakeDirectory);
			SendRequest(SSH_FXP_MKDIR, Str(EncodeString(Path)), (Attributes ?? new TElSftpFileAttributes()).SaveToBuffer((int)FSFTPVersion));
			WaitSync();
		}

		protected internal void RemoveDirectorySync(string Path)
		{
			BeginSync(TElSftpOperation.soRemoveDirectory);
			SendRequest(SSH_FXP_RMDIR, Str(EncodeString(Path)));
			WaitSync();
		}

		protected internal void RemoveFileSync(string Path)
		{
			BeginSync(TElSftpOperation.soRemoveFile);
			uint Id = 0;
			SendRemoveFile(EncodeString(Path), ref Id);
			WaitSync();
		}

		protected internal void RenameFileSync(string OldPath, string NewPath)
		{
			BeginSync(TElSftpOperation.soRenameFile);
			SendRequest(SSH_FXP_RENAME, Str(EncodeString(OldPath)), Str(EncodeString(NewPath)));
			WaitSync();
		}
	

		/// <summary>SSH_FXP_SYMLINK with the target first, as OpenSSH's sftp-server reads it (the draft names the link first).</summary>
		protected internal void CreateSymLinkSync(string LinkPath, string TargetPath)
		{
			BeginSync(TElSftpOperation.soCreateSymLink);
			SendRequest(SSH_FXP_SYMLINK, Str(EncodeString(TargetPath)), Str(EncodeString(LinkPath)));
			WaitSync();
		}

		/// <summary>SSH_FXP_EXTENDED: the request name and its data; returns the EXTENDED_REPLY's data (empty on a STATUS OK).</summary>
		protected internal byte[] ExtensionSync(string Name, byte[] Data)
		{
			BeginSync(TElSftpOperation.soExtension);
			FLastSyncExtReply = new byte[0];
			SendRequest(SSH_FXP_EXTENDED, Str(SBStrUtils.__Global.StrToUTF8(Name)), Data ?? new byte[0]);
			WaitSync();
			return FLastSyncExtReply;
		}

		void ParseExtendedReply(byte[] P, uint Id)
		{
			TSBSftpRequestInfo Request;
			PopRequest(Id, out Request);
			FLastSyncExtReply = SBBufferUtils.__Global.CloneArray(P, 5, P.Length - 5);
			if (FSynchronousMode)
			{
				FLastSyncError = 0;
				FSyncRequestComplete = FSyncRequest;
			}
		}
	}
}
