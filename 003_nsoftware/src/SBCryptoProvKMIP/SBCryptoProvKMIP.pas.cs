/*
 * Presents keys stored on a KMIP server as provider crypto keys: each instance keeps the server
 * identifiers of its private or symmetric object and of its public object, plus a local copy of
 * the key material read back from the server. Generate, ImportPublic and SetValue create or
 * register objects through the provider's KMIP session, then ReloadKeys and the Reload*KeyInfo
 * helpers copy the key fields into the F* fields. Export, Equals, Matches and Clone then work from
 * those local copies, while bit-length and attribute queries go to the server by identifier. Reset
 * only clears local state; server objects are removed only by DestroyKey. The nested MetaClass
 * lets the provider construct instances.
 */
using System;
using SBCryptoProv;
using SBASN1Tree;
using SBSymmetricCrypto;
using SBCustomCertStorage;
using SBProgress;
using SBKMIPCommon;
using SBALTConfiguration;
using SBHTTP;
using SBHTTPKMIPExtensions;
using SBLDAPProc;
using SBCryptoProvKMIP;
using SBUtils;
using SBRSA;
using SBDSA;
using SBECCommon;
using SBAlgorithmIdentifier;
using SBConstants;
using SBTypes;
using SBDigest;
using System.Security;
using SBSHA2;

namespace SBCryptoProvKMIP
{
	/// <summary>
	/// Key object whose identity is a pair of KMIP unique identifiers. Its IsPublic, IsSecret and
	/// IsExportable answers come from which identifiers are present, not from the key material.
	/// </summary>
	internal class TElKMIPCryptoKey : TElCustomCryptoKey
	{
		#region Protected fields
		/// <summary>
		/// Server identifier of the private-key or symmetric-key object. An empty string means no
		/// such object, and IsSecret, GetBits, the attribute methods and DestroyKey all test for
		/// that.
		/// </summary>
		protected internal string FUniqueIdentifier;
		/// <summary>
		/// Server identifier of the public-key object of a pair. Empty when no public object is
		/// held; IsPublic is true exactly when this is non-empty.
		/// </summary>
		protected internal string FPublicUniqueIdentifier;
		/// <summary>
		/// Local copy of the key ID. RegisterKey sends it with every new object, and SetKeyID also
		/// writes it to the server as the "Object Group" attribute.
		/// </summary>
		protected internal byte[] FKeyID;
		protected internal int FAlgorithm;
		/// <summary>
		/// Symmetric key bytes read back from the server or passed to SetValue. GetValue hands out
		/// a copy, never this array.
		/// </summary>
		protected internal byte[] FValue;
		protected internal byte[] FIV;
		/// <summary>
		/// Set to 513 by Reset and replaced by an OID lookup when the SB_KEYPROP_MGF_ALGORITHM
		/// property is set.
		/// </summary>
		protected internal int FMGFAlgorithm;
		/// <summary>
		/// Passed as the last argument of the second SBRSA.EncodePublicKey call in ExportPublic;
		/// the sizing call always passes false.
		/// </summary>
		protected internal bool FRawPublicKey;
		/// <summary>
		/// RSA components as read from the server. ReloadPrivateKeyInfo and ReloadPublicKeyInfo
		/// pass them through TruncateZeros before storing them.
		/// </summary>
		protected internal byte[] FRSAM;
		protected internal byte[] FRSAE;
		protected internal byte[] FRSAPE;
		protected internal byte[] FRSAP;
		protected internal byte[] FRSAQ;
		protected internal byte[] FRSAEP;
		protected internal byte[] FRSAEQ;
		protected internal byte[] FRSAC;
		/// <summary>
		/// DSA domain values P, Q and G, the private X and the public Y. SetKeyProp can preset P, Q
		/// and G before ImportPublic builds a public object from them.
		/// </summary>
		protected internal byte[] FDSAP;
		protected internal byte[] FDSAQ;
		protected internal byte[] FDSAG;
		protected internal byte[] FDSAX;
		protected internal byte[] FDSAY;
		/// <summary>
		/// EC public point bytes (FECQ) and private value (FECD) as received from the server or set
		/// through SetKeyProp.
		/// </summary>
		protected internal byte[] FECQ;
		protected internal byte[] FECD;
		/// <summary>
		/// Owned by this instance: created in the constructor and freed in Destroy. Reset only
		/// resets its content, so the reference stays valid between keys.
		/// </summary>
		protected internal TElECDomainParameters FDomainParameters;
		protected internal bool FCompressPoints;
		protected internal bool FHybridPoints;
		/// <summary>
		/// ImportECParameters sets at most one of these two flags, and ExportECParameters writes
		/// the same choice back into an algorithm identifier.
		/// </summary>
		protected internal bool FImplicitCurve;
		protected internal bool FSpecifiedCurve;
		protected internal TElKMIPCryptoKeyContainer FKeyContainer;
		/// <summary>
		/// Set when ReloadKeys located the public partner by association lookup rather than being
		/// given it. DestroyKey then removes only the private object and leaves that partner on the
		/// server.
		/// </summary>
		protected internal bool FNotDestroyPublic;
		#endregion
		
		#region Protected functions
		/// <summary>
		/// Purely local test: true once a public object identifier is held, without asking the
		/// server whether the object still exists.
		/// </summary>
		protected internal override bool GetIsPublic()
		{
			bool result = !SBStrUtils.__Global.StringIsEmpty(FPublicUniqueIdentifier);
			return result;
		}
		
		/// <summary>
		/// True when a private or symmetric object identifier is held, whatever the key type.
		/// </summary>
		protected internal override bool GetIsSecret()
		{
			bool result = !SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier);
			return result;
		}
		
