// Written from its callers (issue 21): the handle-based file calls the SAML SP/IdP hosts serve disk resources with
// (open for reading, or for reading and writing when the mode has the write bit 2; read, write, seek, close).
using System.IO;
using SBCustomFSAdapter;

namespace SBDiskFSAdapter
{
    public partial class TElDiskFileSystemAdapter
    {
        public int FileOpen(string Path, uint Mode, TSBFileShareMode ShareMode, ref object Handle)
        {
            try
            {
                Handle = (Mode & 2) != 0 ? new FileStream(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, Share(ShareMode))
                    : new FileStream(Path, FileMode.Open, FileAccess.Read, Share(ShareMode));
                return 0;
            }
            catch (FileNotFoundException) { return ErrorFileNotFound; }
            catch (DirectoryNotFoundException) { return ErrorFileNotFound; }
            catch (IOException) { return ErrorAccess; }
            catch (System.UnauthorizedAccessException) { return ErrorAccess; }
        }

        public int FileRead(object Handle, byte[] Buffer, int Offset, int Count, ref int ErrorCode)
        {
            try { ErrorCode = 0; return ((Stream)Handle).Read(Buffer, Offset, Count); }
            catch (IOException) { ErrorCode = ErrorAccess; return 0; }
        }

        public int FileWrite(object Handle, byte[] Buffer, int Offset, int Count, ref int ErrorCode)
        {
            try { ErrorCode = 0; ((Stream)Handle).Write(Buffer, Offset, Count); return Count; }
            catch (IOException) { ErrorCode = ErrorAccess; return 0; }
        }

        public long FileSeek(object Handle, long Offset, TSBFileSeekOrigin Origin)
        {
            return ((Stream)Handle).Seek(Offset, Origin == TSBFileSeekOrigin.sfsoBegin ? SeekOrigin.Begin : Origin == TSBFileSeekOrigin.sfsoCurrent ? SeekOrigin.Current : SeekOrigin.End);
        }

        public void FileClose(object Handle)
        {
            ((Stream)Handle).Dispose();
        }
    }
}
