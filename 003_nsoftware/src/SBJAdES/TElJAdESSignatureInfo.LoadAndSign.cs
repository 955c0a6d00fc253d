/*
 * Reads a JAdES signature's protected header into this object's fields, builds and signs a new
 * protected header from signature settings, and writes the signed result back as JSON members; it
 * also offers index accessors and the constructor. InternalSign turns the settings into a JSON
 * header, encodes it with base64url, and forms the signing input from the header, a dot and the
 * signed data, either hashed here or passed on unhashed. It gets the signature from a remote-sign
 * handler, from an asynchronous sign request or from the owner's JWS signer. It then calls Load on
 * the new header, so the parsed fields always match what was signed. SaveToJSON needs a non-empty
 * encoded signature. The constructor creates the empty sub-objects that Load fills.
 */
using System;

using SBDCDef;
using SBJAdESCore;
using SBJSON;
using SBJWCrypto;
using SBTSPClient;
using SBTSPCommon;
using SBHashFunction;
using SBBaseClasses;
using SBUtils;
using SBPublicKeyCrypto;
using SBDateUtils;
using SBStrUtils;
using SBEncoding;
using SBBufferUtils;
using SBDSA;
using SBCryptoProv;
using SBLists;
using SBCustomCertStorage;
using SBCRLStorage;
using SBOCSPStorage;
using SBASN1Tree;
using SBX509;
using SBASN1;
using SBX509Ext;
using SBPDFCore;
using SBPKCS7;
using SBRandom;
using SBConstants;
using SBPKCS5;
using SBMath;
using SBXMLDefs;
using SBXMLCore;
using SBAES;
using SBRDN;
using SBDES;
using SBRC2;
using SBRC4;

namespace SBJAdES
{
	/// <summary>
	/// JAdES signature and countersignature information.
	/// </summary>
	public partial class TElJAdESSignatureInfo : TSBDisposableBase
	{
		/// <exclude/>
		protected internal void Load(string EncodedHeader, string EncodedSignature, SBJSON.TElJsonObject UnprotectedHeader)
		{
			// The encoded strings are stored as given; SaveToJSON writes these exact strings back,
			// so the header is never re-serialized and its signed bytes stay the same.
			FEncodedHeader = EncodedHeader;
			FEncodedSignature = EncodedSignature;

			// A null unprotected header clears the one held before, so reloading never keeps an
			// earlier header.
			if (UnprotectedHeader != null)
				FUnprotectedHeader = UnprotectedHeader.Clone() as SBJSON.TElJsonObject;
			else 
				FUnprotectedHeader = null;

			// The header is base64url-decoded and parsed as JSON. When the result is not a JSON
			// object, FProtectedHeader ends up null and the check below rejects it.
			var protHdr = SBJSON.TElJsonEntity.Read(SBJWCrypto.__Global.Base64UrlDecodeBytes(FEncodedHeader));
			FProtectedHeader = SBJWCrypto.__Global.GetJSONObject(protHdr, true);

			// A header that is not an object reports the same code and message as an unknown
			// algorithm.
			if (FProtectedHeader == null)
				throw new EElJAdESError(738568, "Unknown signing algorithm");

			// Any "alg" that maps to jwsalUnknown stops loading before any other member is read.
			FAlgorithm = SBJWCrypto.__Global.ParseJWSignAlgorithm(SBJWCrypto.__Global.GetJSONValueIfExists(FProtectedHeader, "alg", String.Empty));
			if (FAlgorithm == TSBJWSignAlgorithm.jwsalUnknown)
				throw new EElJAdESError(738568, "Unknown signing algorithm");

			// "b64" changes FDataBase64 only when present; otherwise the field keeps its current
			// value, which the constructor sets to true.
			SBJSON.TElJsonValue b64 = (SBJSON.TElJsonValue)FProtectedHeader.GetValueIfExists("b64");
			if (b64 != null)
				FDataBase64 = b64.AsBoolean;

			FObjectType = SBJWCrypto.__Global.GetJSONValueIfExists(FProtectedHeader, "typ", String.Empty);
			FContentType = SBJWCrypto.__Global.GetJSONValueIfExists(FProtectedHeader, "cty", String.Empty);

			// Both "sigT" and "iat" are read. "iat" comes second and receives the "sigT" result,
			// or the empty time, as its fallback, so when both are present "iat" decides the
			// claimed time.
			string time = SBJWCrypto.__Global.GetJSONValueIfExists(FProtectedHeader, "sigT", String.Empty);
			if (!SBStrUtils.__Global.StringIsEmpty(time))
				FClaimedSigningTime = SBDateUtils.__Global.ISO8601TimeToDateTime(time);

			time = SBJWCrypto.__Global.GetJSONValueIfExists(FProtectedHeader, "iat", String.Empty);
			if (!SBStrUtils.__Global.StringIsEmpty(time))
				FClaimedSigningTime = FProtectedHeader.GetNumericDateValue("iat", FClaimedSigningTime);

			// The signing certificate info reads its own members straight from the protected
			// header.
			FSigningCertificateInfo.LoadFromJSON(FProtectedHeader);

			// Each ETSI member is loaded only when present and uses FJAdESVersion, which Load
			// itself does not change. Absent members leave their sub-object as it was.
			var val = FProtectedHeader.GetArrayIfExists("srCms");
			if (val != null)
				FSignerCommitments.LoadFromJSON(val, FJAdESVersion);

			var obj = FProtectedHeader.GetObjectIfExists("sigPl");
			if (obj != null)
				FProductionPlace.LoadFromJSON(obj, FJAdESVersion);

			obj = FProtectedHeader.GetObjectIfExists("srAts");
			if (obj != null)
				FSignerAttrs.LoadFromJSON(obj, FJAdESVersion);

			obj = FProtectedHeader.GetObjectIfExists("adoTst");
			if (obj != null)
				FSignedDataTimestamps.LoadFromJSON(obj, FJAdESVersion);

			obj = FProtectedHeader.GetObjectIfExists("sigPId");
			if (obj != null)
				FPolicyId.LoadFromJSON(obj, FJAdESVersion);

			// The type is reset to payload before checking "sigD", so a header without "sigD"
			// never keeps an earlier signed data type.
			FSignedDataType = TSBJAdESSignedDataType.jasdtPayload;
			obj = FProtectedHeader.GetObjectIfExists("sigD");
			if (obj != null)
			{
				FSignedData.LoadFromJSON(obj, FJAdESVersion);

				// Mechanism identifiers are compared by exact string equality. For example,
				// ".../ObjectIdByURIHash" gives jasdtObjectIdByURIHash, and any other identifier
				// gives jasdtCustom.
				if (FSignedData.MechId == "http://uri.etsi.org/19182/HttpHeaders") 
					FSignedDataType = TSBJAdESSignedDataType.jasdtHttpHeaders;
				else if (FSignedData.MechId == "http://uri.etsi.org/19182/ObjectIdByURI") 
					FSignedDataType = TSBJAdESSignedDataType.jasdtObjectIdByURI;
				else if (FSignedData.MechId == "http://uri.etsi.org/19182/ObjectIdByURIHash") 
					FSignedDataType = TSBJAdESSignedDataType.jasdtObjectIdByURIHash;
				else
					FSignedDataType = TSBJAdESSignedDataType.jasdtCustom;
			}

			// Runs last, after FUnprotectedHeader has been set at the start of Load.
			LoadUnprotectedEtsiParams();
		}

