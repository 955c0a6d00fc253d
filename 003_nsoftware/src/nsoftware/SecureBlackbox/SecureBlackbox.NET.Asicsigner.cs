/*
 * Defines the runtime license lookup for the component, the exception type for the ASiC signer,
 * and the EventArgs classes carried by its events. The license provider first tries a license key
 * saved in the licensing context. If none is found, it asks sbx220w.f.S for one and stores it in
 * the context for later lookups. Each EventArgs class keeps its data in internal fields, which
 * only code in this assembly can fill, and exposes them through public getters. Properties with
 * setters let an event handler write a value back into the args object.
 */
namespace nsoftware.SecureBlackbox {

	using nsoftware.SecureBlackbox;

	#region ArchivewriterExtraValues
	/// <summary> Ensures proper instantiation of SecureBlackbox class. </summary>
	sealed class ArchivewriterExtraValues : System.ComponentModel.LicenseProvider {
		/// <summary>
		/// Returns null when there is no context. In runtime mode with a saved key, it returns a
		/// license built from that key. In every other case it returns a license built from null,
		/// after trying to obtain and save a key.
		/// </summary>
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
			int error = 0;
			sbx220w.K license = null;
	
			if (context != null) {
				if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
					string key = null;
					try {
						// A SecurityException is swallowed, so key stays null and control falls
						// through to the key-fetching branch below.
						key = context.GetSavedLicenseKey(type, null);
					} catch(System.Security.SecurityException){}
					if (key != null) {
						// A "\0" is appended before encoding, so the byte array ends in a zero
						// byte. Encoding.Default depends on the platform: the ANSI code page on
						// .NET Framework and UTF-8 on .NET Core and later.
						license = new sbx220w.K(System.Text.Encoding.Default.GetBytes(key + "\0"));
						// The cast throws InvalidCastException if instance is some other type. A
						// null instance casts to null and then fails on the next assignment.
						Archivewriter c = (Archivewriter) instance;
						// Copies the saved key onto the component instance before the license is
						// returned.
						c.RuntimeLicense = key;
					}
					if (license != null)
						return license;
				}
				// License is always null here, because a runtime call that found a key has already
				// returned. This branch runs in design-time mode, or at runtime when no key was
				// saved.
				if (license == null) {
					string key = null;
					try {
						// Any exception from this call is caught and leaves key null, so nothing
						// is saved.
						key = sbx220w.f.S(821, type, ref error);
					} catch(System.Exception){}
					if (key != null) {
						// Stores the key in the context, which is where a later runtime call reads
						// it back with GetSavedLicenseKey.
						context.SetSavedLicenseKey(type, key);
					}
				}
	
