/*
 * Holds a client-side connection-info class that fills in algorithm details for a negotiated
 * cipher suite, two extensions for certificate-type negotiation, and a retransmission timer
 * wrapper. Initialize3 calls Initialize2, which copies the server chain into a temporary memory
 * storage and calls Initialize. Initialize runs base.Initialize, then searches a version-specific
 * table of parallel arrays for the suite, and consults GetKexBits, which reads the owning
 * TElSSLClient's DH, EC or SRP parameters. The request extension keeps an ordered byte list of
 * certificate types, while the response keeps a single byte. The timer wraps a TElTimer and
 * re-raises its ticks with itself as sender.
 */
using System;
using SBX509;
using SBUtils;
using SBSSLCommon;
using SBSSLConstants;
using SBCustomCertStorage;
using SBPublicKeyCrypto;
using SBBaseClasses;
using SBTimer;
using SBTypes;


namespace SBSSLClient
{

	public class TElClientSSLConnectionInfo : TElSSLConnectionInfo
	{
		
		/// <summary>
		/// Returns the key exchange size in bits, chosen by FKeyExchangeAlgorithm. NULL and PSK
		/// give 0, and the RSA variants reuse the public key size. The DH, EC and SRP families read
		/// the owner's parameter objects and stay 0 when the owner is not a TElSSLClient.
		/// </summary>
		protected internal int GetKexBits()
		{
			int result = 0;
			switch (FKeyExchangeAlgorithm)
			{
				case TSBKeyExchangeAlgorithm.kaNULL:
				case TSBKeyExchangeAlgorithm.kaPSK:
					result = 0;
					break;
				case TSBKeyExchangeAlgorithm.kaRSA:
				case TSBKeyExchangeAlgorithm.kaRSAPSK:
					result = GetPubKeyBits();
					break;
				case TSBKeyExchangeAlgorithm.kaDH:
				case TSBKeyExchangeAlgorithm.kaDHE:
				case TSBKeyExchangeAlgorithm.kaDHanon:
				case TSBKeyExchangeAlgorithm.kaDHEPSK:
					if (FOwner is TElSSLClient)
					{
						result = ((TElSSLClient)FOwner).FDHParams.Bits;
					}
					break;
				case TSBKeyExchangeAlgorithm.kaECDH_ECDSA:
				case TSBKeyExchangeAlgorithm.kaECDHE_ECDSA:
				case TSBKeyExchangeAlgorithm.kaECDH_RSA:
				case TSBKeyExchangeAlgorithm.kaECDHE_RSA:
				case TSBKeyExchangeAlgorithm.kaECDH_anon:
				case TSBKeyExchangeAlgorithm.kaECDHE_PSK:
					if (FOwner is TElSSLClient)
					{
						result = ((TElSSLClient)FOwner).FECParams.Bits;
						// When the EC parameters report 0 bits but a key is present, the size is
						// estimated from the key length with one byte excluded; a 33-byte FECKey
						// gives (33-1)*8 = 256.
						if ((result == 0 && (((TElSSLClient)FOwner).FECKey != null && (((TElSSLClient)FOwner).FECKey.Length) > 0)))
						{
							result = ((((TElSSLClient)FOwner).FECKey.Length) - 1) * 8;
						}
					}
					break;
				case TSBKeyExchangeAlgorithm.kaSRP:
					if (FOwner is TElSSLClient)
					{
						result = ((TElSSLClient)FOwner).FSRPParams.Bits;
					}
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// FVersion 1, 2 and 4/8/16/32 pick the SSL2, SSL3 or TLS1 suite table. The lookups read
		/// FVersion and FCiphersuite after the base call. If no entry matches FCiphersuite, the
		/// algorithm fields keep whatever the base call left.
		/// </summary>
		public override void Initialize(short Version, short Ciphersuite, TElCustomCertStorage ServerChain, TElCustomCertStorage 
			ClientChain, byte[] SessionID, bool ResumedSession)
		{
			base.Initialize(Version, Ciphersuite, ServerChain, ClientChain, SessionID, ResumedSession);
			if (FVersion == 1)
			{
				// The SSL2 table supplies only the encryption algorithm and the exportable flag.
				// Key exchange, signature and digest are fixed to RSA, RSA and MD5, and the key
				// exchange bits copy the public key bits instead of calling GetKexBits.
				if (__Global.SSL2Suites != null)
				{
					for (int I = 0; I < __Global.SSL2Suites.Length; I++)
					{
						if (__Global.SSL2Suites[I] == FCiphersuite)
						{
							FEncryptionAlgorithm = __Global.SSL2SuitesEncryptions[I];
							FKeyExchangeAlgorithm = TSBKeyExchangeAlgorithm.kaRSA;
							FSignatureAlgorithm = TSBSignatureAlgorithm.saRSA;
							FDigestAlgorithm = TSBDigestAlgorithm.daMD5;
							FExportable = __Global.SSL2SuitesExportables[I];
							FSymmetricKeyBits = GetSymKeyBitsByAlg(FEncryptionAlgorithm, FExportable);
							FPublicKeyBits = GetPubKeyBits();
							FKeyExchangeKeyBits = FPublicKeyBits;
							FSymmetricBlockSize = GetSymKeyBlockSizeByAlg(FEncryptionAlgorithm);
							FAEADCipher = false;
							FPFSCipher = false;
							break;
						}
					}
				}
			}
			else if (FVersion == 2)
			{
				// The SSL3 arrays are parallel, all indexed by the same I, and AEAD is forced off
				// for every SSL3 suite.
				if (__Global.SSL3Suites != null)
				{
					for (int I = 0; I < __Global.SSL3Suites.Length; I++)
					{
						if (__Global.SSL3Suites[I] == FCiphersuite)
						{
							FEncryptionAlgorithm = __Global.SSL3SuitesEncryptions[I];
							FKeyExchangeAlgorithm = __Global.SSL3SuitesExchanges[I];
							FSignatureAlgorithm = __Global.SSL3SuitesSignatures[I];
							FDigestAlgorithm = __Global.SSL3SuitesDigests[I];
							FExportable = __Global.SSL3SuitesExportables[I];
							FSymmetricKeyBits = GetSymKeyBitsByAlg(FEncryptionAlgorithm, FExportable);
							FPublicKeyBits = GetPubKeyBits();
							FKeyExchangeKeyBits = GetKexBits();
							FSymmetricBlockSize = GetSymKeyBlockSizeByAlg(FEncryptionAlgorithm);
							FAEADCipher = false;
							// Only the ephemeral exchanges DHE, DHEPSK and the three ECDHE kinds
							// count as forward secret. Static DH/ECDH, the anon variants, RSA and
							// PSK do not.
							FPFSCipher = FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDHE || 
								FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDHEPSK || FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA || FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_RSA || FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_PSK;
							break;
						}
					}
				}
			}
			else if ((FVersion == 4 || FVersion == 8 || FVersion == 16 || FVersion == 32) && __Global.TLS1Suites != null)
			{
				for (int I = 0; I < __Global.TLS1Suites.Length; I++)
				{
					if (__Global.TLS1Suites[I] == FCiphersuite)
					{
						FEncryptionAlgorithm = __Global.TLS1SuitesEncryptions[I];
						FKeyExchangeAlgorithm = __Global.TLS1SuitesExchanges[I];
						FSignatureAlgorithm = __Global.TLS1SuitesSignatures[I];
						FDigestAlgorithm = __Global.TLS1SuitesDigests[I];
						FExportable = __Global.TLS1SuitesExportables[I];
						FSymmetricKeyBits = GetSymKeyBitsByAlg(FEncryptionAlgorithm, FExportable);
						FPublicKeyBits = GetPubKeyBits();
						FKeyExchangeKeyBits = GetKexBits();
						FSymmetricBlockSize = GetSymKeyBlockSizeByAlg(FEncryptionAlgorithm);
						FAEADCipher = IsAEADCipher(FEncryptionAlgorithm);
						FPFSCipher = FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDHE || 
							FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDHEPSK || FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA || FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_RSA || FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_PSK;
						break;
					}
				}
			}
			// A non-empty server chain marks the server as authenticated, whether or not a suite
			// matched above.
			FServerAuthenticated = FServerChain.Count > 0;
		}
		
		/// <summary>
		/// Adapts a TElX509CertificateChain to the TElCustomCertStorage that Initialize expects. A
		/// null chain yields an empty storage, so FServerAuthenticated ends up false. The temporary
		/// storage is freed in the finally block even if Initialize throws.
		/// </summary>
		public void Initialize2(short Version, short Ciphersuite, TElX509CertificateChain ServerChain, TElCustomCertStorage ClientChain, 
			byte[] SessionID, bool ResumedSession, int ECCurve)
		{
			TElCustomCertStorage X509Chain = new TElMemoryCertStorage();
			try
			{
				if (ServerChain != null)
				{
					for (int I = 0; I <= ServerChain.Count - 1; I++)
					{
						X509Chain.Add(ServerChain[I], false);
					}
				}
				Initialize(Version, Ciphersuite, X509Chain, ClientChain, SessionID, ResumedSession);
				// The curve is mapped to its TLS identifier only for EC key exchanges and when
				// ECCurve is not 0x6200. Otherwise FNamedECCurve keeps the value left by
				// Initialize.
				if (ECCurve != 0x6200 && (FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDH_ECDSA || 
					FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA || FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDH_RSA || FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_RSA || FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDH_anon || FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_PSK))
					FNamedECCurve = SBSSLCommon.__Global.GetTlsCurveByCurve(ECCurve);
			}
			finally
			{
				// A C# ref argument must match the parameter type exactly, so the storage goes
				// through an object temporary and is cast back after FreeAndNil.
				object tmpX509Chain = X509Chain;
				SBUtils.__Global.FreeAndNil(ref tmpX509Chain);
				X509Chain = (TElCustomCertStorage)tmpX509Chain;
			}
		}
		
		/// <summary>
		/// Runs Initialize2, then overwrites the key exchange algorithm, its bits, the signature
		/// algorithm, the public key bits and the curve with the caller's values. The table-derived
		/// values for these are discarded, and ECCurve is stored as given without the TLS mapping.
		/// </summary>
		public void Initialize3(short Version, short Ciphersuite, TElX509CertificateChain ServerChain, TElCustomCertStorage ClientChain, 
			byte[] SessionID, bool ResumedSession, int ECCurve, TSBKeyExchangeAlgorithm KexAlgorithm, int KeyExchangeBits, TSBSignatureAlgorithm 
			SigAlgorithm, int PubKeyBits)
		{
			Initialize2(Version, Ciphersuite, ServerChain, ClientChain, SessionID, ResumedSession, ECCurve);
			FKeyExchangeAlgorithm = KexAlgorithm;
			FKeyExchangeKeyBits = KeyExchangeBits;
			FSignatureAlgorithm = SigAlgorithm;
			FPublicKeyBits = PubKeyBits;
			FNamedECCurve = ECCurve;
		}
		
		public override void Reset()
		{
			base.Reset();
		}

		public TElClientSSLConnectionInfo(TElSSLClass Owner) : base(Owner)
		{
		}
	}
}


namespace SBSSLCommon
{
	public class TElCertificateTypeRequest : TElCustomSSLExtension
	{
		
