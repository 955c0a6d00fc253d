/*
 * Wraps an engine XML declaration and exposes its encoding, standalone flag and version as
 * read-write properties. Every getter and setter forwards to the engine object and rethrows its
 * MailException as IPWorksException. The three-argument constructor hands version, encoding and
 * standalone straight to the engine object.
 */
using System;
using System.ComponentModel;
using TlsHandshake;
using System.Text;

namespace nsoftware.@async.IPWorks {
#pragma warning disable 1591

	public class XMLDeclaration:IDisposable, ICloneable, IDescriptor {
		#region Interal Members
		/// <summary>
		/// The engine declaration behind every property; Dispose sets it to null.
		/// </summary>
		private TlsHandshake.XmlDeclaration obj;
		#endregion

		#region Constructor
		public XMLDeclaration() {
			obj = new TlsHandshake.XmlDeclaration();
		}

		public XMLDeclaration(String version, String encoding, bool standalone) {
			obj = new TlsHandshake.XmlDeclaration(version, encoding, standalone);
		}

		//for interal use only
		internal XMLDeclaration(TlsHandshake.XmlDeclaration obj) {
			this.obj = obj;
		}

		internal TlsHandshake.XmlDeclaration Unwrap() {
		return obj;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The DefaultValue attributes here are designer metadata and do not set the engine
		/// object's initial values.
		/// </summary>
		[DefaultValue("utf-8")]

		public String Encoding {
			get {
				try {
		return obj.GetEncoding();
				}
				catch (TlsHandshake.MailException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
		obj.SetEncoding(value);
				}
				catch (TlsHandshake.MailException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		[DefaultValue(true)]

		public bool Standalone {
			get {
				try {
		return obj.GetStandalone();
				}
				catch (TlsHandshake.MailException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
		obj.SetStandalone(value);
				}
				catch (TlsHandshake.MailException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		[DefaultValue("1.0")]

		public String Version {
			get {
				try {
		return obj.GetVersion();
				}
				catch (TlsHandshake.MailException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
		obj.SetVersion(value);
				}
				catch (TlsHandshake.MailException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion

		#region Methods
		public void Dispose() {
			// The engine object is disposed only if it implements IDisposable, and the reference
			// is dropped in all cases.
			if (obj != null && (object)obj is IDisposable) {
				((IDisposable)(object)obj).Dispose();
			}
			obj = null;
		}

		public Object Clone() {
		// Returns a new wrapper around the engine declaration's own clone.
		return new XMLDeclaration((TlsHandshake.XmlDeclaration)obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string[] GetDescriptiveProps() {
		if ((object)obj is IDescriptor) return ((IDescriptor)(object)obj).GetDescriptiveProps();
		// An engine object without IDescriptor yields an empty property list.
		return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool GetShouldSerialize() {
		return ((object)obj is IDescriptor) && ((IDescriptor)(object)obj).GetShouldSerialize();
		}


		#endregion
}

}
