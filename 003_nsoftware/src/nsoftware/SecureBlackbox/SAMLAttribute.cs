/*
 * Public face of one SAML attribute: each property forwards to the matching Get or Set method of a
 * NativeSamlAttribute and rethrows SecureBlackboxErrorBase as SecureBlackboxException. Unwrap lets
 * list wrappers reach the native object. Clone wraps the result of CloneObject, and the designer
 * methods defer to the native object when it implements IDesignerProperties.
 */
using Core;
using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>Holds a SAML attribute.</summary>
	public class SAMLAttribute : ICloneable, IDisposable, IDesignerProperties {
		/// <summary>
		/// Created by the public constructor or passed in through the internal one; Dispose sets it
		/// to null.
		/// </summary>
		private NativeSamlAttribute obj;
		public SAMLAttribute() { obj = new NativeSamlAttribute();  }
		/// <summary>
		/// Stores the given object without copying, so edits through this wrapper change it in
		/// place, and Unwrap returns that same reference.
		/// </summary>
		internal SAMLAttribute(NativeSamlAttribute obj) { this.obj = obj;  }

		internal NativeSamlAttribute Unwrap() { return obj; }


		/// <summary>Friendly name of this attribute.</summary>
		[System.ComponentModel.DefaultValue("")]
		public string FriendlyName {
			get {
                    try {
                        return obj.GetFriendlyName();
                    } catch (SecureBlackboxErrorBase ex) {
                        // Errors from the native layer surface as SecureBlackboxException, with
                        // the original passed to its constructor.
                        throw new SecureBlackboxException(ex);
                    }
                  }
			set {
                    try {
                        obj.SetFriendlyName(value);
                    } catch (SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
         } 


		/// <summary>Name of this attribute.</summary>
		[System.ComponentModel.DefaultValue("")]
		public string Name {
			get {
                    try {
                        return obj.GetName();
                    } catch (SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                  }
			set {
                    try {
                        obj.SetName(value);
                    } catch (SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
         } 


		/// <summary>Name format of this attribute.</summary>
		[System.ComponentModel.DefaultValue("")]
		public string NameFormat {
			get {
                    try {
                        return obj.GetNameFormat();
                    } catch (SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                  }
			set {
                    try {
                        obj.SetNameFormat(value);
                    } catch (SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
         } 


		/// <summary>Zero-based index of the statement this attribute belongs to.</summary>
		[System.ComponentModel.DefaultValue(-1)]
		public int StatementIndex {
			// The -1 default matches the value NativeSamlAttribute's constructor assigns.
			get {
                    try {
                        return obj.GetStatementIndex();
                    } catch (SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                  }
			set {
                    try {
                        obj.SetStatementIndex(value);
                    } catch (SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
         } 


		/// <summary>Values of this attribute as a CRLF-separated attribute value list.</summary>
		[System.ComponentModel.DefaultValue("")]
		public string Values {
			// ExportNative reads each line of this text as 'ContentType=...;Value=...'. Any line
			// not in that form is exported whole with content type xs:string.
			get {
                    try {
                        return obj.GetValues();
                    } catch (SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                  }
			set {
                    try {
                        obj.SetValues(value);
                    } catch (SecureBlackboxErrorBase ex) {
                        throw new SecureBlackboxException(ex);
                    }
                }
         } 



		/// <summary>
		/// After the first call obj is null, so a second Dispose skips the native Dispose.
		/// </summary>
		public void Dispose() {
			if ((obj != null)&&(obj != null)) {
				obj.Dispose(); 
				}
			obj = null;
			}

		/// <summary>
		/// The copy gets its own wrapper around whatever CloneObject returns, cast to
		/// NativeSamlAttribute.
		/// </summary>
		public object Clone() { return new SAMLAttribute((NativeSamlAttribute)(obj.CloneObject()));  }


		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() 
		{
			// An empty array comes back when the native object does not implement
			// IDesignerProperties.
			if (obj is IDesignerProperties) { 
				return ((IDesignerProperties) obj).GetDescriptiveProps();
			} else {
			return new string[] {};
			}
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// Reports false when the native object does not implement IDesignerProperties.
			return (obj is IDesignerProperties) ? ((IDesignerProperties) obj).GetShouldSerialize() : false; 
		}
	}
}
