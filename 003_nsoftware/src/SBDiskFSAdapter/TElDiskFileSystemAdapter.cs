using System;
using System.IO;
using SBCustomFSAdapter;

namespace SBDiskFSAdapter
{
    public delegate void TSBWriteFileTagEvent(object Sender, string Path, string TagName, string TagValue, ref int ResultCode);
    public delegate void TSBReadFileTagEvent(object Sender, string Path, string TagName, ref string TagValue, ref int ResultCode);
    public delegate void TSBDeleteFileTagEvent(object Sender, string Path, string TagName, ref int ResultCode);

    /// <summary>The local disk adapter (absent from the first commit, written from the archive units' calls) over System.IO.</summary>
    public partial class TElDiskFileSystemAdapter : TElCustomFileSystemAdapter
    {
        const int ErrorFileNotFound = 2;
        // Held setting (the PDF font lookup sets it); paths are compared as the file system does.
        public bool CaseSensitive = true;
        // Held (the WebDAV server's tag handlers): the adapter itself keeps no file tags.
        public event TSBWriteFileTagEvent OnWriteFileTag;
        public event TSBReadFileTagEvent OnReadFileTag;
        public event TSBDeleteFileTagEvent OnDeleteFileTag;
        const int ErrorAccess = 5;

        static FileShare Share(TSBFileShareMode Mode)
        {
            switch (Mode)
            {
                case TSBFileShareMode.ssmDenyRead: return FileShare.Write;
                case TSBFileShareMode.ssmDenyWrite: return FileShare.Read;
                case TSBFileShareMode.ssmNone: return FileShare.ReadWrite;
                default: return FileShare.None;
            }
        }

        public override int GetFileStream(string Path, uint Mode, TSBFileShareMode ShareMode, ref Stream Stream)
        {
            try
            {
                switch (Mode)
                {
                    case 1: Stream = new FileStream(Path, FileMode.Open, FileAccess.Read, Share(ShareMode)); break;
                    case 3: Stream = new FileStream(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, Share(ShareMode)); break;
                    default: Stream = new FileStream(Path, FileMode.Create, FileAccess.Write, Share(ShareMode)); break;
                }
                return 0;
            }
            catch (FileNotFoundException) { return ErrorFileNotFound; }
            catch (DirectoryNotFoundException) { return ErrorFileNotFound; }
            catch (IOException) { return ErrorAccess; }
            catch (UnauthorizedAccessException) { return ErrorAccess; }
        }

        public override bool FileExists(string Path) { return File.Exists(Path); }

        public override bool DirectoryExists(string Path) { return Directory.Exists(Path); }

        public override int DirectoryMake(string Path)
        {
            try { Directory.CreateDirectory(Path); return 0; }
            catch (IOException) { return ErrorAccess; }
            catch (UnauthorizedAccessException) { return ErrorAccess; }
        }

        public override int EnumDirectoryEntries(string Directory, string Mask, bool Recursive, out TElVFSEntryInformationList Entries)
        {
            Entries = new TElVFSEntryInformationList();
            try
            {
                DirectoryInfo Dir = new DirectoryInfo(Directory);
                foreach (FileSystemInfo F in Dir.EnumerateFileSystemInfos(string.IsNullOrEmpty(Mask) ? "*" : Mask,
                    Recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                {
                    TElVFSEntryInformation Info = new TElVFSEntryInformation();
                    Info.Name = F.Name;
                    Info.FullName = F.FullName;
                    Info.FileType = (F.Attributes & FileAttributes.Directory) != 0 ? TSBFileType.sftDirectory : TSBFileType.sftFile;
                    Info.Size = F is FileInfo ? ((FileInfo)F).Length : 0;
                    Info.DateModified = F.LastWriteTime;
                    Info.DateCreated = F.CreationTime;
                    Info.DateAccessed = F.LastAccessTime;
                    Info.Attributes = (int)F.Attributes;
                    Entries.Add(Info);
                }
                return 0;
            }
            catch (DirectoryNotFoundException) { return ErrorFileNotFound; }
            catch (IOException) { return ErrorAccess; }
            catch (UnauthorizedAccessException) { return ErrorAccess; }
        }

        public override int FileGetTimes(string Path, ref DateTime CreateTime, ref DateTime ModifyTime, ref DateTime AccessTime)
        {
            if (!File.Exists(Path))
                return ErrorFileNotFound;
            CreateTime = File.GetCreationTime(Path);
            ModifyTime = File.GetLastWriteTime(Path);
            AccessTime = File.GetLastAccessTime(Path);
            return 0;
        }

        public override int SetEntryInformation(string Path, TElVFSEntryInformation Info, int Which)
        {
            try
            {
                if ((Which & 2) != 0) File.SetLastWriteTimeUtc(Path, Info.DateModified);
                if ((Which & 4) != 0) File.SetLastAccessTimeUtc(Path, Info.DateAccessed);
                if ((Which & 8) != 0) File.SetCreationTimeUtc(Path, Info.DateCreated);
                if ((Which & 1) != 0 && (Info.Attributes & 1) != 0)
                    File.SetAttributes(Path, File.GetAttributes(Path) | FileAttributes.ReadOnly);
                return 0;
            }
            catch (IOException) { return ErrorAccess; }
            catch (UnauthorizedAccessException) { return ErrorAccess; }
        }
    }

    /// <summary>The unit's function holder (absent from the first commit; nothing in it is called).</summary>
    public class __Global
    {
    }
}
