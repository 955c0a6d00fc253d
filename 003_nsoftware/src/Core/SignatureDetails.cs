/*
 * Holds the details of one signature as a cloneable value object. AssignSignature fills it from an
 * Authenticode signature record, CopyFrom copies it from another instance, and Reset restores the
 * defaults. The constructor creates the signer issuer object in FSigner once and keeps it for the
 * object's life. AssignSignature, CopyFrom and Reset change its contents in place, and
 * DisposeManaged releases it. Dates and the signature value pass through the clone helpers, while
 * strings and numbers are assigned directly.
 */
using System;

namespace Core
{
    public class SignatureDetails: CloneableItem
	{
		protected internal int Flags;
		protected internal int Version;
		protected internal System.DateTime SigningTime;
		protected internal string Description;
		protected internal int ErrorCode;
		protected internal string ErrorMessage;
		protected internal string FileDigestAlgorithm;
		protected internal string SignatureDigestAlgorithm;
		protected internal byte[] SignatureValue;
		protected internal int Validity;
		/// <summary>
		/// Within this class it is assigned only by the constructor and DisposeManaged; the other
		/// methods change its contents through Assign and Reset.
		/// </summary>
		protected internal SBPKCS7Utils.TElPKCS7Issuer FSigner;
		protected internal int StatementType;
		protected internal string Url;
		protected internal System.DateTime ValidationTime;
		protected internal string Comment;

		/// <summary>
		/// Converts each source value to this object's form. The file digest algorithm goes through
		/// GetDigestAlgorithm before being named, the signature digest algorithm is named directly,
		/// and ValidityToValidationResult maps the validity. Flags, Version, ValidationTime and
		/// Comment keep whatever they held before the call.
		/// </summary>
		protected internal void AssignSignature(SBAuthenticode.TTalveLixSignature Source)
		{
			SigningTime = SBDateUtils.__Global.DateTimeClone( Source.SigningTime);
			Description = Source.Description;
			ErrorCode = Source.ErrorCode;
			ErrorMessage = Source.ErrorMessage;
			FileDigestAlgorithm = CryptoHelpers.GetHashAlgorithmName( SBAuthenticode.__Global.GetDigestAlgorithm( Source.FileDigestAlgorithm));
			SignatureDigestAlgorithm = CryptoHelpers.GetHashAlgorithmName ( Source.SignatureDigestAlgorithm);
			SignatureValue = SBBufferUtils.__Global.CloneArray( Source.SignatureValue);
			Validity = CommonHelpers.ValidityToValidationResult( Source.Validity);
			StatementType = (int) Source.StatementType;
			Url = Source.URL;
			FSigner.Assign( Source.Signer);
		}

		/// <summary>
		/// Version starts at 3 and Validity at 1, strings become ValueUtilities.Empty(), dates
		/// become the zero date, and the signature value becomes EmptyBytes. FSigner must already
		/// exist here, because its Reset is called at the end.
		/// </summary>
		protected internal void Reset()
		{
			Flags = 0;
			Version = 3;
			Comment = "";
			SigningTime = ValueUtilities.ZeroDate();
			Description = ValueUtilities.Empty();
			ErrorCode = 0;
			ErrorMessage = ValueUtilities.Empty();
			FileDigestAlgorithm = ValueUtilities.Empty();
			SignatureDigestAlgorithm = ValueUtilities.Empty();
			SignatureValue = ValueUtilities.EmptyBytes();
			Validity = 1;
			StatementType = 0;
			Url = ValueUtilities.Empty();
			ValidationTime = ValueUtilities.ZeroDate();
			Comment = ValueUtilities.Empty();
			FSigner.Reset();
		}