		/// <summary>
		/// One byte per TElSSLCertificateType, in the order they were added or received.
		/// </summary>
		internal byte[] FCertTypes;
		public TElSSLCertificateType GetCertType(int Index)
		{
			TElSSLCertificateType result = default(TElSSLCertificateType);
			// An index at or past the count raises EElSSLError, and a null array counts as empty.
			if (Index >= ((FCertTypes == null)?0:FCertTypes.Length))
				throw new EElSSLError("Certificate type number out of index!");
			result = (TElSSLCertificateType)FCertTypes[Index];
			return result;
		}
		
		public void SetCertType(int Index, TElSSLCertificateType Value)
		{
			if (Index >= ((FCertTypes == null)?0:FCertTypes.Length))
				throw new EElSSLError("Certificate type number out of index!");
			FCertTypes[Index] = (byte)Value;
		}
		
		protected internal override int GetExtensionType()
		{
			int result = base.GetExtensionType();
			// Keeps 0x13, 0x14 or 0x09 from the base class; any other type is replaced by 0x09.
			if ((result != 0x13) && (result != 0x14) && (result != 0x09))
				result = 0x09;
			return result;
		}
		
		protected internal override void SetExtensionData(byte[] Value)
		{
			base.SetExtensionData(Value);
			// The type list is replaced wholesale from the raw extension data, one type per byte,
			// so duplicates from the wire are kept.
			FCertTypes = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		protected internal override byte[] GetExtensionData()
		{
			byte[] result = default(byte[]);
			result = SBBufferUtils.__Global.CloneArray(FCertTypes);
			return result;
		}
		
		protected internal override bool GetSupportedByTLS10()
		{
			bool result = false;
			result = true;
			return result;
		}
		protected internal override bool GetSupportedByTLS13()
		{
			bool result = false;
			result = true;
			return result;
		}
		
		protected internal override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool result = false;
			result = false;
			return result;
		}
		
		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition result = default(TSBSSLExtensionDisposition);
			result = TSBSSLExtensionDisposition.tedClientHello;
			return result;
		}
		