		/// <exclude/>
		protected internal void SaveToJSON(SBJSON.TElJsonObject SigObj)
		{
			// A null signature and an empty one both count as not signed.
			int length;
			if (FEncodedSignature == null)
				length = 0;
			else
				length = FEncodedSignature.Length;

			if (length == 0)
				throw new EElJAdESError(738578, "Failed to save signature: not signed");

			// Called before any member is written, so if it throws, this method has written
			// nothing to SigObj.
			UpdateCountersignatures();

			// An empty encoded header is left out, and "header" is written only when it has
			// members; "signature" is always written.
			if (!SBStrUtils.__Global.StringIsEmpty(FEncodedHeader))
				SigObj.SetStringValue("protected", FEncodedHeader);

			if ((FUnprotectedHeader != null) && (FUnprotectedHeader.Count > 0))
				SigObj.SetObject("header", FUnprotectedHeader);

			SigObj.SetStringValue("signature", FEncodedSignature);
		}

		/// <exclude/>
		protected internal void InternalSign(SBX509.TElX509Certificate SigningCert, SBCustomCertStorage.TElCustomCertStorage SigningChain, TElJAdESSignatureSettings Settings)
		{
			// buf is this same instance, so every call made through buf acts on this object.
			TElJAdESSignatureInfo buf = this;

			// A certificate and its private key are required only for local signing. Remote and
			// async modes may run without a certificate, and the later steps check SigningCert for
			// null.
			if (
				!Settings.RemoteSigningMode &&
				!Settings.FAsyncSigningMode
				)
			{
				if (SigningCert == null)
					throw new EElJAdESError(738572, "No certificate available.");

				if (!SigningCert.PrivateKeyExists)
					throw new EElJAdESError(738577, "Private key not found");
			}

			// When Settings gives no algorithm, it is derived from the certificate's key
			// algorithm, hash setting and PSS flag. Without a certificate it stays unknown and the
			// check below throws.
			TSBJWSignAlgorithm sigAlg = Settings.Algorithm;
			if (sigAlg == TSBJWSignAlgorithm.jwsalUnknown)
			{
				if (SigningCert != null)
					sigAlg = SBJWCrypto.__Global.ChooseJWSignAlgorithmByCertificateAlgorithm(SigningCert.PublicKeyAlgorithm, Settings.HashAlgorithm, Settings.UsePSS);
				
				if (sigAlg == TSBJWSignAlgorithm.jwsalUnknown)
					throw new EElJAdESError(738568, "Unknown signing algorithm");
			}

			// Unsigned and HMAC-based JWS algorithms are rejected, because signing here always
			// goes through a key pair.
			if (
				(sigAlg == TSBJWSignAlgorithm.jwsalNone) ||
				(sigAlg == TSBJWSignAlgorithm.jwsalHS256) ||
				(sigAlg == TSBJWSignAlgorithm.jwsalHS384) ||
				(sigAlg == TSBJWSignAlgorithm.jwsalHS512)
				)
				throw new EElJAdESError(738569, "Invalid signing algorithm");

			// Async mode accepts only the RSA, PSS, EC, Brainpool and ML-DSA algorithms, which are
			// exactly the ones the async branch below maps to request parameters.
			if (Settings.FAsyncSigningMode && 
				(sigAlg != TSBJWSignAlgorithm.jwsalRS256) &&
				(sigAlg != TSBJWSignAlgorithm.jwsalRS384) &&
				(sigAlg != TSBJWSignAlgorithm.jwsalRS512) &&
				(sigAlg != TSBJWSignAlgorithm.jwsalPS256) &&
				(sigAlg != TSBJWSignAlgorithm.jwsalPS384) &&
				(sigAlg != TSBJWSignAlgorithm.jwsalPS512) &&
				(sigAlg != TSBJWSignAlgorithm.jwsalES256) &&
				(sigAlg != TSBJWSignAlgorithm.jwsalES384) &&
				(sigAlg != TSBJWSignAlgorithm.jwsalES512) &&
				(sigAlg != TSBJWSignAlgorithm.jwsalBP256R1) &&
				(sigAlg != TSBJWSignAlgorithm.jwsalBP384R1) &&
				(sigAlg != TSBJWSignAlgorithm.jwsalBP512R1) &&
				(sigAlg != TSBJWSignAlgorithm.jwsalMLDSA44) &&
				(sigAlg != TSBJWSignAlgorithm.jwsalMLDSA65) &&
				(sigAlg != TSBJWSignAlgorithm.jwsalMLDSA87))
				throw new EElJAdESError(738569, "Invalid signing algorithm");

			// For payload signing, the b64 setting must agree with the owner's DataBase64 whenever
			// DetectDataBase64AndContent returns true. That call is made only when the two values
			// already differ.
			if ((Settings.SignedDataType == TSBJAdESSignedDataType.jasdtPayload) && (Settings.DataBase64 != FOwner.DataBase64) &&
				(FOwner.DetectDataBase64AndContent() && (Settings.DataBase64 != FOwner.DataBase64)))
				throw new EElJAdESError(738585, "Invalid DataBase64 value (b64 header parameter)");

			// This changes the caller's Settings: HTTP header signing always uses unencoded data,
			// and Settings keeps false after the call. The value feeds both the "b64" member and
			// the data fed in later.
			if (Settings.SignedDataType == TSBJAdESSignedDataType.jasdtHttpHeaders)
				Settings.DataBase64 = false;

			// Scratch buffer, reused for certificate bytes and again later for header bytes and
			// the remote signature. It is released in the finally block.
			byte[] hash = SBUtils.__Global.EmptyArray();
			SBJSON.TElJsonObject protectedHeader = new SBJSON.TElJsonObject();
			SBJSON.TElJsonArray crit = new SBJSON.TElJsonArray();
			SBJAdESCore.TElJAdESSignedDataTimestamps sigDataTimestamps = null;
			string encHdr;

			// The try block makes sure the header, crit and timestamp objects are freed even when
			// building the header fails.
			try
			{
			// Signed-data timestamps are obtained before the header is built, because their result
			// goes into "adoTst" inside the protected header. The distinct hash functions are
			// collected, the data is fed once into all of them, and then the timestamps are
			// requested.
			if (Settings.FSignedDataTSPClients.Count > 0)
			{
				sigDataTimestamps = new SBJAdESCore.TElJAdESSignedDataTimestamps();

				SBLists.ArrayList usedHashFuncs = new SBLists.ArrayList();
				try
				{
					buf.AddUniqueHashFuncs(Settings.FSignedDataTSPClients, usedHashFuncs);
					buf.FeedSignedData(usedHashFuncs, Settings.SignedDataType, Settings.SignedData, Settings.DataBase64);
					buf.PerformTimestamping(Settings.FSignedDataTSPClients, usedHashFuncs, sigDataTimestamps);
				}
				finally
				{
					// The hash functions are cleared and their list freed even if timestamping
					// throws.
					__Global.ClearHashFuncs(usedHashFuncs);
					object usedHashFuncsObj = usedHashFuncs;
					SBUtils.__Global.FreeAndNil(ref usedHashFuncsObj);
				}
			}

			// Custom header members are copied first, so the members set below replace any custom
			// member with the same name.
			if ((Settings.FProtectedHeader != null) && (Settings.FProtectedHeader.Count > 0))
				protectedHeader.Assign(Settings.FProtectedHeader);

			protectedHeader.SetStringValue("alg", SBJWCrypto.__Global.JWSignAlgorithmToString(sigAlg));

			// "b64" is written and marked critical for unencoded data, or whenever bit 1 of
			// JAdESOptions is set. Example: DataBase64 true with JAdESOptions 0 writes nothing;
			// with JAdESOptions 1 it writes "b64": true plus a crit entry.
			if (!Settings.DataBase64 ||
				((FOwner.JAdESOptions & 1) > 0))
			{
				protectedHeader.SetBooleanValue("b64", Settings.DataBase64);
				crit.Append((string)"b64");
			}

			// A custom key id wins. Otherwise "kid" holds the base64 issuer-and-serial encoding,
			// but only when that is requested and a certificate exists.
			if (!SBStrUtils.__Global.StringIsEmpty(Settings.CustomKeyId))
				protectedHeader.SetStringValue("kid", Settings.CustomKeyId);
			else if (Settings.SigningCertIncludeIssuerSerial && SigningCert != null)
				protectedHeader.SetStringValue("kid", SBEncoding.__Global.Base64EncodeArray(__Global.SaveIssuerSerialToBuffer(SigningCert.IssuerRDN, SigningCert.SerialNumber), false));

			SBJWCrypto.__Global.SaveStringToJSON(protectedHeader, "x5u", Settings.SigningCertURL);

			// The "x5c" array is attached first and filled afterwards. It holds the signing
			// certificate first, then the chain in storage order; a certificate plus a two-item
			// chain gives three entries.
			if ((Settings.SigningCertIncludeValue && SigningCert != null) ||
				(Settings.SigningChainIncludeValues && (SigningChain != null) && (SigningChain.Count > 0)))
			{
				var certChain = new SBJSON.TElJsonArray();
				protectedHeader.SetValue("x5c", certChain);

				if (Settings.SigningCertIncludeValue && SigningCert != null)
				{
					hash = SigningCert.CertificateBinary;
					certChain.Append((string)SBEncoding.__Global.Base64EncodeArray(hash, false));
				}

				if (Settings.SigningChainIncludeValues && (SigningChain != null))
				{
					// Counting loop over indexes 0 to Count-1; it is skipped when the chain is
					// empty.
					int i__ = (SigningChain.Count) - 1;
					int i = 0;
					if (i <= i__)
					{
						i__++;
						do
						{
							hash = SigningChain[i].CertificateBinary;
							certChain.Append((string)SBEncoding.__Global.Base64EncodeArray(hash, false));
							i++;
						}
						while (!(i == i__));
					}
				}
			}
			// One thumbprint in total goes through AddCertificateThumbprint; more than one goes
			// into a "sigX5ts" array marked critical. Example: certificate plus a two-item chain
			// gives 3, so three hash objects; certificate only gives 1.
			if ((Settings.SigningCertIncludeThumbprint && SigningCert != null) ||
				(Settings.SigningChainIncludeThumbprints && (SigningChain != null) && (SigningChain.Count > 0)))
			{
				int totalThumbprints = 0;
				if (Settings.SigningCertIncludeThumbprint && SigningCert != null)
					totalThumbprints++;

				if (Settings.SigningChainIncludeThumbprints && SigningChain != null)
					totalThumbprints += SigningChain.Count;

				// When the total is 1 and the certificate is not included, the chain must hold
				// exactly one item, so index 0 is valid.
				if (totalThumbprints == 1)
				{
					if (Settings.SigningCertIncludeThumbprint && SigningCert != null)
						AddCertificateThumbprint(protectedHeader, crit, SigningCert, Settings.SigningCertDigestAlgorithm);
					else
						AddCertificateThumbprint(protectedHeader, crit, SigningChain[0], Settings.SigningChainDigestAlgorithm);
				}
				else
				{
					var certThumbprints = new SBJSON.TElJsonArray();
					protectedHeader.SetValue("sigX5ts", certThumbprints);

					if (Settings.SigningCertIncludeThumbprint && SigningCert != null)
						certThumbprints.Append(BuildCertificateHashObject(SigningCert, Settings.SigningCertDigestAlgorithm));

					if (Settings.SigningChainIncludeThumbprints && (SigningChain != null))
					{
						int i__ = (SigningChain.Count) - 1;
						int i = 0;
						if (i <= i__)
						{
							i__++;
							do
							{
								certThumbprints.Append(BuildCertificateHashObject(SigningChain[i], Settings.SigningChainDigestAlgorithm));
								i++;
							}
							while (!(i == i__));
						}
					}

					crit.Append((string)"sigX5ts");
				}
			}

			SBJWCrypto.__Global.SaveStringToJSON(protectedHeader, "typ", Settings.ObjectType);

			// An explicit content type wins; otherwise only payload signing takes the owner's
			// content type.
			if (!SBStrUtils.__Global.StringIsEmpty(Settings.ContentType))
				protectedHeader.SetStringValue("cty", Settings.ContentType);
			else if (Settings.SignedDataType == TSBJAdESSignedDataType.jasdtPayload)
				SBJWCrypto.__Global.SaveStringToJSON(protectedHeader, "cty", FOwner.ContentType);

			// Times before the cutoff are written as an ISO 8601 "sigT" string, and later times as
			// a numeric "iat". Either one is marked critical, and Load reads both.
			if (!SBDateUtils.__Global.IsEmptyDateTime(Settings.ClaimedSigningTime))
			{
				if (IsBeforeCutoffDate(Settings.ClaimedSigningTime))
				{
					protectedHeader.SetStringValue("sigT", SBDateUtils.__Global.DateTimeToISO8601Time(Settings.ClaimedSigningTime, false));
					crit.Append((string)"sigT");
				}
				else
				{
					protectedHeader.SetNumericDateValue("iat", Settings.ClaimedSigningTime);
					crit.Append((string)"iat");
				}
			}

			// Each ETSI property is written, using Settings.JAdESVersion, only when it is
			// non-empty, and is then marked critical. The order of the crit entries follows the
			// order of these blocks.
			if ((Settings.FSignerCommitments != null) && !Settings.FSignerCommitments.IsEmpty())
			{
				protectedHeader.SetValue("srCms", Settings.FSignerCommitments.SaveToJSON(Settings.JAdESVersion));
				crit.Append((string)"srCms");
			}

			if ((Settings.FProductionPlace != null) && !Settings.FProductionPlace.IsEmpty())
			{
				protectedHeader.SetValue("sigPl", Settings.FProductionPlace.SaveToJSON(Settings.JAdESVersion));
				crit.Append((string)"sigPl");
			}

			if ((Settings.FSignerAttrs != null) && !Settings.FSignerAttrs.IsEmpty())
			{
				protectedHeader.SetValue("srAts", Settings.FSignerAttrs.SaveToJSON(Settings.JAdESVersion));
				crit.Append((string)"srAts");
			}

			// Holds the timestamps obtained in the step above; it stays null when no TSP clients
			// were given.
			if ((sigDataTimestamps != null) && !sigDataTimestamps.IsEmpty())
			{
				protectedHeader.SetValue("adoTst", sigDataTimestamps.SaveToJSON(Settings.JAdESVersion));
				crit.Append((string)"adoTst");
			}

			if ((Settings.FPolicyId != null) && !Settings.FPolicyId.IsEmpty())
			{
				protectedHeader.SetValue("sigPId", Settings.FPolicyId.SaveToJSON(Settings.JAdESVersion));
				crit.Append((string)"sigPId");
			}

			if ((Settings.FSignedData != null) && !Settings.FSignedData.IsEmpty())
			{
				protectedHeader.SetValue("sigD", Settings.FSignedData.SaveToJSON(Settings.JAdESVersion));
				crit.Append((string)"sigD");
			}

			// An empty crit array is never written.
			if (crit.Length > 0)
				protectedHeader.SetArray("crit", crit);

			// This base64url string is signed below and is later stored as FEncodedHeader by Load,
			// so it must not be rebuilt after this point.
			encHdr = SBJWCrypto.__Global.Base64UrlEncode(protectedHeader.Write());
			}
			finally
			{
				// Only the helper objects are freed here; encHdr is a string and outlives the
				// block.
				object headerObj = protectedHeader;
				SBUtils.__Global.FreeAndNil(ref headerObj);
				object critObj = crit;
				SBUtils.__Global.FreeAndNil(ref critObj);
				object timestampsObj = sigDataTimestamps;
				SBUtils.__Global.FreeAndNil(ref timestampsObj);
				SBUtils.__Global.ReleaseArray(ref hash);
			}

			// Hashing happens here unless remote mode explicitly asks for external hash
			// calculation.
			bool internalHash = true;
			if (Settings.RemoteSigningMode && (Settings.FRemoteSigningParams != null) && Settings.FRemoteSigningParams.ExternalHashCalculation)
				internalHash = false;

			// ML-DSA always signs the unhashed input. In remote mode it therefore needs
			// ExternalHashCalculation set, and throws without it.
			if ((sigAlg == TSBJWSignAlgorithm.jwsalMLDSA44) || (sigAlg == TSBJWSignAlgorithm.jwsalMLDSA65) || (sigAlg == TSBJWSignAlgorithm.jwsalMLDSA87))
			{
				if (Settings.RemoteSigningMode && internalHash)
					throw new EElJAdESError(738564, "Invalid ExternalHashCalculation value");

				internalHash = false;
			}

			byte[] toBeSigned;
			// Unhashed input: header bytes, a dot, then the built signed data. For
			// ObjectIdByURIHash the data part is left out, leaving only the header and the dot.
			if (!internalHash)
			{
				// external hash calculation
				if (Settings.SignedDataType != TSBJAdESSignedDataType.jasdtObjectIdByURIHash)
					toBeSigned = SBBufferUtils.__Global.SBConcatArrays(SBUtils.__Global.BytesOfString(encHdr), SBUtils.__Global.BytesOfString(new string('.', 1)),
					  buf.BuildSignedData(Settings.SignedDataType, Settings.SignedData, Settings.DataBase64));
				else
					toBeSigned = SBBufferUtils.__Global.SBConcatArrays(SBUtils.__Global.BytesOfString(encHdr), SBUtils.__Global.BytesOfString(new string('.', 1)));
			}
			else
			{
				// internal hash calculation
				var hashFunc = new SBHashFunction.TElHashFunction(__Global.SignAlgHashAlg[(int)sigAlg], null, FOwner.CryptoProviderManager, null);
				// The digest comes from the table entry for sigAlg and covers the same bytes, in
				// the same order, as the unhashed branch above.
				try
				{
					hash = SBUtils.__Global.BytesOfString(encHdr);
					hashFunc.Update(hash, 0, (hash == null) ? 0 : hash.Length);
					// The header bytes are released as soon as they have been fed into the hash.
					SBUtils.__Global.ReleaseArray(ref hash);
					hashFunc.Update(SBUtils.__Global.BytesOfString(new string('.', 1)), 0, 1);

					if (Settings.SignedDataType != TSBJAdESSignedDataType.jasdtObjectIdByURIHash) 
						buf.FeedSignedData(hashFunc, Settings.SignedDataType, Settings.SignedData, Settings.DataBase64);

					toBeSigned = hashFunc.Finish();
				}
				finally
				{
					// The hash function is freed even if feeding the data throws.
					object hashFuncObj = hashFunc;
					SBUtils.__Global.FreeAndNil(ref hashFuncObj);
				}
			}

			// The handler receives toBeSigned and must return the signature through hash. With no
			// handler, or with an empty result, signing fails.
			if (Settings.RemoteSigningMode)
			{
				hash = SBUtils.__Global.EmptyArray();

				if (FOwner.FOnRemoteSign != null)
					FOwner.FOnRemoteSign(FOwner, Settings, SigningCert, toBeSigned, ref hash);
				
				if (hash == null || hash.Length == 0)
					throw new EElJAdESError(738576, "Remote signing failed");

				// Remote EC signatures are converted to raw form with the curve field size. The
				// size comes from the certificate's EC key first, then from
				// RemoteSigningParams.ECDSAFieldBits; when neither is available, it throws.
				if ((sigAlg == TSBJWSignAlgorithm.jwsalES256) ||
				    (sigAlg == TSBJWSignAlgorithm.jwsalES384) ||
				    (sigAlg == TSBJWSignAlgorithm.jwsalES512) ||
				    (sigAlg == TSBJWSignAlgorithm.jwsalBP256R1) ||
				    (sigAlg == TSBJWSignAlgorithm.jwsalBP384R1) ||
				    (sigAlg == TSBJWSignAlgorithm.jwsalBP512R1))
				{
					int fieldBits;
					if (SigningCert != null && SigningCert.KeyMaterial is TElECKeyMaterial && (SigningCert.KeyMaterial as TElECKeyMaterial).FieldBits > 0)
						fieldBits = (SigningCert.KeyMaterial as TElECKeyMaterial).FieldBits;
					else if (Settings.FRemoteSigningParams != null && Settings.FRemoteSigningParams.ECDSAFieldBits > 0)
						fieldBits = Settings.FRemoteSigningParams.ECDSAFieldBits;
					else
						throw new EElJAdESError(738576, "Unknown elliptic curve field size for ECDSA signature. Use RemoteSigningParams.ECDSAFieldBits property.");

					hash = SBDSA.__Global.ConvertDSASignatureToRaw(hash, fieldBits);
				}
				// The raw signature bytes are base64url-encoded and then released.
				FEncodedSignature = SBJWCrypto.__Global.Base64UrlEncodeBytes(hash);
				SBUtils.__Global.ReleaseArray(ref hash);
			}
			else if (Settings.FAsyncSigningMode)
			{
				// Nothing is signed here: a PKCS#1 sign request is built and stored in
				// Settings.FAsyncState for a later completion step.
				string errorAddress = null;
				var sigParams = new SBDCDef.TElDCX509SignParameters();
				try
				{
					if ((sigAlg == TSBJWSignAlgorithm.jwsalRS256) ||
					    (sigAlg == TSBJWSignAlgorithm.jwsalRS384) ||
					    (sigAlg == TSBJWSignAlgorithm.jwsalRS512) ||
					    (sigAlg == TSBJWSignAlgorithm.jwsalPS256) ||
					    (sigAlg == TSBJWSignAlgorithm.jwsalPS384) ||
					    (sigAlg == TSBJWSignAlgorithm.jwsalPS512))
					{
						sigParams.SignatureAlgorithm = 29697;
						sigParams.UsePSS = Settings.UsePSS;
						// PSS comes from Settings.UsePSS, not from sigAlg. An RS algorithm with
						// UsePSS true also enters here, matches no case below, and gets only
						// FixedPSSParams and TrailerField.
						if (sigParams.UsePSS)
						{
							sigParams.FixedPSSParams = true;
							switch (sigAlg)
							{
							case TSBJWSignAlgorithm.jwsalPS256:
								sigParams.MGFAlgorithm = 516;
								// The salt equals the digest length of the algorithm's hash: 32,
								// 48 and 64 bytes for PS256, PS384 and PS512.
								sigParams.SaltSize = 32;
								break;

							case TSBJWSignAlgorithm.jwsalPS384:
								sigParams.MGFAlgorithm = 517;
								sigParams.SaltSize = 48;
								break;

							case TSBJWSignAlgorithm.jwsalPS512:
								sigParams.MGFAlgorithm = 518;
								sigParams.SaltSize = 64;
								break;
							}
							
							sigParams.TrailerField = 1;
						}
					}
					else if ((sigAlg == TSBJWSignAlgorithm.jwsalES256) ||
						(sigAlg == TSBJWSignAlgorithm.jwsalES384) ||
						(sigAlg == TSBJWSignAlgorithm.jwsalES512) ||
						(sigAlg == TSBJWSignAlgorithm.jwsalBP256R1) ||
						(sigAlg == TSBJWSignAlgorithm.jwsalBP384R1) ||
						(sigAlg == TSBJWSignAlgorithm.jwsalBP512R1))
					{
						sigParams.SignatureAlgorithm = 29702;
						// The request asks for raw EC signature bytes, the form a JWS signature
						// uses.
						sigParams.DSASignatureRawFormat = true;	
					}
					else if ((sigAlg == TSBJWSignAlgorithm.jwsalMLDSA44) ||
						(sigAlg == TSBJWSignAlgorithm.jwsalMLDSA65) ||
						(sigAlg == TSBJWSignAlgorithm.jwsalMLDSA87))
					{
						sigParams.SignatureAlgorithm = 29708;
						// This matches the unhashed input prepared above for ML-DSA.
						sigParams.ExternalHashCalculation = true;	
					}
					
					var operation = "MainOperation";
					// The hash algorithm comes from the same per-algorithm table used for internal
					// hashing.
					Settings.FAsyncState = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest(operation, toBeSigned, __Global.SignAlgHashAlg[(int)sigAlg],
						sigParams, false, Settings.FAsyncUserData, Settings.FAsyncParams, ref errorAddress);
					// A fixed non-empty value, so the not-signed check in SaveToJSON passes and
					// Load below receives a signature string.
					FEncodedSignature = "aA==";
				}
				finally
				{
					object sigParamsObj = sigParams;
					SBUtils.__Global.FreeAndNil(ref sigParamsObj);
				}
			}
			else
			{
				// internalHash tells SignCalc whether toBeSigned is already a digest or the full
				// signing input.
				FEncodedSignature = ((FOwner.FJWS as TElJWSignatureEx)).SignCalc(toBeSigned, internalHash, sigAlg, SigningCert);
			}

			SBUtils.__Global.ReleaseArray(ref toBeSigned);
			// The new header is reparsed, so Algorithm, the claimed time and the ETSI members
			// reflect exactly what was signed; the unprotected header comes from Settings.
			buf.Load(encHdr, FEncodedSignature, Settings.FUnprotectedHeader);
		}

