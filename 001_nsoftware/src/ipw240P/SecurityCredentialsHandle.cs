/*
 * Wraps a credentials SecHandle so it is freed once through SecurityBase.FreeCredentialsHandle, by
 * Dispose or else by the finalizer. Method b records the settings the credentials were built with,
 * and C checks a new request against them so matching credentials can be recognised. Equals
 * compares wrappers by the handle's dwLower and dwUpper values.
 */
#pragma warning disable 168
#pragma warning disable 1570, 1591
using System;
using System.Security;

using nsoftware.Sys.Internal.Public;
using nsoftware.Sys;

namespace ipw240P {
	/// <summary>
	/// Encapsulates the credentials of a principal within an authentication domain.
	/// </summary>
	internal sealed class SecurityCredentialsHandle : IDisposable {
        private int protocol;
        private bool isServer;
        private bool useMachineStore;
        private bool skipValidation;
        private int flags;
        private string principal;
        private string package;
        private IntPtr authData;
        /// <summary>
        /// Set to null by Release, after which Equals returns false against any other wrapper.
        /// </summary>
        private SecHandle handle = null;
        private bool disposed = false;

        /// <summary>
        /// Constructs a new instance of SecurityCredentialsHandle given a base SecHandle.
        /// </summary>
        /// <param name="handle">A base SecHandle to use for the SecurityCredentialsHandle.</param>
        public SecurityCredentialsHandle(SecHandle handle) {
            this.handle = handle;
        }
        ~SecurityCredentialsHandle() {
            Release(false);
        }
        /// <summary>
        /// Returns the base SecHandle.
        /// </summary>
        /// <returns>The base SecHandle.</returns>
        public SecHandle k() {
            return handle;
        }
        /// <summary>
        /// INTERNAL.
        /// </summary>
        public void Dispose() {
            Release(true);
            System.GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Runs its body once: disposed is set even when handle was already null. A throw from
        /// FreeCredentialsHandle is swallowed, and finally still clears handle, so a later Dispose
        /// does nothing.
        /// </summary>
        private void Release(bool disposing) {
            if (!disposed) {
                if (handle != null) {
                    try {
                        SecurityBase.FreeCredentialsHandle(handle);
                    } catch {
                        // suppress errors on dispose
                    } finally {
                        handle = null;
                    }
                }	// if
            }	// if
            disposed = true;
        }
        
        public override bool Equals(object obj) {
            if (obj == null || !(obj is SecurityCredentialsHandle)) return false;
            else {
                SecurityCredentialsHandle other = obj as SecurityCredentialsHandle;
                // Wrappers holding the same dwLower and dwUpper values are equal even as separate
                // objects.
                if (handle == null || other.k() == null) return false;
                else return handle.dwLower == other.k().dwLower &&
                    handle.dwUpper == other.k().dwUpper;
            }
        }
        public override int GetHashCode() { return base.GetHashCode(); }
        public void b(int protocol, bool isServer, bool useMachineStore, bool skipValidation, int flags, string principal, string package, System.IntPtr authData) {
            this.protocol = protocol;
            this.isServer = isServer;
            this.useMachineStore = useMachineStore;
            this.skipValidation = skipValidation;
            this.flags = flags;
            this.principal = principal;
            this.package = package;
            this.authData = authData;
        }
        
        /// <summary>
        /// True only when every stored value matches. Strings use Equals, so null matches only null
        /// and "Ntlm" differs from "NTLM". authData is compared as a pointer value, not by what it
        /// points to.
        /// </summary>
        public bool C(int protocol, bool isServer, bool useMachineStore, bool skipValidation, int flags, string principal, string package, System.IntPtr authData) {
            return (this.protocol == protocol) && (this.isServer == isServer) && (this.useMachineStore == useMachineStore) && (this.skipValidation == skipValidation) && (this.flags == flags) &&
                ((this.principal == null && principal == null) || (this.principal != null && this.principal.Equals(principal))) &&
                ((this.package == null && package == null) || (this.package != null && this.package.Equals(package))) &&
                (this.authData == authData);
        }
}
}