		protected internal override int GetTLS13SupportedDispositions()
		{
			int result = 0;
			result = 5;
			return result;
		}
		
		public TElCertificateTypeRequest() : base()
		{
			// The list starts as an empty array rather than null.
			SBUtils.__Global.SetLength(ref FCertTypes, 0);
		}
		
		public override void  Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FCertTypes);
			Clear();
			base.Destroy();
		}
		
		/// <summary>
		/// The type check comes before base.Assign, so a wrong source type throws EConvertError
		/// before anything is changed. The list is then resized to the source count and copied
		/// entry by entry through the indexer.
		/// </summary>
		public override void  Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElCertificateTypeRequest))
			{
				throw new SBBaseClasses.EConvertError("Invalid object type");
			}
			base.Assign(Source);
			SBUtils.__Global.SetLength(ref FCertTypes, ((TElCertificateTypeRequest)Source).GetCertTypesCount());
			for (int I = 0; I <= ((FCertTypes == null)?0:FCertTypes.Length) - 1; I++)
				this[I] = ((TElCertificateTypeRequest)Source)[I];
		}
		
		/// <summary>
		/// Does nothing if the type is already present; otherwise it appends at the end. For
		/// example, [X509] plus X509 stays [X509].
		/// </summary>
		public void  AddCertType(TElSSLCertificateType Value)
		{
			if (CheckCertType(Value))
				return ;
			SBUtils.__Global.SetLength(ref FCertTypes, ((FCertTypes == null)?0:FCertTypes.Length) + 1);
			FCertTypes[FCertTypes.Length - 1] = (byte)Value;
		}

		/// <summary>
		/// Finds the first matching entry, shifts every later entry one place left and drops the
		/// last slot. For example, deleting B from [A,B,C] finds index 1, moves C to index 1 and
		/// truncates to [A,C]. Only the first occurrence is removed.
		/// </summary>
		public void  DelCertType(TElSSLCertificateType Value)
		{
			int CertNumber = 0;
			if (!CheckCertType(Value))
				return ;
			while ((CertNumber < FCertTypes.Length) && ((int)Value != FCertTypes[CertNumber]))
				CertNumber++;
			while (CertNumber < FCertTypes.Length - 1)
			{
				FCertTypes[CertNumber] = FCertTypes[CertNumber + 1];
				CertNumber++;
			}
			SBUtils.__Global.SetLength(ref FCertTypes, FCertTypes.Length - 1);
		}
		
		public int GetCertTypesCount()
		{
			int result = 0;
			result = (FCertTypes == null)?0:FCertTypes.Length;
			return result;
		}
		
		public void  ClearCertTypes()
		{
			SBUtils.__Global.SetLength(ref FCertTypes, 0);
		}        

		[System.Runtime.CompilerServices.IndexerName("CertTypes")]
		public TElSSLCertificateType this[int Index]
		{
			get { return GetCertType(Index); }
			set { SetCertType(Index, value); }
		}
		
		/// <summary>
		/// Linear scan; the result is true when the scan stopped before the end of the list.
		/// </summary>
		public bool CheckCertType(TElSSLCertificateType Value)
		{
			bool result = false;
			int CertsLength = (FCertTypes == null)?0:FCertTypes.Length;
			int I = 0;
			while ((I < CertsLength) && (FCertTypes[I] != (int)Value))
				I++;
			result = (I < CertsLength);
			return result;
		}
		
		/// <summary>
		/// Falls back to ctX509 when the extension is disabled or the list is empty; otherwise
		/// returns the first listed type.
		/// </summary>
		public TElSSLCertificateType GetBaseCertType()
		{
			TElSSLCertificateType result = default(TElSSLCertificateType);
			result = TElSSLCertificateType.ctX509;
			if (!Enabled || (((FCertTypes == null)?0:FCertTypes.Length) == 0))
				return result;
			result = (TElSSLCertificateType)FCertTypes[0];
			return result;
		}
	}
}