		/// <summary>
		/// Retrieves a countersignature by its index.
		/// </summary>
		/// <param name="Index">Index of the countersignature to be retrieved.</param>
		/// <returns>A object identified by the specified index.</returns>
		public TElJAdESSignatureInfo GetCountersignature(int Index)
		{
			// Any index outside 0 to Count-1 throws an error that includes the index; the other
			// index accessors below follow the same rule.
			if ((Index >= 0) && (Index < FCountersignatures.Count))
				return FCountersignatures[Index] as TElJAdESSignatureInfo;

			throw new EElJAdESError(738563, "Index out of bounds ({0}).", Index);
		}

		/// <summary>
		/// Retrieves a signed data timestamp information by its index.
		/// </summary>
		/// <param name="Index">Index of the timestamp to be retrieved.</param>
		/// <returns>A object identified by the specified index.</returns>
		public TElClientTSPInfo GetSignedDataTimestamp(int Index)
		{
			if ((Index >= 0) && (Index < FSignedDataTSPInfos.Count))
				return FSignedDataTSPInfos[Index] as TElClientTSPInfo;

			throw new EElJAdESError(738563, "Index out of bounds ({0}).", Index);
		}

		/// <summary>
		/// Retrieves a signature timestamp information by its index.
		/// </summary>
		/// <param name="Index">Index of the timestamp to be retrieved.</param>
		/// <returns>A object identified by the specified index.</returns>
		public TElClientTSPInfo GetSignatureTimestamp(int Index)	
		{
			if ((Index >= 0) && (Index < FSignatureTSPInfos.Count))
				return FSignatureTSPInfos[Index] as TElClientTSPInfo;

			throw new EElJAdESError(738563, "Index out of bounds ({0}).", Index);
		}

