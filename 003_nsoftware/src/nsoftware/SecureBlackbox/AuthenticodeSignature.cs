/*
 * Presents a SignatureDetails filled by Verify as a read-only public object. Each getter reads one
 * field and turns SecureBlackboxErrorBase into SecureBlackboxException. Some names differ from the
 * fields they read: ChainValidationResult reads Version, ChainValidationDetails reads Flags, and
 * ValidationLog reads Comment, which Verify fills from the chain check.
 */
using Core;


namespace nsoftware.SecureBlackbox
{
	public class AuthenticodeSignature : System.ICloneable, System.IDisposable, IDesignerProperties
	{
		private SignatureDetails obj;
		
		/// <summary>
		/// Holds the given object by reference, and Dispose disposes that same object. Clone
		/// instead wraps the object returned by CloneObject, so the clone can be disposed
		/// separately.
		/// </summary>
		internal AuthenticodeSignature(SignatureDetails obj) { this.obj = obj; }
		internal SignatureDetails Unwrap() { return obj; }
		
		[System.ComponentModel.DefaultValue(0)]
		public int ChainValidationDetails
		{
			get {
				try {
					return obj.GetFlags();
				} catch(SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[System.ComponentModel.DefaultValue(ChainValidities.cvtValid)]
		public ChainValidities ChainValidationResult
		{
			get {
				try {
					// The stored int is the result of CryptoHelpers.ConvertCertificateValidity,
					// cast to ChainValidities.
					return (ChainValidities)obj.GetVersion();
				} catch(SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[System.ComponentModel.DefaultValue("")]
		public string ClaimedSigningTime
		{
			get {
				try {
					// Comes from the signature's own signing-time field, whereas
					// ValidatedSigningTime is set by Verify only from a timestamp that validated.
					return obj.GetSigningTimeString();
				} catch(SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[System.ComponentModel.DefaultValue("")]
		public string Description
		{
			get {
				try {
					return obj.GetDescription6();
				} catch(SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[System.ComponentModel.DefaultValue(0)]
		public int ErrorCode
		{
			get {
				try {
					return obj.GetErrorCode();
				} catch(SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[System.ComponentModel.DefaultValue("")]
		public string ErrorMessage
		{
			get {
				try {
					return obj.GetErrorMessage();
				} catch(SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[System.ComponentModel.DefaultValue("")]
		public string FileHashAlgorithm
		{
			get {
				try {
					return obj.GetFileDigestAlgorithm();
				} catch(SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[System.ComponentModel.DefaultValue("")]
		public string HashAlgorithm
		{
			get {
				try {
					return obj.GetSignatureDigestAlgorithm();
				} catch(SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		public byte[] SignatureBytes
		{
			get {
				try {
					return obj.GetSignatureValue();
				} catch(SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[System.ComponentModel.DefaultValue(SignatureValidities.svtValid)]
		public SignatureValidities SignatureValidationResult
		{
			get {
				try {
					return (SignatureValidities)obj.GetValidity();
				} catch(SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[System.ComponentModel.DefaultValue(AuthenticodeStatementTypes.acsUnknown)]
		public AuthenticodeStatementTypes StatementType
		{
			get {
				try {
					return (AuthenticodeStatementTypes)obj.GetStatementType();
				} catch(SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[System.ComponentModel.DefaultValue("")]
		public string URL
		{
			get {
				try {
					return obj.GetUrl();
				} catch(SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[System.ComponentModel.DefaultValue("")]
		public string ValidatedSigningTime
		{
			get {
				try {
					return obj.GetValidationTimeString();
				} catch(SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		[System.ComponentModel.DefaultValue("")]
		public string ValidationLog
		{
			get {
				try {
					return obj.GetComment();
				} catch(SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// After Dispose, obj is null.
		/// </summary>
		public void Dispose()
		{
			if(obj != null && obj != null) {
				((System.IDisposable)obj).Dispose();
			}
			obj = null;
		}
		
		public object Clone()
		{
			return new AuthenticodeSignature((SignatureDetails)(obj.CloneObject()));
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			// Designer support is delegated when the wrapped object implements
			// IDesignerProperties; otherwise it reports an empty list and false.
			return (obj is IDesignerProperties) ? ((IDesignerProperties)obj).GetDescriptiveProps() : new string[0];
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			return obj is IDesignerProperties && ((IDesignerProperties)obj).GetShouldSerialize();
		}
	}
}
