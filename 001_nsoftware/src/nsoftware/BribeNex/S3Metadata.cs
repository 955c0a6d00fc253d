/*
 * Wraps one MetadataHeader as a name and value pair that property grids can expand. Name and Value
 * forward to the header's accessors and turn NativeException into BribeNexException. The internal
 * constructor and Unwrap share the same header instance with S3MetadataList, so edits through a
 * wrapper reach the stored item.
 */
using System;
using System.ComponentModel;
using CertificateTools;
using Asn1Support;

namespace nsoftware.BribeNex {
	[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
	public class S3Metadata : Object, ICloneable, IDisposable, IDescriptiveProps {
		private MetadataHeader obj;

		public S3Metadata() {
			obj = new MetadataHeader();
		}

		public S3Metadata(string name, string value) {
			obj = new MetadataHeader(name, value);
			
		}

		internal S3Metadata(MetadataHeader obj) {
			this.obj = obj;
		}

		internal MetadataHeader Unwrap() {
			return obj;
		}


		[DefaultValue("")]
		public string Name {
			get {
				try {
					return obj.GetHeaderName();
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
			set {
				try {
					obj.SetHeaderName(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
		}
		[DefaultValue("")]
		public string Value {
			get {
				try {
					return obj.GetHeaderValue();
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
			set {
				try {
					obj.SetHeaderValue(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
		}
		/// <summary>
		/// Disposes the header only when it implements IDisposable, then drops it, after which
		/// property access finds no header.
		/// </summary>
		public void Dispose() {
			if ((obj!=null)&&(obj is IDisposable)) ((IDisposable)obj).Dispose();
			obj = null;
		}

		public object Clone() {
			return new S3Metadata((MetadataHeader)obj.Clone());
		}

		/// <summary>
		/// Yields an empty array here, and false from GetShouldSerialize, when the header does not
		/// implement IDescriptiveProps.
		/// </summary>
		[ System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never) ]
		public string[] GetDescriptiveProps() {
			return (obj is IDescriptiveProps) ? ((IDescriptiveProps)obj).GetDescriptiveProps() : new String[]{};
		}
	
		[ System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never) ]
		public bool GetShouldSerialize() {
			return (obj is IDescriptiveProps) && ((IDescriptiveProps)obj).GetShouldSerialize();
		}
	}
}
