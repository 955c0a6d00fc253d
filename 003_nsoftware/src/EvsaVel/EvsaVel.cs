/*
 * Runs a two-step authentication through a distributed-signing request and checks the signed
 * result. CreateFirstState builds a DER "to be signed" structure from a version, the current UTC
 * time, a random nonce and the caller's data. It hashes that structure and wraps it in a PKCS#1
 * sign request, which is authenticated with a key ID and secret when a key ID is set. ProcessState
 * unpacks the response and parses the signed structure again. It lets the OnAuthStart handler
 * veto, picks a signing certificate, verifies the signature with RSA or ECDSA and, on success,
 * returns an auth token. The authenticator owns FServerCertStorage, which is refilled on each
 * ProcessState call; TElDCAuthToken supplies the OID-tagged ASN.1 save and load format for tokens.
 */
using System;

using System.IO;


using System.Runtime.CompilerServices;

using System.Collections.Generic;

using SBASN1;

using SBASN1Tree;


using SBHashFunction;

using SBPublicKeyCrypto;

using SBX509;

using SBCustomCertStorage;

using SBUtils;

using SBDCDef;

using SBDCSec;

using SBLists;

using SBRandom;

using SBBufferUtils;

using SBConstants;


using System.Security;

using System.Linq;

using System.Reflection;

using SBRDN;

using SBStrUtils;

using SBPKCS12;

using SBDateUtils;

using SBCustomCrypto;




using SBDumper;

using SBBaseClasses;

using SBDC;


namespace EvsaVel
{
	public class TElBasicDCAuthenticator : TElCustomAuthenticator
	{
		/// <summary>
		/// Used both to hash the structure in CreateFirstState and as the requested hash algorithm;
		/// ProcessState verifies with the algorithm reported by the response instead.
		/// </summary>
		protected internal int FHashAlgorithm;
		
		/// <summary>
		/// Caller-supplied fallback source of signing certificates; Destroy never frees it.
		/// </summary>
		protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		
		protected internal SBCustomCertStorage.TElCustomCertStorage FServerCertStorage;
		
		/// <summary>
		/// Index into FCertStorage; it is used only when it lies in 0..Count-1, otherwise this
		/// fallback is skipped.
		/// </summary>
		protected internal int FSigningCertIndex;
		
		protected internal string FKeyID;
		
		protected internal string FKeySecret;
		
		protected internal TEvsaVelStartEvent FOnAuthStart;
		
		protected internal TEvsaVelSigningCertNeededEvent FOnSigningCertNeeded;