		/// <summary>
		/// A null source resets this object instead of copying, and a source of any other type goes
		/// to ThrowInvalidObjectType. The base state is copied before the fields. Both dates go
		/// through DateTimeClone and the signature value through CloneBytes, while FSigner receives
		/// the source signer through Assign.
		/// </summary>
		public override void CopyFrom(CloneableItem source)
		{
 			SignatureDetails __this = this;

			if ( source == null)
			{
				__this.Reset();
				return;
			}
			if ( !( source is SignatureDetails) )
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			base.CopyFrom( source);
			Flags = ((SignatureDetails) source).Flags;
			Version = ((SignatureDetails) source).Version;
			SigningTime = SBDateUtils.__Global.DateTimeClone( ((SignatureDetails) source).SigningTime);
			Description = ((SignatureDetails) source).Description;
			ErrorCode = ((SignatureDetails) source).ErrorCode;
			ErrorMessage = ((SignatureDetails) source).ErrorMessage;
			FileDigestAlgorithm = ((SignatureDetails) source).FileDigestAlgorithm;
			SignatureDigestAlgorithm = ((SignatureDetails) source).SignatureDigestAlgorithm;
			SignatureValue = ValueUtilities.CloneBytes( ((SignatureDetails) source).SignatureValue);
			Validity = ((SignatureDetails) source).Validity;
			StatementType = ((SignatureDetails) source).StatementType;
			Url = ((SignatureDetails) source).Url;
			ValidationTime = SBDateUtils.__Global.DateTimeClone( ((SignatureDetails) source).ValidationTime);
			Comment = ((SignatureDetails) source).Comment;
			FSigner.Assign( ( (SignatureDetails)source).FSigner);
		}

		/// <summary>
		/// Returns a default instance, with FSigner already created and Reset applied by the
		/// constructor.
		/// </summary>
		public override CloneableItem NewInstance()
		{
			CloneableItem result = new SignatureDetails();

			return result;
		}

		public SignatureDetails()
		{
 			SignatureDetails __this = this;

			// FSigner is created before Reset runs because Reset calls FSigner.Reset().
			FSigner = new SBPKCS7Utils.TElPKCS7Issuer();
			__this.Reset();
		}

		public override void DisposeManaged()
		{
			// The field goes through an object variable because DisposeAndNull takes an object by
			// reference; whatever the helper leaves in that variable is written back.
			object signer = FSigner;
			ValueUtilities.DisposeAndNull( ref signer);
			FSigner = (SBPKCS7Utils.TElPKCS7Issuer) signer;
			base.DisposeManaged();
		}

		public int GetFlags()
		{
			int result = Flags;

			return result;
		}

		public int GetVersion()
		{
			int result = Version;

			return result;
		}

		/// <summary>
		/// The text comes from FormatDateTime, so after Reset it is the formatted zero date.
		/// </summary>
		public string GetSigningTimeString()
		{
			string result = ValueUtilities.FormatDateTime( SigningTime);

			return result;
		}

		public string GetDescription6()
		{
			string result = Description;

			return result;
		}

		public int GetErrorCode()
		{
			int result = ErrorCode;

			return result;
		}

		public string GetErrorMessage()
		{
			string result = ErrorMessage;

			return result;
		}

		public string GetFileDigestAlgorithm()
		{
			string result = FileDigestAlgorithm;

			return result;
		}

		public string GetSignatureDigestAlgorithm()
		{
			string result = SignatureDigestAlgorithm;

			return result;
		}

		/// <summary>
		/// Returns the stored array itself, so a caller that writes into it changes this object's
		/// signature value.
		/// </summary>
		public byte[] GetSignatureValue()
		{
			byte[] result = SignatureValue;

			return result;
		}

		public int GetValidity()
		{
			int result = Validity;

			return result;
		}

		public int GetStatementType()
		{
			int result = StatementType;

			return result;
		}

		public string GetUrl()
		{
			string result = Url;

			return result;
		}

		public string GetValidationTimeString()
		{
			string result = ValueUtilities.FormatDateTime( ValidationTime);

			return result;
		}

		public string GetComment()
		{
			string result = Comment;

			return result;
		}

	}

}
