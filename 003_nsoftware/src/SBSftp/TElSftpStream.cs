/*
 * Exposes a remote file opened through an SFTP client as a .NET Stream. Every remote call (open,
 * read, write, attribute query, close) goes through the owner's blocking methods, with the owner's
 * SynchronousMode forced to true and restored in a finally block. The stream keeps its position
 * locally and passes it with each read and write request. The file size is cached and fetched
 * again from the server only after a write has marked it modified. SFTP errors are logged when a
 * dumper is active and rethrown as IOException, or as FileNotFoundException on open.
 */
using System;
using System.IO;


using SBBaseClasses;
using SBSftpCommon;
using SBDumper;
using SBUtils;

namespace SBSftp
{
    public class TElSftpStream : Stream
    {
        internal TElSftpClient FOwner;
        /// <summary>
        /// Handle returned by OpenFileSync; it is passed to every later request and closed in
        /// Cleanup.
        /// </summary>
        internal byte[] FHandle;
        internal TElSftpFileAttributes FAttributes;
        /// <summary>
        /// Offset sent with each ReadSync and WriteSync call and advanced by this class.
        /// </summary>
        internal long FPosition;
        /// <summary>
        /// Cached size, used only while FModified is false.
        /// </summary>
        internal long FSize;
        internal bool FModified;
        protected internal bool FClosed;
        /// <summary>
        /// Attached only while GetFileSize runs, so the attributes that arrive through the event
        /// land in FAttributes, where the size is read afterwards.
        /// </summary>
        internal void HandleAttributes(object Sender, TElSftpFileAttributes Attributes)
        {
            Attributes.CopyTo(FAttributes);
        }

        internal long GetFileSize()
        {
            bool SynchronousMode;
            long Result;
            // No write since the last query, so the cached size is returned without a round trip.
            if (!FModified){
                Result = FSize;
                return Result;
            }
            SynchronousMode = FOwner.SynchronousMode;
            FOwner.SynchronousMode = true;
            // The handler must be attached before the request, since the attributes arrive through
            // this event rather than as a return value.
            FOwner.OnFileAttributes += new TSBSftpFileAttributesEvent(HandleAttributes);
            try {
                try
                {
                    FOwner.RequestAttributesSync(FHandle);
                }
                catch (EElSFTPError E)
                {
                    if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                        SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, "", "SFTPClient", "SBSftp", "TElSftpStream", "GetFileSize", E);
                    // The SFTP error is logged at debug level, then replaced by an IOException
                    // without its message.
                    throw new IOException();
                }
                catch(Exception)
                {
                    throw;
                }
            }  finally {
                FOwner.SynchronousMode = SynchronousMode;
                FOwner.OnFileAttributes -= new TSBSftpFileAttributesEvent(HandleAttributes);
            }
            FSize = FAttributes.Size;
            FModified = false;
            Result = FSize;
            return Result;
        }

        /// <summary>
        /// Grows the file by appending zero bytes; shrinking throws. Example: current 100, new
        /// 2,621,540 gives a difference of 2,621,440, so count is 2 and num is 524,288: two 1 MiB
        /// writes, then one of 524,288 bytes.
        /// </summary>
        internal void SetFileSize(long NewSize)
        {
            long Current;
            long count;
            int num;
            byte[] buffer;
            long k;
            Current = GetFileSize();
            if (NewSize == Current){
                return;
            }
            if (NewSize < Current)
            {
                throw new NotSupportedException("New file size must be greater or equal than its current size");
            } 
            // Zero-filled buffer, reused for every chunk.
            buffer = new byte[1048576];
            count = (NewSize - Current) / 1048576;
            num = (int)((NewSize - Current) % 1048576);
            // Writes start at the current end, and Position is left at NewSize afterwards.
            Seek(0, SeekOrigin.End);
            k = 0;
            while (k < count) {
                    Write(buffer, 0, 1048576);
                    k++;
            }
            if (num > 0){
                Write(buffer, 0, num);
            }

        }

        internal void Cleanup()
        {
            object Tempobj;
            bool SynchronousMode;
            // With no live owner, nothing is sent and FAttributes is not freed.
            if (!SBUtils.__Global.IsAlive(FOwner)) {
                return;
            }
            SynchronousMode = FOwner.SynchronousMode;
            FOwner.SynchronousMode = true;
            try {
                try
                {
                    FOwner.CloseHandleSync(FHandle);
                }
                catch (Exception E)
                {
                    // DefaultExceptionHandler decides whether to rethrow; if it returns false, the
                    // close error is swallowed and the attributes are still freed.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        throw;
                }
                Tempobj = FAttributes;
                SBUtils.__Global.FreeAndNil(ref Tempobj);
                FAttributes = (TElSftpFileAttributes)Tempobj;
            }  finally {
                FOwner.SynchronousMode = SynchronousMode;
            }
        }

