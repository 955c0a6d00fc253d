using System;
using SBPublicKeyCrypto;
using SBDCSec;
using SBJAdESCore;
using SBJSON;

namespace SBJAdES
{
	/// <summary>
	/// <p>Instances of this class hold signature creation settings.</p>
	/// </summary>
	public class TElJAdESSignatureSettings : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Sentinel meaning "not set" for the certificate and chain digest algorithms; the getters
		/// then fall back to HashAlgorithm, so it must never equal a real algorithm value.
		/// </summary>
		private const int AlgorithmUnknown = 32767;

		private const int DefaultHashAlgorithm = 28932;

		/// <summary>
		/// <p>Value for the contentType protected header property.</p>
		/// </summary>
		internal string FContentType;

		internal string FObjectType;

		internal SBJWCrypto.TSBJWSignAlgorithm FAlgorithm;

		internal short FJAdESVersion;

		internal bool FDataBase64;

		internal int FHashAlgorithm;

		internal bool FUsePSS;

		internal bool FSigningCertIncludeValue;

		internal bool FSigningCertIncludeThumbprint;

		internal bool FSigningChainIncludeValues;

		internal bool FSigningChainIncludeThumbprints;

		internal bool FSigningCertIncludeIssuerSerial;

		internal int FSigningCertDigestAlgorithm;

		internal int FSigningChainDigestAlgorithm;

		internal string FSigningCertURL;

		internal string FCustomKeyId;
		
		/// <summary>
		/// <p>Value for the contentType protected header property.</p>
		/// </summary>
		public string ContentType
		{
			get { return FContentType;}
			set { FContentType = value;}
		}
		
		public string ObjectType
		{
			get { return FObjectType;}
			set { FObjectType = value;}
		}
		
		public SBJWCrypto.TSBJWSignAlgorithm Algorithm
		{
			get { return FAlgorithm;}
			set { FAlgorithm = value;}
		}
		
		public short JAdESVersion
		{
			get { return FJAdESVersion;}
			set { FJAdESVersion = value;}
		}
		
		public bool DataBase64
		{
			get { return FDataBase64;}
			set { FDataBase64 = value;}
		}
		
		public int HashAlgorithm
		{
			get { return FHashAlgorithm;}
			set { FHashAlgorithm = value;}
		}
		
		public bool UsePSS
		{
			get { return FUsePSS;}
			set { FUsePSS = value;}
		}
		
		public bool SigningCertIncludeValue
		{
			get { return FSigningCertIncludeValue;}
			set { FSigningCertIncludeValue = value;}
		}
		
		public bool SigningCertIncludeThumbprint
		{
			get { return FSigningCertIncludeThumbprint;}
			set { FSigningCertIncludeThumbprint = value;}
		}

		public bool SigningCertIncludeIssuerSerial
		{
			get { return FSigningCertIncludeIssuerSerial;}
			set { FSigningCertIncludeIssuerSerial = value;}
		}
		
		public bool SigningChainIncludeValues
		{
			get { return FSigningChainIncludeValues;}
			set { FSigningChainIncludeValues = value;}
		}
		
		public bool SigningChainIncludeThumbprints
		{
			get { return FSigningChainIncludeThumbprints;}
			set { FSigningChainIncludeThumbprints = value;}
		}
		
		public int SigningCertDigestAlgorithm
		{
			get { return GetSigningCertDigestAlgorithm();}
			set { FSigningCertDigestAlgorithm = value;}
		}
		
		public int SigningChainDigestAlgorithm
		{
			get { return GetSigningChainDigestAlgorithm();}
			set { FSigningChainDigestAlgorithm = value;}
		}
		
		public string SigningCertURL
		{
			get { return FSigningCertURL;}
			set { FSigningCertURL = value;}
		}
		
		/// <summary>
		/// <p>Custom key identifier.</p>
		/// </summary>
		public string CustomKeyId
		{
			get { return FCustomKeyId;}
			set { FCustomKeyId = value;}
		}
		
		/// <summary>
		/// <p>Data type to override for detached and rich signatures.</p>
		/// </summary>
		internal TSBJAdESSignedDataType FSignedDataType;
		
