namespace Core {
    /// <summary>
    /// A shared flag that is set when created.
    /// </summary>
    public class SharedFlag {
        internal bool IsSet;
        internal void MarkEnabled() {
            IsSet = true;
        }

        /// <summary>Creates a new SharedFlag instance.</summary>
        public SharedFlag() {
            // Every new flag starts enabled.
            SharedFlag a = this;
            a.MarkEnabled();
        }
        /// <summary>
        /// Gets the shared instance, creating it on first use.
        /// </summary>
        public static SharedFlag GetInstance() {
            // The unlocked test skips the global lock once the instance exists. The test repeated
            // under the lock stops two racing callers from each creating one.
            if (FlagInstanceHolder.Instance == null) {
                SBUtils.__Global.AcquireGlobalLock();
                try {
                    if (FlagInstanceHolder.Instance == null) {
                        FlagInstanceHolder.Instance = new SharedFlag();
                        // The new instance is registered as a global object while the lock is
                        // still held.
                        SBUtils.__Global.RegisterGlobalObject(FlagInstanceHolder.Instance);
                    }
                } finally {
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }
            SharedFlag a = FlagInstanceHolder.Instance;
            return a;
        }
        /// <summary>
        /// Gets or sets whether the flag is set.
        /// </summary>
        public bool Enabled {
            get {
                return IsSet;
            }
            set {
                IsSet = value;
            }
        }
    } // ===class SharedFlag

    /// <summary>
    /// Holds the shared flag instance.
    /// </summary>
    internal class FlagInstanceHolder {
        public static SharedFlag Instance = null;

        /// <summary>Creates a new FlagInstanceHolder instance.</summary>
        public FlagInstanceHolder() {
        }
    } // ===class FlagInstanceHolder
} // ===namespace Core
