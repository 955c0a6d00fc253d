/*
 * Wraps one inner object and exposes its values as read-only properties: Address, Port and ID,
 * client software name and close reason, key-exchange, encryption, MAC and compression algorithm
 * names per direction, key sizes, fingerprints, byte totals and Version. Every getter forwards to
 * one method on the inner object and rethrows its zi exceptions as SecureBlackboxException. There
 * are no setters, so nothing in this class changes the values; they reflect whatever state the
 * inner object holds. Instances either create a fresh inner object or adopt one passed in by
 * internal code, and Clone, Dispose and the zx members work as in SFTPListEntry.
 */
namespace nsoftware.SecureBlackbox {
	using System; 
	using System.ComponentModel;

	/// <summary>
	/// ExpandableObjectConverter lets a property grid expand an entry into these read-only
	/// properties.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class SSHClientEntry : System.ICloneable, System.IDisposable, sbx220w.zx {
		/// <summary>
		/// Inner object behind every property; cleared by Dispose.
		/// </summary>
		private sbx220w.im obj = null;
		/// <summary>
		/// A new inner object is created here, so every property reports that object's initial
		/// state rather than the DefaultValue attributes.
		/// </summary>
		public SSHClientEntry() {
			obj = new sbx220w.im();
		}

		/// <summary>
		/// Keeps the given inner object by reference; other holders see the same state, and
		/// disposing this wrapper disposes the object for them too.
		/// </summary>
		internal SSHClientEntry(sbx220w.im obj) {
			this.obj = obj;
		}

		/// <summary>
		/// Returns the same inner object so that list code can store it directly.
		/// </summary>
		internal sbx220w.im Unwrap() {
			return obj;
		}

		[DefaultValue("")]
		public string Address {
			get { 
				// Each getter calls one inner method and turns a zi exception into
				// SecureBlackboxException carrying the original; any other exception propagates
				// unchanged.
				try {
					return obj.U();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string ClientKeyAlgorithm {
			get { 
				try {
					return obj.a();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(0)]
		public int ClientKeyBits {
			get { 
				try {
					return obj.Y();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string ClientKeyFingerprint {
			get { 
				try {
					return obj.x();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string ClientSoftwareName {
			get { 
				try {
					return obj.UG();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string CloseReason {
			get { 
				try {
					return obj.UR();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string CompressionAlgorithmInbound {
			get { 
				try {
					return obj.Uk();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string CompressionAlgorithmOutbound {
			get { 
				try {
					return obj.UO();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string EncryptionAlgorithmInbound {
			get { 
				try {
					return obj.E();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string EncryptionAlgorithmOutbound {
			get { 
				try {
					return obj.p();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		/// <summary>
		/// DefaultValue(-1) makes -1, not 0, the designer default for ID; the value itself always
		/// comes from the inner object.
		/// </summary>
		[DefaultValue(-1)]
		public long ID {
			get { 
				try {
					return obj.O();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(0)]
		public int InboundEncryptionKeyBits {
			get { 
				try {
					return obj.M();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string KexAlgorithm {
			get { 
				try {
					return obj.V();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(0)]
		public int KexBits {
			get { 
				try {
					return obj.f();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string KexLines {
			get { 
				try {
					return obj.UE();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string MacAlgorithmInbound {
			get { 
				try {
					return obj.d();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string MacAlgorithmOutbound {
			get { 
				try {
					return obj.t();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(0)]
		public int OutboundEncryptionKeyBits {
			get { 
				try {
					return obj.R();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(0)]
		public int Port {
			get { 
				try {
					return obj.Q();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string PublicKeyAlgorithm {
			get { 
				try {
					return obj.Uj();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(0)]
		public int ServerKeyBits {
			get { 
				try {
					return obj.UU();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string ServerKeyFingerprint {
			get { 
				try {
					return obj.n();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(0)]
		public long TotalBytesReceived {
			get { 
				try {
					return obj.UL();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(0)]
		public long TotalBytesSent {
			get { 
				try {
					return obj.Up();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		/// <summary>
		/// DefaultValue(2) is only the designer default; the reported Version is whatever the inner
		/// object returns.
		/// </summary>
		[DefaultValue(2)]
		public int Version {
			get { 
				try {
					return obj.UQ();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}
		/// <summary>
		/// Disposes the inner object and nulls obj, so a second call does nothing; later property
		/// reads throw NullReferenceException rather than SecureBlackboxException.
		/// </summary>
		public void Dispose() {

			if (!(obj == null || obj == null)) {
				((IDisposable) obj).Dispose();
			}
			obj = null;
		}
		/// <summary>
		/// Unlike SFTPListEntry.Clone, the inner object is first cast to zs before Q is called, and
		/// the result must be of the inner type or the cast throws InvalidCastException.
		/// </summary>
		public object Clone() {
			return new SSHClientEntry((sbx220w.im) ((sbx220w.zs) obj).Q());
		}

		/// <summary>
		/// Hidden from IntelliSense; forwards to the inner object if it implements zx, else returns
		/// an empty array.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if ((object) obj is sbx220w.zx) {
				return ((sbx220w.zx) (object) obj).GetDescriptiveProps();
			} else return new string[0];
		}

		/// <summary>
		/// Same forwarding as GetDescriptiveProps, with false when the inner object lacks the
		/// interface.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if ((object) obj is sbx220w.zx) {
				return ((sbx220w.zx) (object) obj).GetShouldSerialize();
			} else return false;
		}
	}
}
