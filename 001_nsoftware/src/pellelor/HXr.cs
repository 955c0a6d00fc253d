/*
 * HXr adapts the Hlc base to an HQt owner. It exposes the UseConnection, AcceptData and DataToSend
 * settings through gj and forwards incoming data, errors and ready-to-send notices to that owner.
 * HXH holds a security credentials handle with eight values recorded by H, releases the handle at
 * most once through FreeCredentialsHandle, and lets B test whether a set of values equals the
 * recorded one.
 */
namespace pellelor {
    using System;
    using System.Net.Sockets;
    using System.Security.Cryptography.X509Certificates;
    using nsoftware.Sys.Internal.Public;
    using static nsoftware.Sys.Internal.Public.SecurityBase;
    /// <summary>
    /// The owner is kept only when the component is an HQt. Without one, every forwarding method
    /// does nothing.
    /// </summary>
    internal class HXr : Hlc {

        private HQt owner = null;

        internal HXr(object component, object state) : base(state) {
            if (component is HQt) {
                owner = (HQt)component;
            }
        }

        protected override string jU() {
            return "";
        }
        
        protected override void Xw() {
            base.Xw();
            // The base step runs first and HlN.U second, with xrd as the second argument. Xt calls
            // HlN.U with xrd first and then runs the base step, in the reverse order. Both skip
            // the call when xqv and xqw are zero.
            if (xqv != 0 || xqw != 0) HlN.U(null, xrd, ref xqx, xqv, ref xqy, xqw);
        }
        
        protected override void Xt() {
            if (xqv != 0 || xqw != 0) HlN.U(xrd, null, ref xqx, xqv, ref xqy, xqw);
            base.Xt();
        }

        protected internal override string gj(Hoj config) {
            // For each name, config.h selects reading the current value; otherwise the value from
            // config is applied. DataToSend has no read branch, so reading it falls through to the
            // base.
            if (config.a("UseConnection")) {
                if (!(config.h())) {
                    b(config.a());
                    return "";
                } else {
                    return op() + "";
                }
            } else if (config.a("AcceptData")) {
                if (!(config.h())) {
                    wx(config.a());
                    return "";
                } else {
                    return oU() + "";
                }
            } else if (config.a("DataToSend")) {
                if (!(config.h())) {
                    // The string from config.q is turned into bytes by Hoc.MU before it is passed
                    // to Y.
                    byte[] temp = Hoc.MU(config.q());
                    Y(temp);
                    return "";
                }
            }
            return base.gj(config);
        }

        public override void wK(byte[] data, string sourceAddress, int sourcePort) {
            // Data and ready-to-send events need both an owner and a null xxq; errors need only
            // the owner.
            if (owner != null && xxq == null) {
                owner.FireDataIn(data, sourceAddress, sourcePort);
            }
        }

        public override void pF(int code, string description) {
            if (owner != null) {
                owner.FireError(code, description);
            }
        }

        public override void FN() {
            if (owner != null && xxq == null) {
                owner.FireReadyToSend();
            }
        }
    }
    /// <summary>
    /// The finalizer and Dispose both end in Dispose(bool). Dispose also suppresses finalization so
    /// the handle is not freed twice.
    /// </summary>
    internal sealed class HXH : IDisposable {
        private int keyMode = 0;
        private bool keyFlagA = false;
        private bool keyFlagB = false;
        private bool keyFlagC = false;
        private int keyOptions = 0;
        private string keyTextA = null;
        private string keyTextB = null;
        private nint keyHandle = 0;
        private nsoftware.Sys.Internal.Public.SecHandle credentials = null;
        private bool disposed = false;

        public HXH(nsoftware.Sys.Internal.Public.SecHandle handle) {
            credentials = handle;
        }

        ~HXH() {
            Dispose(false);
        }

        public nsoftware.Sys.Internal.Public.SecHandle jZ() {
            return credentials;
        }

        public void Dispose() {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            // Frees the handle at most once. credentials is set to null in the finally even if the
            // free throws, and the exception is swallowed, so later calls find nothing to free.
            if (!disposed && credentials != null) {
                try {
                    try {
                        FreeCredentialsHandle(credentials);
                    } catch {}
                } finally {
                    credentials = null;
                }
            }
            disposed = true;
        }

        public override bool Equals(object value) {
            // Two instances are equal only when both handles exist and their dwLower and dwUpper
            // match. After disposal the handle is null, so Equals returns false even against the
            // same instance.
            if (value == null || !(value is HXH)) return false;
            HXH other = (value as HXH);
            if (credentials == null || other.jZ() == null) return false;
            return credentials.dwLower == other.jZ().dwLower && credentials.dwUpper == other.jZ().dwUpper;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Records the values that B compares against.
        /// </summary>
        public void H(int mode, bool flagA, bool flagB, bool flagC, int options, string textA, string textB, nint handle) {
            keyMode = mode;
            keyFlagA = flagA;
            keyFlagB = flagB;
            keyFlagC = flagC;
            keyOptions = options;
            keyTextA = textA;
            keyTextB = textB;
            keyHandle = handle;
        }

        public bool B(int mode, bool flagA, bool flagB, bool flagC, int options, string textA, string textB, IntPtr handle) {
            // Strings match when both are null or equal by string.Equals, which is ordinal and
            // case-sensitive. nint and IntPtr are the same type, so the handle check is a plain
            // value comparison.
            return keyMode == mode && keyFlagA == flagA && keyFlagB == flagB && keyFlagC == flagC && keyOptions == options && (keyTextA==null&&textA==null||(keyTextA!=null&&keyTextA.Equals(textA))) && (keyTextB==null&&textB==null||(keyTextB!=null&&keyTextB.Equals(textB))) && keyHandle == handle;
        }
    }
}
