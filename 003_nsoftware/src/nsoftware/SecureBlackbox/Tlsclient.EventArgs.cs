/*
 * Defines the license provider for the Symmetriccrypto component and the event-argument classes
 * for the TLS client's events. Each event class keeps its values in internal fields that code in
 * the same assembly fills in, and handlers read them through get-only properties. The few settable
 * properties (Charset, SignedData, Accept, Abort) are the only way a handler can hand a value back
 * through the arguments object.
 */
using System;
using System.ComponentModel;
using nsoftware;

namespace nsoftware.SecureBlackbox {
    #region Extra Values
	/// <summary>
	/// GetLicense tries a key saved in the license context first, at runtime only. If none is
	/// found, it computes a key, stores it in the context, and returns a fresh license object.
	/// </summary>
	internal sealed class SymmetriccryptoExtraValues : System.ComponentModel.LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			// Passed by reference to the key computation below; nothing in this method reads it
			// afterwards.
			int ret_code_ = (int) 0;
			sbx220w.K l = null;
			// With no context there is nowhere to read or save a key, so null is returned instead
			// of a license object.
			if (null == context) {
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string cached_key = null;
				// A SecurityException while reading the saved key is swallowed, which leaves
				// cached_key null and falls through to computing a key.
				try {
					cached_key = context.GetSavedLicenseKey(type, null);
				}
				catch(System.Security.SecurityException ) {
				}
				if (null != cached_key) {
					// The key is encoded with the default code page plus one trailing NUL
					// character, so "abc" becomes four bytes. The cast below throws if instance is
					// not a Symmetriccrypto, and a null instance fails on the property assignment.
					l = new sbx220w.K(System.Text.Encoding.Default.GetBytes(cached_key + "\x0"));
					Symmetriccrypto ctl_ = (Symmetriccrypto) instance;
					ctl_.RuntimeLicense = cached_key;
				}
				// l is set only when a cached key was found, so this early return is the
				// cached-key path.
				if (null != l) {
					return l;
				}
			}
			// Reached at design time, or at runtime with no saved key; in both cases l is still
			// null here.
			if (null == l) {
				string saved_lic_ = null;
				// Any exception from the computation is swallowed, so a failure leaves saved_lic_
				// null and nothing is saved.
				try {
					saved_lic_ = sbx220w.f.S(404, type, ref ret_code_);
				}
				catch (Exception ) {
				}
				if (null != saved_lic_) {
					// Saving the key lets a later runtime call find it through GetSavedLicenseKey
					// above.
					context.SetSavedLicenseKey(type, saved_lic_);
				}
			}
			// This object is built from null whether or not a key was saved.
			return new sbx220w.K(null);
		}
	}
    #endregion

    #region TlsclientEventArgs Classes

    /// <summary>
    /// OpId, Id and Obj are read-only to handlers; only Charset can also be assigned.
    /// </summary>
    public class TlsclientSupercoreInterceptEventArgs : EventArgs {
        internal int _opId;
        public int OpId {
            get {
                 return this._opId; 
            }
        }
        internal string _charset = null;
        public string Charset {
            set {
                this._charset = value; 
            }
            get {
                 return this._charset; 
            }
        }
        internal string _id = null;
        public string Id {
            get {
                 return this._id; 
            }
        }
        internal Object _obj = null;
        public Object Obj {
            get {
                 return this._obj; 
            }
        }
    }



    public class TlsclientErrorEventArgs : EventArgs {
        /// <summary>
        /// Internal and not exposed through a property, unlike the settable Charset in the
        /// intercept event arguments.
        /// </summary>
        internal string Charset = null;

        internal int _ErrorCode = 0;
        public int ErrorCode {
            get {
                return this._ErrorCode; 
            }
        }
        internal string _Description = null;
        public string Description {
            get {
                return this._Description; 
            }
        }
    }

    /// <summary>
    /// Every property except SignedData is read-only input; a handler assigns SignedData to return
    /// its result.
    /// </summary>
    public class TlsclientExternalSignEventArgs : EventArgs {
        internal string Charset = null;

        internal string _OperationId = null;
        public string OperationId {
            get {
                return this._OperationId; 
            }
        }
        internal string _HashAlgorithm = null;
        public string HashAlgorithm {
            get {
                return this._HashAlgorithm; 
            }
        }
        internal string _Pars = null;
        public string Pars {
            get {
                return this._Pars; 
            }
        }
        internal string _Data = null;
        public string Data {
            get {
                return this._Data; 
            }
        }
        /// <summary>
        /// Remains null unless a handler assigns it.
        /// </summary>
        internal string _SignedData = null;
        public string SignedData {
            set {
                this._SignedData = value; 
            }
            get {
                return this._SignedData; 
            }
        }
    }

    public class TlsclientNotificationEventArgs : EventArgs {
        internal string Charset = null;

        internal string _EventID = null;
        public string EventID {
            get {
                return this._EventID; 
            }
        }
        internal string _EventParam = null;
        public string EventParam {
            get {
                return this._EventParam; 
            }
        }
    }

    public class TlsclientTLSCertNeededEventArgs : EventArgs {
        internal string Charset = null;

        internal string _Host = null;
        public string Host {
            get {
                return this._Host; 
            }
        }
        internal string _CANames = null;
        public string CANames {
            get {
                return this._CANames; 
            }
        }
    }

    /// <summary>
    /// Accept starts false, so the value stays false unless a handler sets it to true.
    /// </summary>
    public class TlsclientTLSCertValidateEventArgs : EventArgs {
        internal string Charset = null;

        internal string _ServerHost = null;
        public string ServerHost {
            get {
                return this._ServerHost; 
            }
        }
        internal string _ServerIP = null;
        public string ServerIP {
            get {
                return this._ServerIP; 
            }
        }
        internal bool _Accept = false;
        public bool Accept {
            set {
                this._Accept = value; 
            }
            get {
                return this._Accept; 
            }
        }
    }

    public class TlsclientTLSEstablishedEventArgs : EventArgs {
        internal string Charset = null;

        internal string _Host = null;
        public string Host {
            get {
                return this._Host; 
            }
        }
        internal string _Version = null;
        public string Version {
            get {
                return this._Version; 
            }
        }
        internal string _Ciphersuite = null;
        public string Ciphersuite {
            get {
                return this._Ciphersuite; 
            }
        }
        internal byte[] _ConnectionId = null;
        public byte[] ConnectionId {
            get {
                return this._ConnectionId; 
            }
        }
        /// <summary>
        /// Abort starts false; setting it is the handler's only writable output in this event.
        /// </summary>
        internal bool _Abort = false;
        public bool Abort {
            set {
                this._Abort = value; 
            }
            get {
                return this._Abort; 
            }
        }
    }

    public class TlsclientTLSHandshakeEventArgs : EventArgs {
        internal string Charset = null;

        internal string _Host = null;
        public string Host {
            get {
                return this._Host; 
            }
        }
        /// <summary>
        /// Same default-false Abort flag as in the established-connection event.
        /// </summary>
        internal bool _Abort = false;
        public bool Abort {
            set {
                this._Abort = value; 
            }
            get {
                return this._Abort; 
            }
        }
    }

    /// <summary>
    /// Carries the host and the hint, both read-only, with no writable output.
    /// </summary>
    public class TlsclientTLSPSKEventArgs : EventArgs {
        internal string Charset = null;

        internal string _Host = null;
        public string Host {
            get {
                return this._Host; 
            }
        }
        internal string _Hint = null;
        public string Hint {
            get {
                return this._Hint; 
            }
        }
    }

    /// <summary>
    /// Only the host is carried, and a handler cannot set anything back.
    /// </summary>
    public class TlsclientTLSShutdownEventArgs : EventArgs {
        internal string Charset = null;

        internal string _Host = null;
        public string Host {
            get {
                return this._Host; 
            }
        }
    }
    #endregion
}