		/// <summary>
		/// Retrieves a refs-only timestamp information by its index.
		/// </summary>
		/// <param name="Index">Index of the timestamp to be retrieved.</param>
		/// <returns>A object identified by the specified index.</returns>
		public TElClientTSPInfo GetRefsOnlyTimestamp(int Index)
		{
			if ((Index >= 0) && (Index < FRefsOnlyTSPInfos.Count))
				return FRefsOnlyTSPInfos[Index] as TElClientTSPInfo;

			throw new EElJAdESError(738563, "Index out of bounds ({0}).", Index);
		}

		/// <summary>
		/// Retrieves a sig-and-refs timestamp information by its index.
		/// </summary>
		/// <param name="Index">Index of the timestamp to be retrieved.</param>
		/// <returns>A object identified by the specified index.</returns>
		public TElClientTSPInfo GetSigAndRefsTimestamp(int Index)
		{
			if ((Index >= 0) && (Index < FSigAndRefsTSPInfos.Count))
				return FSigAndRefsTSPInfos[Index] as TElClientTSPInfo;

			throw new EElJAdESError(738563, "Index out of bounds ({0}).", Index);
		}

		/// <summary>
		/// Retrieves an archive timestamp information by its index.
		/// </summary>
		/// <param name="Index">Index of the timestamp to be retrieved.</param>
		/// <returns>A object identified by the specified index.</returns>
		public TElClientTSPInfo GetArchiveTimestamp(int Index)
		{
			if ((Index >= 0) && (Index < FArchiveTSPInfos.Count))
				return FArchiveTSPInfos[Index] as TElClientTSPInfo;

			throw new EElJAdESError(738563, "Index out of bounds ({0}).", Index);
		}