		/// <summary>
		/// <p>Time to claim to be the signing time.</p>
		/// </summary>
		internal System.DateTime FClaimedSigningTime;
		
		/// <summary>
		/// <p>Data type to override for detached and rich signatures.</p>
		/// </summary>
		public TSBJAdESSignedDataType SignedDataType
		{
			get { return FSignedDataType;}
			set { SetSignedDataType(value);}
		}
		
		/// <summary>
		/// <p>Time to claim to be the signing time.</p>
		/// </summary>
		public System.DateTime ClaimedSigningTime
		{
			get { return FClaimedSigningTime;}
			set { FClaimedSigningTime = value;}
		}
		
		/// <summary>
		/// <p>Additional headers intended to be included into protected header of JWS-JAdES structure.</p>
		/// </summary>
		internal SBJSON.TElJsonObject FProtectedHeader;
		
		/// <summary>
		/// <p>Additional headers intended to be included into unprotected header of JWS-JAdES structure.</p>
		/// </summary>
		internal SBJSON.TElJsonObject FUnprotectedHeader;
		
		/// <summary>
		/// <p>Additional headers intended to be included into protected header of JWS-JAdES structure.</p>
		/// </summary>
		public SBJSON.TElJsonObject ProtectedHeader
		{
			get { return GetProtectedHeader();}
		}
		
		/// <summary>
		/// <p>Additional headers intended to be included into unprotected header of JWS-JAdES structure.</p>
		/// </summary>
		public SBJSON.TElJsonObject UnprotectedHeader
		{
			get { return GetUnprotectedHeader();}
		}
		
		/// <summary>
		/// <p>JAdES SignerCommitments settings.</p>
		/// </summary>
		internal SBJAdESCore.TElJAdESSignerCommitments FSignerCommitments;
		
		/// <summary>
		/// <p>JAdES ProductionPlace settings.</p>
		/// </summary>
		internal SBJAdESCore.TElJAdESSigProductionPlace FProductionPlace;
		
		/// <summary>
		/// <p>JAdES SignerAttrs settings.</p>
		/// </summary>
		internal SBJAdESCore.TElJAdESSignerAttrs FSignerAttrs;
		
		/// <summary>
		/// <p>JAdES policy identifier.</p>
		/// </summary>
		internal SBJAdESCore.TElJAdESSigPolicyId FPolicyId;
		
		/// <summary>
		/// <p>JAdES SignerCommitments settings.</p>
		/// </summary>
		public SBJAdESCore.TElJAdESSignerCommitments SignerCommitments
		{
			get { return GetSignerCommitments();}
		}
		
		/// <summary>
		/// <p>JAdES ProductionPlace settings.</p>
		/// </summary>
		public SBJAdESCore.TElJAdESSigProductionPlace ProductionPlace
		{
			get { return GetProductionPlace();}
		}
		
		/// <summary>
		/// <p>JAdES SignerAttrs settings.</p>
		/// </summary>
		public SBJAdESCore.TElJAdESSignerAttrs SignerAttrs
		{
			get { return GetSignerAttrs();}
		}
		
		/// <summary>
		/// <p>JAdES policy identifier.</p>
		/// </summary>
		public SBJAdESCore.TElJAdESSigPolicyId PolicyId
		{
			get { return GetPolicyId();}
		}
		
		/// <summary>
		/// <p>SignedData attribute content.</p>
		/// </summary>
		public SBJAdESCore.TElJAdESSigData SignedData
		{
			get { return FSignedData;}
		}
		
		/// <summary>
		/// <p>SignedData attribute content.</p>
		/// </summary>
		internal SBJAdESCore.TElJAdESSigData FSignedData;
		
		internal SBLists.ArrayList FSignedDataTSPClients;
		
		internal SBLists.ArrayList FSignedDataOwnedTSPClients;

		/// <summary>
		/// <p>Indicates if the remote signing protocol should be used when signing.</p>
		/// </summary>
		internal bool FRemoteSigningMode;
		
		/// <summary>
		/// <p>Remote signing parameters.</p>
		/// </summary>
		internal SBPublicKeyCrypto.TElRemoteSigningParams FRemoteSigningParams;
		
		internal bool FAsyncSigningMode;

		internal SBDC.TElDCAsyncState FAsyncState;
		
