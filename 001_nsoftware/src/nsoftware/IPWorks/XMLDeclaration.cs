/*
 * Wraps a NativeDeclaration and exposes its version, encoding and standalone flag as get/set
 * properties. Each property forwards to the matching native getter or setter and rethrows any
 * NativeException as IPWorksException. Clone copies through the native object's own Clone, and the
 * descriptive-props methods defer to the native object when it implements IDescriptiveProps.
 */
using System;
using System.ComponentModel;
using Asn1Support;
using CertificateTools;


namespace nsoftware.IPWorks {
	/// <summary>
	/// ExpandableObjectConverter lets a property grid expand this object to show its three
	/// properties.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class XMLDeclaration : Object, ICloneable, IDisposable, IDescriptiveProps {
		private NativeDeclaration obj;

		public XMLDeclaration() {
			this.obj = null;
			this.obj = new NativeDeclaration();
		}

		public XMLDeclaration(string version, string encoding, bool standalone) {
			this.obj = null;
			this.obj = new NativeDeclaration(version, encoding, standalone);
		}

		/// <summary>
		/// Stores the reference as given, so disposing this wrapper may also dispose a native
		/// object that others still hold.
		/// </summary>
		internal XMLDeclaration(NativeDeclaration obj) {
			this.obj = obj;
		}

		internal NativeDeclaration Unwrap() { return this.obj; }

		/// <summary>The encoding given in the XML declaration.</summary>
[DefaultValue("utf-8")]
		public string Encoding { 
			// The DefaultValue above is designer and serializer metadata only; the value returned
			// always comes from NativeDeclaration.
			get { 
				try {
					return obj.GetEncoding();
				}
				catch(NativeException e) { throw new IPWorksException(e); }
			}
			set { 
				try {
					obj.SetEncoding( value );
				}
				catch(NativeException e) { throw new IPWorksException(e); }
			}
		}

		/// <summary>The standalone flag of the XML declaration.</summary>
[DefaultValue(true)]
		public bool Standalone { 
			get { 
				try {
					return obj.GetStandalone();
				}
				catch(NativeException e) { throw new IPWorksException(e); }
			}
			set { 
				try {
					obj.SetStandalone( value );
				}
				catch(NativeException e) { throw new IPWorksException(e); }
			}
		}

		/// <summary>The version given in the XML declaration.</summary>
[DefaultValue("1.0")]
		public string Version { 
			get { 
				try {
					return obj.GetVersion();
				}
				catch(NativeException e) { throw new IPWorksException(e); }
			}
			set { 
				try {
					obj.SetVersion( value );
				}
				catch(NativeException e) { throw new IPWorksException(e); }
			}
		}

		/// <summary>
		/// Disposes the native object only if it implements IDisposable, then clears obj, so no
		/// other call on this wrapper may follow.
		/// </summary>
		public void Dispose() {
			if (obj != null && obj is System.IDisposable) {
				((System.IDisposable) obj).Dispose();
			}
			obj = null;
		}

		/// <summary>This method clones this XMLDeclaration.</summary>
		/// <returns>A clone of the XMLDeclaration.</returns>
		public object Clone() {
			return new XMLDeclaration( (NativeDeclaration) obj.Clone() );
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is IDescriptiveProps) {
				return ((IDescriptiveProps) obj).GetDescriptiveProps();
			}
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return obj is IDescriptiveProps && ((IDescriptiveProps) obj).GetShouldSerialize();
		}
	}
}
