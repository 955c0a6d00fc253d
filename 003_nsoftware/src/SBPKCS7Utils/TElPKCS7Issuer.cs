/*
 * Holds the data that names a PKCS7 issuer: a distinguished name, a serial number, a subject key
 * identifier and a type, which defaults to issuer-and-serial-number. Byte arrays pass through
 * CloneArray when set and in Assign. The name object is created in the constructor, kept for the
 * instance's life and freed in Destroy.
 */
using SBUtils;
using SBBufferUtils;

namespace SBPKCS7Utils
{
	/// <summary>
	/// Represents a PKCS7 issuer.
	/// </summary>
	public class TElPKCS7Issuer : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Assign and Reset change this object's contents rather than replacing it, so a reference
		/// taken from Issuer stays the same object until Destroy.
		/// </summary>
		protected internal SBRDN.TElRelativeDistinguishedName FIssuer;
		protected internal byte[] FSerialNumber;
		protected internal byte[] FSubjectKeyIdentifier;
		protected internal TSBPKCS7IssuerType FIssuerType;
		protected internal void SetSerialNumber(byte[] V)
		{
			FSerialNumber = SBBufferUtils.__Global.CloneArray(V);
		}

		protected internal void SetSubjectKeyIdentifier(byte[] V)
		{
			FSubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(V);
		}

		public TElPKCS7Issuer() : base()
		{
			FIssuer = new SBRDN.TElRelativeDistinguishedName();
			FIssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
		}
		
		public override void Destroy()
		{
			// FreeAndNil takes a ref object, so the field goes through a local and the result is
			// written back.
			object a = (object)(FIssuer);
			SBUtils.__Global.FreeAndNil(ref a);
			FIssuer = (SBRDN.TElRelativeDistinguishedName)(a);
			SBUtils.__Global.ReleaseArrays(ref FSerialNumber, ref FSubjectKeyIdentifier);
			base.Destroy();
		}
		
		/// <summary>
		/// Use this method to copy the issuer info from another object.
		/// </summary>
		/// <param name="Source">Source object to be copied.</param>
		public void Assign(TElPKCS7Issuer Source)
		{
			// Source must be non-null, or its fields cannot be read.
			FSerialNumber = SBBufferUtils.__Global.CloneArray(Source.FSerialNumber);
			FIssuer.Assign(Source.FIssuer);
			FIssuerType = Source.IssuerType;
			FSubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(Source.SubjectKeyIdentifier);
		}
		
		/// <summary>
		/// Resets the issuer data to the initial state.
		/// </summary>
		public void Reset()
		{
			// Arrays become empty rather than null, and the type returns to the constructor's
			// default.
			FSerialNumber = SBUtils.__Global.EmptyArray();
			FIssuer.Clear();
			FIssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
			FSubjectKeyIdentifier = SBUtils.__Global.EmptyArray();
		}

		public SBRDN.TElRelativeDistinguishedName Issuer
		{
			get
			{
				return FIssuer;
			}
		}

		public byte[] SerialNumber
		{
			get
			{
				// Returns the stored array itself, so a caller who changes its bytes changes this
				// issuer.
				return FSerialNumber;
			}
			set
			{
				SetSerialNumber(value);
			}
		}

		public byte[] SubjectKeyIdentifier
		{
			get
			{
				return FSubjectKeyIdentifier;
			}
			set
			{
				SetSubjectKeyIdentifier(value);
			}
		}

		public TSBPKCS7IssuerType IssuerType
		{
			get
			{
				return FIssuerType;
			}
			set
			{
				FIssuerType = value;
			}
		}
	}
}