		protected internal override SBDC.TElDCAsyncState CreateFirstState(byte[] Data)
		{
			SBDC.TElDCAsyncState result = default;
			byte[] tbsRequest;
			byte[] tbsHash;
			string errorStr;
			// The same bytes are hashed and also sent with the request, so ProcessState can later
			// parse them back and verify the signature over them.
			tbsRequest = CreateTBSRequest(SBDateUtils.__Global.UTCNow(), Data);
			tbsHash = SBHashFunction.TElHashFunction.Hash(
				FHashAlgorithm, tbsRequest, 0, tbsRequest != null ? ((System.Array)tbsRequest).Length : 0);
			SBDCSec.TElDCParameters dcParams = default;
			SBDCSec.TElDCClientPSKRequestSignatureHandler dcSignatureHandler = default;
			try
			{
				errorStr = null;
				// A non-empty key ID is the only switch for authenticated requests; with no key
				// ID, null parameters are passed and KeySecret is ignored.
				if (FKeyID != null && FKeyID.Length > 0)
				{
					dcParams = new SBDCSec.TElDCParameters();
					dcSignatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					dcSignatureHandler.KeyID = FKeyID;
					dcSignatureHandler.KeySecret = FKeySecret;
					dcParams.AsyncSignMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
					dcParams.RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoChain;
					dcParams.SecurityParameters.SignatureHandler = dcSignatureHandler;
					dcParams.SecurityParameters.UseAuthenticatedRequests = true;
					dcParams.SecurityParameters.HashAlgorithm = FHashAlgorithm;
				}
				else
				{
					dcParams = null;
					dcSignatureHandler = null;
				}
				result = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest(
					"", tbsHash, FHashAlgorithm, true, 
					tbsRequest, dcParams, ref errorStr);
			}
			finally
			{
				// Both helper objects are released once the request is built, whether the factory
				// returned or threw; the finally block starts from null values, so it also runs
				// when the else branch was taken.
				object __TempObj_1 = dcSignatureHandler;
				SBUtils.__Global.FreeAndNil(ref __TempObj_1);
				dcSignatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)__TempObj_1;
				object __TempObj_0 = dcParams;
				SBUtils.__Global.FreeAndNil(ref __TempObj_0);
				dcParams = (SBDCSec.TElDCParameters)__TempObj_0;
			}
			return result;
		}
		protected internal override TSBAuthResult ProcessState(SBDC.TElDCAsyncState State, ref SBDC.TElDCAsyncState NextState, ref TElDCAuthToken AuthToken)
		{
			TElBasicDCAuthenticator o = this;
			SBLists.TElByteArrayList clientCertChain;
			SBLists.TElByteArrayList serverCertChain;
			byte[] hash = default;
			byte[] sig = default;
			byte[] tbs = default;
			int hashAlg = 0;
			byte[] cert;
			SBX509.TElX509Certificate signingCert = null;
			SBX509.TElX509Certificate tmpCert;
			bool signingCertFreeRequired;
			System.DateTime time;
			byte[] asn1data;
			var r = default(System.DateTime);
			time = r;
			asn1data = null;
			// Every early return below yields arFailure with NextState and AuthToken left null.
			var result = TSBAuthResult.arFailure;
			NextState = null;
			AuthToken = null;
			signingCertFreeRequired = false;
			// Cleared first so that ServerCertStorage afterwards holds only certificates taken
			// from this response.
			FServerCertStorage.Clear();
			clientCertChain = new SBLists.TElByteArrayList();
			serverCertChain = new SBLists.TElByteArrayList();
			try
			{

				try
				{
					// Fills hash, hash algorithm, signature, signed bytes and both certificate
					// chains from the response state.
					SBDCDef.__Global.DefaultDCRequestFactory().ProcessPKCS1SignResponse(
						State, ref hash, ref hashAlg, ref sig, ref tbs, clientCertChain, serverCertChain);
				}
				catch(SBDCDef.EElDCProcessingError __Exception1)
				{
					var E = __Exception1;
					// A DC processing error is written to the dumper at debug level, only when a
					// dumper exists and is enabled, and becomes a plain failure; other exceptions
					// propagate.
					if (SBDumper.__Global.Dumper() != null && 
						SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						SBDumper.__Global.Dumper().WriteException(
							SBDumper.TSBDumperDetailLevel.ddlDebug, o.InternalObjectID, "DC", "EvsaVel", 
							nameof(TElBasicDCAuthenticator), "ProcessState", E);
					return result;
				}
				// Unlike the failures above and below, a malformed signed structure or a veto by
				// the handler throws (codes 4356 and 4357); the finally block still frees the
				// lists.
				if (!o.ProcessTBSRequest(tbs, ref time, ref asn1data))
					throw new EvsaVel.EElAuthenticatorError(4356, "Bad async state");
				if (!o.DoAuthStart(asn1data, time))
					throw new EvsaVel.EElAuthenticatorError(4357, "Cancelled by user");
				if (serverCertChain.Count > 0)
				{
					// Only the first certificate of the server chain is treated as the signing
					// certificate.
					cert = serverCertChain[0];
					signingCert = new SBX509.TElX509Certificate(null);
					try
					{
						signingCert.LoadFromBuffer(cert, 0, cert != null ? ((System.Array)cert).Length : 0);
						// Set only after a successful load, so a certificate that fails to load is
						// never freed twice; on failure it is freed here and set to null, and the
						// fallbacks below apply unless the exception handler rethrows.
						signingCertFreeRequired = true;
						FServerCertStorage.Add(signingCert, false);
					}
					catch(System.Exception __Exception2)
					{
						var E = __Exception2;
						object __TempObj_2 = signingCert;
						SBUtils.__Global.FreeAndNil(ref __TempObj_2);
						signingCert = (SBX509.TElX509Certificate)__TempObj_2;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, o.InternalObjectID))
							throw;
					}
				}
				// Fallback order is response certificate, then FCertStorage[FSigningCertIndex],
				// then the OnSigningCertNeeded handler. Certificates from the last two keep
				// signingCertFreeRequired false and are not freed here.
				if (!SBUtils.__Global.IsAlive(signingCert) && SBUtils.__Global.IsAlive(FCertStorage) && 
					FSigningCertIndex >= 0 && FSigningCertIndex < FCertStorage.Count)
					signingCert = FCertStorage[FSigningCertIndex];

				if (!SBUtils.__Global.IsAlive(signingCert))
					signingCert = o.DoSigningCertNeeded(asn1data, time);
				if (!SBUtils.__Global.IsAlive(signingCert))
					return result;
				// Only the first client-chain certificate is loaded and added to the server
				// storage. The local instance is freed in the finally block whether loading
				// succeeded or not.
				if (clientCertChain.Count > 0)
				{
					cert = clientCertChain[0];
					tmpCert = new SBX509.TElX509Certificate(null);
					try
					{
						try
						{
							tmpCert.LoadFromBuffer(cert, 0, cert != null ? ((System.Array)cert).Length : 0);
							FServerCertStorage.Add(tmpCert, false);
						}
						catch(System.Exception __Exception3)
						{
							var E = __Exception3;
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, o.InternalObjectID))
								throw;
						}
					}
					finally
					{
						object __TempObj_3 = tmpCert;
						SBUtils.__Global.FreeAndNil(ref __TempObj_3);
						tmpCert = (SBX509.TElX509Certificate)__TempObj_3;
					}
				}
				// Verification covers the signed bytes returned by the response, using the hash
				// algorithm the response reports.
				if (!o.ValidateAuthSignature(signingCert, tbs, hashAlg, hash, sig))
					return result;
				AuthToken = new TElBasicDCAuthToken();
				((TElBasicDCAuthToken)AuthToken).Compose(tbs, hashAlg, sig);
				result = TSBAuthResult.arSuccess;
			}
			finally
			{
				// The certificate lists are always freed; the signing certificate is freed only
				// when this method loaded it from the response.
				object __TempObj_4 = clientCertChain;
				SBUtils.__Global.FreeAndNil(ref __TempObj_4);
				clientCertChain = (SBLists.TElByteArrayList)__TempObj_4;
				object __TempObj_5 = serverCertChain;
				SBUtils.__Global.FreeAndNil(ref __TempObj_5);
				serverCertChain = (SBLists.TElByteArrayList)__TempObj_5;
				if (signingCertFreeRequired)
				{
					object __TempObj_1 = signingCert;
					SBUtils.__Global.FreeAndNil(ref __TempObj_1);
					signingCert = (SBX509.TElX509Certificate)__TempObj_1;
				}
			}
			return result;
		}
		#region Auxiliary Routines

		/// <summary>
		/// Builds SEQUENCE { INTEGER 0, GeneralizedTime Time, OCTET STRING nonce, [OCTET STRING
		/// Data] }, the exact layout that ProcessTBSRequest accepts.
		/// </summary>
		protected internal byte[] CreateTBSRequest(System.DateTime Time, byte[] Data)
		{
			var nonce = default(byte[]);
			// An 8-byte random nonce makes two requests made with the same time and data differ.
			SBUtils.__Global.SetLength(ref nonce, 8);
            SBRandom.__Global.SBRndGenerate(nonce, 0, nonce != null ? ((System.Array)nonce).Length : 0);
            SBASN1Tree.TElASN1ConstrainedTag request = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();

			int length;
			byte[] result = default;

			try
			{
				request.TagId = 0x30;
				SBASN1Tree.TElASN1SimpleTag subTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(request.GetField(request.AddField(false)));

				//version
				subTag.TagId = 2;
				subTag.Content = SBBufferUtils.__Global.GetByteArrayFromByte(0);
				//time
				subTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(request.GetField(request.AddField(false)));
				subTag.TagId = 24;
				subTag.Content = SBASN1.__Global.WriteGeneralizedTime(Time);
				subTag.WriteHeader = false;
				//nonce
				subTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(request.GetField(request.AddField(false)));
				subTag.TagId = 4;
				subTag.Content = nonce;

				//data
				if (Data != null && ((System.Array)Data).Length > 0)
				{
					subTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(request.GetField(request.AddField(false)));
					subTag.TagId = 4;
					// Data is added only when it is non-empty, and it is cloned so later changes
					// by the caller do not alter the encoded request. For example, null or empty
					// Data gives a three-field sequence.
					subTag.Content = SBBufferUtils.__Global.CloneArray(Data);
				}

				//final stream
				length = 0;
				// Two passes: the first call, with a null buffer and length 0, reports the needed
				// size in length; the buffer is then sized and the structure written again.
				request.SaveToBuffer(ref result, 0, ref length);

				SBUtils.__Global.SetLength(ref result, length);
				request.SaveToBuffer(ref result, 0, ref length);

				SBUtils.__Global.SetLength(ref result, length);
			}
			finally
			{
				object __TempObj_7 = request;
				SBUtils.__Global.FreeAndNil(ref __TempObj_7);
				request = (SBASN1Tree.TElASN1ConstrainedTag)__TempObj_7;
			}

			return result;
		}

        /// <summary>
        /// Returns false on any structural mismatch rather than throwing. Time and Data are
        /// assigned only after all checks pass, though a badly formed time string can still make
        /// the conversion call throw.
        /// </summary>
        protected internal bool ProcessTBSRequest(byte[] Request, ref System.DateTime Time, ref byte[] Data)
		{
			TElBasicDCAuthenticator o = this;
			SBASN1Tree.TElASN1ConstrainedTag request;
			SBASN1Tree.TElASN1ConstrainedTag section;
			bool result = false;
			request = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!request.LoadFromBuffer(Request, 0, Request != null ? ((System.Array)Request).Length : 0))
					return result;
				// Exactly one outer element is allowed, and it must be a constructed SEQUENCE.
				if (request.Count != 1 || !request.GetField(0).CheckType(0x30, true))
					return result;
				section = SBASN1Tree.TElASN1CustomTag.op_Implicit(request.GetField(0));
				// Requires 3 or 4 children typed INTEGER, GeneralizedTime, OCTET STRING and an
				// optional OCTET STRING. The nonce is type-checked but not returned.
				if (section.Count < 3 || section.Count > 4 || !section.GetField(0).CheckType(2, false)
					|| !section.GetField(1).CheckType(24, false)
					|| !section.GetField(2).CheckType(4, false)
					|| section.Count == 4 && !section.GetField(3).CheckType(4, false))
					return result;
				// Only version 0 is accepted.
				if (SBASN1Tree.__Global.ASN1ReadInteger(SBASN1Tree.TElASN1CustomTag.op_Implicit(section.GetField(0))) != 0)
					return result;
				Time = SBDateUtils.__Global.GeneralizedTimeToDateTime(SBStrUtils.__Global.UTF8ToStr(SBASN1Tree.TElASN1CustomTag.op_Implicit(section.GetField(1)).Content));
				// With 4 fields the data is cloned from field 3; with 3 fields Data becomes an
				// empty array, never null.
				if (section.Count == 4)
					Data = SBBufferUtils.__Global.CloneArray(SBASN1Tree.TElASN1CustomTag.op_Implicit(section.GetField(3)).Content);
				else
					Data = SBUtils.__Global.EmptyArray();
				result = true;
			}
			finally
			{
				object __TempObj_8 = request;
				SBUtils.__Global.FreeAndNil(ref __TempObj_8);
				request = (SBASN1Tree.TElASN1ConstrainedTag)__TempObj_8;
			}
			return result;
		}

		protected internal bool DoAuthStart(byte[] Data, System.DateTime StartTime)
		{
			// Defaults to true, so authentication proceeds when no handler is attached. Handlers
			// share the ref flag, so with several handlers the last one to set it decides.
			bool result = true;
			if (FOnAuthStart != null)
				FOnAuthStart(this, Data, StartTime, ref result);
			return result;
		}

        protected internal SBX509.TElX509Certificate DoSigningCertNeeded(byte[] Data, System.DateTime StartTime)
		{
			// Returns null when no handler is attached or the handler supplies nothing, which
			// makes ProcessState fail.
			SBX509.TElX509Certificate result = null;
			if (FOnSigningCertNeeded != null)
				FOnSigningCertNeeded(this, Data, StartTime, ref result);
			return result;
		}

        protected internal bool ValidateAuthSignatureRSA(SBX509.TElX509Certificate Cert, byte[] TBS, int HashAlgorithm, byte[] Hash, byte[] Signature)
		{
			TElBasicDCAuthenticator o = this;
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto rsa;
			bool result = false;
			try
			{
				rsa = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
				try
				{
					rsa.KeyMaterial = Cert.KeyMaterial;
					// With InputIsHash false, the verifier hashes the full TBS itself using
					// HashAlgorithm before checking the PKCS#1 signature.
					rsa.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
					rsa.HashAlgorithm = HashAlgorithm;
					rsa.InputIsHash = false;
					result = rsa.VerifyDetached(TBS, 0, TBS != null ? ((System.Array)TBS).Length : 0, Signature, 0, Signature != null ? ((System.Array)Signature).Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
				}
				finally
				{
					object __TempObj_10 = rsa;
					SBUtils.__Global.FreeAndNil(ref __TempObj_10);
					rsa = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)__TempObj_10;
				}
			}
			catch(System.Exception __Exception4)
			{
				var E = __Exception4;
				// If the default exception handler does not rethrow, the method returns false.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, o.InternalObjectID))
					throw;
			}
			return result;
		}

        protected internal bool ValidateAuthSignatureECDSA(SBX509.TElX509Certificate Cert, byte[] TBS, int HashAlgorithm, byte[] Hash, byte[] Signature)
		{
			TElBasicDCAuthenticator o = this;
			SBPublicKeyCrypto.TElECDSAPublicKeyCrypto dsa;
			SBPublicKeyCrypto.TElECKeyMaterial km;
			bool result = false;
			try
			{
				dsa = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto();
				try
				{
					// Verification uses a separate key-material object that this method creates,
					// fills through Assign from the certificate and frees afterwards.
					km = new SBPublicKeyCrypto.TElECKeyMaterial();
					try
					{
						km.Assign(Cert.KeyMaterial);
						dsa.InputIsHash = false;
						dsa.KeyMaterial = km;
						dsa.HashAlgorithm = HashAlgorithm;
						result = dsa.VerifyDetached(TBS, 0, TBS != null ? ((System.Array)TBS).Length : 0, Signature, 0, Signature != null ? ((System.Array)Signature).Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
					}
					finally
					{
						object __TempObj_11 = km;
						SBUtils.__Global.FreeAndNil(ref __TempObj_11);
						km = (SBPublicKeyCrypto.TElECKeyMaterial)__TempObj_11;
					}
				}
				finally
				{
					object __TempObj_12 = dsa;
					SBUtils.__Global.FreeAndNil(ref __TempObj_12);
					dsa = (SBPublicKeyCrypto.TElECDSAPublicKeyCrypto)__TempObj_12;
				}
			}
			catch(System.Exception __Exception5)
			{
				var E = __Exception5;
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, o.InternalObjectID))
					throw;
			}
			return result;
		}

		protected internal bool ValidateAuthSignature(SBX509.TElX509Certificate Cert, byte[] TBS, 
			int HashAlgorithm, byte[] Hash, byte[] Signature)
		{
			TElBasicDCAuthenticator o = this;
			// Dispatches on the certificate's key-material type; any key type other than RSA or EC
			// yields false.
			if (Cert.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
				return o.ValidateAuthSignatureRSA(Cert, TBS, HashAlgorithm, Hash, Signature);
			if (Cert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
				return o.ValidateAuthSignatureECDSA(Cert, TBS, HashAlgorithm, Hash, Signature);


			return false;
		}
		#endregion
		public TElBasicDCAuthenticator()
		{
			// Default hash algorithm identifier, used until the HashAlgorithm property is set.
			FHashAlgorithm = 28932;
			// Index 0 selects the first certificate in CertStorage when the response carries no
			// server chain.
			FSigningCertIndex = 0;
			// Created here and freed in Destroy, so the authenticator owns this storage, unlike
			// CertStorage.
			FServerCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
		}
		public override void Destroy()
		{
            object __TempObj_0 = FServerCertStorage;
            SBUtils.__Global.FreeAndNil(ref __TempObj_0);
            FServerCertStorage = (SBCustomCertStorage.TElCustomCertStorage)__TempObj_0;

			base.Destroy();
		}
		#region Properties
		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}
        public SBCustomCertStorage.TElCustomCertStorage CertStorage
		{
			get
			{
				return FCertStorage;
			}
			set
			{
				// Stored as given; the authenticator does not take ownership and never frees it.
				FCertStorage = value;
            }
        }
		
		public int SigningCertIndex
		{
			get
			{
				return FSigningCertIndex;
			}
			set
			{
				FSigningCertIndex = value;
			}
		}
        /// <summary>
        /// Read-only; after ProcessState it holds the certificates loaded from that response.
        /// </summary>
        public SBCustomCertStorage.TElCustomCertStorage ServerCertStorage
		{
			get
			{
				return FServerCertStorage;
			}
		}
		
		public string KeyID
		{
			get
			{
				return FKeyID;
			}
			set
			{
				// Setting a non-empty value makes CreateFirstState send authenticated requests.
				FKeyID = value;
			}
		}
		
		public string KeySecret
		{
			get
			{
				return FKeySecret;
			}
			set
			{
				FKeySecret = value;
			}
		}

		#endregion
		#region Events

		public event TEvsaVelStartEvent OnAuthStart
		{
			add
			{
                // Handlers are combined, so several can be attached; DoAuthStart invokes them all
                // with one shared ref flag.
                FOnAuthStart = System.Delegate.Combine(FOnAuthStart, value) as TEvsaVelStartEvent;
			}
			remove
			{
                FOnAuthStart = System.Delegate.Remove(FOnAuthStart, value) as TEvsaVelStartEvent;
			}
		}
		public event TEvsaVelSigningCertNeededEvent OnSigningCertNeeded
		{
			add
			{
                FOnSigningCertNeeded = System.Delegate.Combine(FOnSigningCertNeeded, value) as TEvsaVelSigningCertNeededEvent;
			}
			remove
			{
                FOnSigningCertNeeded = System.Delegate.Remove(FOnSigningCertNeeded, value) as TEvsaVelSigningCertNeededEvent;
			}
		}
	
		#endregion		
	}
	/// <summary>
	/// Base token: SaveToStream and LoadFromStream write and read SEQUENCE { OID, SEQUENCE }, and
	/// subclasses fill the inner sequence through SaveToTag and LoadFromTag.
	/// </summary>
	public class TElDCAuthToken : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Empty hook; subclasses write their fields into the inner SEQUENCE here.
		/// </summary>
		protected internal virtual void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
	    }
		
		protected internal virtual void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
	    }
		protected internal static byte[] GetAuthTokenOID()
		{
			return OidBytesOf(TElDCAuthToken.MetaClass.Instance);
		}
		public TElDCAuthToken()
		{
		}
		public override void Destroy()
		{
			base.Destroy();
		}
		public void LoadFromStream(System.IO.Stream Stream)
		{
			var tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Every structural failure, whether an unreadable stream, a wrong outer shape, a
				// wrong child count or type, or an OID mismatch, raises error 4358.
				if (tag.LoadFromStream(Stream, 0))
				{
					if (tag.Count == 1 && tag.GetField(0).CheckType(0x30, true))
					{
						SBASN1Tree.TElASN1ConstrainedTag authToken = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(0));
						if (authToken.Count != 2 || !authToken.GetField(0).CheckType(6, false) || !authToken.GetField(1).CheckType(0x30, true))
							throw new EvsaVel.EElDCAuthTokenError(4358, "Invalid auth token");
						byte[] oid = SBASN1Tree.TElASN1CustomTag.op_Implicit(authToken.GetField(0)).Content;
						// The stored OID must equal the one from this instance's metaclass, so a
						// token saved by one token class loads only into a class reporting the
						// same OID bytes.
						if (!SBBufferUtils.__Global.CompareContent(GetMetaClass().GetAuthTokenOID(), oid))
							throw new EvsaVel.EElDCAuthTokenError(4358, "Invalid auth token");
						LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(authToken.GetField(1)));
					}
					else
						throw new EvsaVel.EElDCAuthTokenError(4358, "Invalid auth token");
				}
				else
					throw new EvsaVel.EElDCAuthTokenError(4358, "Invalid auth token");
			}
			finally
			{
				object __TempObj_25 = tag;
				SBUtils.__Global.FreeAndNil(ref __TempObj_25);
				tag = (SBASN1Tree.TElASN1ConstrainedTag)__TempObj_25;
			}
		}
		public void SaveToStream(System.IO.Stream Stream)
		{
			var tag = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				tag.TagId = 0x30;
				SBASN1Tree.TElASN1SimpleTag authToken = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(false)));
				authToken.TagId = 6;
				authToken.Content = GetMetaClass().GetAuthTokenOID();
				// Added as a constructed field, so SaveToTag receives a container it can add
				// children to.
				SBASN1Tree.TElASN1ConstrainedTag authTokenData = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(true)));
				authTokenData.TagId = 0x30;
				SaveToTag(authTokenData);
				int length = 0;
				byte[] buf = null;
				// Same two-pass sizing as CreateTBSRequest; only the final length bytes are
				// written to Stream.
				tag.SaveToBuffer(ref buf, 0, ref length);
				SBUtils.__Global.SetLength(ref buf, length);
				tag.SaveToBuffer(ref buf, 0, ref length);
				Stream.Write(buf, 0, length);
			}
			finally
			{
				object __TempObj_24 = tag;
				SBUtils.__Global.FreeAndNil(ref __TempObj_24);
				tag = (SBASN1Tree.TElASN1ConstrainedTag)__TempObj_24;
			}
		}
		public virtual void Clear()
		{
			// Unsupported in the base token; calling it always throws error 4353.
			throw new EvsaVel.EElAuthenticatorError(4353, "Unsupported operation");
		}
		public virtual TSBAuthResult Validate()
		{
			// The base token always reports failure; only overrides can succeed.
			var result = TSBAuthResult.arFailure;
			return result;
		}
		/// <summary>
		/// Overridden by subclasses to return their own metaclass, which selects the OID used when
		/// saving and checked when loading.
		/// </summary>
		public virtual TElDCAuthToken.MetaClass GetMetaClass()
		{
			return TElDCAuthToken.MetaClass.Instance;
		}
        protected internal static byte[] OidBytesOf(TElDCAuthToken.MetaClass metaClass)
        {
            byte[] result = SBUtils.__Global.EmptyArray();

            return result;
        }
        public class MetaClass
		{
			
			/// <summary>
			/// Shared singleton metaclass; the constructor is protected internal, so outside code
			/// uses Instance.
			/// </summary>
			public static readonly TElDCAuthToken.MetaClass Instance = new TElDCAuthToken.MetaClass();
			protected internal MetaClass() { }
			public virtual System.Type ActualType()
			{
				return typeof(TElDCAuthToken);
			}
			/// <summary>
			/// Lets the metaclass be used where a Type is expected, resolving through the virtual
			/// ActualType.
			/// </summary>
			public static implicit operator System.Type(TElDCAuthToken.MetaClass aInst) => aInst.ActualType();
			
			protected internal virtual byte[] GetAuthTokenOID()
			{
				return TElDCAuthToken.OidBytesOf(this);
			}
			public object CreateToken()
			{
				// Always creates a base TElDCAuthToken; a subclass metaclass that does not
				// override this still produces the base type.
				return new TElDCAuthToken();
			}
		}
	}
}