namespace SBSSLCommon
{
	
	public class TElCertificateTypeResponse : TElCustomSSLExtension
	{
		
		/// <summary>
		/// Holds the single certificate type carried by this extension.
		/// </summary>
		internal byte FCertType;
		/// <summary>
		/// Goes through SetExtensionData with a one-byte buffer, so both the base data and
		/// FCertType are updated.
		/// </summary>
		internal void  SetCertType(TElSSLCertificateType Value)
		{
			byte[] SendData = null;
			SBUtils.__Global.SetLength(ref SendData, 1);
			SendData[0] = (byte)Value;
			SetExtensionData(SendData);
			SBUtils.__Global.ReleaseArray(ref SendData);
		}
		
		/// <summary>
		/// GetExtensionData builds a one-byte array from FCertType, so this returns FCertType.
		/// </summary>
		internal TElSSLCertificateType GetCertType()
		{
			TElSSLCertificateType result = default(TElSSLCertificateType);
			byte[] Data = GetExtensionData();
			result = (TElSSLCertificateType)Data[0];
			SBUtils.__Global.ReleaseArray(ref Data);
			return result;
		}
		
		protected internal override int GetExtensionType()
		{
			int result = base.GetExtensionType();
			if ((result != 0x13) && (result != 0x14) && (result != 0x09))
				result = 0x09;
			return result;
		}
		