		protected internal override bool GetIsExportable()
		{
			// A secret identifier is always required. Symmetric keys and algorithm 29697 need
			// nothing more, while 29698, 29701 and 29702 also need the public identifier. Example:
			// an EC key loaded from a private id whose partner lookup found nothing is not
			// exportable.
			bool result = !SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier) && (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm) || FAlgorithm == 29697 || ((FAlgorithm == 29698 || FAlgorithm == 29701 || FAlgorithm == 29702) && !SBStrUtils.__Global.StringIsEmpty(FPublicUniqueIdentifier)));
			return result;
		}
		
		/// <summary>
		/// Keys are never reported as persistent, even though their objects live on the server.
		/// </summary>
		protected internal override bool GetIsPersistent()
		{
			bool result = false;
			return result;
		}
		
		/// <summary>
		/// No check is made; every instance reports itself valid.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			bool result = true;
			return result;
		}
		
		/// <summary>
		/// Asks the server each time through GetKeyBits, preferring the private or symmetric object
		/// and falling back to the public one. A key with neither identifier reports 0 bits without
		/// contacting the server.
		/// </summary>
		protected internal override int GetBits()
		{
			TElKMIPCryptoKey self = this;
			int result;
			if (!SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier))
				result = self.GetKeyBits(FUniqueIdentifier, false);
			else if (!SBStrUtils.__Global.StringIsEmpty(FPublicUniqueIdentifier))
				result = self.GetKeyBits(FPublicUniqueIdentifier, true);
			else
				result = 0;
			return result;
		}
		
		/// <summary>
		/// Returns the local algorithm code, which ReloadKeys may overwrite with the value mapped
		/// from the server object.
		/// </summary>
		protected internal override int GetAlgorithm()
		{
			int result = FAlgorithm;
			return result;
		}
		
		/// <summary>
		/// No container is exposed, so callers always get null here.
		/// </summary>
		protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			TElCustomCryptoKeyContainer result = null;
			return result;
		}
		
		/// <summary>
		/// Cipher modes cannot be read or set on these keys; both accessors raise the
		/// feature-not-available error.
		/// </summary>
		protected internal override int GetMode()
		{
			throw new EElKMIPCryptoProviderError(88066 /* SB_KMIP_ERROR_FEATURE_NOT_AVAILABLE */, "Feature not available");
		}
		
		protected internal override void SetMode(int Value)
		{
			throw new EElKMIPCryptoProviderError(88066 /* SB_KMIP_ERROR_FEATURE_NOT_AVAILABLE */, "Feature not available");
		}
		
		/// <summary>
		/// Returns the stored array itself rather than a copy, so changes a caller makes to it
		/// change this key's IV. SetIV, by contrast, stores a copy.
		/// </summary>
		protected internal override byte[] GetIV()
		{
			byte[] result = FIV;
			return result;
		}
		
		protected internal override void SetIV(byte[] Value)
		{
			FIV = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		/// <summary>
		/// Only symmetric and MAC algorithm codes expose a raw value, and the caller receives a
		/// copy. Asymmetric keys raise the no-key-value error.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			byte[] result;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm) || SBConstants.__Global.IsMACAlgorithm(FAlgorithm))
				result = SBBufferUtils.__Global.CloneArray(FValue);
			else
				throw new EElKMIPCryptoProviderError(88103 /* SB_KMIP_ERROR_NO_KEY_VALUE */, "Cannot access value for a non-symmetric key algorithm");
			return result;
		}
		
		/// <summary>
		/// Works once per key: a symmetric key with no object yet has the given bytes registered on
		/// the server as a new symmetric object, and the returned identifier becomes
		/// FUniqueIdentifier. A second call raises KEY_OBJECT_EXISTS, and non-symmetric algorithms
		/// raise NO_KEY_VALUE.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			TElKMIPCryptoKey self = this;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
			{
				if (SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier))
				{
					TElKMIPSymmetricKeyObject LObject = new TElKMIPSymmetricKeyObject();
					try
					{
						LObject.KeyBlock.KeyFormatType = 7 /* SB_KMIP_FMT_SYMMETRIC_KEY */;
						LObject.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm(FAlgorithm);
						LObject.KeyBlock.KeyValue = new TElKMIPTransparentSymmetricKeyValue(Value);
						// The identifier is stored first, because SetKeyID writes its attribute
						// through SetKeyAttribute, which does nothing while both identifiers are
						// empty.
						FUniqueIdentifier = self.RegisterKey(LObject);
						FValue = SBBufferUtils.__Global.CloneArray(Value);
						// Writes a key ID that was set before registration onto the new object as
						// its Object Group attribute.
						if (SBUtils.__Global.GetLength(FKeyID) > 0)
							self.SetKeyID(FKeyID);
					}
					finally
					{
						// FreeAndNil takes an object by ref, so the local is passed through an
						// object-typed temporary and cast back afterwards. The same pattern recurs
						// throughout.
						object tempVar1 = LObject;
						SBUtils.__Global.FreeAndNil(ref tempVar1);
						LObject = (TElKMIPSymmetricKeyObject)tempVar1;
					}
				}
				else
					throw new EElKMIPCryptoProviderError(88079 /* SB_KMIP_ERROR_KEY_OBJECT_EXISTS */, "Cannot modify existing key");
			}
			else
				throw new EElKMIPCryptoProviderError(88103 /* SB_KMIP_ERROR_NO_KEY_VALUE */, "Cannot access value for a non-symmetric key algorithm");
		}
		
		protected internal override string GetKeyHandle()
		{
			string result = FUniqueIdentifier;
			return result;
		}
		#endregion
		
		#region Public functions
		/// <summary>
		/// The algorithm starts as unknown until a property, CreateKey or ReloadKeys sets it. The
		/// domain parameters object must exist before Reset, because Reset calls its Reset method.
		/// </summary>
		public TElKMIPCryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FAlgorithm = 32767 /* SB_ALGORITHM_UNKNOWN */;
			FDomainParameters = new TElECDomainParameters();
			Reset();
		}
		
		/// <summary>
		/// Only local state is cleared and released; server objects are not destroyed. DestroyKey
		/// must be called first if they should go.
		/// </summary>
		public override void Destroy()
		{
			Reset();
			object tempVar1 = FDomainParameters;
			SBUtils.__Global.FreeAndNil(ref tempVar1);
			FDomainParameters = (TElECDomainParameters)tempVar1;
			SBUtils.__Global.ReleaseArrays(ref FRSAM, ref FRSAE, ref FRSAPE, ref FRSAP, ref FRSAQ, ref FRSAEP, ref FRSAEQ, ref FRSAC);
			SBUtils.__Global.ReleaseArrays(ref FDSAP, ref FDSAQ, ref FDSAG, ref FDSAX, ref FDSAY);
			SBUtils.__Global.ReleaseArrays(ref FValue, ref FIV, ref FECD, ref FECQ, ref FKeyID);
			base.Destroy();
		}
		
		/// <summary>
		/// Clears identifiers and all key material locally but leaves FAlgorithm, FCompressPoints
		/// and FHybridPoints unchanged. This is why Generate can Reset and still know which
		/// algorithm to create.
		/// </summary>
		public override void Reset()
		{
			FUniqueIdentifier = "";
			FPublicUniqueIdentifier = "";
			FMGFAlgorithm = 513;
			SBUtils.__Global.SetLength(ref FKeyID, 0);
			SBUtils.__Global.SetLength(ref FValue, 0);
			SBUtils.__Global.SetLength(ref FIV, 0);
			FRawPublicKey = false;
			SBUtils.__Global.SetLength(ref FRSAM, 0);
			SBUtils.__Global.SetLength(ref FRSAE, 0);
			SBUtils.__Global.SetLength(ref FRSAPE, 0);
			SBUtils.__Global.SetLength(ref FRSAP, 0);
			SBUtils.__Global.SetLength(ref FRSAQ, 0);
			SBUtils.__Global.SetLength(ref FRSAEP, 0);
			SBUtils.__Global.SetLength(ref FRSAEQ, 0);
			SBUtils.__Global.SetLength(ref FRSAC, 0);
			SBUtils.__Global.SetLength(ref FDSAP, 0);
			SBUtils.__Global.SetLength(ref FDSAQ, 0);
			SBUtils.__Global.SetLength(ref FDSAG, 0);
			SBUtils.__Global.SetLength(ref FDSAX, 0);
			SBUtils.__Global.SetLength(ref FDSAY, 0);
			SBUtils.__Global.SetLength(ref FECD, 0);
			SBUtils.__Global.SetLength(ref FECQ, 0);
			FDomainParameters.Reset();
			FImplicitCurve = false;
			FSpecifiedCurve = false;
			FNotDestroyPublic = false;
		}
		
		/// <summary>
		/// Checks that the provider supports operation 8 for this algorithm. It then clears the
		/// key, applies Params as key properties and asks the server to create either a key pair or
		/// a symmetric key. Any other algorithm, or an unsupported operation, raises
		/// feature-not-available.
		/// </summary>
		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElKMIPCryptoKey self = this;
			int i = 0;
			byte[] LA = null;
			if (FCryptoProvider.IsOperationSupported(8, FAlgorithm, 0, null, Params))
			{
				// Reset comes before the Params loop so that properties supplied by the caller,
				// such as the EC curve, are not wiped before the server call that reads them.
				Reset();
				if (Params != null)
				{
					for (i = 0; i <= Params.Count - 1; i++)
						self.SetKeyProp(Params.get_OIDs(i), Params[i]);
				}
				if (SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
				{
					// A MaxPublicKeySize of 0 disables the check. For example, a limit of 4096
					// with Bits 8192 raises KEY_TOO_LONG before anything is sent to the server.
					if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
						throw new EElKMIPCryptoProviderError(88071 /* SB_KMIP_ERROR_KEY_TOO_LONG */, "Public key is too long");
					self.GeneratePublicKeys(Bits);
				}
				else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
					self.GenerateSymmetricKey(Bits);
				else
					throw new EElKMIPCryptoProviderError(88066 /* SB_KMIP_ERROR_FEATURE_NOT_AVAILABLE */, "Feature not available");
				// The key ID is applied after creation, because SetKeyID can only write the Object
				// Group attribute once an identifier exists.
				LA = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
				if (SBUtils.__Global.GetLength(LA) > 0)
					self.SetKeyID(LA);
			}
			else
				throw new EElKMIPCryptoProviderError(88066 /* SB_KMIP_ERROR_FEATURE_NOT_AVAILABLE */, "Feature not available");
		}
		
		/// <summary>
		/// Builds a KMIP public key object from caller-supplied bytes in a form chosen by the
		/// algorithm code. It registers that object, reloads the local fields from it and links it
		/// to any private object already held. It is refused when a public identifier already
		/// exists.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			{
				TElKMIPCryptoKey self = this;
				int i = 0;
				byte[] APubAttributes = null;
				byte[] AModulus = null;
				byte[] AE = null;
				byte[] AKeyBlock = null;
				int LExpLength = 0;
				if (SBStrUtils.__Global.StringIsEmpty(FPublicUniqueIdentifier))
				{
					TElKMIPPublicKeyObject AOPublic = new TElKMIPPublicKeyObject();
					try
					{
						TElASN1ConstrainedTag LNiceASN1 = null;
						TElECAlgorithmIdentifier LECAI = null;
						AOPublic.KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(FAlgorithm);
						switch (FAlgorithm)
						{
							case 29697:
							{
								// The first DecodePublicKey call runs with unsized arrays, and the
								// lengths it writes into i and LExpLength size the arrays for the
								// second call. Both results then pass through TruncateZeros and
								// the lengths are re-read from the truncated arrays.
								AKeyBlock = SBBufferUtils.__Global.CloneArray(Buffer, StartIndex, Size);
								SBRSA.__Global.DecodePublicKey(AKeyBlock, ref AModulus, ref i, ref AE, ref LExpLength, ref APubAttributes, true);
								SBUtils.__Global.SetLength(ref AModulus, i);
								SBUtils.__Global.SetLength(ref AE, LExpLength);
								SBRSA.__Global.DecodePublicKey(AKeyBlock, ref AModulus, ref i, ref AE, ref LExpLength, ref APubAttributes, true);
								AModulus = __Global.TruncateZeros(AModulus, i);
								AE = __Global.TruncateZeros(AE, LExpLength);
								i = SBUtils.__Global.GetLength(AModulus);
								LExpLength = SBUtils.__Global.GetLength(AE);
								AOPublic.KeyBlock.KeyFormatType = 11;
								AOPublic.KeyBlock.KeyValue = new TElKMIPTransparentRSAPublicKeyValue(AModulus, AE);
								break;
							}

							case 29698:
							{
								// Params are applied first, because the DSA public object takes P,
								// Q and G from FDSAP, FDSAQ and FDSAG. The buffer itself supplies
								// only Y, which is unwrapped with UnformatAttributeValue.
								if (Params != null)
								{
									for (i = 0; i <= Params.Count - 1; i++)
										self.SetKeyProp(Params.get_OIDs(i), Params[i]);
								}
								APubAttributes = SBBufferUtils.__Global.CloneArray(Buffer, StartIndex, Size);
								APubAttributes = SBASN1Tree.__Global.UnformatAttributeValue(APubAttributes, out i);
								AOPublic.KeyBlock.KeyFormatType = 9;
								AOPublic.KeyBlock.KeyValue = new TElKMIPTransparentDSAPublicKeyValue(FDSAP, FDSAQ, FDSAG, APubAttributes);
								break;
							}

							case 29702:
							case 29701:
							{
								if (Params != null)
								{
									for (i = 0; i <= Params.Count - 1; i++)
										self.SetKeyProp(Params.get_OIDs(i), Params[i]);
								}
								// In standard format the input must be an ASN.1 SEQUENCE of two
								// items: an inner SEQUENCE holding the EC algorithm identifier and
								// an OCTET STRING holding the point. Any other shape raises
								// INVALID_KEY_MATERIAL. Without the flag, the whole buffer slice
								// is taken as the point bytes.
								if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
								{
									LNiceASN1 = new TElASN1ConstrainedTag();
									try
									{
										if (!LNiceASN1.LoadFromBuffer(Buffer, StartIndex, Size))
											throw new EElKMIPCryptoProviderError(88070 /* SB_KMIP_ERROR_INVALID_KEY_MATERIAL */, "Invalid key material");
										if (LNiceASN1.Count != 1 || !LNiceASN1.GetField(0).CheckType(48, true) || ((TElASN1ConstrainedTag)LNiceASN1.GetField(0)).Count != 2 || !((TElASN1ConstrainedTag)LNiceASN1.GetField(0)).GetField(0).CheckType(48, true) || !((TElASN1ConstrainedTag)LNiceASN1.GetField(0)).GetField(1).CheckType(4, false))
											throw new EElKMIPCryptoProviderError(88070 /* SB_KMIP_ERROR_INVALID_KEY_MATERIAL */, "Invalid key material");
										APubAttributes = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)LNiceASN1.GetField(0)).GetField(1)).Content;
										LECAI = new TElECAlgorithmIdentifier();
										try
										{
											LECAI.LoadFromTag((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)LNiceASN1.GetField(0)).GetField(0));
											// Loads the curve description (named, implicit or
											// explicit) into FDomainParameters before the public
											// object reads FDomainParameters.Curve.
											self.ImportECParameters(LECAI);
										}
										finally
										{
											object tempVar3 = LECAI;
											SBUtils.__Global.FreeAndNil(ref tempVar3);
											LECAI = (TElECAlgorithmIdentifier)tempVar3;
										}
									}
									finally
									{
										object tempVar4 = LNiceASN1;
										SBUtils.__Global.FreeAndNil(ref tempVar4);
										LNiceASN1 = (TElASN1ConstrainedTag)tempVar4;
									}
								}
								else
								{
									SBUtils.__Global.SetLength(ref APubAttributes, Size);
									SBBufferUtils.__Global.SBMove(Buffer, StartIndex, APubAttributes, 0, Size);
								}
								AOPublic.KeyBlock.KeyFormatType = 21;
								// The curve is converted from FDomainParameters.Curve, which must
								// already be set by Params, by the std-format parameters or by an
								// earlier load.
								AOPublic.KeyBlock.KeyValue = new TElKMIPTransparentECPublicKeyValue(SBKMIPCommon.__Global.KMIPEllipticCurve(FDomainParameters.Curve), APubAttributes);
								break;
							}

							default:
							{
								throw new EElKMIPCryptoProviderError(88146 /* SB_KMIP_ERROR_NOT_SUPPORTED_FIELDS */, "Unsupported key type");
							}

						}
						// Rejects an object whose required fields did not get filled, before
						// anything is sent to the server.
						if (!AOPublic.IsSet())
							throw new EElKMIPCryptoProviderError(88070 /* SB_KMIP_ERROR_INVALID_KEY_MATERIAL */, "Invalid key material");
						// Registration returns the server identifier; ReloadPublicKeyInfo then
						// refreshes the local fields from the object that was sent. CreateKeyLink
						// only acts when a private identifier is also held.
						FPublicUniqueIdentifier = self.RegisterKey(AOPublic);
						self.ReloadPublicKeyInfo(AOPublic);
						self.CreateKeyLink(FUniqueIdentifier, FPublicUniqueIdentifier);
						// APubAttributes is reused here to hold the optional key ID parameter,
						// which is applied once the public identifier exists.
						APubAttributes = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
						if (SBUtils.__Global.GetLength(APubAttributes) > 0)
							self.SetKeyID(APubAttributes);
					}
					finally
					{
						object tempVar7 = AOPublic;
						SBUtils.__Global.FreeAndNil(ref tempVar7);
						AOPublic = (TElKMIPPublicKeyObject)tempVar7;
					}
				}
				else
					throw new EElKMIPCryptoProviderError(88079 /* SB_KMIP_ERROR_KEY_OBJECT_EXISTS */, "Cannot import public key to an existing key object");
			}
		}
		
		/// <summary>
		/// Follows the two-step size protocol: with Size 0 it reports the needed length, otherwise
		/// it writes into Buffer. EC keys write either the raw point or a SEQUENCE of parameters
		/// and point, DSA keys write Y as an INTEGER, and RSA keys write the SBRSA encoding. For
		/// any other algorithm code Buffer and Size are left untouched.
		/// </summary>
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			TElKMIPCryptoKey self = this;
			byte[] LKey = null;
			int LSize = 0;
			if (FAlgorithm == 29701 || FAlgorithm == 29702)
			{
				// The point is taken through GetKeyProp rather than straight from FECQ.
				LKey = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
				if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
				{
					if (Size == 0)
					{
						// The size is only an estimate: parameter size plus point length plus 32
						// spare bytes. For example, 20 bytes of parameters and a 65-byte point
						// give 117.
						Size = self.EstimateECParametersSize();
						Size += SBUtils.__Global.GetLength(LKey) + 32;
					}
					else
					{
						byte[] LParams = self.SaveECParameters();
						TElASN1ConstrainedTag LPubKey = new TElASN1ConstrainedTag();
						try
						{
							LPubKey.TagId = 48;
							// The first field is written without its own header, so the already
							// encoded parameter bytes appear verbatim as the first element of the
							// SEQUENCE.
							TElASN1SimpleTag LBinStr = (TElASN1SimpleTag)LPubKey.GetField(LPubKey.AddField(false));
							LBinStr.Content = LParams;
							LBinStr.WriteHeader = false;
							LBinStr = (TElASN1SimpleTag)LPubKey.GetField(LPubKey.AddField(false));
							LBinStr.TagId = 4;
							LBinStr.Content = LKey;
							if (!LPubKey.SaveToBuffer(ref Buffer, ref Size))
								throw new EElKMIPCryptoProviderError(88080, "Buffer too small");
						}
						finally
						{
							object tempVar1 = LPubKey;
							SBUtils.__Global.FreeAndNil(ref tempVar1);
							LPubKey = (TElASN1ConstrainedTag)tempVar1;
						}
					}
				}
				else
				{
					// A buffer that is too small raises no error here. Size is set to the needed
					// length and nothing is copied, which differs from the DSA and RSA branches.
					if (SBUtils.__Global.GetLength(LKey) > Size)
					{
						Size = SBUtils.__Global.GetLength(LKey);
						return;
					}
					Size = SBUtils.__Global.GetLength(LKey);
					SBBufferUtils.__Global.SBMove(LKey, 0, Buffer, StartIndex, Size);
				}
			}
			else if (FAlgorithm == 29698)
			{
				// Y is wrapped as an ASN.1 INTEGER (tag 2). The first SaveToBuffer call, with
				// LSize 0, yields the encoded length that sizes LKey for the second call.
				TElASN1SimpleTag LTag = TElASN1SimpleTag.CreateInstance();
				try
				{
					LTag.TagId = 2;
					LTag.Content = FDSAY;
					LSize = 0;
					LTag.SaveToBuffer(ref LKey, ref LSize);
					// Size 0 reports the length. A non-zero Size that is too small raises
					// buffer-too-small, and a big enough one receives the encoding with Size set
					// to its actual length.
					if (LSize <= Size)
					{
						SBUtils.__Global.SetLength(ref LKey, LSize);
						LTag.SaveToBuffer(ref LKey, ref Size);
						SBBufferUtils.__Global.SBMove(LKey, 0, Buffer, StartIndex, Size);
					}
					else if (Size == 0)
						Size = LSize;
					else
						throw new EElKMIPCryptoProviderError(88080, "Buffer too small");
				}
				finally
				{
					object tempVar2 = LTag;
					SBUtils.__Global.FreeAndNil(ref tempVar2);
					LTag = (TElASN1SimpleTag)tempVar2;
				}
			}
			else if (FAlgorithm == 29697)
			{
				// Two-pass encoding: the first call only sizes LKey. The final call passes
				// FRawPublicKey, and its length result is trusted for the copy.
				LSize = 0;
				SBRSA.__Global.EncodePublicKey(FRSAM, FRSAE, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref LKey, ref LSize, false);
				SBUtils.__Global.SetLength(ref LKey, LSize);
				if (!SBRSA.__Global.EncodePublicKey(FRSAM, FRSAE, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref LKey, ref LSize, FRawPublicKey))
					throw new EElCryptoKeyError(88094 /* SB_CP_ERROR_PRIMITIVE_FAILED */, "Primitive operation failed");
				SBUtils.__Global.SetLength(ref LKey, LSize);
				// A null Buffer is treated like Size 0: only the needed length is reported.
				if (Size == 0 || Buffer == null)
					Size = SBUtils.__Global.GetLength(LKey);
				else if (Size >= SBUtils.__Global.GetLength(LKey))
				{
					Size = SBUtils.__Global.GetLength(LKey);
					SBBufferUtils.__Global.SBMove(LKey, 0, Buffer, StartIndex, Size);
				}
				else
					throw new EElKMIPCryptoProviderError(88080, "Buffer too small");
			}
		}
		
		/// <summary>
		/// Writes the secret part only when IsExportable holds, and otherwise sets Size to 0.
		/// Symmetric keys use a local framed layout with a SHA-256 trailer. EC keys use an ASN.1
		/// private-key structure, optionally wrapped with curve parameters, and RSA and DSA keys
		/// use the SBRSA and SBDSA private-key encoders.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			byte[] LDigest = default(byte[]);
			{
				TElKMIPCryptoKey self = this;
				int i = 0;
				byte[] AX = null;
				byte[] AY = null;
				byte[] LQ = null;
				if (self.IsExportable)
				{
					if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
					{
						try
						{
							// Layout: algorithm code (2 bytes, big-endian), key length (2), key,
							// IV length (2), IV, then a 32-byte SHA-256 digest of everything
							// before it. This is why 38 = 2 + 2 + 2 + 32. Example: a 16-byte key
							// and 16-byte IV give Size 70, with the digest over the first 38 bytes
							// stored at offset 38.
							if (Size < 38 + SBUtils.__Global.GetLength(self.Value) + SBUtils.__Global.GetLength(self.IV))
							{
								// Size 0 only reports the length. Any other short buffer raises
								// buffer-too-small.
								if (Size == 0)
									Size = 38 + SBUtils.__Global.GetLength(self.Value) + SBUtils.__Global.GetLength(self.IV);
								else
									throw new EElSymmetricCryptoError(88080, "Buffer too small");
							}
							else
							{
								Size = 38 + SBUtils.__Global.GetLength(self.Value) + SBUtils.__Global.GetLength(self.IV);
								int LWrappedKeyLen = SBUtils.__Global.GetLength(self.Value);
								int LWrappedIVLen = SBUtils.__Global.GetLength(self.IV);
								// Only the low 16 bits of the algorithm code and of each length
								// fit the two-byte fields.
								Buffer[StartIndex + 0] = (byte)((FAlgorithm >> 8) & 0xFF);
								Buffer[StartIndex + 1] = (byte)((FAlgorithm) & 0xFF);
								Buffer[StartIndex + 2] = (byte)((LWrappedKeyLen >> 8) & 0xFF);
								Buffer[StartIndex + 3] = (byte)((LWrappedKeyLen) & 0xFF);
								SBBufferUtils.__Global.SBMove(self.Value, 0, Buffer, StartIndex + 4, LWrappedKeyLen);
								Buffer[StartIndex + 4 + LWrappedKeyLen] = (byte)((LWrappedIVLen >> 8) & 0xFF);
								Buffer[StartIndex + 5 + LWrappedKeyLen] = (byte)((LWrappedIVLen) & 0xFF);
								SBBufferUtils.__Global.SBMove(FIV, 0, Buffer, StartIndex + 6 + LWrappedKeyLen, LWrappedIVLen);
								// The hash covers Size - 32 bytes starting at StartIndex, which is
								// exactly the header, key and IV written so far.
								LDigest = SBBufferUtils.__Global.DigestToByteArray256(SBSHA2.__Global.HashSHA256(Buffer, StartIndex, (uint)(Size - 32)));
								SBBufferUtils.__Global.SBMove(LDigest, 0, Buffer, StartIndex + 6 + LWrappedKeyLen + LWrappedIVLen, 32);
							}
						}
						finally
						{
							// The temporary digest array is released even if writing fails.
							SBUtils.__Global.ReleaseArray(ref LDigest);
						}
					}
					else if (FAlgorithm == 29701 || FAlgorithm == 29702)
					{
						// d and Q come through GetKeyProp. Q is prefixed with a zero byte because
						// an ASN.1 BIT STRING content starts with its unused-bits count.
						AY = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
						LQ = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
						SBUtils.__Global.SetLength(ref AX, SBUtils.__Global.GetLength(LQ) + 1);
						AX[0] = 0;
						SBBufferUtils.__Global.SBMove(LQ, 0, AX, 1, SBUtils.__Global.GetLength(LQ));
						TElASN1ConstrainedTag LNiceASN1 = TElASN1ConstrainedTag.CreateInstance();
						try
						{
							// Builds SEQUENCE { INTEGER 1, OCTET STRING d, [1] { BIT STRING 0x00
							// || Q } }. Tag 161 is the context-specific constructed tag [1].
							LNiceASN1.AddField(true);
							TElASN1ConstrainedTag LSeq = (TElASN1ConstrainedTag)LNiceASN1.GetField(0);
							LSeq.TagId = 48;
							LSeq.AddField(false);
							SBASN1Tree.__Global.ASN1WriteInteger((TElASN1SimpleTag)LSeq.GetField(0), 1);
							LSeq.AddField(false);
							LSeq.GetField(1).TagId = 4;
							((TElASN1SimpleTag)LSeq.GetField(1)).Content = SBBufferUtils.__Global.CloneArray(AY);
							LSeq.AddField(true);
							LSeq.GetField(2).TagId = 161;
							LSeq = (TElASN1ConstrainedTag)LSeq.GetField(2);
							LSeq.AddField(false);
							LSeq.GetField(0).TagId = 3;
							((TElASN1SimpleTag)LSeq.GetField(0)).Content = AX;
							if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
							{
								// The structure is serialized twice, first to size LQ and then to
								// fill it, and LQ is trimmed to the final length.
								i = 0;
								LNiceASN1.GetField(0).SaveToBuffer(ref LQ, ref i);
								SBUtils.__Global.SetLength(ref LQ, i);
								LNiceASN1.GetField(0).SaveToBuffer(ref LQ, ref i);
								SBUtils.__Global.SetLength(ref LQ, i);
								if (Size == 0)
								{
									// As in ExportPublic, Size 0 returns an estimate (parameters,
									// structure and 32 spare bytes) rather than the exact length.
									Size = self.EstimateECParametersSize();
									Size += SBUtils.__Global.GetLength(LQ) + 32;
								}
								else
								{
									// The output is a SEQUENCE of the encoded curve parameters,
									// written without an extra header, and an OCTET STRING holding
									// the private structure.
									byte[] APrivAttributes = self.SaveECParameters();
									TElASN1ConstrainedTag APrivKey = new TElASN1ConstrainedTag();
									try
									{
										APrivKey.TagId = 48;
										TElASN1SimpleTag LBinStr = (TElASN1SimpleTag)APrivKey.GetField(APrivKey.AddField(false));
										LBinStr.Content = APrivAttributes;
										LBinStr.WriteHeader = false;
										LBinStr = (TElASN1SimpleTag)APrivKey.GetField(APrivKey.AddField(false));
										LBinStr.TagId = 4;
										LBinStr.Content = LQ;
										if (!APrivKey.SaveToBuffer(ref Buffer, ref Size))
											throw new EElKMIPCryptoProviderError(88080, "Buffer too small");
									}
									finally
									{
										object tempVar14 = APrivKey;
										SBUtils.__Global.FreeAndNil(ref tempVar14);
										APrivKey = (TElASN1ConstrainedTag)tempVar14;
									}
								}
							}
							else
							{
								// Serializes into a temporary array of the caller's Size and
								// copies on success. When it fails and Buffer is null, no error is
								// raised and Size keeps whatever SaveToBuffer left in it, which
								// serves as the length query.
								SBUtils.__Global.SetLength(ref LQ, Size);
								if (LNiceASN1.GetField(0).SaveToBuffer(ref LQ, ref Size))
									SBBufferUtils.__Global.SBMove(LQ, 0, Buffer, StartIndex, Size);
								else if (Buffer != null)
									throw new EElKMIPCryptoProviderError(88080, "Buffer too small");
							}
						}
						finally
						{
							object tempVar17 = LNiceASN1;
							SBUtils.__Global.FreeAndNil(ref tempVar17);
							LNiceASN1 = (TElASN1ConstrainedTag)tempVar17;
							// The buffer built from Q and the private value buffer are released
							// before returning, whatever the outcome.
							SBUtils.__Global.ReleaseArray(ref AX);
							SBUtils.__Global.ReleaseArray(ref AY);
						}
					}
					else
					{
						if (FAlgorithm == 29697)
						{
							// Both encoders run twice: once with an empty target to learn the
							// length i, then into an array of that length.
							i = 0;
							SBRSA.__Global.EncodePrivateKey(FRSAM, FRSAE, FRSAPE, FRSAP, FRSAQ, FRSAEP, FRSAEQ, FRSAC, ref AX, ref i);
							SBUtils.__Global.SetLength(ref AX, i);
							if (!(SBRSA.__Global.EncodePrivateKey(FRSAM, FRSAE, FRSAPE, FRSAP, FRSAQ, FRSAEP, FRSAEQ, FRSAC, ref AX, ref i)))
								throw new EElCryptoKeyError(88094 /* SB_CP_ERROR_PRIMITIVE_FAILED */, "Primitive operation failed");
							SBUtils.__Global.SetLength(ref AX, i);
						}
						else if (FAlgorithm == 29698)
						{
							i = 0;
							SBDSA.__Global.EncodePrivateKey(FDSAP, FDSAQ, FDSAG, FDSAY, FDSAX, ref AX, ref i);
							SBUtils.__Global.SetLength(ref AX, i);
							if (!(SBDSA.__Global.EncodePrivateKey(FDSAP, FDSAQ, FDSAG, FDSAY, FDSAX, ref AX, ref i)))
								throw new EElCryptoKeyError(88094 /* SB_CP_ERROR_PRIMITIVE_FAILED */, "Primitive operation failed");
							SBUtils.__Global.SetLength(ref AX, i);
						}
						else
							AX = SBUtils.__Global.EmptyArray();
						// Same size protocol as the RSA public export: a zero Size or null Buffer
						// reports the length, and a short non-zero Size raises buffer-too-small.
						if (Size == 0 || Buffer == null)
							Size = SBUtils.__Global.GetLength(AX);
						else if (Size >= SBUtils.__Global.GetLength(AX))
						{
							Size = SBUtils.__Global.GetLength(AX);
							SBBufferUtils.__Global.SBMove(AX, 0, Buffer, StartIndex, Size);
						}
						else
							throw new EElKMIPCryptoProviderError(88080, "Buffer too small");
					}
				}
				else
					Size = 0;
			}
		}
		
		/// <summary>
		/// The new key comes from the provider's CreateKey for the same algorithm and receives
		/// copies of both identifiers, so both instances refer to the same server objects.
		/// DestroyKey on either removes them for both. Key arrays are cloned rather than shared.
		/// </summary>
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElKMIPCryptoKey self = this;
			TElKMIPCryptoKey Result = null;
			Result = (TElKMIPCryptoKey)self.CryptoProvider.CreateKey(FAlgorithm, 0, Params);
			Result.FUniqueIdentifier = FUniqueIdentifier;
			Result.FPublicUniqueIdentifier = FPublicUniqueIdentifier;
			Result.FMGFAlgorithm = FMGFAlgorithm;
			Result.FRawPublicKey = FRawPublicKey;
			Result.FValue = SBBufferUtils.__Global.CloneArray(FValue);
			Result.FIV = SBBufferUtils.__Global.CloneArray(FIV);
			Result.FRSAM = SBBufferUtils.__Global.CloneArray(FRSAM);
			Result.FRSAE = SBBufferUtils.__Global.CloneArray(FRSAE);
			Result.FRSAPE = SBBufferUtils.__Global.CloneArray(FRSAPE);
			Result.FRSAP = SBBufferUtils.__Global.CloneArray(FRSAP);
			Result.FRSAQ = SBBufferUtils.__Global.CloneArray(FRSAQ);
			Result.FRSAEP = SBBufferUtils.__Global.CloneArray(FRSAEP);
			Result.FRSAEQ = SBBufferUtils.__Global.CloneArray(FRSAEQ);
			Result.FRSAC = SBBufferUtils.__Global.CloneArray(FRSAC);
			Result.FDSAP = SBBufferUtils.__Global.CloneArray(FDSAP);
			Result.FDSAQ = SBBufferUtils.__Global.CloneArray(FDSAQ);
			Result.FDSAG = SBBufferUtils.__Global.CloneArray(FDSAG);
			Result.FDSAX = SBBufferUtils.__Global.CloneArray(FDSAX);
			Result.FDSAY = SBBufferUtils.__Global.CloneArray(FDSAY);
			Result.FECQ = SBBufferUtils.__Global.CloneArray(FECQ);
			Result.FECD = SBBufferUtils.__Global.CloneArray(FECD);
			// A named curve OID is copied when present. The explicit field, coefficients,
			// generator and seed are copied only when Curve is 25088 and no OID is set.
			if (SBUtils.__Global.GetLength(FDomainParameters.CurveOID) > 0)
				Result.FDomainParameters.CurveOID = SBBufferUtils.__Global.CloneArray(FDomainParameters.CurveOID);
			if (FDomainParameters.Curve == 25088 && SBUtils.__Global.GetLength(FDomainParameters.CurveOID) == 0)
			{
				Result.FDomainParameters.Field = FDomainParameters.Field;
				Result.FDomainParameters.FieldType = FDomainParameters.FieldType;
				// 24577 is the value SetKeyProp assigns for the prime-field OID, so only P is
				// needed there. Otherwise the binary-field M and K1 to K3 are copied.
				if (FDomainParameters.FieldType == 24577)
					Result.FDomainParameters.P = SBBufferUtils.__Global.CloneArray(FDomainParameters.P);
				else
				{
					Result.FDomainParameters.M = FDomainParameters.M;
					Result.FDomainParameters.K1 = FDomainParameters.K1;
					Result.FDomainParameters.K2 = FDomainParameters.K2;
					Result.FDomainParameters.K3 = FDomainParameters.K3;
				}
				Result.FDomainParameters.A = SBBufferUtils.__Global.CloneArray(FDomainParameters.A);
				Result.FDomainParameters.B = SBBufferUtils.__Global.CloneArray(FDomainParameters.B);
				Result.FDomainParameters.N = SBBufferUtils.__Global.CloneArray(FDomainParameters.N);
				Result.FDomainParameters.X = SBBufferUtils.__Global.CloneArray(FDomainParameters.X);
				Result.FDomainParameters.Y = SBBufferUtils.__Global.CloneArray(FDomainParameters.Y);
				Result.FDomainParameters.H = FDomainParameters.H;
				Result.FDomainParameters.Seed = SBBufferUtils.__Global.CloneArray(FDomainParameters.Seed);
			}
			Result.FImplicitCurve = FImplicitCurve;
			Result.FSpecifiedCurve = FSpecifiedCurve;
			return Result;
		}
		
		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			// Returns a clone without the private identifier and private fields.
			TElKMIPCryptoKey Result = (TElKMIPCryptoKey)Clone(Params);
			// The public identifier and public fields (FECQ, RSA modulus and exponent, DSA P, Q, G
			// and Y) stay, so the clone still points at the server's public object.
			Result.FUniqueIdentifier = "";
			SBUtils.__Global.ReleaseArrays(ref Result.FValue, ref Result.FRSAPE, ref Result.FRSAP, ref Result.FRSAQ, ref Result.FRSAEP, ref Result.FRSAEQ, ref Result.FRSAC, ref Result.FDSAX);
			SBUtils.__Global.ReleaseArray(ref Result.FECD);
			return Result;
		}
		
		/// <summary>
		/// Both clear methods perform a full local Reset, so clearing either half drops the other
		/// half and both identifiers too.
		/// </summary>
		public override void ClearPublic()
		{
			Reset();
		}
		
		public override void ClearSecret()
		{
			Reset();
		}
		
		/// <summary>
		/// Matches the property ID by content against known IDs. Unknown IDs fall through without
		/// error. The unique-identifier property replaces this key entirely with the server object
		/// it names.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			TElKMIPCryptoKey self = this;
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_KMIP_UNIQUEIDENTIFIER))
			{
				Reset();
				// Reset runs first so stale material from a previous key does not mix with the
				// fields ReloadKeys fills. The partner object is found by association lookup.
				self.ReloadKeys(SBUtils.__Global.StringOfBytes(Value), "");
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
				FRawPublicKey = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_P))
				FDSAP = SBBufferUtils.__Global.CloneArray(Value);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_Q))
				FDSAQ = SBBufferUtils.__Global.CloneArray(Value);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_G))
				FDSAG = SBBufferUtils.__Global.CloneArray(Value);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_Y))
				FDSAY = SBBufferUtils.__Global.CloneArray(Value);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
				FDomainParameters.CurveOID = Value;
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
				FDomainParameters.Curve = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
			{
				// Only the custom-field OID is accepted, mapped to 24832. Any other value raises
				// unknown-fields.
				if (SBBufferUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_FLD_CUSTOM))
					FDomainParameters.Field = 24832;
				else
					throw new EElKMIPCryptoProviderError(88069 /* SB_KMIP_ERROR_UNKNOWN_FIELDS */, "Message contains unknown field(s)");
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
				FDomainParameters.Field = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
			{
				// Prime-field and binary-field OIDs map to 24577 and 24578, the two field types
				// ExportECParameters accepts.
				if (SBBufferUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_FLD_TYPE_FP))
					FDomainParameters.FieldType = 24577;
				else if (SBBufferUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_FLD_TYPE_F2M))
					FDomainParameters.FieldType = 24578;
				else
					throw new EElKMIPCryptoProviderError(88069 /* SB_KMIP_ERROR_UNKNOWN_FIELDS */, "Message contains unknown field(s)");
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
				FDomainParameters.FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
				FDomainParameters.P = SBBufferUtils.__Global.CloneArray(Value);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_M))
				FDomainParameters.M = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
				FDomainParameters.K1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
				FDomainParameters.K2 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
				FDomainParameters.K3 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
				FDomainParameters.A = SBBufferUtils.__Global.CloneArray(Value);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
				FDomainParameters.B = SBBufferUtils.__Global.CloneArray(Value);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
				FDomainParameters.N = SBBufferUtils.__Global.CloneArray(Value);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
				FDomainParameters.H = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
				FDomainParameters.X = SBBufferUtils.__Global.CloneArray(Value);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
				FDomainParameters.Y = SBBufferUtils.__Global.CloneArray(Value);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
				FDomainParameters.Seed = SBBufferUtils.__Global.CloneArray(Value);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
				FCompressPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
				FHybridPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
				FECQ = SBBufferUtils.__Global.CloneArray(Value);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
				FECD = SBBufferUtils.__Global.CloneArray(Value);
			// This second chain runs independently of the first. Setting the key ID also writes
			// the Object Group attribute to the server when an identifier exists.
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ID))
				self.SetKeyID(Value);
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM))
				FMGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
		}
		
		/// <summary>
		/// Reads from the private or symmetric object when present, otherwise from the public
		/// object. With no identifiers the result is null rather than Default, and the server is
		/// not contacted.
		/// </summary>
		public override byte[] GetKeyAttribute(byte[] AttrID, ref bool AProtected, byte[] Default = null)
		{
			TElKMIPSession LS = null;
			byte[] Result = default(byte[]);
			if (SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier) && SBStrUtils.__Global.StringIsEmpty(FPublicUniqueIdentifier))
				return Result;
			// The cast assumes the owning provider is a TElKMIPCryptoProvider whose session is a
			// TElKMIPSession.
			LS = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
			if (!SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier))
				Result = LS.GetAttributeValue(FUniqueIdentifier, AttrID, Default);
			else
				Result = LS.GetAttributeValue(FPublicUniqueIdentifier, AttrID, Default);
			return Result;
		}
		
		/// <summary>
		/// Writes the attribute to every object held, so a pair gets it on both its private and its
		/// public object. AProtected has no effect, and without identifiers nothing happens.
		/// </summary>
		public override void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool AProtected)
		{
			TElKMIPSession LS = null;
			if (SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier) && SBStrUtils.__Global.StringIsEmpty(FPublicUniqueIdentifier))
				return;
			LS = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
			if (!SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier))
				LS.AddEditAttribute(FUniqueIdentifier, AttrID, AttrValue);
			if (!SBStrUtils.__Global.StringIsEmpty(FPublicUniqueIdentifier))
				LS.AddEditAttribute(FPublicUniqueIdentifier, AttrID, AttrValue);
		}
		
		/// <summary>
		/// Algorithm changes and encryption or signing preparation are not offered by these keys
		/// and raise feature-not-available.
		/// </summary>
		public override void ChangeAlgorithm(int Algorithm)
		{
			throw new EElKMIPCryptoProviderError(88066 /* SB_KMIP_ERROR_FEATURE_NOT_AVAILABLE */, "Feature not available");
		}
		
		public override void PrepareForEncryption(bool MultiUse = false)
		{
			throw new EElKMIPCryptoProviderError(88066 /* SB_KMIP_ERROR_FEATURE_NOT_AVAILABLE */, "Unsupported feature");
		}
		
		public override void PrepareForSigning(bool MultiUse = false)
		{
			throw new EElKMIPCryptoProviderError(88066 /* SB_KMIP_ERROR_FEATURE_NOT_AVAILABLE */, "Unsupported feature");
		}
		
		/// <summary>
		/// Nothing is prepared, so there is nothing to cancel, and no asynchronous operation ever
		/// reports completion.
		/// </summary>
		public override void CancelPreparation()
		{
		}
		
		public override bool AsyncOperationFinished()
		{
			bool result = false;
			return result;
		}
		
		/// <summary>
		/// Different algorithms compare unequal at once. An error is raised when either key has a
		/// secret part that cannot be exported. After that each component is compared with
		/// SameKeyMaterial, and any mismatch makes the result false. Algorithms other than the
		/// three asymmetric families, including all symmetric keys, compare unequal.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			TElKMIPCryptoKey self = this;
			byte[] LOther = SBUtils.__Global.EmptyArray();
			byte[] LOwn = SBUtils.__Global.EmptyArray();
			bool Result = false;
			if (self.Algorithm != Source.Algorithm)
				return Result;
			Result = true;
			// This check runs before any field comparison, so comparing with a non-exportable
			// secret key always raises an error rather than returning false.
			if ((Source.IsSecret && !Source.IsExportable) || (self.IsSecret && !self.IsExportable))
				throw new EElKMIPCryptoProviderError(88107, "Failed to export secret key");
			if (self.Algorithm == 29697)
			{
				// RSA keys must also agree on MGF algorithm and key format properties before
				// modulus, exponent and the private exponent are compared.
				Result = Result && SBBufferUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null), Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null)) && SBBufferUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null), Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null));
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
				Result = Result && SameKeyMaterial(FRSAM, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
				Result = Result && SameKeyMaterial(FRSAE, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null);
				// The own private value is read through GetKeyProp, the same way it is read from
				// Source.
				LOwn = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null);
				Result = Result && SameKeyMaterial(LOwn, LOther);
			}
			else if (self.Algorithm == 29698)
			{
				// DSA equality covers the domain values P, Q and G, the private X and the public
				// Y.
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
				Result = Result && SameKeyMaterial(FDSAP, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
				Result = Result && SameKeyMaterial(FDSAQ, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
				Result = Result && SameKeyMaterial(FDSAG, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);
				LOwn = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);
				Result = Result && SameKeyMaterial(LOwn, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
				Result = Result && SameKeyMaterial(FDSAY, LOther);
			}
			else if (FAlgorithm == 29701 || FAlgorithm == 29702)
			{
				// For EC keys the result is reassigned, and the curve, domain parameters, public
				// point and private value are compared here.
				Result = SBBufferUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null), Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null));
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
				Result = Result && SameKeyMaterial(FDomainParameters.P, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
				Result = Result && SameKeyMaterial(FDomainParameters.A, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
				Result = Result && SameKeyMaterial(FDomainParameters.B, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
				Result = Result && SameKeyMaterial(FDomainParameters.N, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
				Result = Result && SameKeyMaterial(FDomainParameters.X, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
				Result = Result && SameKeyMaterial(FDomainParameters.Y, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
				Result = Result && SameKeyMaterial(FECQ, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
				LOwn = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
				Result = Result && SameKeyMaterial(LOwn, LOther);
			}
			else
				Result = false;
			return Result;
		}
		
		/// <summary>
		/// Like Equals but compares only public components and performs no exportability check. It
		/// tells whether two keys, for example a private key and a public key, belong to the same
		/// key pair.
		/// </summary>
		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
		{
			TElKMIPCryptoKey self = this;
			byte[] LOther;
			bool Result = false;
			LOther = SBUtils.__Global.EmptyArray();
			if (self.Algorithm != Source.Algorithm)
				return Result;
			Result = true;
			if (self.Algorithm == 29697)
			{
				Result = Result && SBBufferUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null), Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null)) && SBBufferUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null), Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null));
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
				Result = Result && SameKeyMaterial(FRSAM, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
				Result = Result && SameKeyMaterial(FRSAE, LOther);
			}
			else if (self.Algorithm == 29698)
			{
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
				Result = Result && SameKeyMaterial(FDSAP, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
				Result = Result && SameKeyMaterial(FDSAQ, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
				Result = Result && SameKeyMaterial(FDSAG, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
				Result = Result && SameKeyMaterial(FDSAY, LOther);
			}
			else if (FAlgorithm == 29701 || FAlgorithm == 29702)
			{
				// As in Equals, the EC result starts from the curve comparison, replacing the
				// earlier true.
				Result = SBBufferUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null), Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null));
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
				Result = Result && SameKeyMaterial(FDomainParameters.P, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
				Result = Result && SameKeyMaterial(FDomainParameters.A, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
				Result = Result && SameKeyMaterial(FDomainParameters.B, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
				Result = Result && SameKeyMaterial(FDomainParameters.N, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
				Result = Result && SameKeyMaterial(FDomainParameters.X, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
				Result = Result && SameKeyMaterial(FDomainParameters.Y, LOther);
				LOther = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
				Result = Result && SameKeyMaterial(FECQ, LOther);
			}
			else
				Result = false;
			return Result;
		}
		
		/// <summary>
		/// Persistence, update and commit need no action here; changes reach the server when the
		/// key or attribute operations run.
		/// </summary>
		public override void Persistentiate(TElCPParameters Params = null)
		{
		}
		
		public override void Update(TElCPParameters Params = null)
		{
		}
		
		public override void Commit(TElCPParameters Params = null)
		{
		}
		
		/// <summary>
		/// Returns the shared factory singleton.
		/// </summary>
		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElKMIPCryptoKey.MetaClass.Instance;
		}

		/// <summary>
		/// Fetches the object through ReadKey, which receives the caller's public or private
		/// choice. The bit count is the object's CryptographicLength, and a non-key object raises
		/// error 88102.
		/// </summary>
		protected internal int GetKeyBits(String UniqueIdentifier, bool IsPublic)
		{
			TElKMIPSession LS = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
			TElKMIPObject LObject = LS.ReadKey(UniqueIdentifier, FAlgorithm, IsPublic);
			int result;
			if (LObject is TElKMIPSymmetricKeyObject)
				result = (LObject as TElKMIPSymmetricKeyObject).KeyBlock.CryptographicLength;
			else if (LObject is TElKMIPPrivateKeyObject)
				result = (LObject as TElKMIPPrivateKeyObject).KeyBlock.CryptographicLength;
			else if (LObject is TElKMIPPublicKeyObject)
				result = (LObject as TElKMIPPublicKeyObject).KeyBlock.CryptographicLength;
			else
				throw new EElKMIPCryptoProviderError(88102, "Object is not a key");
			return result;
		}
		
		/// <summary>
		/// The server creates the key and returns its identifier. ReloadKeys then reads the object
		/// back, setting FValue and possibly remapping FAlgorithm and its bit length from the
		/// server's values.
		/// </summary>
		protected internal void GenerateSymmetricKey(int Bits)
		{
			TElKMIPCryptoKey self = this;
			TElKMIPSession LS = null;
			string LKey = null;
			LS = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
			LS.CreateKey(FAlgorithm, Bits, ref LKey);
			self.ReloadKeys(LKey, "");
		}
		
		/// <summary>
		/// The curve sent is FDomainParameters.Curve, so for EC keys it must be set through Params
		/// before Generate reaches this point. Both identifiers go to ReloadKeys, so no association
		/// lookup runs and FNotDestroyPublic stays false; DestroyKey later removes both objects as
		/// a pair.
		/// </summary>
		protected internal void GeneratePublicKeys(int Bits)
		{
			TElKMIPCryptoKey self = this;
			TElKMIPSession LS = null;
			string LPrKey = null;
			string LPubKey = null;
			LS = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
			LS.CreateKeyPair(FAlgorithm, Bits, FDomainParameters.Curve, ref LPrKey, ref LPubKey);
			self.ReloadKeys(LPrKey, LPubKey);
		}
		
		/// <summary>
		/// The current FKeyID goes with the registration, so a key ID set before the object existed
		/// is still sent to the server.
		/// </summary>
		protected internal string RegisterKey(TElKMIPObject KeyObject)
		{
			TElKMIPSession LS = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
			string Result = default(string);
			LS.RegisterObject(KeyObject, FKeyID, ref Result);
			return Result;
		}
		
		/// <summary>
		/// Copies the private components of a transparent key value into the local fields. Other
		/// key value types leave the fields unchanged without error. RSA components pass through
		/// TruncateZeros, DSA and EC ones are plain copies.
		/// </summary>
		protected internal void ReloadPrivateKeyInfo(TElKMIPPrivateKeyObject PrivateKey)
		{
			TElKMIPKeyValue LKeyVal = PrivateKey.KeyBlock.KeyValue;
			if (LKeyVal is TElKMIPTransparentDSAPrivateKeyValue)
			{
				FDSAP = SBBufferUtils.__Global.CloneArray((LKeyVal as TElKMIPTransparentDSAPrivateKeyValue).PrimeModulus);
				FDSAQ = SBBufferUtils.__Global.CloneArray((LKeyVal as TElKMIPTransparentDSAPrivateKeyValue).SubprimeOrder);
				FDSAG = SBBufferUtils.__Global.CloneArray((LKeyVal as TElKMIPTransparentDSAPrivateKeyValue).Generator);
				FDSAX = SBBufferUtils.__Global.CloneArray((LKeyVal as TElKMIPTransparentDSAPrivateKeyValue).PrivateValue);
			}
			else if (LKeyVal is TElKMIPTransparentRSAPrivateKeyValue)
			{
				FRSAM = __Global.TruncateZeros((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).Modulus, SBUtils.__Global.GetLength((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).Modulus));
				FRSAE = __Global.TruncateZeros((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).PublicExponent, SBUtils.__Global.GetLength((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).PublicExponent));
				FRSAPE = __Global.TruncateZeros((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).PrivateExponent, SBUtils.__Global.GetLength((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).PrivateExponent));
				FRSAP = __Global.TruncateZeros((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).PrimeFactorP, SBUtils.__Global.GetLength((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).PrimeFactorP));
				FRSAQ = __Global.TruncateZeros((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).PrimeFactorQ, SBUtils.__Global.GetLength((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).PrimeFactorQ));
				FRSAEP = __Global.TruncateZeros((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).PrimeExponentP, SBUtils.__Global.GetLength((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).PrimeExponentP));
				FRSAEQ = __Global.TruncateZeros((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).PrimeExponentQ, SBUtils.__Global.GetLength((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).PrimeExponentQ));
				FRSAC = __Global.TruncateZeros((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).CRTCoefficient, SBUtils.__Global.GetLength((LKeyVal as TElKMIPTransparentRSAPrivateKeyValue).CRTCoefficient));
			}
			else if (LKeyVal is TElKMIPTransparentECPrivateKeyValue)
			{
				// Sets the curve from the server's recommended-curve value, replacing whatever
				// curve was set locally.
				FDomainParameters.Curve = SBKMIPCommon.__Global.EllipticCurveFromKMIP((LKeyVal as TElKMIPTransparentECPrivateKeyValue).RecommendedCurve);
				FECD = SBBufferUtils.__Global.CloneArray((LKeyVal as TElKMIPTransparentECPrivateKeyValue).D);
			}
		}
		
		/// <summary>
		/// Copies the public components of a transparent key value into the local fields. Unknown
		/// key value types are ignored, as for private keys.
		/// </summary>
		protected internal void ReloadPublicKeyInfo(TElKMIPPublicKeyObject PublicKey)
		{
			TElKMIPKeyValue LKeyVal = PublicKey.KeyBlock.KeyValue;
			if (LKeyVal is TElKMIPTransparentDSAPublicKeyValue)
			{
				FDSAP = SBBufferUtils.__Global.CloneArray((LKeyVal as TElKMIPTransparentDSAPublicKeyValue).P);
				FDSAQ = SBBufferUtils.__Global.CloneArray((LKeyVal as TElKMIPTransparentDSAPublicKeyValue).Q);
				FDSAG = SBBufferUtils.__Global.CloneArray((LKeyVal as TElKMIPTransparentDSAPublicKeyValue).G);
				FDSAY = SBBufferUtils.__Global.CloneArray((LKeyVal as TElKMIPTransparentDSAPublicKeyValue).Y);
			}
			else if (LKeyVal is TElKMIPTransparentRSAPublicKeyValue)
			{
				FRSAM = __Global.TruncateZeros((LKeyVal as TElKMIPTransparentRSAPublicKeyValue).Modulus, SBUtils.__Global.GetLength((LKeyVal as TElKMIPTransparentRSAPublicKeyValue).Modulus));
				FRSAE = __Global.TruncateZeros((LKeyVal as TElKMIPTransparentRSAPublicKeyValue).PublicExponent, SBUtils.__Global.GetLength((LKeyVal as TElKMIPTransparentRSAPublicKeyValue).PublicExponent));
			}
			else if (LKeyVal is TElKMIPTransparentECPublicKeyValue)
			{
				FDomainParameters.Curve = SBKMIPCommon.__Global.EllipticCurveFromKMIP((LKeyVal as TElKMIPTransparentECPublicKeyValue).RecommendedCurve);
				FECQ = SBBufferUtils.__Global.CloneArray((LKeyVal as TElKMIPTransparentECPublicKeyValue).QString);
			}
		}
		
		/// <summary>
		/// Loads an object of unknown type by identifier and then, for asymmetric keys, its
		/// partner. An empty identifier returns with no change. Only the two identifiers are
		/// cleared here; stale material is dropped by callers that Reset first.
		/// </summary>
		protected internal void ReloadKeys(string UniqueIdentifier, string DopUniqueIdentifier = "")
		{
			TElKMIPCryptoKey self = this;
			TElKMIPSession LS = null;
			TElKMIPObject LObject = null;
			int LBits = 0;
			string LDopUniqueID = null;
			TElKMIPObject LParamObject = null;
			if (SBStrUtils.__Global.StringIsEmpty(UniqueIdentifier))
				return;
			FUniqueIdentifier = "";
			FPublicUniqueIdentifier = "";
			LS = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
			LObject = LS.ReadUnknownTypeKey(UniqueIdentifier);
			if (LObject is TElKMIPSymmetricKeyObject)
			{
				LBits = (LObject as TElKMIPSymmetricKeyObject).KeyBlock.CryptographicLength;
				// The symmetric algorithm mapping receives LBits by ref, so the server's
				// cryptographic length can influence which local algorithm code is chosen.
				FAlgorithm = SBKMIPCommon.__Global.SymmetricKeyAlgorithmFromKMIP((LObject as TElKMIPSymmetricKeyObject).KeyBlock.CryptographicAlgorithm, ref LBits);
				FValue = SBBufferUtils.__Global.CloneArray(((LObject as TElKMIPSymmetricKeyObject).KeyBlock.KeyValue as TElKMIPTransparentSymmetricKeyValue).Key);
				FUniqueIdentifier = UniqueIdentifier;
			}
			else if (LObject is TElKMIPPrivateKeyObject)
			{
				FAlgorithm = SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP((LObject as TElKMIPPrivateKeyObject).KeyBlock.CryptographicAlgorithm);
				self.ReloadPrivateKeyInfo(LObject as TElKMIPPrivateKeyObject);
				FUniqueIdentifier = UniqueIdentifier;
			}
			else if (LObject is TElKMIPPublicKeyObject)
			{
				FAlgorithm = SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP((LObject as TElKMIPPublicKeyObject).KeyBlock.CryptographicAlgorithm);
				self.ReloadPublicKeyInfo(LObject as TElKMIPPublicKeyObject);
				FPublicUniqueIdentifier = UniqueIdentifier;
			}
			else
				throw new EElKMIPCryptoProviderError(88102, "Object is not a key");
			if (!(LObject is TElKMIPSymmetricKeyObject))
			{
				// The association lookup runs only when no partner identifier was given and the
				// loaded object was a private key. A public key loaded alone keeps no private
				// partner. Example: loading a private id with no partner looks up the public key
				// and sets FNotDestroyPublic.
				if (SBStrUtils.__Global.StringIsEmpty(DopUniqueIdentifier) && SBStrUtils.__Global.StringIsEmpty(FPublicUniqueIdentifier))
				{
					LDopUniqueID = LS.FindAssociatedKey(UniqueIdentifier, (LObject is TElKMIPPrivateKeyObject));
					FNotDestroyPublic = true;
				}
				else
					LDopUniqueID = DopUniqueIdentifier;
				// No partner found or given: the key stays one-sided, which also makes EC and DSA
				// keys non-exportable.
				if (SBStrUtils.__Global.StringIsEmpty(LDopUniqueID))
					return;
				// The third argument is true when the first object was private, asking ReadKey for
				// the public counterpart.
				LParamObject = LS.ReadKey(LDopUniqueID, FAlgorithm, (LObject is TElKMIPPrivateKeyObject));
				if (LParamObject is TElKMIPPrivateKeyObject)
				{
					self.ReloadPrivateKeyInfo(LParamObject as TElKMIPPrivateKeyObject);
					FUniqueIdentifier = LDopUniqueID;
				}
				else if (LParamObject is TElKMIPPublicKeyObject)
				{
					self.ReloadPublicKeyInfo(LParamObject as TElKMIPPublicKeyObject);
					FPublicUniqueIdentifier = LDopUniqueID;
				}
				else
					throw new EElKMIPCryptoProviderError(88102, "Object is not a key");
			}
		}
		
		/// <summary>
		/// Links the two objects only when both identifiers are present. ImportPublic relies on
		/// this to skip linking when no private object is held.
		/// </summary>
		protected internal void CreateKeyLink(string PrivateUniqueIdentifier, string PublicUniqueIdentifier)
		{
			TElKMIPSession LS = null;
			if (SBStrUtils.__Global.StringIsEmpty(PrivateUniqueIdentifier) || SBStrUtils.__Global.StringIsEmpty(PublicUniqueIdentifier))
				return;
			LS = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
			LS.CreateKeyLink(PrivateUniqueIdentifier, PublicUniqueIdentifier);
		}
		
		/// <summary>
		/// Removes the server objects and then clears both identifiers; key material stays in
		/// memory until Reset. Each object is deactivated first if active. A pair is destroyed
		/// together unless its public half was found by lookup, in which case only the private
		/// object is destroyed.
		/// </summary>
		protected internal void DestroyKey()
		{
			TElKMIPSession LS = null;
			if (SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier) && SBStrUtils.__Global.StringIsEmpty(FPublicUniqueIdentifier))
				return;
			LS = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
			if (!SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier) && !SBStrUtils.__Global.StringIsEmpty(FPublicUniqueIdentifier) && !FNotDestroyPublic)
			{
				LS.DeactivateObjectIfActive(FUniqueIdentifier);
				LS.DeactivateObjectIfActive(FPublicUniqueIdentifier);
				LS.DestroyKeyPair(FUniqueIdentifier, FPublicUniqueIdentifier);
			}
			else if (!SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier))
			{
				LS.DeactivateObjectIfActive(FUniqueIdentifier);
				LS.DestroyObject(FUniqueIdentifier);
			}
			else
			{
				LS.DeactivateObjectIfActive(FPublicUniqueIdentifier);
				LS.DestroyObject(FPublicUniqueIdentifier);
			}
			FUniqueIdentifier = "";
			FPublicUniqueIdentifier = "";
		}
		
		/// <summary>
		/// Keeps a copy locally and writes the value as the Object Group attribute. With no
		/// identifier yet only the local copy is kept, and RegisterKey sends it later.
		/// </summary>
		protected internal void SetKeyID(byte[] Value)
		{
			FKeyID = SBBufferUtils.__Global.CloneArray(Value);
			SetKeyAttribute(SBUtils.__Global.BytesOfString("Object Group"), Value, false);
		}
		
		/// <summary>
		/// Builds a new algorithm identifier from the current domain parameters, which the caller
		/// must free. The arrays are assigned, not cloned. Field types other than 24577 (uses P)
		/// and 24578 (uses M and K1 to K3) raise INVALID_KEY_MATERIAL.
		/// </summary>
		protected internal TElECAlgorithmIdentifier ExportECParameters()
		{
			byte[] buf = null;
			TElECAlgorithmIdentifier Result = new TElECAlgorithmIdentifier();
			Result.CompressPoints = FCompressPoints;
			Result.HybridPoints = FHybridPoints;
			Result.FieldType = FDomainParameters.FieldType;
			if (Result.FieldType == 24577)
				Result.P = FDomainParameters.P;
			else if (Result.FieldType == 24578)
			{
				Result.M = FDomainParameters.M;
				Result.K1 = FDomainParameters.K1;
				Result.K2 = FDomainParameters.K2;
				Result.K3 = FDomainParameters.K3;
			}
			else
				throw new EElKMIPCryptoProviderError(88070 /* SB_KMIP_ERROR_INVALID_KEY_MATERIAL */, "Invalid key material");
			Result.Curve = FDomainParameters.CurveOID;
			buf = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_BP, SBUtils.__Global.EmptyArray());
			Result.Base = buf;
			Result.X = FDomainParameters.X;
			Result.Y = FDomainParameters.Y;
			Result.A = FDomainParameters.A;
			Result.B = FDomainParameters.B;
			Result.N = FDomainParameters.N;
			Result.H = FDomainParameters.H;
			Result.Seed = FDomainParameters.Seed;
			// The implicit flag wins if both flags were ever set; with neither set the identifier
			// is left to describe the curve through Curve.
			if (FImplicitCurve)
			{
				Result.ImplicitCurve = true;
				Result.SpecifiedCurve = false;
			}
			else if (FSpecifiedCurve)
			{
				Result.SpecifiedCurve = true;
				Result.ImplicitCurve = false;
			}
			else
			{
				Result.ImplicitCurve = false;
				Result.SpecifiedCurve = false;
			}
			return Result;
		}
		
		/// <summary>
		/// Implicit curves set only the flag and return, leaving the domain parameters unchanged.
		/// Explicit curves copy field, coefficients, order, cofactor, base and seed. Named curves
		/// copy only the curve OID.
		/// </summary>
		protected internal void ImportECParameters(TElECAlgorithmIdentifier AI)
		{
			FImplicitCurve = false;
			FSpecifiedCurve = false;
			if (AI.ImplicitCurve)
			{
				FImplicitCurve = true;
				return;
			}
			else if (AI.SpecifiedCurve)
			{
				FSpecifiedCurve = true;
				FCompressPoints = AI.CompressPoints;
				FHybridPoints = AI.HybridPoints;
				FDomainParameters.FieldType = AI.FieldType;
				if (AI.FieldType == 24577)
					FDomainParameters.P = AI.P;
				else if (AI.FieldType == 24578)
				{
					FDomainParameters.M = AI.M;
					FDomainParameters.K1 = AI.K1;
					FDomainParameters.K2 = AI.K2;
					FDomainParameters.K3 = AI.K3;
				}
				else
					throw new EElKMIPCryptoProviderError(88070 /* SB_KMIP_ERROR_INVALID_KEY_MATERIAL */, "Invalid key material");
				FDomainParameters.N = AI.N;
				FDomainParameters.H = AI.H;
				FDomainParameters.A = AI.A;
				FDomainParameters.B = AI.B;
				// The base point goes through SetKeyProp rather than into FDomainParameters
				// directly.
				SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_BP, AI.Base);
				FDomainParameters.Seed = AI.Seed;
			}
			else
				FDomainParameters.CurveOID = AI.Curve;
		}
		
		/// <summary>
		/// Builds a temporary identifier only to ask its output size, and frees it even if
		/// estimation throws.
		/// </summary>
		protected internal int EstimateECParametersSize()
		{
			TElKMIPCryptoKey self = this;
			TElECAlgorithmIdentifier LECAI = self.ExportECParameters();
			try
			{
				return LECAI.EstimateOutputSize();
			}
			finally
			{
				object tempVar1 = LECAI;
				SBUtils.__Global.FreeAndNil(ref tempVar1);
				LECAI = (TElECAlgorithmIdentifier)tempVar1;
			}
		}
		
		/// <summary>
		/// Two-pass save: the first call with LBufSize 0 gives the length, the second fills an
		/// array of that length. The result is trimmed to the final size.
		/// </summary>
		protected internal byte[] SaveECParameters()
		{
			byte[] Result = default(byte[]);
			TElKMIPCryptoKey self = this;
			TElECAlgorithmIdentifier LECAI = self.ExportECParameters();
			try
			{
				int LBufSize = 0;
				LECAI.SaveToBuffer(ref Result, ref LBufSize);
				SBUtils.__Global.SetLength(ref Result, LBufSize);
				LECAI.SaveToBuffer(ref Result, ref LBufSize);
				SBUtils.__Global.SetLength(ref Result, LBufSize);
			}
			finally
			{
				object tempVar2 = LECAI;
				SBUtils.__Global.FreeAndNil(ref tempVar2);
				LECAI = (TElECAlgorithmIdentifier)tempVar2;
			}
			return Result;
		}
		
		/// <summary>
		/// Refreshes the local key ID from the server's Object Group attribute. It becomes empty
		/// when the attribute is missing or no identifier is held.
		/// </summary>
		internal void LoadKeyIdAttribute()
		{
			bool LProtected = false;
			FKeyID = SBBufferUtils.__Global.CloneArray(GetKeyAttribute(SBUtils.__Global.BytesOfString("Object Group"), ref LProtected, SBUtils.__Global.EmptyArray()));
		}
		
		/// <summary>
		/// Equal means same length and identical bytes. Two empty arrays count as equal, so keys
		/// that both lack a component match on it.
		/// </summary>
		private static bool SameKeyMaterial(byte[] Own, byte[] Other)
		{
			return SBUtils.__Global.GetLength(Other) == SBUtils.__Global.GetLength(Own) && SBBufferUtils.__Global.CompareMem(Own, 0, Other, 0, SBUtils.__Global.GetLength(Own));
		}
		#endregion
		
		/// <summary>
		/// Factory the provider uses to create TElKMIPCryptoKey instances bound to a given
		/// provider. The shared Instance is what GetMetaClass returns.
		/// </summary>
		public class MetaClass : TElCustomCryptoKey.MetaClass
		{
			public static readonly TElKMIPCryptoKey.MetaClass Instance = new TElKMIPCryptoKey.MetaClass();
			
			protected internal MetaClass()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElKMIPCryptoKey);
			}
			
			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElKMIPCryptoKey(CryptoProvider);
			}
		}
	}
}
