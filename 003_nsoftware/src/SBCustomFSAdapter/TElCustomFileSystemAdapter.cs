using System;
using System.IO;

namespace SBCustomFSAdapter
{
    /// <summary>
    /// Base of the file system adapters (absent from the first commit, written from the archive units' calls): the operations
    /// an archive needs on the file system it extracts to or reads from. Results are 0 on success, else an error code
    /// that RaiseVFSAdapterErrorEx reports.
    /// </summary>
    public abstract class TElCustomFileSystemAdapter : SBBaseClasses.TSBDisposableBase
    {
        // Held setting (the HTTP/WebDAV servers' DocumentRoot, MetadataRoot); paths are taken as given.
        public string BasePath = "";
        /// <summary>Mode 1 opens for reading, 3 for reading and writing, 4 creates (or truncates) for writing.</summary>
        public abstract int GetFileStream(string Path, uint Mode, TSBFileShareMode ShareMode, ref Stream Stream);
        public abstract bool FileExists(string Path);
        public abstract bool DirectoryExists(string Path);
        public abstract int DirectoryMake(string Path);
        /// <summary>Which: bit 0 the attributes, bits 1..3 the modified, accessed and created times.</summary>
        public abstract int SetEntryInformation(string Path, TElVFSEntryInformation Info, int Which);
        public virtual void CloseAllFiles()
        {
        }

        /// <summary>The files and folders of Directory whose names match Mask (and of its subfolders when Recursive).</summary>
        public abstract int EnumDirectoryEntries(string Directory, string Mask, bool Recursive, out TElVFSEntryInformationList Entries);

        public abstract int FileGetTimes(string Path, ref DateTime CreateTime, ref DateTime ModifyTime, ref DateTime AccessTime);

        // The path separators and file removal the FTPS client's multi-file operations use (written from their callers).
        public virtual char PathSeparator { get { return System.IO.Path.DirectorySeparatorChar; } }
        public virtual char PathSeparator2 { get { return System.IO.Path.AltDirectorySeparatorChar; } }
        public virtual int FileDelete(string Path)
        {
            try
            {
                File.Delete(Path);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        // The folder removal (with its contents), move and copy the WebDAV server core uses (written from its callers).
        public virtual int DirectoryRemove(string Path)
        {
            try
            {
                Directory.Delete(Path, true);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public virtual int FileMove(string Source, string Destination)
        {
            try
            {
                if (Directory.Exists(Source))
                    Directory.Move(Source, Destination);
                else
                    File.Move(Source, Destination);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>Copies a file, or a folder with everything in it.</summary>
        public virtual int FileCopy(string Source, string Destination)
        {
            try
            {
                if (!Directory.Exists(Source))
                {
                    File.Copy(Source, Destination);
                    return 0;
                }
                Directory.CreateDirectory(Destination);
                foreach (string Entry in Directory.GetFileSystemEntries(Source))
                    if (FileCopy(Entry, System.IO.Path.Combine(Destination, System.IO.Path.GetFileName(Entry))) != 0)
                        return -1;
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }

    /// <summary>A list of entry informations (absent from the first commit, written from the archive engine's calls).</summary>
    public class TElVFSEntryInformationList : SBBaseClasses.TSBDisposableBase
    {
        readonly System.Collections.Generic.List<TElVFSEntryInformation> FList = new System.Collections.Generic.List<TElVFSEntryInformation>();

        public int Count { get { return FList.Count; } }
        public TElVFSEntryInformation this[int Index] { get { return FList[Index]; } }
        public void Add(TElVFSEntryInformation Info) { FList.Add(Info); }
        public void Remove(int Index) { FList.RemoveAt(Index); }
    }

    public partial class __Global
    {
        public static void RaiseVFSAdapterError(int ErrorCode, string Path)
        {
            throw new EElVFSAdapterError(ErrorCode, "File system error " + ErrorCode + " on " + Path);
        }

        public static void RaiseVFSAdapterErrorEx(TElCustomFileSystemAdapter Adapter, int ErrorCode, string Path)
        {
            throw new EElVFSAdapterError(ErrorCode, "File system error " + ErrorCode + " on " + Path);
        }
    }
}