		/// <exclude/>
		public TElJAdESSignatureInfo(TElJAdESSignatureProcessor AOwner) : base()
		{
			// Sets defaults that Load depends on: DataBase64 true applies when "b64" is absent,
			// JAdESVersion 1 is passed to each sub-object loader, and the sub-objects start out
			// empty.
			FOwner = AOwner;
			FOwnerSignature = null;
			FAlgorithm = TSBJWSignAlgorithm.jwsalUnknown;
			FSignedDataType = TSBJAdESSignedDataType.jasdtPayload;
			FDataBase64 = true;

			FJAdESVersion = 1;
			FEtsiUClearInstance = false;
			FUpdated = false;
			FEncodedHeader = String.Empty;
			FEncodedSignature = String.Empty;
			FObjectType = String.Empty;
			FContentType = String.Empty;
			FProtectedHeader = null;
			FUnprotectedHeader = null;
			FUnprotectedEtsiParams = new ArrayList();
			FSignerCommitments = new SBJAdESCore.TElJAdESSignerCommitments();
			FProductionPlace = new SBJAdESCore.TElJAdESSigProductionPlace();
			FSignerAttrs = new SBJAdESCore.TElJAdESSignerAttrs();
			FSignedDataTimestamps = new SBJAdESCore.TElJAdESSignedDataTimestamps();
			FPolicyId = new SBJAdESCore.TElJAdESSigPolicyId();
			FSignedData = new SBJAdESCore.TElJAdESSigData();
			// The empty date-time value serves as "no claimed signing time".
			FClaimedSigningTime = SBDateUtils.__Global.EmptyDateTime();
			FSigningCertificate = null;
			FSigningCertificateInfo = new TElJAdESSigningCertInfo();
			FCountersignatures = new ArrayList();
			FSignedDataTSPInfos = new ArrayList();
			FSignatureTSPInfos = new ArrayList();
			FRefsOnlyTSPInfos = new ArrayList();
			FSigAndRefsTSPInfos = new ArrayList();
			FArchiveTSPInfos = new ArrayList();
			// Every index and revision array starts with length 0.
			SBUtils.__Global.SetLength(ref FSignatureTSPParamIndexes, 0);
			SBUtils.__Global.SetLength(ref FRefsOnlyTSPParamIndexes, 0);
			SBUtils.__Global.SetLength(ref FSigAndRefsTSPParamIndexes, 0);
			SBUtils.__Global.SetLength(ref FArchiveTSPParamIndexes, 0);
			FCachedSigningCertificate = null;
			// The certificate, CRL and OCSP caches start empty, with FCacheLoaded false.
			FCachedCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
			FCachedCRLs = new SBCRLStorage.TElMemoryCRLStorage(null);
			FCachedOCSPResponses = new SBOCSPStorage.TElOCSPResponseStorage();
			FCacheLoaded = false;
			FCachedCertifiedRevs = new ArrayList();
			SBUtils.__Global.SetLength(ref FCachedCertifiedRevIndexes, 0);
			SBUtils.__Global.SetLength(ref FCachedCertifiedRevTimes, 0);
			FExtractedCertificateCount = 0;
			FExtractedCertificateTSPCount = 0;
			FExtractedCertificateOCSPCount = 0;
			FExtractedCRLCount = 0;
			FExtractedOCSPResponseCount = 0;
			FCertifiedSigningTime = SBDateUtils.__Global.EmptyDateTime();
			FLastArchivalTime = SBDateUtils.__Global.EmptyDateTime();
			// Validation results start as chain unvalidated, failure and invalid.
			FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
			FLastCertificateValidityReason = 0;
			FLastSignatureValidationResult = TSBJWValidationResult.jwvrFailure;
			FLastValidity = TSBJAdESValidity.jasvInvalid;
			FInvalidPayload = false;
		}
	}
}
