using System.Reflection;


namespace Asn1Support {
    /// <summary>
    /// Tracks one-time load and initializer state shared by all callers.
    /// </summary>
    public class DelegateInvoker {
        private static object lockObject = new object();
        private static MethodInfo initializerMethod = null;
        /// <summary>
        /// Both states are volatile so the unlocked first check sees a change made under the lock
        /// by another thread.
        /// </summary>
        private static volatile int initializerState = 0;

        private static volatile int loadState = 0;

        /// <summary>
        /// Indicates whether the load state is positive.
        /// </summary>
        public static bool IsLoaded {
            get {
                // This is a double-checked lock, so loadState changes at most once even with
                // concurrent callers. In this class it only moves from 0 to -1, so the result is
                // false.
                if (loadState == 0) {
                    lock (lockObject) {
                        if (loadState == 0) {
                            try {
                            }
                            finally {
                                if (loadState == 0) {
                                    System.Threading.Interlocked.Decrement(ref loadState);
                                }
                            }
                        }
                    }
                }
                return loadState > 0;
            }
        }

        /// <summary>
        /// Marks the initializer as checked and invokes it when one is available.
        /// </summary>
        public static void InvokeInitializer() {
            // initializerState moves from 0 to 1 once under the lock. initializerMethod, when set,
            // is invoked on every call, not just the first.
            if (initializerMethod == null && initializerState == 0) {
                lock (lockObject) {
                    if (initializerMethod == null && initializerState == 0) {
                        try {
                        }
                        finally {
                            System.Threading.Interlocked.Increment(ref initializerState);
                        }
                    }
                }
            }

            if (initializerMethod != null) {
                initializerMethod.Invoke(null, null);
            }
        }
    }
}
