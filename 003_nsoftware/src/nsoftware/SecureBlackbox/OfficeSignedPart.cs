using System;
using System.ComponentModel;
using sbb = Core;
namespace nsoftware.SecureBlackbox
{
	///<summary>Represents a signed or unsigned part of an Office document. Please see the <i>SecureBlackbox for .NET Programmer's Guide</i> for more information.</summary>
	public class OfficeSignedPart: ICloneable, IDisposable
#if(!LITE&&!STANDARD)
	, sbb::IDesignerProperties
#endif
	{
		#region Private Fields
		private sbb::OfficeSignedPart2 obj;
		#endregion

		#region Public Interface
		/// <summary>Creates a new instance of OfficeSignedPart.</summary>
		public OfficeSignedPart() {
			obj = new sbb::OfficeSignedPart2();
		}

		internal OfficeSignedPart(sbb::OfficeSignedPart2 obj) {
			this.obj = obj;
		}
		
		internal sbb::OfficeSignedPart2 Unwrap() {
			return obj;
		}

		///<summary>Part MIME type.</summary>
		[DefaultValue("")]
		public string ContentType
		{
			get {
				try {
					return this.obj.GetMimeType();}
				catch(sbb::SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);}	}
		}

		///<summary>Part hashing algorithm.</summary>
		[DefaultValue("Unknown")]
		public string HashAlgorithm
		{
			get {
				try {
					return this.obj.GetHashAlgorithmName();}
				catch(sbb::SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);}	}
		}

		///<summary>Part type.</summary>
		[DefaultValue(false)]
		public bool IsRelationshipPart
		{
			get {
				try {
					return this.obj.GetRelationshipPartFlag();}
				catch(sbb::SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);}	}
		}

		///<summary>Part path.</summary>
		[DefaultValue("")]
		public string Path
		{
			get {
				try {
					return this.obj.GetUri();}
				catch(sbb::SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);}	}
		}

		///<summary>Validity status of the part signature.</summary>
		[DefaultValue(SignatureValidities.svtValid)]
		public SignatureValidities ValidationResult
		{
			get {
				try {
					return (SignatureValidities)this.obj.GetFormatVersion();}
				catch(sbb::SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);}	}
		}


		/// <summary>Releases the resources of this <gridui class="OfficeSignedPart">OfficeSignedPart</gridui>.</summary>
		public void Dispose() {
			if(obj != null && this.obj != null)
				((IDisposable)obj).Dispose();
			obj = null;
		}

		/// <summary>Creates a copy of this object.</summary>
		public object Clone()
		{
			return new OfficeSignedPart((sbb::OfficeSignedPart2)this.obj.CloneObject());
		}

#if(!LITE&&!STANDARD)
		/// <summary>Returns the class properties that need to be serialized at design time.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if(obj is sbb::IDesignerProperties)
				return ((sbb::IDesignerProperties)obj).GetDescriptiveProps();
			return new string[0] {};
		}

		/// <summary>Returns true if any of the class properties need to be serialized at design time.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if(obj is sbb::IDesignerProperties)
				return ((sbb::IDesignerProperties)obj).GetShouldSerialize();
			return false;
		}

#endif
		#endregion
	}
}
