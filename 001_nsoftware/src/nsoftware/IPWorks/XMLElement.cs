/*
 * Wraps an ElementNode and exposes its name, namespace URI, prefix and text as read-only
 * properties, rethrowing each NativeException as IPWorksException. Element lists hand out these
 * wrappers around their stored nodes, and Unwrap gives the node back when a wrapper is added to a
 * list.
 */
using System;
using System.ComponentModel;
using Asn1Support;
using CertificateTools;


namespace nsoftware.IPWorks {
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class XMLElement : Object, ICloneable, IDisposable, IDescriptiveProps {
		private ElementNode obj;

		/// <summary>
		/// No setters exist, so an element built here keeps whatever values ElementNode's own
		/// constructor gives it.
		/// </summary>
		public XMLElement() {
			this.obj = null;
			this.obj = new ElementNode();
		}

		internal XMLElement(ElementNode obj) {
			this.obj = obj;
		}

		internal ElementNode Unwrap() { return this.obj; }

		/// <summary>The name of the element.</summary>
[DefaultValue("")]
		public string Name { 
			get { 
				try {
					return obj.GetName();
				}
				catch(NativeException e) { throw new IPWorksException(e); }
			}
		}

		/// <summary>The namespace of the element.</summary>
[DefaultValue("")]
		public string Namespace { 
			get { 
				try {
					// Namespace reports the namespace URI, not the prefix, which Prefix returns
					// separately.
					return obj.GetNamespaceUri();
				}
				catch(NativeException e) { throw new IPWorksException(e); }
			}
		}

		/// <summary>The prefix of the element.</summary>
[DefaultValue("")]
		public string Prefix { 
			get { 
				try {
					return obj.GetPrefix();
				}
				catch(NativeException e) { throw new IPWorksException(e); }
			}
		}

		/// <summary>The text of the element.</summary>
[DefaultValue("")]
		public string XText { 
			get { 
				try {
					return obj.GetText();
				}
				catch(NativeException e) { throw new IPWorksException(e); }
			}
		}

		public void Dispose() {
			if (obj != null && obj is System.IDisposable) {
				((System.IDisposable) obj).Dispose();
			}
			obj = null;
		}

		/// <summary>This method clones this XMLElement.</summary>
		/// <returns>A clone of the XMLElement.</returns>
		public object Clone() {
			return new XMLElement( (ElementNode) obj.Clone() );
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
			// Returns false when obj is null or does not implement IDescriptiveProps, since the is
			// test fails in both cases.
			return obj is IDescriptiveProps && ((IDescriptiveProps) obj).GetShouldSerialize();
		}
	}
}
