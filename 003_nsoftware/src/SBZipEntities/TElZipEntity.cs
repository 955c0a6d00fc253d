using System;
using SBBaseClasses;

namespace SBZipEntities
{
    /// <summary>
    /// Base of the zip records (absent from the first commit, written from the records' overrides and the archive units' calls).
    /// Loading is pulled: Load sets how many body bytes (after the 4-byte signature) are wanted, each DataAvailable reads up to
    /// that count through OnRead into the spool, and the record's own DataAvailable widens the count for its variable parts
    /// and calls BodyLoaded once all of them are there. Saving hands the record's bytes to OnWrite.
    /// </summary>
    public class TElZipEntity : TSBDisposableBase
    {
        protected internal byte[] FInputSpool;
        protected internal uint FBytesNeeded;
        protected internal uint FDataInSpool;
        protected internal object FUserData;
        protected internal bool FLoaded;
        protected internal byte[] FBody;
        protected internal TSBZipReadEvent FOnRead;
        protected internal TSBZipWriteEvent FOnWrite;

        protected internal virtual uint GetBodySize()
        {
            return 0;
        }

        /// <summary>Keeps the loaded body bytes and marks the record loaded.</summary>
        protected internal virtual void BodyLoaded()
        {
            FBody = new byte[FDataInSpool];
            Buffer.BlockCopy(FInputSpool, 0, FBody, 0, (int)FDataInSpool);
            FLoaded = true;
        }

        protected internal void DoWrite(byte[] Buffer, int Index, int Size)
        {
            if (FOnWrite != null)
                FOnWrite(this, FUserData, Buffer, Index, Size);
        }

        public TElZipEntity() : base()
        {
            FBytesNeeded = 0;
            FDataInSpool = 0;
            FLoaded = false;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArrays(ref FInputSpool, ref FBody);
            base.Destroy();
        }

        public virtual void Assign(TElZipEntity Source)
        {
            FBody = SBBufferUtils.__Global.CloneArray(Source.FBody);
        }

        public virtual void AssignTo(TElZipEntity Dest)
        {
            Dest.Assign(this);
        }

        public virtual void Load(object UserData)
        {
            FUserData = UserData;
            FLoaded = false;
            FBytesNeeded = 0;
            FDataInSpool = 0;
            SBUtils.__Global.SetLength(ref FInputSpool, 0);
        }

        public virtual void Save(object UserData)
        {
        }

        /// <summary>
        /// Reads what is still missing of the wanted count. Input that ends before the record is complete raises
        /// EElZipFatalError.
        /// </summary>
        public virtual void DataAvailable()
        {
            if (FLoaded || FDataInSpool >= FBytesNeeded || FOnRead == null)
                return;
            int Needed = (int)(FBytesNeeded - FDataInSpool);
            if (SBUtils.__Global.Length(FInputSpool) < (int)FBytesNeeded)
                SBUtils.__Global.SetLength(ref FInputSpool, (int)FBytesNeeded);
            int Written = 0;
            bool Last = false;
            FOnRead(this, FUserData, ref FInputSpool, (int)FDataInSpool, Needed, ref Written, ref Last);
            FDataInSpool += (uint)Written;
            if (FDataInSpool < FBytesNeeded && Last)
                throw new SBZipUtils.EElZipFatalError(124934, "Unexpected end of archive");
        }

        public uint BodySize
        {
            get { return GetBodySize(); }
        }

        public bool Loaded
        {
            get { return FLoaded; }
        }

        /// <summary>The record's bytes after its signature, as loaded.</summary>
        public byte[] Body
        {
            get { return FBody; }
        }

        public object UserData
        {
            get { return FUserData; }
            set { FUserData = value; }
        }

        public TSBZipReadEvent OnRead
        {
            get { return FOnRead; }
            set { FOnRead = value; }
        }

        public TSBZipWriteEvent OnWrite
        {
            get { return FOnWrite; }
            set { FOnWrite = value; }
        }
    }
}
