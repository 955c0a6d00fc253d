/*
 * Exposes one stored object listing entry, held as a StorageObjectInfo, through named properties.
 * Each getter and setter calls one accessor on the held object inside a try block that maps
 * NativeException to BribeNexException. S3ObjectList reaches the held object through the internal
 * constructor and Unwrap, which share the instance instead of copying it.
 */
using System;
using System.ComponentModel;
using CertificateTools;
using Asn1Support;

namespace nsoftware.BribeNex {
	/// <summary>
	/// Wrapper over a StorageObjectInfo, expandable in property grids. Only Name and VersionId can
	/// be set here. The other values come from the full constructor or the held object, and native
	/// errors surface as BribeNexException.
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
	public class S3Object : Object, ICloneable, IDisposable, IDescriptiveProps {
		private StorageObjectInfo obj;

		public S3Object() {
			obj = new StorageObjectInfo();
		}

		/// <summary>
		/// Passes the eight values in order to the StorageObjectInfo constructor. Deleted,
		/// LatestVersion and VersionId are not among its parameters.
		/// </summary>
		public S3Object(string name, string lastModified, long size, string storageClass, string ETag, string ownerId, string ownerDisplayName, string uploadId) {
			obj = new StorageObjectInfo(name, lastModified, size, storageClass, ETag, ownerId, ownerDisplayName, uploadId);
			
		}

		internal S3Object(StorageObjectInfo obj) {
			this.obj = obj;
		}

		internal StorageObjectInfo Unwrap() {
			return obj;
		}


		/// <summary>
		/// The properties read accessors whose names differ from the property names. For example,
		/// Deleted reads GetFlagged, ETag reads GetTitle, OwnerId reads GetLocation and UploadId
		/// reads GetVersionId. Follow these accessors, not the names, when tracing a value.
		/// </summary>
		[DefaultValue(false)]
		public bool Deleted {
			get {
				try {
					return obj.GetFlagged();
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
		}
		[DefaultValue("")]
		public string ETag {
			get {
				try {
					return obj.GetTitle();
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
		}
		[DefaultValue("")]
		public string LastModified {
			get {
				try {
					return obj.GetContainer();
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
		}
		/// <summary>
		/// The default attribute only tells designers and serializers which value counts as
		/// unchanged. The actual value still comes from GetEnabled.
		/// </summary>
		[DefaultValue(true)]
		public bool LatestVersion {
			get {
				try {
					return obj.GetEnabled();
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
		}
		[DefaultValue("")]
		public string Name {
			get {
				try {
					return obj.GetObjectKey();
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
			set {
				try {
					obj.SetObjectKey(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
		}
		[DefaultValue("")]
		public string OwnerDisplayName {
			get {
				try {
					return obj.GetChecksum();
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
		}
		[DefaultValue("")]
		public string OwnerId {
			get {
				try {
					return obj.GetLocation();
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
		}
		[DefaultValue(0)]
		public long Size {
			get {
				try {
					return obj.GetSizeBytes();
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
		}
		[DefaultValue("")]
		public string StorageClass {
			get {
				try {
					return obj.GetPrefix();
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
		}
		[DefaultValue("")]
		public string UploadId {
			get {
				try {
					return obj.GetVersionId();
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
		}
		/// <summary>
		/// VersionId is backed by the label accessors, not by GetVersionId, which feeds UploadId
		/// instead.
		/// </summary>
		[DefaultValue("")]
		public string VersionId {
			get {
				try {
					return obj.GetLabel();
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
			set {
				try {
					obj.SetLabel(value);
				}
				catch (NativeException e) {
					throw new BribeNexException(e);
				}
			}
		}
		/// <summary>
		/// Disposes the held object only when it implements IDisposable, then drops it, after which
		/// property reads find no held object.
		/// </summary>
		public void Dispose() {
			if ((obj!=null)&&(obj is IDisposable)) ((IDisposable)obj).Dispose();
			obj = null;
		}

		/// <summary>
		/// Wraps the result of cloning the held object, cast back to StorageObjectInfo, in a new
		/// S3Object.
		/// </summary>
		public object Clone() {
			return new S3Object((StorageObjectInfo)obj.Clone());
		}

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