		internal SBDCSec.TElDCParameters FAsyncParams;
		
		internal byte[] FAsyncUserData;
		
		/// <summary>
		/// <p>Indicates if the remote signing protocol should be used when signing.</p>
		/// </summary>
		public bool RemoteSigningMode
		{
			get { return FRemoteSigningMode;}
			set { FRemoteSigningMode = value;}
		}
		
		/// <summary>
		/// <p>Remote signing parameters.</p>
		/// </summary>
		public SBPublicKeyCrypto.TElRemoteSigningParams RemoteSigningParams
		{
			get { return GetRemoteSigningParams();}
		}
		
		public SBDCSec.TElDCParameters AsyncParams
		{
			get { return GetAsyncParams();}
		}
		
		public byte[] AsyncUserData
		{
			get { return FAsyncUserData;}
			set { FAsyncUserData = value;}
		}

		/// <summary>
		/// Frees the object through the shared helper and writes the result back, so the field ends
		/// up null and a later lazy getter or free sees it as absent.
		/// </summary>
		private static void FreeField<T>(ref T field) where T : class
		{
			object obj = field;
			SBUtils.__Global.FreeAndNil(ref obj);
			field = (T)obj;
		}
		
		/// <summary>
		/// Created on first access; Reset frees it, so a reference obtained before Reset must not
		/// be used afterwards.
		/// </summary>
		internal SBPublicKeyCrypto.TElRemoteSigningParams GetRemoteSigningParams()
		{
			if (FRemoteSigningParams == null)
				FRemoteSigningParams = new TElRemoteSigningParams();
			return FRemoteSigningParams;
		}
		
		/// <summary>
		/// Created on first access and freed by Reset, like the other lazily created members.
		/// </summary>
		internal SBDCSec.TElDCParameters GetAsyncParams()
		{
			if (FAsyncParams == null)
				FAsyncParams = new TElDCParameters();
			return FAsyncParams;
		}
		
		internal SBJAdESCore.TElJAdESSigPolicyId GetPolicyId()
		{
			if (FPolicyId == null)
				FPolicyId = new TElJAdESSigPolicyId();
			return FPolicyId;
		}
		
		internal SBJAdESCore.TElJAdESSigProductionPlace GetProductionPlace()
		{
			if (FProductionPlace == null)
				FProductionPlace = new TElJAdESSigProductionPlace();
			return FProductionPlace;
		}
		
		internal SBJSON.TElJsonObject GetProtectedHeader()
		{
			if (FProtectedHeader == null)
				FProtectedHeader = new TElJsonObject();
			return FProtectedHeader;
		}
		
		internal SBJAdESCore.TElJAdESSignerAttrs GetSignerAttrs()
		{
			if (FSignerAttrs == null)
				FSignerAttrs = new TElJAdESSignerAttrs();
			return FSignerAttrs;
		}
		
		internal SBJAdESCore.TElJAdESSignerCommitments GetSignerCommitments()
		{
			if (FSignerCommitments == null)
				FSignerCommitments = new TElJAdESSignerCommitments();
			return FSignerCommitments;
		}
		
		internal SBJSON.TElJsonObject GetUnprotectedHeader()
		{
			if (FUnprotectedHeader == null)
				FUnprotectedHeader = new TElJsonObject();
			return FUnprotectedHeader;
		}
		
		/// <summary>
		/// While the value is still the sentinel, this follows HashAlgorithm, so changing
		/// HashAlgorithm also changes the certificate digest. Example: HashAlgorithm set to a new
		/// value with SigningCertDigestAlgorithm untouched returns that new value.
		/// </summary>
		internal int GetSigningCertDigestAlgorithm()
		{
			if (FSigningCertDigestAlgorithm == AlgorithmUnknown)
				return FHashAlgorithm;
			else
				return FSigningCertDigestAlgorithm;
		}
		
		/// <summary>
		/// Same fallback as the certificate digest: the sentinel means the chain digest follows
		/// HashAlgorithm.
		/// </summary>
		internal int GetSigningChainDigestAlgorithm()
		{
			if (FSigningChainDigestAlgorithm == AlgorithmUnknown)
				return FHashAlgorithm;
			else
				return FSigningChainDigestAlgorithm;
		}
		
