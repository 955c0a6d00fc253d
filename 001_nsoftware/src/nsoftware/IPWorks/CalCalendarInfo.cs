/*
 * Wraps a CertificateTools.CalendarProperties object and exposes its calendar fields as
 * properties. Each property forwards to a getter or setter on that inner object and rethrows the
 * library's NativeException as IPWorksException. The generic property list is read through a
 * cursor: set PropertyIndex first, then PropertyName and PropertyValue return the entry at that
 * position, with PropertyCount giving the size. Dispose releases the inner object and clears the
 * reference, so property access and Clone afterwards fail with NullReferenceException instead.
 */
using nsoftware.IPWorks;
using System;
using System.ComponentModel;

namespace nsoftware.IPWorks{
	/// <summary>
	/// ExpandableObjectConverter lets a property grid show these properties as an expandable node
	/// under the owning object.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class CalCalendarInfo : ICloneable, IDisposable, CertificateTools.IDescriptiveProps {
		#region Constructors And Internal Initialization
		
		public CalCalendarInfo() {
			obj = new CertificateTools.CalendarProperties();
		}

		/// <summary>
		/// Adopts the given object without copying, so changes through this wrapper are seen by any
		/// other holder of it, and Dispose here acts on that shared object too.
		/// </summary>
		internal CalCalendarInfo(CertificateTools.CalendarProperties obj) {
			this.obj = obj;
		}
				
		/// <summary>
		/// Returns the same inner instance, not a copy.
		/// </summary>
		internal CertificateTools.CalendarProperties Unwrap() {
			return obj;
		}

		private CertificateTools.CalendarProperties obj;
		#endregion
		#region Properties
		
		///<summary>
		///<para>The color of the calendar.</para>
		///</summary>
		[DefaultValue("")]
		public string Color {
			get {
				try {
					return obj.GetCalendarColor();
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
			set {
				try {
					obj.SetCalendarColor(value);
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
		}
		
		///<summary>
		///<para>The CTag of the calendar.</para>
		///</summary>
		[DefaultValue("")]
		public string CTag {
			get {
				try {
					return obj.GetCtag();
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
			set {
				try {
					obj.SetCtag(value);
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
		}
		
		///<summary>
		///<para>The description of the calendar.</para>
		///</summary>
		[DefaultValue("")]
		public string Description {
			get {
				try {
					return obj.GetCalendarDescription();
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
			set {
				try {
					obj.SetCalendarDescription(value);
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
		}
		
		///<summary>
		///<para>The display name of the calendar.</para>
		///</summary>
		[DefaultValue("")]
		public string DisplayName {
			get {
				try {
					return obj.GetDisplayName();
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
			set {
				try {
					obj.SetDisplayName(value);
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
		}
		
		///<summary>
		///<para>The number of properties.</para>
		///</summary>
		[DefaultValue(0)]
		public int PropertyCount {
			get {
				try {
					return obj.GetCount();
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
		}
		
		///<summary>
		///<para>Indicates the currently selected property.</para>
		///</summary>
		[DefaultValue(0)]
		public int PropertyIndex {
			get {
				try {
					return obj.GetCurrentIndex();
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
			// Moves the cursor that PropertyName and PropertyValue read from. Which indexes are
			// valid, and what happens outside them, is left to the inner object.
			set {
				try {
					obj.SetCurrentIndex(value);
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
		}
		
		///<summary>
		///<para>Retrieves the name of the property for the current index.</para>
		///</summary>
		[DefaultValue("0")]
		public string PropertyName {
			get {
				try {
					return obj.GetCurrentKey();
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
		}
		
		///<summary>
		///<para>Retrieves the value of the property for the current index.</para>
		///</summary>
		[DefaultValue("")]
		public string PropertyValue {
			get {
				try {
					return obj.GetCurrentValue();
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
		}
		
		///<summary>
		///<para>The URL of the calendar.</para>
		///</summary>
		[DefaultValue("")]
		public string URL {
			get {
				try {
					return obj.GetHref();
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
			set {
				try {
					obj.SetHref(value);
				} catch(CertificateTools.NativeException e) {
					throw(new IPWorksException(e));
				}
			}
		}
		
		#endregion
		#region Internal Implementation

		public void Dispose() {
			// A second call finds obj null and returns at once.
			if (obj == null) return;
			if (obj is IDisposable) ((IDisposable) obj).Dispose();
			obj = null;
		}

		/// <summary>
		/// Clones the inner object and wraps the copy through the internal constructor; after
		/// Dispose, obj is null and this throws NullReferenceException.
		/// </summary>
		public object Clone() {
			return new CalCalendarInfo((CertificateTools.CalendarProperties)obj.Clone());
		}

		/// <summary>
		/// Returns the inner object's list when it implements the interface, otherwise an empty
		/// array, which is also the result after Dispose.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is CertificateTools.IDescriptiveProps)
				return ((CertificateTools.IDescriptiveProps) obj).GetDescriptiveProps();
			return new string[]{ };
		}

		/// <summary>
		/// False unless the inner object implements the interface and reports true, so it is also
		/// false after Dispose.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() => obj is CertificateTools.IDescriptiveProps && ((CertificateTools.IDescriptiveProps) obj).GetShouldSerialize();

		#endregion
	}
}
