/*
 * Builds, loads and manages one CMS signer entry: it owns a TElPKCS7Signer and the containers for
 * signed and unsigned attributes, plus lists of countersignatures, signature, content and
 * validation timestamps, and validation stores. It can be constructed in three ways: as a fresh
 * unsigned signer, from an existing signer, or by parsing an encoded SignerInfo as a
 * countersignature. UpdateOwner and Assign reset or copy that state on an existing object. All
 * three constructors, UpdateOwner and Assign set their fields first and call AdjustSignerInfo
 * last. The timestamp methods hash data and store the TSP client's reply, and Destroy frees what
 * the instance owns.
 */
using System;
using System.Linq;

using SBUtils;
using SBASN1Tree;
using SBTypes;
using SBConstants;
using SBPKCS7;
using SBPKCS7Utils;
using SBHashFunction;
using SBCustomCertStorage;
using SBMessages;
using SBMath;
using SBRSA;
using SBDSA;
using SBECDSA;
using SBX509;
using SBPKICommon;
using SBTSPClient;
using SBDateUtils;
using SBOCSPClient;
using SBOCSPCommon;
using SBBaseClasses;
using SBBufferUtils;
using SBLists;
using SBCRLStorage;
using SBDCDef;
using SBCMS;

namespace SBCMS
{
	/// <summary>
	/// Class provides methods to create and verify CMS and CAdES signatures.
	/// </summary>
	public partial class TElCMSSignature: TSBDisposableBase
	{
		/// <summary>
		/// Parses EncodedData as a SEQUENCE (tag 48) of exactly two OCTET STRINGs (tag 4), putting
		/// the first into SigID and the second into ExternalData. A null or empty buffer is not an
		/// error; both outputs are set to length zero. Any other content, including a sequence with
		/// a third element, throws EElDCProcessingError.
		/// </summary>
		protected internal static void DecodeAsyncData(byte[] EncodedData, ref byte[] SigID,
			 ref byte[] ExternalData)
		{
			if (EncodedData != null && EncodedData.Length > 0)
			{
				bool RetVal = false;
				TElASN1ConstrainedTag Tag = null;
				try
				{
					Tag = new TElASN1ConstrainedTag();
					if (Tag.LoadFromBuffer(EncodedData, 0, EncodedData != null ? EncodedData.Length : 0))
					{
						// Only the first field of the loaded container is inspected. Both inner
						// fields must be primitive octet strings before either output is touched,
						// so a partial match leaves SigID and ExternalData unchanged.
						if ((Tag.IsConstrained) && Tag.GetField(0).CheckType(48, true)
							 && (((TElASN1ConstrainedTag)Tag.GetField(0)).Count == 2)
							 && (((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(0).CheckType(4, false))
							 && (((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(1).CheckType(4, false)))
						{
							// The contents are read out here, before the finally block frees Tag
							// and with it the tag tree they came from.
							SigID = SBBufferUtils.__Global.CloneArray(((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(0)).Content);
							ExternalData = SBBufferUtils.__Global.CloneArray(((TElASN1SimpleTag)((TElASN1ConstrainedTag)Tag.GetField(0)).GetField(1)).Content);
							RetVal = true;
						}
					}
				}
				finally
				{
					// Tag is freed whether parsing succeeded or failed. The exception for a bad
					// layout is raised only after this cleanup.
					FreeAndNilRef(ref Tag);
				}
				if (!RetVal)
				{
					throw new EElDCProcessingError("Invalid async state parameters");
				}
			}
			else
			{
				SBUtils.__Global.SetLength(ref SigID, 0);
				SBUtils.__Global.SetLength(ref ExternalData, 0);
			}
		}

		/// <summary>
		/// Reuses this instance for a new owner and signer. It empties every attribute container,
		/// all timestamp and countersignature lists and the validation stores, loads PKCS7Signer's
		/// state into the owned signer, marks the object signed, then re-derives the key algorithm
		/// and signer info.
		/// </summary>
		protected internal void UpdateOwner(object Subject, TElPKCS7Signer PKCS7Signer)
		{
			//  Reset atts
			FSignaturePolicy.Clear();
			FSigningCertificate.Clear();
			FCustomSignedAttributes.Clear();
			FCustomUnsignedAttributes.Clear();
			FContentHints.Included = false;
			FContentReference.Included = false;
			FCommitmentTypeIndication.Clear();
			FSignerLocation.Clear();
			FCertificateRefs.Clear();
			FCertificateValues.Clear();
			FRevocationRefs.Clear();
			FRevocationValues.Clear();
			FSignerAttributes.Clear();
			FSignaturePolicyStore.Clear();
			ClearTimestamps();
			ClearContentTimestamps();
			ClearValidationTimestamps();
			ClearCountersignatures();
			FValCertificates.Clear();
			FValCRLs.Clear();
			FValOCSPs.Clear();
			SBUtils.__Global.ReleaseArrays(ref FContentType, ref FContentIdentifier, ref FMessageDigest);
			FMimeType = "";

			//  Set up the eSigner.
			FPKCS7Signer.Reset();
			// Reset comes before Assign so that no field of the previously held signer survives
			// into the new one.
			FPKCS7Signer.Assign(PKCS7Signer);
			FSubject = Subject;
			FState = TSBCMSSignatureState.cssSigned;

			//  Reset result atts.
			FPublicKeyAlgorithm = 32767;
			// The signing time goes back to OA date 0. This matches the value the constructors
			// start from.
			FSigningTime = SBDateUtils.__Global.DateTimeFromOADate(0);

			//  Reset arrays.
			FContentType = SBUtils.__Global.EmptyArray();
			FContentIdentifier = SBUtils.__Global.EmptyArray();
			FMessageDigest = SBUtils.__Global.EmptyArray();

			//  Advanced signatures reset
			FUsePSS = false;
			FFingerprintAlgorithm = 28932;

			// Only the references are dropped. Neither this method nor Destroy frees these
			// storages.
			FInternalCertStorage = null;
			FInternalTrustedCertStorage = null;

			FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvUnknown;

			//  Set some atts the right way.
			FPublicKeyAlgorithm = SBConstants.__Global.GetPKAlgorithmByOID(FPKCS7Signer.DigestEncryptionAlgorithm);
			// The last-validation outcome is reset to cvOk with reason 0 and an empty log, the
			// same starting point the constructors use.
			FValLastValidity = SBX509.TSBCertificateValidity.cvOk;
			FValLastReason = 0;
			FValLastLog = "";

			//  Adjust the signer info.
			AdjustSignerInfo();
		}

		public TElCMSSignature GetCountersignature(int Index)
		{
			// ArrayList's indexer throws ArgumentOutOfRangeException for a bad index. The `as`
			// cast yields null if the element is not a TElCMSSignature. The three timestamp
			// getters below follow the same pattern over their own lists.
			TElCMSSignature RetVal = (FCountersignatures[Index] as TElCMSSignature);
			return RetVal;
		}

		public TElCMSTimestamp GetTimestamp(int Index)
		{
			TElCMSTimestamp RetVal = (FTimestamps[Index] as TElCMSTimestamp);
			return RetVal;
		}

		public TElCMSTimestamp GetContentTimestamp(int Index)
		{
			TElCMSTimestamp RetVal = (FContentTimestamps[Index] as TElCMSTimestamp);
			return RetVal;
		}

		public TElCMSTimestamp GetValidationTimestamp(int Index)
		{
			TElCMSTimestamp RetVal = (FValidationTimestamps[Index] as TElCMSTimestamp);
			return RetVal;
		}

		/// <summary>
		/// Creates an instance of TElCMSSignature and sets up default parameters.
		/// </summary>
		/// <param name="Subject">The object that owns this instance of TElCMSSignature.</param>
		public TElCMSSignature(object Subject) : base()
		{
			// The fresh signer defaults to SHA-256 for digests. The object starts in the
			// cssUnsigned state, unlike the other two constructors.
			FPKCS7Signer = new TElPKCS7Signer();
			FPKCS7Signer.DigestAlgorithm = (byte[])SBConstants.__Global.SB_OID_SHA256;
			FSubject = Subject;
			// This flag tells Destroy that the signer belongs to this instance and must be freed
			// with it.
			FDestroyPKCS7Signer = true;
			FState = TSBCMSSignatureState.cssUnsigned;
			FPublicKeyAlgorithm = 32767;
			FSigningTime = SBDateUtils.__Global.DateTimeFromOADate(0);
			FContentType = SBUtils.__Global.EmptyArray();
			FSignaturePolicy = new TElCMSSignaturePolicy();
			FSigningCertificate = new TElCMSSigningCertificate();
			FContentHints = new TElCMSContentHints();
			FContentIdentifier = SBUtils.__Global.EmptyArray();
			FContentReference = new TElCMSContentReference();
			FCommitmentTypeIndication = new TElCMSCommitmentTypeIndication();
			FSignerLocation = new TElCMSSignerLocation();
			FCertificateRefs = new TElCMSCertificateRefs();
			FCertificateValues = new TElMemoryCertStorage();
			FRevocationRefs = new TElCMSRevocationRefs();
			FCountersignatures = new ArrayList();
			FTimestamps = new ArrayList();
			FContentTimestamps = new ArrayList();
			FValidationTimestamps = new ArrayList();
			FCustomSignedAttributes = new TElPKCS7Attributes();
			FCustomUnsignedAttributes = new TElPKCS7Attributes();
			FRevocationValues = new TElCMSRevocationValues();
			FSignerAttributes = new TElCMSSignerAttributes();
			FSignaturePolicyStore = new TElCMSSignaturePolicyStore();
			FMimeType = "";
			FUsePSS = false;
			FUseCachedDigests = false;
			FFingerprintAlgorithm = 28932;
			FInternalCertStorage = null;
			FInternalTrustedCertStorage = null;
			FMessageDigest = SBUtils.__Global.EmptyArray();
			FAuthenticodeMode = false;
			FLiberalMode = true;
			FPreserveUnsignedAttributes = false;
			FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvUnknown;
			// This starting option value differs from the 263223 used by the other two
			// constructors. Bit 256 is then forced on in every case.
			FSigningOptions = 328887;
			FSigningOptions |= 256;
			FValCertificates = new TElMemoryCertStorage();
			FValCRLs = new TElMemoryCRLStorage();
			FValOCSPs = new ArrayList();
			FValLastValidity = SBX509.TSBCertificateValidity.cvOk;
			FValLastReason = 0;
			FValLastLog = "";

			// AdjustSignerInfo runs only after every container and option has been set up.
			AdjustSignerInfo();
		}

		/// <summary>
		/// Creates an instance of TElCMSSignature and sets up default parameters.
		/// </summary>
		/// <param name="Subject">The object that owns this instance of TElCMSSignature.</param>
		/// <param name="PKCS7Signer">The signer with which to initialize this instance of TElCMSSignature.</param>
		public TElCMSSignature(object Subject, TElPKCS7Signer PKCS7Signer) : base()
		{
			// The given signer is not stored. A new signer owned by this instance receives its
			// state through Assign, so the caller keeps control of its own object.
			FPKCS7Signer = new TElPKCS7Signer();
			FPKCS7Signer.Assign(PKCS7Signer);
			FSubject = Subject;
			FDestroyPKCS7Signer = true;
			FState = TSBCMSSignatureState.cssSigned;
			FPublicKeyAlgorithm = 32767;
			FSigningTime = SBDateUtils.__Global.DateTimeFromOADate(0);
			FContentType = SBUtils.__Global.EmptyArray();
			FSignaturePolicy = new TElCMSSignaturePolicy();
			FSigningCertificate = new TElCMSSigningCertificate();
			FContentHints = new TElCMSContentHints();
			FContentIdentifier = SBUtils.__Global.EmptyArray();
			FContentReference = new TElCMSContentReference();
			FCommitmentTypeIndication = new TElCMSCommitmentTypeIndication();
			FSignerLocation = new TElCMSSignerLocation();
			FCertificateRefs = new TElCMSCertificateRefs();
			FCertificateValues = new TElMemoryCertStorage();
			FRevocationRefs = new TElCMSRevocationRefs();
			FCountersignatures = new ArrayList();
			FTimestamps = new ArrayList();
			FContentTimestamps = new ArrayList();
			FValidationTimestamps = new ArrayList();
			FCustomSignedAttributes = new TElPKCS7Attributes();
			FCustomUnsignedAttributes = new TElPKCS7Attributes();
			FRevocationValues = new TElCMSRevocationValues();
			FSignerAttributes = new TElCMSSignerAttributes();
			FSignaturePolicyStore = new TElCMSSignaturePolicyStore();
			FMessageDigest = SBUtils.__Global.EmptyArray();
			FUsePSS = false;
			FUseCachedDigests = false;
			FAuthenticodeMode = false;
			FLiberalMode = true;
			FPreserveUnsignedAttributes = false;
			FFingerprintAlgorithm = 28932;
			FMimeType = "";
			FInternalCertStorage = null;
			FInternalTrustedCertStorage = null;
			FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvUnknown;

			FSigningOptions = 263223;
			FSigningOptions |= 256;

			//  Set some atts the right way.
			FPublicKeyAlgorithm = SBConstants.__Global.GetPKAlgorithmByOID(FPKCS7Signer.DigestEncryptionAlgorithm);
			FValCertificates = new TElMemoryCertStorage();
			FValCRLs = new TElMemoryCRLStorage();
			FValOCSPs = new ArrayList();
			FValLastValidity = SBX509.TSBCertificateValidity.cvOk;
			FValLastReason = 0;
			FValLastLog = "";

			//  Adjust the signer info.
			AdjustSignerInfo();
		}

		/// <summary>
		/// Constructs an instance of TElCMSSignature from countersignature.
		/// </summary>
		/// <param name="Subject">The object that owns this instance of TElCMSSignature.</param>
		/// <param name="Data">The countersignature.</param>
		public TElCMSSignature(object Subject, byte[] Data) : base()
		{
			FSigningTime = SBDateUtils.__Global.DateTimeFromOADate(0);
			FContentType = SBUtils.__Global.EmptyArray();
			FSignaturePolicy = new TElCMSSignaturePolicy();
			FSigningCertificate = new TElCMSSigningCertificate();
			FContentHints = new TElCMSContentHints();
			FContentIdentifier = SBUtils.__Global.EmptyArray();
			FContentReference = new TElCMSContentReference();
			FCommitmentTypeIndication = new TElCMSCommitmentTypeIndication();
			FSignerLocation = new TElCMSSignerLocation();
			FCertificateRefs = new TElCMSCertificateRefs();
			FCertificateValues = new TElMemoryCertStorage();
			FRevocationRefs = new TElCMSRevocationRefs();
			FCountersignatures = new ArrayList();
			FTimestamps = new ArrayList();
			FContentTimestamps = new ArrayList();
			FValidationTimestamps = new ArrayList();
			FCustomSignedAttributes = new TElPKCS7Attributes();
			FCustomUnsignedAttributes = new TElPKCS7Attributes();
			FRevocationValues = new TElCMSRevocationValues();
			FSignerAttributes = new TElCMSSignerAttributes();
			FSignaturePolicyStore = new TElCMSSignaturePolicyStore();
			FMessageDigest = SBUtils.__Global.EmptyArray();
			FMimeType = "";
			FUsePSS = false;
			FUseCachedDigests = false;
			FAuthenticodeMode = false;
			FLiberalMode = true;
			FPreserveUnsignedAttributes = false;

			// The signer stays null until the input has passed the shape check, so the failure
			// path below may free either nothing or a half-filled signer.
			FPKCS7Signer = null;
			FInternalCertStorage = null;
			FInternalTrustedCertStorage = null;
			FFingerprintAlgorithm = 28932;
			FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvUnknown;

			FSigningOptions = 263223;
			FSigningOptions |= 256;

			//  Load counersignature data.
			bool RetVal = false;
			// A Result of -1 marks that ProcessSignerInfo was never reached, either because the
			// buffer did not load or because it did not hold exactly one SEQUENCE.
			int Result = -1;
			TElASN1ConstrainedTag CMSData = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (CMSData.LoadFromBuffer(Data))
				{
					// Data must decode to exactly one top-level SEQUENCE, and that element is
					// parsed as the SignerInfo.
					if ((CMSData.Count == 1) && CMSData.GetField(0).CheckType(48, true))
					{
						FPKCS7Signer = new TElPKCS7Signer();
						Result = SBPKCS7.__Global.ProcessSignerInfo(CMSData.GetField(0), FPKCS7Signer);
						if (Result == 0)
						{
							RetVal = true;
						}
					}
				}
			}
			finally
			{
				FreeAndNilRef(ref CMSData);
			}

			// On failure the signer is freed and EElCMSError is thrown. The error uses 9226 if
			// parsing never reached ProcessSignerInfo, or 9227 if it returned nonzero. For
			// example, a return of 5 throws code 9227 with 5 as the original result.
			if (!RetVal)
			{
				//  Could not load counter signature data!
				FreeAndNilRef(ref FPKCS7Signer);
				int OrigResult = Result;
				if (Result == -1)
				{
					//  Parameter problem!
					Result = 9226;
				}
				else
				{
					Result = 9227;
				}
				throw new EElCMSError(Result, OrigResult, "Invalid countersignature");
			}

			// Ownership, state and subject are set only after a successful load. The loaded
			// signature is treated as already signed.
			FDestroyPKCS7Signer = true;
			FState = TSBCMSSignatureState.cssSigned;
			FSubject = Subject;
			FPublicKeyAlgorithm = SBConstants.__Global.GetPKAlgorithmByOID(FPKCS7Signer.DigestEncryptionAlgorithm);
			FValCertificates = new TElMemoryCertStorage();
			FValCRLs = new TElMemoryCRLStorage();
			FValOCSPs = new ArrayList();
			FValLastValidity = SBX509.TSBCertificateValidity.cvOk;
			FValLastReason = 0;
			FValLastLog = "";

			//  Adjust the signer info.
			AdjustSignerInfo();
		}

		/// <summary>
		/// Frees everything this instance owns. The signer is freed only when FDestroyPKCS7Signer
		/// is set; otherwise only the reference is dropped further down.
		/// </summary>
		public override void Destroy()
		{
			if (FDestroyPKCS7Signer)
			{
				FreeAndNilRef(ref FPKCS7Signer);
			}
			FreeAndNilRef(ref FSignaturePolicy);
			FreeAndNilRef(ref FSigningCertificate);
			FreeAndNilRef(ref FCustomSignedAttributes);
			FreeAndNilRef(ref FCustomUnsignedAttributes);
			FreeAndNilRef(ref FContentHints);
			FreeAndNilRef(ref FContentReference);
			FreeAndNilRef(ref FCommitmentTypeIndication);
			FreeAndNilRef(ref FSignerLocation);
			FreeAndNilRef(ref FCertificateRefs);
			FreeAndNilRef(ref FCertificateValues);
			FreeAndNilRef(ref FRevocationRefs);
			FreeAndNilRef(ref FRevocationValues);
			FreeAndNilRef(ref FSignerAttributes);
			FreeAndNilRef(ref FSignaturePolicyStore);
			// The timestamp, validation timestamp and countersignature lists are emptied through
			// their Clear methods before the list objects themselves are freed.
			ClearTimestamps();
			ClearValidationTimestamps();
			ClearCountersignatures();
			FreeAndNilRef(ref FTimestamps);
			FreeAndNilRef(ref FContentTimestamps);
			FreeAndNilRef(ref FCountersignatures);
			FreeAndNilRef(ref FValidationTimestamps);
			FreeAndNilRef(ref FValCertificates);
			FreeAndNilRef(ref FValCRLs);
			FreeAndNilRef(ref FValOCSPs);
			SBUtils.__Global.ReleaseArrays(ref FContentType, ref FContentIdentifier, ref FMessageDigest);

			// If the signer was not owned, this drops the reference without freeing it. The
			// subject and the internal storages are likewise only released, never freed.
			FPKCS7Signer = null;
			FSubject = null;
			FInternalCertStorage = null;
			FInternalTrustedCertStorage = null;
			base.Destroy();
		}

		/// <summary>
		/// Copies settings, state, content type and message digest from Source. Countersignatures,
		/// all timestamp lists, custom attributes and validation stores are emptied rather than
		/// copied, and the internal storages are nulled. FPKCS7Signer must already exist, which
		/// holds for instances built by the first two constructors.
		/// </summary>
		public void Assign(TElCMSSignature Source)
		{
			FPKCS7Signer.Assign(Source.FPKCS7Signer);
			FDestroyPKCS7Signer = Source.FDestroyPKCS7Signer;
			FState = Source.FState;
			FPublicKeyAlgorithm = Source.FPublicKeyAlgorithm;
			FSigningTime = Source.FSigningTime;
			FContentType = SBBufferUtils.__Global.CloneArray(Source.FContentType);
			ClearCountersignatures();
			ClearTimestamps();
			ClearContentTimestamps();
			ClearValidationTimestamps();
			// Setting Count to 0 empties both custom attribute lists. Source's custom attributes
			// are not carried over.
			FCustomSignedAttributes.Count = 0;
			FCustomUnsignedAttributes.Count = 0;
			FMessageDigest = SBBufferUtils.__Global.CloneArray(Source.FMessageDigest);
			FUsePSS = Source.FUsePSS;
			FUseCachedDigests = Source.FUseCachedDigests;
			FAuthenticodeMode = Source.FAuthenticodeMode;
			FLiberalMode = Source.FLiberalMode;
			FPreserveUnsignedAttributes = Source.FPreserveUnsignedAttributes;
			FFingerprintAlgorithm = Source.FFingerprintAlgorithm;
			FInternalCertStorage = null;
			FInternalTrustedCertStorage = null;
			FLastValidationResult = Source.FLastValidationResult;
			FSigningOptions = Source.FSigningOptions;
			FValCertificates.Clear();
			FValCRLs.Clear();
			FValOCSPs.Clear();
			FValLastValidity = Source.FValLastValidity;
			FValLastReason = Source.FValLastReason;
			FValLastLog = Source.FValLastLog;
			FMimeType = Source.FMimeType;
			AdjustSignerInfo();
		}

		public int AddCountersignature()
		{
			// The new countersignature is unsigned and has this signature as its subject. That
			// owner link is what AddContentTimestamp follows upward.
			TElCMSSignature NewSignature = new TElCMSSignature(this);
			// Bit 4 is cleared from the child's options and every other bit is kept.
			NewSignature.SigningOptions = NewSignature.SigningOptions & ~4;
			// The return value is ArrayList.Add's zero-based index, which equals the list's count
			// before the add.
			int RetVal = FCountersignatures.Add(NewSignature);
			return RetVal;
		}

		/// <summary>
		/// Adds an existing encoded countersignature.
		/// </summary>
		/// <param name="Signature">The encoded countersignature.</param>
		/// <returns>The index of the added countersignature.</returns>
		public int AddCountersignature(byte[] Signature)
		{
			// we do nnt bother to check the signer info, aa it will be chcked in the constrctor.
			TElCMSSignature NewSignature = new TElCMSSignature(this, Signature);
			// If Signature does not parse, the constructor throws EElCMSError and the list stays
			// unchanged.
			return FCountersignatures.Add(NewSignature);
		}

		/// <summary>
		/// Timestamps the signature value itself by hashing the signer's EncryptedDigest with the
		/// TSP client's hash algorithm. The object must be in the cssSigned state, or it throws
		/// code 9251. Returns the new index, or -1 if the client reports success but returns no
		/// token bytes.
		/// </summary>
		public int AddTimestamp(TElCustomTSPClient TSPClient)
		{
			int Result;
			int Index = -1;
			int NonceLen = 0;
			int LastAttempt = 0;
			byte[] Nonce = null;
			TElCMSTimestamp Timestamp;
			byte[] Hash = null;

			byte[] toDel_2 = null;
			TElHashFunction toDel_1 = null;
			try
			{
				if (SBUtils.__Global.GetTimeLen() != 1)
				{
					__Global.TickCounter();
				}

				if (State != TSBCMSSignatureState.cssSigned)
				{
					throw new EElCMSError(9251, "No signed data found");
				}

				try
				{
					toDel_1 = new TElHashFunction(TSPClient.HashAlgorithm);
					Hash = FPKCS7Signer.EncryptedDigest;
					// The digest is hashed from a separate array, which the outer finally block
					// releases together with the hash and the reply.
					toDel_2 = SBBufferUtils.__Global.CloneArray(Hash);
					toDel_1.Update(toDel_2, 0, toDel_2 != null ? toDel_2.Length : 0);
					Hash = toDel_1.Finish();
				}
				finally
				{
					FreeAndNilRef(ref toDel_1);
				}

				// The bytes returned through Nonce are the token that gets wrapped as a
				// TElCMSTimestamp. A nonzero Result throws code 9265 with that result attached.
				Result = TSPClient.Timestamp(Hash, ref NonceLen, ref LastAttempt, ref Nonce);

				if (Result != 0)
				{
					throw new EElCMSError(9265, Result, "Failed to timestamp signature (error {0})", Result);
				}

				if (Nonce != null && Nonce.Length > 0)
				{
					Timestamp = new TElCMSTimestamp(this, Nonce);
					Index = FTimestamps.Add(Timestamp);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref toDel_2, ref Hash, ref Nonce);
			}

			return Index;
		}

		public int AddTimestamp(byte[] Timestamp)
		{
			// No state check or hashing is done here. The given encoded timestamp is wrapped as is
			// and appended to the signature timestamp list.
			return FTimestamps.Add(new TElCMSTimestamp(this, Timestamp));
		}

		/// <summary>
		/// Timestamps the signed content rather than the signature. The hash covers the enclosing
		/// message's FContent, using the TSP client's algorithm. Unlike AddTimestamp, it does not
		/// check the signing state. It returns -1 if no token bytes come back.
		/// </summary>
		public int AddContentTimestamp(TElCustomTSPClient TSPClient)
		{
			int Result;
			int Index = -1;
			int NonceLen = 0;
			int LastAttempt = 0;
			byte[] Nonce = null;
			TElCMSTimestamp Timestamp;
			TElSignedCMSMessage SignedData;
			byte[] Hash = null;

			TElHashFunction toDel_1 = null;
			if (SBUtils.__Global.GetTimeLen() != 1)
			{
				__Global.TickCounter();
			}

			try
			{
				Index = -1;
				// The loop walks up through nested signature owners until it reaches a
				// TElSignedCMSMessage. For a countersignature of a countersignature, that is two
				// hops. Any other owner type, or a null owner, ends the walk with SignedData null.
				object Owner = FSubject;
				while (!(Owner is TElSignedCMSMessage))
				{
					if (Owner is TElCMSSignature)
						Owner = (Owner as TElCMSSignature).FSubject;
					else
						Owner = null;
					if (Owner == null)
					{
						break;
					}
				}
				SignedData = Owner as TElSignedCMSMessage;

				if (SignedData == null)
				{
					throw new EElCMSError(9251, "No signed data found");
				}

				try
				{
					toDel_1 = new TElHashFunction(TSPClient.HashAlgorithm);
					// Whether option bit 16384 is set is passed to AddToDigest along with the
					// content.
					AddToDigest(toDel_1, SignedData.FContent, (SigningOptions & 16384) == 16384);
					Hash = toDel_1.Finish();
				}
				finally
				{
					FreeAndNilRef(ref toDel_1);
				}

				Result = TSPClient.Timestamp(Hash, ref NonceLen, ref LastAttempt, ref Nonce);

				if (Result != 0)
				{
					throw new EElCMSError(9265, Result, "Failed to timestamp signature (error {0})", Result);
				}

				if (Nonce != null && Nonce.Length > 0)
				{
					Timestamp = new TElCMSTimestamp(this, Nonce);
					// The type is set before the object is added, so every item in the content
					// timestamp list is marked cvtContent. The byte-array overload below does the
					// same.
					Timestamp.FTimestampType = TSBCMSTimestampType.cvtContent;
					Index = FContentTimestamps.Add(Timestamp);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Hash);
				SBUtils.__Global.ReleaseArray(ref Nonce);
			}
			return Index;
		}

		public int AddContentTimestamp(byte[] Timestamp)
		{
			TElCMSTimestamp TSObj = new TElCMSTimestamp(this, Timestamp);
			TSObj.FTimestampType = TSBCMSTimestampType.cvtContent;
			return FContentTimestamps.Add(TSObj);
		}

		/// <summary>
		/// FreeAndNil takes a ref object, so the typed field is passed through an object local.
		/// Whatever FreeAndNil leaves there is written back to the caller's field, and casting a
		/// null back to T yields null.
		/// </summary>
		private static void FreeAndNilRef<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		}
	}
}