		/// <summary>
		/// Keeps SignedData.MechId consistent with the data type; setting the same value again does
		/// nothing.
		/// </summary>
		internal void SetSignedDataType(TSBJAdESSignedDataType Value)
		{
			if (FSignedDataType != Value)
			{
				FSignedDataType = Value;
				// The first branch reads SignedData rather than the field, but both return the
				// same object, created in the constructor.
				if (FSignedDataType == TSBJAdESSignedDataType.jasdtPayload)
					this.SignedData.MechId = String.Empty;
				else if (FSignedDataType == TSBJAdESSignedDataType.jasdtHttpHeaders)
					FSignedData.MechId = "http://uri.etsi.org/19182/HttpHeaders";
				else if (FSignedDataType == TSBJAdESSignedDataType.jasdtObjectIdByURI)
					FSignedData.MechId = "http://uri.etsi.org/19182/ObjectIdByURI";
				else if (FSignedDataType == TSBJAdESSignedDataType.jasdtObjectIdByURIHash)
					FSignedData.MechId = "http://uri.etsi.org/19182/ObjectIdByURIHash";
			}
		}
		
		/// <summary>
		/// Field defaults here must stay in step with Reset, which restores the same values.
		/// </summary>
		public TElJAdESSignatureSettings()
				: base()
		{
			FJAdESVersion = 1;
			FAlgorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalUnknown;
			FObjectType = SBStrUtils.__Global.EmptyString;
			FContentType = SBStrUtils.__Global.EmptyString;
			FDataBase64 = true;
			FSignedDataType = TSBJAdESSignedDataType.jasdtPayload;
			FClaimedSigningTime = SBDateUtils.__Global.EmptyDateTime();
			FHashAlgorithm = DefaultHashAlgorithm;
			FUsePSS = false;
			FRemoteSigningMode = false;
			FRemoteSigningParams = null;
			FAsyncSigningMode = false;
			FAsyncState = null;
			FAsyncParams = null;
			FAsyncUserData = SBUtils.__Global.EmptyArray();
			FSigningCertIncludeValue = true;
			FSigningCertIncludeThumbprint = false;
			FSigningCertIncludeIssuerSerial = false;
			FSigningChainIncludeValues = true;
			FSigningChainIncludeThumbprints = false;
			// The sentinel lets the certificate and chain digests follow HashAlgorithm until set
			// explicitly.
			FSigningCertDigestAlgorithm = AlgorithmUnknown;
			FSigningChainDigestAlgorithm = AlgorithmUnknown;
			FSigningCertURL = SBStrUtils.__Global.EmptyString;
			FCustomKeyId = SBStrUtils.__Global.EmptyString;
			FSignedDataTSPClients = new SBLists.ArrayList();
			FSignedDataOwnedTSPClients = new SBLists.ArrayList();
			FSignerCommitments = null;
			FProductionPlace = null;
			FSignerAttrs = null;
			FPolicyId = null;
			// SignedData is created eagerly and never null for the life of the object, so
			// SetSignedDataType can write MechId directly.
			FSignedData = new SBJAdESCore.TElJAdESSigData();
			FProtectedHeader = null;
			FUnprotectedHeader = null;
		}

		/// <summary>
		/// Reset runs first because it frees the owned TSP clients while the client lists still
		/// exist; the lists are freed after.
		/// </summary>
		public override void Destroy()
		{
			Reset();
			FreeField(ref FSignedData);
			FreeField(ref FSignedDataTSPClients);
			FreeField(ref FSignedDataOwnedTSPClients);
			// Reset has already freed this, so the call sees null here.
			FreeField(ref FRemoteSigningParams);
			base.Destroy();
		}

		/// <summary>
		/// <p>Adds a Timestamp client instance to use for SignedData timestamping.</p>
		/// <p>TSPClient:TElCustomTSPClient - TSP client instance to add</p>
		/// <p>To remove TSP client instances, use the ClearSignedDataTSPClients method. Note this method
		/// does not destroy the instances.</p>
		/// </summary>
		public void AddSignedDataTimestamp(SBTSPClient.TElCustomTSPClient TSPClient)
		{
			// The client is not owned: ClearSignedDataTSPClients drops it without destroying it.
			FSignedDataTSPClients.Add(TSPClient);
		}
		
