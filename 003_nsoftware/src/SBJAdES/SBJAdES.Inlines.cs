using System;
using System.Linq;
#if MONOANDROID
using SBSystemShim.Android;
#elif MONOIOS
using SBSystemShim.iOS;
#endif
#if !NO_OPENSSL_SHIMS
#endif
using SBJAdES;
using SBUtils;
using SBJAdESCore;
using SBConstants;
using SBXMLUtils;
using SBCryptoProv;
using SBPDFCore;
using SBASN1;
#if !NO_SSL
#endif
#pragma warning disable 109, 114, 219, 429, 162
	namespace SBJAdES
	{
		public partial class TElJAdESSignatureInfo: SBBaseClasses.TSBDisposableBase
		{
			internal void RemoveExtractedCertificates2(SBCustomCertStorage.TElCustomCertStorage CertStorage)
			{
				#region methodScope
				int i, Index;

				#endregion
				#region methodBody
				for (i = CertStorage.Count - 1; i >= 0; i--) {
					Index = FCachedCertificates.IndexOf(CertStorage[i]);

					if ((Index >= 0) && (Index < FExtractedCertificateCount))
						CertStorage.Remove(i);
				}
				#endregion
			}

			internal void RemoveExtractedCRLs2(SBCRLStorage.TElCustomCRLStorage CRLStorage)
			{
				#region methodScope
				int i, Index;

				#endregion
				#region methodBody
				for (i = CRLStorage.Count - 1; i >= 0; i--) {
					Index = FCachedCRLs.IndexOf(CRLStorage[i]);

					if ((Index >= 0) && (Index < FExtractedCRLCount))
						CRLStorage.Remove(i);
				}
				#endregion
			}

			internal void RemoveExtractedOCSPResponses2(SBOCSPStorage.TElOCSPResponseStorage OCSPResponseStorage)
			{
				#region methodScope
				int i, Index;

				#endregion
				#region methodBody
				for (i = OCSPResponseStorage.Count - 1; i >= 0; i--) {
					Index = FCachedOCSPResponses.IndexOfSameResponse(OCSPResponseStorage[i]);

					if ((Index >= 0) && (Index < FExtractedOCSPResponseCount))
						OCSPResponseStorage.Remove(i);
				}
				#endregion
			}

			internal struct ValidationContext
			{
				public TElJAdESSignatureInfo Signature;
				public bool ValidateChain;
				public bool ValidateCountersignatures;
				public bool ValidateTimestamps;
				public bool IncludeTimestampsValidity;
			}

			internal static void RaiseObjectValidate(ref TElJAdESSignatureInfo.ValidationContext Context, string URI, string AContentType, int HashAlgorithm, byte[] Hash, bool b64, ref bool ObjectValid)
			{
				#region methodScope

				#endregion
				#region methodBody
				ObjectValid = true;

				if (Context.Signature.FOwner.FOnObjectValidate != null)
					Context.Signature.FOwner.FOnObjectValidate(Context.Signature.FOwner, Context.Signature, URI, AContentType, HashAlgorithm, Hash, b64, ref ObjectValid);
				#endregion
			}

			internal static SBJWCrypto.TSBJWValidationResult ValidateSignature(ref TElJAdESSignatureInfo.ValidationContext Context, SBX509.TElX509Certificate SigningCert)
			{
				#region methodScope
				SBHashFunction.TElHashFunction HashFunction;
				object HashObject;
				byte[]  Prepared;
				byte[]  Signed;
				string ContentType;
				int i;
				bool ObjectValid;
				bool Sha3SignatureAlgo;

				#endregion
				#region methodBody
				Context.Signature.FLastSignatureValidationResult = SBJWCrypto.TSBJWValidationResult.jwvrFailure;

				if (Context.Signature.FAlgorithm == SBJWCrypto.TSBJWSignAlgorithm.jwsalUnknown)
					throw new SBJAdESCore.EElJAdESError(738568, "Unknown signing algorithm");

				Sha3SignatureAlgo = ((Context.Signature.FAlgorithm == SBJWCrypto.TSBJWSignAlgorithm.jwsalMLDSA44) || (Context.Signature.FAlgorithm == SBJWCrypto.TSBJWSignAlgorithm.jwsalMLDSA65) || (Context.Signature.FAlgorithm == SBJWCrypto.TSBJWSignAlgorithm.jwsalMLDSA87));

				if (Sha3SignatureAlgo) {
					if (Context.Signature.FSignedDataType == TSBJAdESSignedDataType.jasdtObjectIdByURIHash)
						Signed = SBBufferUtils.__Global.SBConcatArrays(SBUtils.__Global.BytesOfString(Context.Signature.FEncodedHeader), SBUtils.__Global.BytesOfString(new string('.', 1)));
					else
						Signed = SBBufferUtils.__Global.SBConcatArrays(SBUtils.__Global.BytesOfString(Context.Signature.FEncodedHeader), SBUtils.__Global.BytesOfString(new string('.', 1)), Context.Signature.BuildSignedData(Context.Signature.FSignedDataType,
																									 Context.Signature.FSignedData, Context.Signature.FDataBase64));
				}
				else
				{
					HashFunction = new SBHashFunction.TElHashFunction(__Global.SignAlgHashAlg[(int)Context.Signature.FAlgorithm], (SBCryptoProv.TElCPParameters)null, Context.Signature.FOwner.CryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						Prepared = SBUtils.__Global.BytesOfString(Context.Signature.FEncodedHeader);
						HashFunction.Update(Prepared, 0, (Prepared != null) ? (Prepared).Length : 0);
						SBUtils.__Global.ReleaseArray(ref Prepared);

						HashFunction.Update(SBUtils.__Global.BytesOfString(new string('.', 1)), 0, 1);

						if (Context.Signature.FSignedDataType != TSBJAdESSignedDataType.jasdtObjectIdByURIHash)
							Context.Signature.FeedSignedData(HashFunction, Context.Signature.FSignedDataType, Context.Signature.FSignedData, Context.Signature.FDataBase64);

						Signed = HashFunction.Finish();
					}
					finally
					{
						HashObject = HashFunction;
						SBUtils.__Global.FreeAndNil(ref HashObject);
						HashFunction = (SBHashFunction.TElHashFunction)HashObject;
					}
				}

				SBJWCrypto.TSBJWValidationResult Result = (Context.Signature.FOwner.FJWS as TElJWSignatureEx).ValidateCalc(Signed, !Sha3SignatureAlgo, SBJWCrypto.__Global.Base64UrlDecodeBytes(Context.Signature.FEncodedSignature),
														  Context.Signature.FAlgorithm, SigningCert);

				if ((Result == SBJWCrypto.TSBJWValidationResult.jwvrSuccess) && (Context.Signature.FSignedDataType == TSBJAdESSignedDataType.jasdtObjectIdByURIHash)) {
					if (Context.Signature.FSignedData.Params.Count != Context.Signature.FSignedData.HashValues.Count)
						Result = SBJWCrypto.TSBJWValidationResult.jwvrFailure;
					else
						for (i = 0; i <= Context.Signature.FSignedData.Params.Count - 1; i++) {
							if (i < Context.Signature.FSignedData.ContentTypes.Count)
								ContentType = Context.Signature.FSignedData.ContentTypes[i];
							else
								ContentType = SBStrUtils.__Global.EmptyString;

							ObjectValid = false;
							RaiseObjectValidate(ref Context, Context.Signature.FSignedData.Params[i], ContentType, Context.Signature.FSignedData.HashAlgorithm, Context.Signature.FSignedData.HashValues[i], Context.Signature.FDataBase64, ref ObjectValid);

							if (!ObjectValid) {
								Result = SBJWCrypto.TSBJWValidationResult.jwvrFailure;
								break;
							}
						}
				}

				Context.Signature.FLastSignatureValidationResult = Result;

				return Result;
				#endregion
			}

#if SBJADES_INLINES_TIMESTAMP_CONTEXT
			internal struct TimestampContext
			{
				public TElJAdESSignatureInfo Signature;
				public int Reasons;
				public System.DateTime ValidationMoment;
				public SBCustomCertStorage.TElCustomCertStorage CollectedCerts;
				public SBCRLStorage.TElCustomCRLStorage CollectedCRLs;
				public SBOCSPStorage.TElOCSPResponseStorage CollectedOCSPResponses;
			}
#endif

			internal static TSBJAdESValidity AggregateCountersignatureValidity(ref TElJAdESSignatureInfo.ValidationContext Context, ref int Reasons)
			{
				#region methodScope
				TElJAdESSignatureInfo Signature;
				int i;
				int LocalReason;
				TSBJAdESValidity Validity;

				#endregion
				#region methodBody
				LocalReason = 0;
				TSBJAdESValidity result = TSBJAdESValidity.jasvValid;
				Reasons = 0;

				for (i = 0; i <= Context.Signature.FCountersignatures.Count - 1; i++)
				{
					Signature = Context.Signature.FCountersignatures[i] as TElJAdESSignatureInfo;
					Validity = Signature.Validate((SBX509.TElX509Certificate)null, Context.ValidateChain, Context.ValidateCountersignatures, Context.ValidateTimestamps, Context.IncludeTimestampsValidity,
								ref LocalReason);

					if (Signature.FInvalidPayload)
					{
						Validity = TSBJAdESValidity.jasvInvalid;
						LocalReason |= 0x0008;
					}

					Reasons |= LocalReason;

					if (Validity == TSBJAdESValidity.jasvIncomplete)
					{
						if (result == TSBJAdESValidity.jasvValid)
							result = TSBJAdESValidity.jasvIncomplete;
					}
					else
					if (Validity == TSBJAdESValidity.jasvInvalid)
						result = TSBJAdESValidity.jasvInvalid;
				}
				return result;
				#endregion
			}
		}

	}

#pragma warning restore 109, 114, 219, 429, 162
