/*
 * Holds the shared state for archive components whose subclasses open an archive from a file name
 * or a stream and later close it. Subclasses set the work stream, ownership, opened and read-only
 * flags and the root directory entry, while callers read that state through properties and
 * subscribe to progress.
 */
using System;
using System.IO;
using SBCustomFSAdapter;
using SBBaseClasses;
using SBTypes;

namespace SBArcBase
{
    public abstract class TElBaseArchive : TSBComponentBase
    {
        #region Attributes
        protected internal Stream FWorkStream;

        protected internal bool FOwnStream;

        protected internal bool FOpened;

        protected internal bool FIsReadOnly;

        protected internal TSBProgressEvent FOnProgress;

        protected internal TElArchiveDirectoryEntry FDirectory;

        protected internal TSBFileShareMode FFileShareMode;

        protected internal bool FDisposed;
        #endregion

        #region Properties
        public bool Opened
        {
            get { return FOpened; }
        }

        public bool IsReadOnly
        {
            get { return FIsReadOnly; }
        }

        public TSBFileShareMode FileShareMode
        {
            get { return FFileShareMode; }
            set { FFileShareMode = value; }
        }
        #endregion

        #region Events
        public event TSBProgressEvent OnProgress
        {
            // Handlers are chained into one multicast delegate; removing a handler that was never
            // added leaves the chain unchanged, and removing the last one returns it to null.
            add { FOnProgress = (TSBProgressEvent)Delegate.Combine(FOnProgress, value); }
            remove { FOnProgress = (TSBProgressEvent)Delegate.Remove(FOnProgress, value); }
        }
        #endregion

        #region Methods
        public TElBaseArchive(TSBComponentBase AOwner)
        {
            FWorkStream = null;
            FOwnStream = false;
            FOpened = false;
            FIsReadOnly = false;
            FOnProgress = null;
            FDirectory = null;
            // New archives use exclusive sharing until a caller sets FileShareMode.
            FFileShareMode = TSBFileShareMode.ssmExclusive;
        }

        public TElBaseArchive() : this(null) { }

        public override void Destroy()
        {
            // Both references are cleared before the base cleanup runs.
            FWorkStream = null;
            FDirectory = null;
            base.Destroy();
        }

        public abstract void Open(string FileName, bool ReadOnly);

        public abstract void Open(Stream Stream);

        public abstract void Close();
        #endregion
    }
}
