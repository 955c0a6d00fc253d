/*
 * Signs S/MIME content by delegating to a temporary TElMessageSigner. Each Sign overload creates
 * that signer and calls UpdateSigner to copy this object's settings and attribute lists onto it
 * and to add the S/MIME default attributes. It then runs the signer and frees it in a finally
 * block, even when signing throws. The inherited Sign implementations are not called.
 */
using System;
using System.IO;

namespace SBSMIMESignatures {

	/// <summary>
	/// Represents the S/MIME message signer.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElSMIMEMessageSigner : SBMessages.TElMessageSigner
	{
		// internal method updating signer-relevant properties prior to signing
		protected internal void UpdateSigner(SBMessages.TElMessageSigner Signer)
		{
			byte[] TempBuf;

			Signer.CertStorage = CertStorage;
			Signer.ContentType = ContentType;
			Signer.DigestEncryptionAlgorithm = DigestEncryptionAlgorithm;
			Signer.ExtraSpace = ExtraSpace;
			Signer.HashAlgorithm = HashAlgorithm;
			Signer.IncludeCertificates = IncludeCertificates;
			Signer.IncludeChain = IncludeChain;
			Signer.MacAlgorithm = MacAlgorithm;
			Signer.RecipientCerts = RecipientCerts;
			Signer.SignatureType = SignatureType;
			// Bits 0x1 and 0x10 are always forced on, whatever SigningOptions holds.
			Signer.SigningOptions = (Int16)((SigningOptions | 0x1 | 0x10));
			Signer.TSPClient = TSPClient;
			Signer.UsePSS = UsePSS;
			Signer.UseUndefSize = UseUndefSize;
			
			// An empty SigningTime means the current UTC time is used; this object's own
			// SigningTime property is not changed.
			if (SBDateUtils.__Global.IsEmptyDateTime(SigningTime))
			{
				Signer.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
			}
			else
			{
				Signer.SigningTime = SigningTime;
			}
			
			// Bit 0x20 follows the effective signing time: a time in 2049 clears it, and a time in
			// 2050 or later sets it.
			if (SBDateUtils.__Global.DateTimeGetYear(Signer.SigningTime) < 2050)
			{
				Signer.SigningOptions = (Int16)(Signer.SigningOptions & ~0x20);
			}
			else
			{
				Signer.SigningOptions = (Int16)(Signer.SigningOptions | 0x20);
			}

			// Attributes go to the temporary signer before the checks below. A content-type or
			// capabilities attribute supplied by the caller is therefore kept, and the matching
			// default is not added.
			AuthenticatedAttributes.Copy(Signer.AuthenticatedAttributes);
			UbribemexatedAttributes.Copy(Signer.UbribemexatedAttributes);

			// A missing content type is filled with an ASN.1 object identifier for PKCS#7 data.
			if (Signer.AuthenticatedAttributes.FindAttribute((byte[])SBSMIMESignatures.__Global.OID_CONTENT_TYPE) < 0){
						TempBuf = SBSMIMESignatures.__Global.FormatContentType();
						SBSMIMESignatures.__Global.AddAttribute(Signer.AuthenticatedAttributes, (byte[])SBSMIMESignatures.__Global.OID_CONTENT_TYPE, TempBuf);
						SBUtils.__Global.ReleaseArray(ref TempBuf);
			}
			// Missing capabilities are filled from FormatSMIMECapabilities, a SEQUENCE of
			// algorithm entries.
			if (Signer.AuthenticatedAttributes.FindAttribute((byte[])SBSMIMESignatures.__Global.OID_SMIME_CAPABILITIES) < 0){
						TempBuf = SBSMIMESignatures.__Global.FormatSMIMECapabilities();
						SBSMIMESignatures.__Global.AddAttribute(Signer.AuthenticatedAttributes, (byte[])SBSMIMESignatures.__Global.OID_SMIME_CAPABILITIES, TempBuf);
						SBUtils.__Global.ReleaseArray(ref TempBuf);
			}
		}

		/// <summary>
		/// Signs the message buffer.
		/// </summary>
		public override int Sign(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool Detached = false)
		{
			SBMessages.TElMessageSigner MsgSigner;
			
			// A nil owner is passed. The temporary signer is freed in finally, so only its result
			// and the output buffers outlive the call.
			MsgSigner = new SBMessages.TElMessageSigner((SBBaseClasses.TSBComponentBase)null);
			try
			{
				UpdateSigner(MsgSigner);
				return MsgSigner.Sign(InBuffer, ref OutBuffer, ref OutSize, Detached);
			}
			finally
			{
				object tempObject = MsgSigner; SBUtils.__Global.FreeAndNil(ref tempObject); MsgSigner = (SBMessages.TElMessageSigner)tempObject;
			}
		}

		/// <summary>
		/// Signs the message stream.
		/// </summary>
		public override int Sign(Stream InStream, Stream OutStream, bool Detached = false, long InCount = 0)
		{
			SBMessages.TElMessageSigner MsgSigner = new SBMessages.TElMessageSigner((SBBaseClasses.TSBComponentBase)null);
			try
			{
				UpdateSigner(MsgSigner);
				return MsgSigner.Sign(InStream, OutStream, Detached, InCount);
			}
			finally
			{
				object tempObject = MsgSigner; SBUtils.__Global.FreeAndNil(ref tempObject); MsgSigner = (SBMessages.TElMessageSigner)tempObject;
			}
		}

        public TElSMIMEMessageSigner(SBBaseClasses.TSBComponentBase AOwner)
            : base(AOwner)
        {
        }

		public TElSMIMEMessageSigner()
		{
		}
	}
}