				// This is returned whether or not a key was found and saved above.
				return new sbx220w.K(null);
			} else {
				return null;
			}
	
	
		}
	}	
	#endregion
	

	#region SecureBlackboxAsicsignerException
	/// <summary>
	/// Serializable together with the protected SerializationInfo constructor lets the exception be
	/// rebuilt by serialization. GetObjectData adds no fields of its own and defers to the base.
	/// </summary>
	[System.Serializable]
	public class SecureBlackboxAsicsignerException : SecureBlackboxException {
		public SecureBlackboxAsicsignerException() {
		}
		public SecureBlackboxAsicsignerException(string msg) : base(msg) {
		}
		public SecureBlackboxAsicsignerException(string msg, System.Exception e) : base(msg, e) {
		}
		protected SecureBlackboxAsicsignerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
		}
		[System.Security.SecurityCritical]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
		}
		/// <summary>
		/// Only code in this assembly can build the exception from an sbx220w.zi value, which is
		/// passed unchanged to the base constructor.
		/// </summary>
		internal SecureBlackboxAsicsignerException(sbx220w.zi e) : base(e) {
		}
	}
	#endregion
	
	
	#region AsicsignerSupercoreInterceptEventArgs
	/// <summary>
	/// Unlike the other args classes, Charset here is a public settable property backed by a field.
	/// OpId, Id and Obj are read-only; Obj is typed object, so handlers must cast it.
	/// </summary>
	public class AsicsignerSupercoreInterceptEventArgs : System.EventArgs {
		internal string _charset = null;
		internal string _id = null;
		internal object _obj = null;
		internal int _opId = 0;
	
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public object Obj { get { return _obj; } }
		
		public string Charset { get { return _charset; } set { _charset = value; } }
	}
	#endregion
	
	
	#region AsicsignerChainElementDownloadEventArgs
	/// <summary>
	/// Action is the only member a handler can change; it starts at 0 unless the internal field is
	/// set first.
	/// </summary>
	public class AsicsignerChainElementDownloadEventArgs : System.EventArgs {
		internal string Charset = null;
		internal int _Kind = 0;
		internal string _CertRDN = null;
		internal string _CACertRDN = null;
		internal string _Location = null;
		internal int _Action = 0;
		
	
		public int Kind { get { return _Kind; } }
		public string CertRDN { get { return _CertRDN; } }
		public string CACertRDN { get { return _CACertRDN; } }
		public string Location { get { return _Location; } }
		public int Action { get { return _Action; } set { _Action = value; } }
		
	}
	#endregion
	
	
	#region AsicsignerChainElementNeededEventArgs
	/// <summary>
	/// Kind, CertRDN and CACertRDN are all read-only, so this args class carries data to the
	/// handler and nothing back.
	/// </summary>
	public class AsicsignerChainElementNeededEventArgs : System.EventArgs {
		internal string Charset = null;
		internal int _Kind = 0;
		internal string _CertRDN = null;
		internal string _CACertRDN = null;
		
	
		public int Kind { get { return _Kind; } }
		public string CertRDN { get { return _CertRDN; } }
		public string CACertRDN { get { return _CACertRDN; } }
		
	}
	#endregion
	
	
	#region AsicsignerChainElementStoreEventArgs
	/// <summary>
	/// Body is returned as the same array reference held in the field, so a handler that changes
	/// its bytes changes the args' copy. URI is the only settable member.
	/// </summary>
	public class AsicsignerChainElementStoreEventArgs : System.EventArgs {
		internal string Charset = null;
		internal int _Kind = 0;
		internal byte[] _Body = null;
		internal string _URI = null;
		
	
		public int Kind { get { return _Kind; } }
		public byte[] Body { get { return _Body; } }
		public string URI { get { return _URI; } set { _URI = value; } }
		
	}
	#endregion
	
	
	#region AsicsignerErrorEventArgs
	/// <summary>
	/// Read-only pair of an integer code and its text, both defaulting to 0 and null.
	/// </summary>
	public class AsicsignerErrorEventArgs : System.EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
		
	
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		
	}
	#endregion
	
	
	#region AsicsignerExternalSignEventArgs
	/// <summary>
	/// All members are strings. Only SignedData is settable, and it starts as null.
	/// </summary>
	public class AsicsignerExternalSignEventArgs : System.EventArgs {
		internal string Charset = null;
		internal string _OperationId = null;
		internal string _HashAlgorithm = null;
		internal string _Pars = null;
		internal string _Data = null;
		internal string _SignedData = null;
		
	
		public string OperationId { get { return _OperationId; } }
		public string HashAlgorithm { get { return _HashAlgorithm; } }
		public string Pars { get { return _Pars; } }
		public string Data { get { return _Data; } }
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
		
	}
	#endregion
	
	
	#region AsicsignerFileExtractionStartEventArgs
	/// <summary>
	/// Extract defaults to false and DestFile to null until the internal fields or a handler set
	/// them.
	/// </summary>
	public class AsicsignerFileExtractionStartEventArgs : System.EventArgs {
		internal string Charset = null;
		internal string _FileName = null;
		internal long _FileSize = 0;
		internal string _ModDate = null;
		internal bool _Extract = false;
		internal string _DestFile = null;
		
	
		public string FileName { get { return _FileName; } }
		public long FileSize { get { return _FileSize; } }
		public string ModDate { get { return _ModDate; } }
		public bool Extract { get { return _Extract; } set { _Extract = value; } }
		public string DestFile { get { return _DestFile; } set { _DestFile = value; } }
		
	}
	#endregion
	
	
	#region AsicsignerNotificationEventArgs
	/// <summary>
	/// EventID and EventParam are read-only strings.
	/// </summary>
	public class AsicsignerNotificationEventArgs : System.EventArgs {
		internal string Charset = null;
		internal string _EventID = null;
		internal string _EventParam = null;
		
	
		public string EventID { get { return _EventID; } }
		public string EventParam { get { return _EventParam; } }
		
	}
	#endregion
	
	
	#region AsicsignerSignatureValidatedEventArgs
	/// <summary>
	/// SerialNumber and SubjectKeyID hand out the stored arrays directly rather than copies.
	/// </summary>
	public class AsicsignerSignatureValidatedEventArgs : System.EventArgs {
		internal string Charset = null;
		internal int _Index = 0;
		internal string _IssuerRDN = null;
		internal byte[] _SerialNumber = null;
		internal byte[] _SubjectKeyID = null;
		internal int _ValidationResult = 0;
		
	
		public int Index { get { return _Index; } }
		public string IssuerRDN { get { return _IssuerRDN; } }
		public byte[] SerialNumber { get { return _SerialNumber; } }
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		public int ValidationResult { get { return _ValidationResult; } }
		
	}
	#endregion
	
	
	#region AsicsignerTimestampRequestEventArgs
	/// <summary>
	/// TimestampResponse and SuppressDefault are the two writable members; SuppressDefault starts
	/// as false.
	/// </summary>
	public class AsicsignerTimestampRequestEventArgs : System.EventArgs {
		internal string Charset = null;
		internal string _TSA = null;
		internal string _TimestampRequest = null;
		internal string _TimestampResponse = null;
		internal bool _SuppressDefault = false;
		
	
		public string TSA { get { return _TSA; } }
		public string TimestampRequest { get { return _TimestampRequest; } }
		public string TimestampResponse { get { return _TimestampResponse; } set { _TimestampResponse = value; } }
		public bool SuppressDefault { get { return _SuppressDefault; } set { _SuppressDefault = value; } }
		
	}
	#endregion
	
	
	#region AsicsignerTLSCertNeededEventArgs
	/// <summary>
	/// Host and CANames are read-only strings.
	/// </summary>
	public class AsicsignerTLSCertNeededEventArgs : System.EventArgs {
		internal string Charset = null;
		internal string _Host = null;
		internal string _CANames = null;
		
	
		public string Host { get { return _Host; } }
		public string CANames { get { return _CANames; } }
		
	}
	#endregion
	
	
	#region AsicsignerTLSCertValidateEventArgs
	/// <summary>
	/// Accept defaults to false, so it stays false unless a handler or the internal field sets it.
	/// </summary>
	public class AsicsignerTLSCertValidateEventArgs : System.EventArgs {
		internal string Charset = null;
		internal string _ServerHost = null;
		internal string _ServerIP = null;
		internal bool _Accept = false;
		
	
		public string ServerHost { get { return _ServerHost; } }
		public string ServerIP { get { return _ServerIP; } }
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		
	}
	#endregion
	
	
	#region AsicsignerTLSEstablishedEventArgs
	/// <summary>
	/// Abort defaults to false; ConnectionId returns the stored array reference.
	/// </summary>
	public class AsicsignerTLSEstablishedEventArgs : System.EventArgs {
		internal string Charset = null;
		internal string _Host = null;
		internal string _Version = null;
		internal string _Ciphersuite = null;
		internal byte[] _ConnectionId = null;
		internal bool _Abort = false;
		
	
		public string Host { get { return _Host; } }
		public string Version { get { return _Version; } }
		public string Ciphersuite { get { return _Ciphersuite; } }
		public byte[] ConnectionId { get { return _ConnectionId; } }
		public bool Abort { get { return _Abort; } set { _Abort = value; } }
		
	}
	#endregion
	
	
	#region AsicsignerTLSShutdownEventArgs
	/// <summary>
	/// Carries only the host name, read-only.
	/// </summary>
	public class AsicsignerTLSShutdownEventArgs : System.EventArgs {
		internal string Charset = null;
		internal string _Host = null;
		
	
		public string Host { get { return _Host; } }
		
	}
	#endregion
}
