using System;
using System.ComponentModel;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks
{
	// Represents an S3 bucket.
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class S3Bucket : System.ICloneable, System.IDisposable, CertificateTools.IDescriptiveProps
	{
		/// <summary>
		/// The slots follow the four-argument constructor order: first is Name, second
		/// CreationDate, third OwnerId, fourth OwnerDisplayName.
		/// </summary>
		private CertificateTools.ValueHolder obj;
		
		public S3Bucket()
		{
			obj = new CertificateTools.ValueHolder();
		}
		
		public S3Bucket(string name, string creationDate, string ownerId, string ownerDisplayName)
		{
			obj = new CertificateTools.ValueHolder(name, creationDate, ownerId, ownerDisplayName);
		}

		internal S3Bucket(CertificateTools.ValueHolder obj)
		{
			this.obj = obj;
		}

		internal CertificateTools.ValueHolder Unwrap()
		{
			return obj;
		}

		/// <summary>
		/// Timestamp of when the bucket was created in ISO 8601 format.
		/// </summary>
		/// <remarks>
		/// An empty string indicates the information was not available when the bucket list was received.
		/// </remarks>
		[DefaultValue("")]
		public string CreationDate 
		{
			// The properties have no setters, so callers can only read them. Only NativeException
			// is translated into IPWorksException.
			get {
				try {
					return obj.GetSecondValue();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// Name of the bucket, which must be unique.
		/// </summary>
		[DefaultValue("")]
		public string Name 
		{
			get {
				try {
					return obj.GetFirstValue();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// Display name of the bucket's owner.
		/// </summary>
		/// <remarks>
		/// An empty string indicates the information was not available when the bucket list was received.
		/// </remarks>
		[DefaultValue("")]
		public string OwnerDisplayName 
		{
			get {
				try {
					return obj.GetFourthValue();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// ID of the bucket's owner.
		/// </summary>
		/// <remarks>
		/// An empty string indicates the information was not available when the bucket list was received.
		/// </remarks>
		[DefaultValue("")]
		public string OwnerId 
		{
			get {
				try {
					return obj.GetThirdValue();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}


		public void Dispose() 
		{
			// Nulling obj makes a repeated Dispose a no-op. Later property reads or Clone throw
			// NullReferenceException.
			if(obj != null && obj is System.IDisposable)
				((System.IDisposable)obj).Dispose();
			obj = null;		
		}

		public object Clone()
		{
			return new S3Bucket((CertificateTools.ValueHolder)obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			// Both methods below fall back to an empty array or false when the inner object lacks
			// IDescriptiveProps, including after Dispose.
			if(obj is CertificateTools.IDescriptiveProps)
				return ((CertificateTools.IDescriptiveProps)obj).GetDescriptiveProps();
			return new string[] {};
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			if(obj is CertificateTools.IDescriptiveProps)
				return ((CertificateTools.IDescriptiveProps)obj).GetShouldSerialize();
			return false;
		}



	}


}
