/*
 * Wraps a NativeComment so that its text can be read and set through a public property, with each
 * NativeException from the native object rethrown as IPWorksException. Instances are built new,
 * from text, or internally around an existing native object, which the comment list uses when it
 * hands out stored items.
 */
using System;
using System.ComponentModel;
using Asn1Support;
using CertificateTools;


namespace nsoftware.IPWorks {
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class XMLComment : Object, ICloneable, IDisposable, IDescriptiveProps {
		private NativeComment obj;

		public XMLComment() {
			this.obj = null;
			this.obj = new NativeComment();
		}

		public XMLComment(string text) {
			this.obj = null;
			this.obj = new NativeComment(text);
		}

		/// <summary>
		/// Keeps the given reference without copying, so this wrapper and its creator share one
		/// NativeComment.
		/// </summary>
		internal XMLComment(NativeComment obj) {
			this.obj = obj;
		}

		internal NativeComment Unwrap() { return this.obj; }

		[DefaultValue("")]
		public string Text { 
			get { 
				try {
					return obj.GetText();
				}
				catch(NativeException e) { throw new IPWorksException(e); }
			}
			set { 
				try {
					obj.SetText( value );
				}
				catch(NativeException e) { throw new IPWorksException(e); }
			}
		}

		/// <summary>
		/// obj is null afterward, so no other member may be called after this.
		/// </summary>
		public void Dispose() {
			if (obj != null && obj is System.IDisposable) {
				((System.IDisposable) obj).Dispose();
			}
			obj = null;
		}

		/// <summary>This method clones this XMLComment.</summary>
		/// <returns>A clone of the XMLComment.</returns>
		public object Clone() {
			return new XMLComment( (NativeComment) obj.Clone() );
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