		/// <summary>
		/// <p>Adds a Timestamp client instance to use for SignedData timestamping.</p>
		/// <p>TSPClient:TElCustomTSPClient - TSP client instance to add</p>
		/// <p>OwnTSPClient:Boolean - set this parameter to True to have the TSP client destroyed
		/// when the clients are cleared.</p>
		/// <p>To remove TSP client instances, use the ClearSignedDataTSPClients method. Note this method
		/// does not destroy the instances, if OwnTSPClient parameter is false.</p>
		/// </summary>
		public void AddSignedDataTimestamp(SBTSPClient.TElCustomTSPClient TSPClient, bool OwnTSPClient)
		{
			// An owned client goes into both lists; only the owned list decides what is destroyed,
			// while the other list is what signing uses.
			if (OwnTSPClient)
				FSignedDataOwnedTSPClients.Add(TSPClient);
			FSignedDataTSPClients.Add(TSPClient);
		}
		
		/// <summary>
		/// <p>Removes all the time-stamp clients from the signed data time-stamp client store.</p>
		/// <p>See also:</p>
		/// <p>AddSignedDataTimestamp</p>
		/// </summary>
		public void ClearSignedDataTSPClients()
		{
			// Clearing the main list first ensures no freed client remains reachable through it.
			FSignedDataTSPClients.Clear();
			SBTSPClient.TElCustomTSPClient obj;
			for(int i = 0, stop = FSignedDataOwnedTSPClients.Count - 1; i <= stop; i++)
			{
				obj = (FSignedDataOwnedTSPClients[i] as SBTSPClient.TElCustomTSPClient);
				// The slot is nulled before the object is freed so the list never holds a
				// reference to a destroyed object.
				FSignedDataOwnedTSPClients[i] = null;
				FreeField(ref obj);
			}
			FSignedDataOwnedTSPClients.Clear();
		}
		
		/// <summary>
		/// <p>Resets the structure to its default values.</p>
		/// <p>This method is useful when you want to reset the structure content to its default values
		/// and cannot destroy the structure instance because of application design constraints. After
		/// reset, you can configure the structure content to be passed to component property.</p>
		/// </summary>
		public void Reset()
		{
			// Must match the constructor's defaults; lazily created members are freed, not
			// cleared, so the getters recreate them fresh.
			FJAdESVersion = 1;
			FAlgorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalUnknown;
			FObjectType = SBStrUtils.__Global.EmptyString;
			FContentType = SBStrUtils.__Global.EmptyString;
			FDataBase64 = true;
			FSignedDataType = TSBJAdESSignedDataType.jasdtPayload;
			FClaimedSigningTime = SBDateUtils.__Global.EmptyDateTime();
			FHashAlgorithm = DefaultHashAlgorithm;
			FUsePSS = false;
			FRemoteSigningMode = false;
			FreeField(ref FRemoteSigningParams);
			FAsyncSigningMode = false;
			FAsyncState = null;
			FreeField(ref FAsyncParams);
			FAsyncUserData = SBUtils.__Global.EmptyArray();
			FSigningCertIncludeValue = true;
			FSigningCertIncludeThumbprint = false;
			FSigningCertIncludeIssuerSerial = false;
			FSigningChainIncludeValues = true;
			FSigningChainIncludeThumbprints = false;
			FSigningCertDigestAlgorithm = AlgorithmUnknown;
			FSigningChainDigestAlgorithm = AlgorithmUnknown;
			FSigningCertURL = SBStrUtils.__Global.EmptyString;
			FCustomKeyId = SBStrUtils.__Global.EmptyString;
			// Destroys owned TSP clients; clients added without ownership are only dropped from
			// the list.
			ClearSignedDataTSPClients();
			FreeField(ref FSignerCommitments);
			FreeField(ref FProductionPlace);
			FreeField(ref FSignerAttrs);
			FreeField(ref FPolicyId);
			// SignedData is cleared rather than freed because the class relies on it never being
			// null.
			FSignedData.Clear();
			FreeField(ref FProtectedHeader);
			FreeField(ref FUnprotectedHeader);
		}
	}
}
