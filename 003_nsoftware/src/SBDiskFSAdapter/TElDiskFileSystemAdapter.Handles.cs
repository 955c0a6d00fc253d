// Written from its callers: the handle-based file calls the SAML SP/IdP hosts serve disk resources with
// (open for reading, or for reading and writing when the mode has the write bit 2; read, write, seek, close).
using System.IO;
using SBCustomFSAdapter;

namespace SBDiskFSAdapter
{
    public partial class TElDiskFileSystemAdapter
    {
        public int FileOpen(string Path, uint Mode, TSBFileShareMode ShareMode, ref object Handle)
        {
            Stream S = null;
            int R = GetFileStream(Path, (Mode & 2) != 0 ? 3u : 1u, ShareMode, ref S);
            Handle = S;
            return R;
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