		protected internal override void SetExtensionData(byte[] Value)
		{
			base.SetExtensionData(Value);
			// Data shorter than one byte still reaches the base class but leaves FCertType
			// unchanged.
			if (( (Value == null)?0:Value.Length) < 1)
				return ;
			FCertType = Value[0];
		}
		
		protected internal override byte[] GetExtensionData()
		{
			byte[] result = default(byte[]);
			SBUtils.__Global.SetLength(ref result, 1);
			result[0] = FCertType;
			return result;
		}
		
		protected internal override bool GetSupportedByTLS10()
		{
			bool result = false;
			result = true;
			return result;
		}
		
		protected internal override bool GetSupportedByTLS13()
		{
			bool result = false;
			result = true;
			return result;
		}
		
		protected internal override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool result = false;
			result = false;
			return result;
		}
		
		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition result = default(TSBSSLExtensionDisposition);
			result = TSBSSLExtensionDisposition.tedCertificate;
			return result;
		}
		
		protected internal override int GetTLS13SupportedDispositions()
		{
			int result = 0;
			result = 8;
			return result;
		}
		
		public TElCertificateTypeResponse() : base()
		{
		}
		
		public override void  Destroy()
		{
			Clear();
			base.Destroy();
		}
		
		public override void  Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElCertificateTypeResponse))
			{
				throw new SBBaseClasses.EConvertError("Invalid object type");
			}
			base.Assign(Source);
			// Copies through the CertType property, which routes through SetExtensionData and so
			// updates the base data too.
			this.CertType = ((TElCertificateTypeResponse)Source).CertType;
		}
		
		public TElSSLCertificateType CertType
		{
			get { return GetCertType(); }
			set { SetCertType(value); }
		}
	}
}


// TElSSLCertURL (namespace SBSSLCommon) moved unchanged to SBSSLCommon/TElSSLCertURL.cs.


namespace SBSSLCommon
{
	public class TElSSLRetransmissionTimer : TSBDisposableBase
	{
		
		internal TNotifyEvent FOnTimer;
		internal System.Int32 FInterval;
		internal bool FEnabled;
		internal TElTimer FTimer;
		internal bool GetEnabled()
		{
			bool result = false;
			result = FTimer.Enabled;
			return result;
		}

		/// <summary>
		/// Re-raises the inner timer's tick with this wrapper as sender, and does nothing when no
		/// handler is attached.
		/// </summary>
		internal void HandleTimer(Object Sender)
		{
			if (FOnTimer != null)
			{
				FOnTimer(this);
			}
		}
		
		public TElSSLRetransmissionTimer() : base()
		{
			FEnabled = false;
			FTimer = new TElTimer();
			FTimer.Enabled = false;
			// The handler is attached once here and stays attached until Destroy frees the inner
			// timer.
			FTimer.OnTimer += new TNotifyEvent(this.HandleTimer);
		}
		
		public override void  Destroy()
		{
			object tmpTimer = FTimer;
			SBUtils.__Global.FreeAndNil(ref tmpTimer);
			FTimer = (TElTimer)tmpTimer;
			base.Destroy();
		}
		
		/// <summary>
		/// Interval is copied to the inner timer only here, so changing Interval while running
		/// takes effect on the next Start.
		/// </summary>
		public void  Start()
		{
			FTimer.Interval = FInterval;
			FTimer.Enabled = true;
		}

		public void  Stop()
		{
			FTimer.Enabled = false;
		}

		public int Interval
		{
			get { return FInterval; }
			set { FInterval = value; }
		}
		
		/// <summary>
		/// Reports the inner timer's state, so it turns false after Stop.
		/// </summary>
		public bool Enabled
		{
			get { return GetEnabled(); }
		}

		/// <summary>
		/// Handlers are combined into one multicast delegate and are called in the order they were
		/// added.
		/// </summary>
		public event TNotifyEvent OnTimer
        {
			add { FOnTimer = (TNotifyEvent)Delegate.Combine(FOnTimer, value); }
			remove { FOnTimer = (TNotifyEvent)Delegate.Remove(FOnTimer, value); }
		}
	}
}
