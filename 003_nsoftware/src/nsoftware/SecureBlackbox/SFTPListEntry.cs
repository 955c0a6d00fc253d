/*
 * Wraps a single inner object and exposes its values as typed, settable properties: Name,
 * LongName, Path and Owner, three times as strings, Size, FileType, Directory, and nine
 * read/write/execute flags for user, group and other. Every getter and setter forwards straight to
 * one method on the inner object and turns that object's zi exceptions into
 * SecureBlackboxException, while other exception types pass through untouched. An instance either
 * creates its own inner object or adopts one handed in by internal code such as the list class.
 * Clone wraps whatever the inner object's Q method returns, and Dispose releases the inner object
 * and clears the reference.
 */
namespace nsoftware.SecureBlackbox {
	using System; 
	using System.ComponentModel;

	/// <summary>
	/// ExpandableObjectConverter lets a property grid show an entry as an expandable node listing
	/// these properties.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class SFTPListEntry : System.ICloneable, System.IDisposable, sbx220w.zx {
		/// <summary>
		/// The single inner object behind every property; Dispose sets it to null.
		/// </summary>
		private sbx220w.ic obj = null;
		/// <summary>
		/// Starts from a new inner object, so initial property values are whatever that object
		/// reports; the DefaultValue attributes only inform designers and serializers and set
		/// nothing.
		/// </summary>
		public SFTPListEntry() {
			obj = new sbx220w.ic();
		}

		/// <summary>
		/// Adopts the given inner object by reference without copying it, so changes made here are
		/// seen by every other holder, such as the list it was read from, and disposing this
		/// wrapper disposes that shared object too.
		/// </summary>
		internal SFTPListEntry(sbx220w.ic obj) {
			this.obj = obj;
		}

		/// <summary>
		/// Returns the very same inner object, which lets the list classes store inner objects
		/// rather than wrappers.
		/// </summary>
		internal sbx220w.ic Unwrap() {
			return obj;
		}

		[DefaultValue("")]
		public string ATime {
			get { 
				// Pattern shared by every accessor in this class: call one inner method and
				// rethrow its zi exception as SecureBlackboxException built from the original.
				try {
					return obj.J();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.a(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string CTime {
			get { 
				try {
					return obj.U();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.J(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(false)]
		public bool Directory {
			get { 
				try {
					return obj.Yx();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.QG(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(SFTPFileTypes.cftUnknown)]
		public SFTPFileTypes FileType {
			get { 
				try {
					// The int from the inner object is cast with no range check, so an unlisted
					// value comes back as a bare numeric SFTPFileTypes instead of an error; the
					// setter sends the enum's underlying int back.
					return (SFTPFileTypes) obj.C();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.U((int) value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(false)]
		public bool GroupExecute {
			get { 
				try {
					return obj.YO();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.Qy(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(false)]
		public bool GroupRead {
			get { 
				try {
					return obj.R();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.i(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(false)]
		public bool GroupWrite {
			get { 
				try {
					return obj.H();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.x(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string LongName {
			get { 
				try {
					return obj.Y();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.n(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string MTime {
			get { 
				try {
					return obj.l();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.H(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string Name {
			get { 
				try {
					return obj.O();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.Q(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(false)]
		public bool OtherExecute {
			get { 
				try {
					return obj.YI();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.QO(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(false)]
		public bool OtherRead {
			get { 
				try {
					return obj.YY();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.QQ(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(false)]
		public bool OtherWrite {
			get { 
				try {
					return obj.Yd();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.Qn(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string Owner {
			get { 
				try {
					return obj.b();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.K(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue("")]
		public string Path {
			get { 
				try {
					return obj.d();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.O(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(0)]
		public long Size {
			get { 
				try {
					return obj.x();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.f(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(false)]
		public bool UserExecute {
			get { 
				try {
					return obj.E();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.b(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(false)]
		public bool UserRead {
			get { 
				try {
					return obj.p();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.p(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}

		[DefaultValue(false)]
		public bool UserWrite {
			get { 
				try {
					return obj.n();;
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
			set { 
				try {
					obj.E(value);
				}
				catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e); 
				}
			}
		}
		/// <summary>
		/// A second call finds obj null and skips the release, so repeated Dispose is harmless;
		/// property access after Dispose dereferences null and throws NullReferenceException, which
		/// the catch blocks do not convert.
		/// </summary>
		public void Dispose() {

			if (!(obj == null || obj == null)) {
				((IDisposable) obj).Dispose();
			}
			obj = null;
		}
		/// <summary>
		/// The result of Q must be of the inner type or the cast throws InvalidCastException, and
		/// unlike the properties no zi conversion happens here.
		/// </summary>
		public object Clone() {
			return new SFTPListEntry((sbx220w.ic) obj.Q());
		}

		/// <summary>
		/// Hidden from IntelliSense; forwards to the inner object when it implements the same zx
		/// interface, otherwise reports an empty array.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if ((object) obj is sbx220w.zx) {
				return ((sbx220w.zx) (object) obj).GetDescriptiveProps();
			} else return new string[0];
		}

		/// <summary>
		/// Same forwarding as GetDescriptiveProps, falling back to false when the inner object
		/// lacks the interface.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if ((object) obj is sbx220w.zx) {
				return ((sbx220w.zx) (object) obj).GetShouldSerialize();
			} else return false;
		}
	}
}
