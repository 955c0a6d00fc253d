/*
 * Implements IDisposable with a one-time Disposed flag. Dispose sends DisposeInternal(true) to
 * DisposeManaged, and the flag is set in a finally block, so an override that throws still marks
 * the object disposed and later calls do nothing. DisposeUnmanaged runs only when DisposeInternal
 * receives false, which this class never passes itself.
 */
namespace Core {
    using System;

    
    public class DisposableBase : IDisposable {
        protected internal bool Disposed;
        protected internal virtual void DisposeInternal(bool disposing) {
            if ((Disposed == false)) {
                try {
                    if (disposing) {
                        DisposeManaged();
                    } else {
                        DisposeUnmanaged();
                    }
                }
                finally {
                    Disposed = true;
                }
            }
        }
        public void Dispose() {
            DisposeInternal(true);
            GC.SuppressFinalize(this);
        }
        public DisposableBase() {
            Disposed = false;
        }
        public virtual void DisposeManaged() {
        }
        public virtual void DisposeUnmanaged() {
        }
        public void ReleaseResources() {
            Dispose();
        }

        public bool IsDisposed {
            get {
                return Disposed;
            }
        }
    }
}