        /// <summary>
        /// Validates the name, then opens the remote file with Modes. FModified starts true so the
        /// first size query asks the server.
        /// </summary>
        protected internal TElSftpStream(TElSftpClient AOwner, String Filename, int Modes)
        {
         
            FClosed = false;
            if (Filename == null)
            {
                throw new ArgumentNullException();
            }
            if (Filename.Length == 0)
            {
                throw new ArgumentException();
            }
            FAttributes = new TElSftpFileAttributes();
            FOwner = AOwner;
            FPosition = 0;
            FSize = 0;
            FModified = true;
            bool SynchronousMode = FOwner.SynchronousMode;
            FOwner.SynchronousMode = true;
            try {
                try
                {
                    FHandle = FOwner.OpenFileSync(Filename, Modes, null);
                }
                catch (EElSFTPError E)
                {
                    // Any SFTP error on open surfaces as FileNotFoundException carrying the
                    // server's message.
                    throw new FileNotFoundException(E.Message);
                }
                catch(Exception)
                {
                    throw;
                }
            }  finally {
                FOwner.SynchronousMode = SynchronousMode;
            }
        }

        /// <summary>
        /// Closes the remote handle through Destroy and Cleanup; unlike Close, this path does not
        /// set FClosed.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
            Destroy();
            base.Dispose(Disposing);
        }

        public virtual void Destroy()
        {
            Cleanup();
        }



        /// <summary>
        /// Reports only whether Close has been called, not the modes the file was opened with.
        /// </summary>
        public override bool CanRead
        {

            get
            {
                return !FClosed;
            }
        }
        public override bool CanSeek
        {

            get
            {
                return !FClosed;
            }
        }
        public override bool CanWrite
        {

            get
            {
                return !FClosed;
            }
        }

        

        public override long Length
        {

            get
            {
                long Result = GetFileSize();
                return Result;
            }
        }

        public byte[] Handle
        {
            get
            {
                return FHandle;
            }
        }

        /// <summary>
        /// The setter does no range check; the value is sent as-is with the next read or write.
        /// </summary>
        public override long Position
        {
            get
            {
                long Result = FPosition;
                return Result;
            }
            set
            {
                FPosition = value;
            }
        }

        /// <summary>
        /// Nothing to flush, because each Write is sent at once and waits for the server.
        /// </summary>
        public override void Flush()
        {
        }

        public override void Close()
        {
            try {
                    Cleanup();
            }  finally {
                // The stream counts as closed even if Cleanup throws.
                FClosed = true;
            }
        }

        public override void SetLength(long Value)
        {
            SetFileSize(Value);
        }

        public override long Seek(long Offset, SeekOrigin Origin)
        {
            switch (Origin)
            {
                case SeekOrigin.Begin:
                    FPosition = Offset;
                    break;
                case SeekOrigin.Current:
                    FPosition = FPosition + Offset;
                    break;
                case SeekOrigin.End:
                    // May cost a server round trip through GetFileSize.
                    FPosition = GetFileSize() + Offset;
                    break;
            }
            long Result = FPosition;
            return Result;
        }

        public override int Read(byte[] Buffer, int Offset, int Count)
        {
            bool SynchronousMode;
            int Result;
            SynchronousMode = FOwner.SynchronousMode;
            FOwner.SynchronousMode = true;
            try {
                try
                {
                    Result = FOwner.ReadSync(FHandle, FPosition, Buffer, Offset, Count);
                    // Position advances by the count the server actually returned, which can be
                    // less than Count.
                    FPosition += Result;
                }
                catch (EElSFTPError E) {
                    if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                        SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, "", "SFTPClient", "SBSftp", "TElSftpStream", "Read", E);
                    throw new IOException();
                }
                catch(Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        throw;
                    // An error the default handler chose not to rethrow is reported as zero bytes
                    // read.
                    Result = 0;
                }
            }  finally {
                FOwner.SynchronousMode = SynchronousMode;
            }
            return Result;
        }

        public override void Write(byte[] Buffer, int Offset, int Count)
        {
            bool SynchronousMode;
            SynchronousMode = FOwner.SynchronousMode;
            FOwner.SynchronousMode = true;
            try {
                try
                {
                    FOwner.WriteSync(FHandle, FPosition, Buffer, Offset, Count);
                    // Advances by the full requested Count once WriteSync returns.
                    FPosition += Count;
                }
                catch (EElSFTPError E)
                {
                    if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                        SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, "", "SFTPClient", "SBSftp", "TElSftpStream", "Write", E);
                    throw new IOException();
                }
            }  finally {
                FOwner.SynchronousMode = SynchronousMode;
                // Set in finally, even when the write fails, so the next size query goes back to
                // the server.
                FModified = true;
            }
        }
    }
}
