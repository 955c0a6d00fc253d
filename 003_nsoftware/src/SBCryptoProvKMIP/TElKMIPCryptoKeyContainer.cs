/*
 * Implements a key container on top of the KMIP session held by the owning crypto provider,
 * exposing the server's keys and certificate objects through the generic container interface
 * rather than storing anything itself. Nearly every operation first checks that Open has run, and
 * mutating calls also check the read-only flag set there, so Open must precede other calls and
 * Close ends use. Listing takes a fresh object list from the session, filters it through
 * KeyObjectConditionFunc or NonKeyObjectConditionFunc, and applies start-index and count paging.
 * Adding or generating keys creates a temporary provider key, lets it do the import or generation,
 * reads back its handle and releases it. Acquired keys and objects are tagged with this container
 * so that release can verify where they came from.
 */
using System;
using SBCryptoProv;
using SBLists;
using SBStringList;
using SBUtils;
using System.IO;
using SBStrUtils;
using SBStreams;
using SBCryptoProvUtils;
using SBSharedResource;
using SBBufferUtils;
using SBConstants;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBStreams.__Global;
using static SBCryptoProv.__Global;
using static SBCryptoProvUtils.__Global;
using static SBSharedResource.__Global;
using static SBBufferUtils.__Global;
using static SBConstants.__Global;

namespace SBCryptoProvKMIP
{
	/// <summary>
	/// Container with no identifier of its own: Open accepts only an empty ID, and container
	/// properties and attributes are not kept.
	/// </summary>
	internal class TElKMIPCryptoKeyContainer : TElCustomCryptoKeyContainer
	{
		/// <summary>
		/// Set by Open and cleared by Close; CheckOpened throws while it is false.
		/// </summary>
		protected internal bool FOpened;
		/// <summary>
		/// Copied from Open's ReadOnly argument; CheckNotReadOnly rejects add, generate and remove
		/// calls while it is true.
		/// </summary>
		protected internal bool FReadOnly;
		/// <summary>
		/// Lock taken from the shared pool in the constructor and returned in Destroy; Lock and
		/// Unlock use it as a writer lock.
		/// </summary>
		protected internal TElSharedResource FLock;
		/// <summary>
		/// Always true, however the container was opened.
		/// </summary>
		protected internal override bool GetIsPersistent()
		{
			bool Result = true;
			return Result;
		}
		
		protected internal override bool GetIsReadOnly()
		{
			bool Result = FReadOnly;
			return Result;
		}
		
		/// <summary>
		/// Only instant access is reported, although Open also lets kcamDefault through.
		/// </summary>
		protected internal override TSBKeyContainerAccessMode GetAccessMode()
		{
			TSBKeyContainerAccessMode Result = TSBKeyContainerAccessMode.kcamInstant;
			return Result;
		}
		
		/// <summary>
		/// Empty identifier, which is also the only ID that Open accepts.
		/// </summary>
		protected internal override string GetID()
		{
			string Result = "";
			return Result;
		}
		
		/// <summary>
		/// Containers cannot be created here; the container is used only through Open.
		/// </summary>
		protected internal override void CreateNew(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null)
		{
			throw new EElKMIPCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Makes no session call: it only checks the arguments and records state. Any non-empty ID
		/// is rejected as not found, so Open("abc", ...) throws while an empty or null ID succeeds.
		/// Calling Open again on an open container just overwrites the read-only flag.
		/// </summary>
		protected internal override void Open(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null)
		{
			if (!String.IsNullOrEmpty(ID))
			{
				throw new EElKMIPCryptoProviderError(88114, "Key container not found");
			}
			// Only default and instant modes pass, the same pair SupportsAccessMode accepts.
			switch (AccessMode)
			{
				case TSBKeyContainerAccessMode.kcamDefault:
				case TSBKeyContainerAccessMode.kcamInstant:
					break;
				default:
					throw new EElKMIPCryptoProviderError(88115, "Unsupported key container access mode");
			}
			FOpened = true;
			FReadOnly = ReadOnly;
		}

		/// <summary>
		/// Throws if the container is not open, so two Close calls in a row fail on the second.
		/// </summary>
		protected internal override void Close(TElCPParameters Params = null)
		{
			CheckOpened();
			FOpened = false;
		}
		
		protected internal override void Delete(TElCPParameters Params = null)
		{
			throw new EElKMIPCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Shared listing engine for ListKeys and ListObjects. Each matching object gets a
		/// zero-based position among matches; those at position &gt;= StartIndex are added until
		/// MaxCount are taken, and a negative MaxCount means no limit. Example: 5 matches,
		/// StartIndex 1, MaxCount 2 gives positions 1 and 2 added and a result of 2. HandleList may
		/// be null when only the count is wanted.
		/// </summary>
		protected internal int ConditionallyListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, int StartIndex, int MaxCount, TSBKMIPConditionalListFunc ConditionFunc, TElCPParameters Params = null)
		{
			CheckOpened();
			// The session lives on the provider; without it nothing can be listed.
			TElKMIPSession kmipSession = ((TElKMIPCryptoProvider)FCryptoProvider).FKMIPSession as TElKMIPSession;
			if (kmipSession == null)
			{
				throw new EElKMIPCryptoProviderError(88104, "KMIP session not found");
			}
			ArrayList objCtxs = new ArrayList();
			int Result;
			int i;
			string asgws;
			int itemIndex;
			int tc;
			try
			{
				// Fills objCtxs with contexts that this method must free, which the finally block
				// does.
				kmipSession.RefreshObjectList(objCtxs);
				// The association filter is turned into the associated object's Object Group value
				// once, and that value, not the handle, is what the predicate receives.
				if (!StringIsEmpty(AssociatedWithHandle))
				{
					asgws = StringOfBytes(kmipSession.GetAttributeValue(AssociatedWithHandle, BytesOfString("Object Group"), EmptyArray()));
				}
				else
				{
					asgws = "";
				}
				itemIndex = 0;
				Result = 0;
				tc = objCtxs.Count - 1;
				for (i = 0; i <= tc; i++)
				{
					// A null ConditionFunc matches nothing, so the result is then 0.
					if ((ConditionFunc != null) && ConditionFunc(this, objCtxs[i] as TElKMIPCryptoKeyContainerObjectContext, ObjectType, asgws, null, Params))
					{
						// itemIndex counts every match, including those before StartIndex or past
						// MaxCount, so StartIndex is a position among matches, not among all
						// objects.
						if ((itemIndex >= StartIndex) && ((Result < MaxCount) || (MaxCount < 0)))
						{
							if (HandleList != null)
							{
								HandleList.Add((objCtxs[i] as TElKMIPCryptoKeyContainerObjectContext).UniqueIdentifier);
							}
							Result++;
						}
						itemIndex++;
					}
				}
			}
			finally
			{
				// Frees every context even when the predicate or the session threw partway
				// through.
				tc = objCtxs.Count - 1;
				for (i = 0; i <= tc; i++)
				{
					(objCtxs[i] as TElKMIPCryptoKeyContainerObjectContext).Free();
				}
				objCtxs.Clear();
			}
			return Result;
		}

		/// <summary>
		/// Predicate for ListKeys. A non-empty ObjType always fails, since keys are listed with an
		/// empty type. Otherwise the object must be a key, and when Pars carries a non-empty key ID
		/// or subject, each must equal the object's value.
		/// </summary>
		protected internal bool KeyObjectConditionFunc(Object Sender, TElKMIPCryptoKeyContainerObjectContext ObjCtx, byte[] ObjType, string AssociatedWithHandle, Object Data, TElCPParameters Pars)
		{
			byte[] tmp;
			bool Result;
			if ((ObjType != null) && (ObjType.Length > 0))
			{
				Result = false;
			}
			else
			{
				Result = ObjCtx.IsKeyObject();
				if (Result && (Pars != null))
				{
					tmp = GetBufferTypeParameter(Pars, SB_KEYPROP_ID, EmptyArray());
					if ((tmp != null) && (tmp.Length > 0))
					{
						Result = CompareContent(ObjCtx.KeyID, tmp);
					}
					if (Result)
					{
						tmp = GetBufferTypeParameter(Pars, SB_KEYPROP_SUBJECT, EmptyArray());
						if ((tmp != null) && (tmp.Length > 0))
						{
							Result = CompareContent(ObjCtx.Subject, tmp);
						}
					}
				}
				// AssociatedWithHandle here is the group value resolved by
				// ConditionallyListObjects. A key passes when its own Object Group attribute
				// equals it or its Links list contains it, at the cost of one GetAttributeValue
				// call per key that reaches this check.
				if (Result && (!StringIsEmpty(AssociatedWithHandle)))
				{
					TElKMIPSession kmipSession = ((TElKMIPCryptoProvider)FCryptoProvider).FKMIPSession as TElKMIPSession;
					if (kmipSession == null)
					{
						throw new EElKMIPCryptoProviderError(88104, "KMIP session not found");
					}
					if (StringEquals(StringOfBytes(kmipSession.GetAttributeValue(ObjCtx.UniqueIdentifier, BytesOfString("Object Group"), EmptyArray())), AssociatedWithHandle))
					{
						Result = true;
					}
					else if (ObjCtx.Links.IndexOf(AssociatedWithHandle) > -1)
					{
						Result = true;
					}
					else
					{
						Result = false;
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Predicate for ListObjects: only non-key objects pass. A non-empty ObjType narrows to
		/// certificates or data objects, and any other type matches nothing.
		/// </summary>
		protected internal bool NonKeyObjectConditionFunc(Object Sender, TElKMIPCryptoKeyContainerObjectContext ObjCtx, byte[] ObjType, string AssociatedWithHandle, Object Data, TElCPParameters Pars)
		{
			byte[] tmp;
			bool Result = ObjCtx.IsKeyObject() == false;
			if (Result && ((ObjType != null) && (ObjType.Length > 0)))
			{
				if (CompareContent(ObjType, SB_OBJTYPE_X509CERTIFICATE))
				{
					Result = ObjCtx.IsCertificateObject();
				}
				else if (CompareContent(ObjType, SB_OBJTYPE_DATA))
				{
					Result = ObjCtx.IsDataObject();
				}
				else
				{
					Result = false;
				}
			}
			// Only certificates are filtered further by ID, subject and issuer, each test applied
			// only when its parameter is non-empty. The ID is read from SB_OBJPROP_ID and compared
			// with the object's KeyID.
			if (Result && ObjCtx.IsCertificateObject() && (Pars != null))
			{
				tmp = GetBufferTypeParameter(Pars, SB_OBJPROP_ID, EmptyArray());
				if ((tmp != null) && (tmp.Length > 0))
				{
					Result = CompareContent(ObjCtx.KeyID, tmp);
				}
				if (Result)
				{
					tmp = GetBufferTypeParameter(Pars, SB_KEYPROP_SUBJECT, EmptyArray());
					if ((tmp != null) && (tmp.Length > 0))
					{
						Result = CompareContent(ObjCtx.Subject, tmp);
					}
					if (Result)
					{
						tmp = GetBufferTypeParameter(Pars, SB_KEYPROP_ISSUER, EmptyArray());
						if ((tmp != null) && (tmp.Length > 0))
						{
							Result = CompareContent(ObjCtx.Issuer, tmp);
						}
					}
				}
			}
			// An object matches the association when its own UniqueIdentifier equals the value;
			// otherwise only a certificate can match, through its Links list, and data objects
			// fail.
			if (Result && (!StringIsEmpty(AssociatedWithHandle)))
			{
				if (StringEquals(ObjCtx.UniqueIdentifier, AssociatedWithHandle))
				{
					Result = true;
				}
				else if (ObjCtx.IsCertificateObject())
				{
					Result = ObjCtx.Links.IndexOf(AssociatedWithHandle) > -1;
				}
				else
				{
					Result = false;
				}
			}
			return Result;
		}

		/// <summary>
		/// Guard placed first in most operations; it throws until Open succeeds and again after
		/// Close.
		/// </summary>
		protected internal void CheckOpened()
		{
			if (!FOpened)
			{
				throw new EElKMIPCryptoProviderError(88116, "Container not opened");
			}
		}

		/// <summary>
		/// Guard for every mutating call; the flag comes from Open.
		/// </summary>
		protected internal void CheckNotReadOnly()
		{
			if (FReadOnly)
			{
				throw new EElKMIPCryptoProviderError(88148, "Container is read-only");
			}
		}

		/// <summary>
		/// Copies a symmetric key to the server: a fresh provider key with the same algorithm and
		/// mode receives the value, and its KeyHandle after that is returned. An optional non-empty
		/// ID from Params is set as a key property. The temporary key is released in every case;
		/// only the handle string is kept.
		/// </summary>
		protected internal string AddSymmetricKey(TElCustomCryptoKey Key, TElCPParameters Params)
		{
			CheckOpened();
			CheckNotReadOnly();
			TElKMIPCryptoProvider cp = (TElKMIPCryptoProvider)FCryptoProvider;
			TElCustomCryptoKey symmetricKey = cp.CreateKey(Key.Algorithm, Key.Mode, (TElCPParameters)null);
			try
			{
				symmetricKey.Value = Key.Value;
				if (Params != null)
				{
					byte[] keyID = Params.GetFirstValueByOID(SB_KEYPROP_ID);
					if ((keyID != null) && (keyID.Length > 0))
					{
						symmetricKey.SetKeyProp(SB_KEYPROP_ID, keyID);
					}
				}
				return symmetricKey.KeyHandle;
			}
			finally
			{
				cp.ReleaseKey(ref symmetricKey);
			}
		}

		/// <summary>
		/// Imports a private key, and where needed its public half, returning both handles through
		/// the ref parameters, which are emptied first.
		/// </summary>
		protected internal void AddPublicKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params)
		{
			TElCPParameters AddParams = null;
			byte[] Parameters1 = null;
			byte[] Parameters2 = null;
			byte[] purge = null;
			byte[] temp;

			CheckOpened();
			CheckNotReadOnly();
			PubKeyHandle = "";
			PrivKeyHandle = "";

			TElCustomCryptoKey asymmetricKey;
			int keyBlobLen;
			byte[] publicKeyHandleB = null;
			TElKMIPCryptoProvider cp = (TElKMIPCryptoProvider)FCryptoProvider;
			if (PrivKey == null)
			{
				throw new EElKMIPCryptoProviderError(88070, "Invalid key material");
			}
			// With no public key given but a public-capable private key, the private key serves as
			// both, so the public import below can still run.
			if ((PubKey == null) && PrivKey.IsPublic)
			{
				PubKey = PrivKey;
			}
			AddParams = new TElCPParameters();
			try
			{
				// AddParams carries what the import needs: whether to create a public object as
				// well (from provider options), the optional ID and subject, and algorithm domain
				// parameters.
				AddParams.Add(SB_KEYPROP_KMIP_CREATE_PUBLIC, GetBufferFromBool(((TElKMIPCryptoProviderOptions)cp.Options).CreatePublicKeyObjects), 0);
				if (Params != null)
				{
					temp = Params.GetFirstValueByOID(SB_KEYPROP_ID);
					if ((temp != null) && (temp.Length > 0))
					{
						AddParams.Add(SB_KEYPROP_ID, (byte[])temp, 0);
					}
					temp = Params.GetFirstValueByOID(SB_KEYPROP_SUBJECT);
					if ((temp != null) && (temp.Length > 0))
					{
						AddParams.Add(SB_KEYPROP_SUBJECT, (byte[])temp, 0);
					}
				}
				// Domain parameters are taken from the public key first and from the private key
				// when absent there, via GetKeyPropFromEither; clones are stored and released in
				// the finally block.
				if (PrivKey.Algorithm == 29703)
				{
					Parameters1 = CloneArray(GetKeyPropFromEither(PubKey, PrivKey, SB_KEYPROP_DH_P));
					Parameters2 = CloneArray(GetKeyPropFromEither(PubKey, PrivKey, SB_KEYPROP_DH_G));
					AddParams.Add(SB_KEYPROP_DH_P, Parameters1, 0);
					AddParams.Add(SB_KEYPROP_DH_G, Parameters2, 0);
				}
				else if ((PrivKey.Algorithm == 29701) || (PrivKey.Algorithm == 29702) || (PrivKey.Algorithm == 29705))
				{
					temp = CloneArray(GetKeyPropFromEither(PubKey, PrivKey, SB_KEYPROP_EC_CURVE_INT));
					AddParams.Add(SB_KEYPROP_EC_CURVE_INT, (byte[])temp, 0);
				}
				// The first call with keyBlobLen 0 learns the size; the buffer is then sized,
				// filled by the second call and trimmed to the written length.
				keyBlobLen = 0;
				PrivKey.ExportSecret(ref purge, 0, ref keyBlobLen, null);
				SetLength(ref purge, keyBlobLen);
				PrivKey.ExportSecret(ref purge, 0, ref keyBlobLen, null);
				SetLength(ref purge, keyBlobLen);
				// A fresh provider key performs the import; its KeyHandle afterwards is the
				// private key's handle.
				asymmetricKey = cp.CreateKey(PrivKey.Algorithm, TSBCryptoKeyMode.kmDefault, (TElCPParameters)null);
				try
				{
					asymmetricKey.ImportSecret(purge, 0, keyBlobLen, AddParams);
					PrivKeyHandle = asymmetricKey.KeyHandle;
					// If the import also created a public object, its identifier comes back as a
					// key property; when it is empty the public key is imported explicitly below.
					publicKeyHandleB = asymmetricKey.GetKeyProp(SB_KEYPROP_KMIP_PUBLIC_UNIQUEIDENTIFIER, EmptyArray());
					PubKeyHandle = StringOfBytes(publicKeyHandleB);
					if (StringIsEmpty(PubKeyHandle) && (PubKey != null))
					{
						keyBlobLen = 0;
						PubKey.ExportPublic(ref purge, 0, ref keyBlobLen, null);
						SetLength(ref purge, keyBlobLen);
						PubKey.ExportPublic(ref purge, 0, ref keyBlobLen, null);
						SetLength(ref purge, keyBlobLen);
						asymmetricKey.ImportPublic(purge, 0, keyBlobLen, AddParams);
						publicKeyHandleB = asymmetricKey.GetKeyProp(SB_KEYPROP_KMIP_PUBLIC_UNIQUEIDENTIFIER, EmptyArray());
						PubKeyHandle = StringOfBytes(publicKeyHandleB);
					}
				}
				finally
				{
					// Releases only the local key object; the handles already copied out remain as
					// strings.
					cp.ReleaseKey(ref asymmetricKey);
				}
			}
			finally
			{
				// FreeAndNil takes an object reference, so AddParams passes through a temporary
				// and is reassigned.
				object XL = AddParams;
				FreeAndNil(ref XL);
				AddParams = (TElCPParameters)XL;
				ReleaseArrays(ref publicKeyHandleB, ref purge, ref Parameters1, ref Parameters2);
			}
		}

		/// <summary>
		/// Stores one public-key algorithm key. If the key holds secret material it is imported as
		/// a private key and its handle returned; otherwise only the public part is imported and
		/// the public object's identifier, possibly empty, is returned. Domain parameters are
		/// copied for the algorithm codes whose branches read DH, DSA or EC curve properties.
		/// </summary>
		protected internal string AddPublicKey(TElCustomCryptoKey Key, TElCPParameters Params)
		{
			TElCPParameters AddParams = null;
			byte[] Parameters = null;
			byte[] Parameters1 = null;
			byte[] Parameters2 = null;
			byte[] keyData = null;
			TElCustomCryptoKey asymmetricKey;
			int kl;
			byte[] publicKeyHandleB = null;
			byte[] temp;

			CheckOpened();
			CheckNotReadOnly();
			TElKMIPCryptoProvider cp = (TElKMIPCryptoProvider)FCryptoProvider;
			AddParams = new TElCPParameters();
			try
			{
				AddParams.Add(SB_KEYPROP_KMIP_CREATE_PUBLIC, GetBufferFromBool(((TElKMIPCryptoProviderOptions)cp.Options).CreatePublicKeyObjects), 0);
				if (Params != null)
				{
					temp = Params.GetFirstValueByOID(SB_KEYPROP_ID);
					if ((temp != null) && (temp.Length > 0))
					{
						AddParams.Add(SB_KEYPROP_ID, (byte[])temp, 0);
					}
					temp = Params.GetFirstValueByOID(SB_KEYPROP_SUBJECT);
					if ((temp != null) && (temp.Length > 0))
					{
						AddParams.Add(SB_KEYPROP_SUBJECT, (byte[])temp, 0);
					}
				}
				if (Key.Algorithm == 29703)
				{
					Parameters1 = CloneArray(Key.GetKeyProp(SB_KEYPROP_DH_P, null));
					Parameters2 = CloneArray(Key.GetKeyProp(SB_KEYPROP_DH_G, null));
					AddParams.Add(SB_KEYPROP_DH_P, Parameters1, 0);
					AddParams.Add(SB_KEYPROP_DH_G, Parameters2, 0);
				}
				else if (Key.Algorithm == 29698)
				{
					Parameters = CloneArray(Key.GetKeyProp(SB_KEYPROP_DSA_P, null));
					Parameters1 = CloneArray(Key.GetKeyProp(SB_KEYPROP_DSA_Q, null));
					Parameters2 = CloneArray(Key.GetKeyProp(SB_KEYPROP_DSA_G, null));
					AddParams.Add(SB_KEYPROP_DSA_P, Parameters, 0);
					AddParams.Add(SB_KEYPROP_DSA_Q, Parameters1, 0);
					AddParams.Add(SB_KEYPROP_DSA_G, Parameters2, 0);
				}
				else if ((Key.Algorithm == 29701) || (Key.Algorithm == 29702) || (Key.Algorithm == 29705))
				{
					Parameters = CloneArray(Key.GetKeyProp(SB_KEYPROP_EC_CURVE_INT, null));
					AddParams.Add(SB_KEYPROP_EC_CURVE_INT, Parameters, 0);
				}
				// Secret and public exports use the same size-then-fill pattern; kl ends as the
				// blob length handed to the import.
				if (Key.IsSecret)
				{
					kl = 0;
					Key.ExportSecret(ref keyData, 0, ref kl, null);
					SetLength(ref keyData, kl);
					Key.ExportSecret(ref keyData, 0, ref kl, null);
					SetLength(ref keyData, kl);
				}
				else
				{
					kl = 0;
					Key.ExportPublic(ref keyData, 0, ref kl, null);
					SetLength(ref keyData, kl);
					Key.ExportPublic(ref keyData, 0, ref kl, null);
					SetLength(ref keyData, kl);
				}
				asymmetricKey = cp.CreateKey(Key.Algorithm, TSBCryptoKeyMode.kmDefault, (TElCPParameters)null);
				try
				{
					if (Key.IsSecret)
					{
						asymmetricKey.ImportSecret(keyData, 0, kl, AddParams);
						return asymmetricKey.KeyHandle;
					}
					else
					{
						asymmetricKey.ImportPublic(keyData, 0, kl, AddParams);
						publicKeyHandleB = asymmetricKey.GetKeyProp(SB_KEYPROP_KMIP_PUBLIC_UNIQUEIDENTIFIER, EmptyArray());
						return StringOfBytes(publicKeyHandleB);
					}
				}
				finally
				{
					cp.ReleaseKey(ref asymmetricKey);
				}
			}
			finally
			{
				object XL = AddParams;
				FreeAndNil(ref XL);
				AddParams = (TElCPParameters)XL;
				ReleaseArrays(ref keyData, ref publicKeyHandleB, ref Parameters, ref Parameters1, ref Parameters2);
			}
		}

		/// <summary>
		/// Generate on a provider key created with Params produces the new object, whose handle is
		/// returned before the local key is released.
		/// </summary>
		protected internal string GenerateSymmetricKey(int Algorithm, int Bits, TElCPParameters Params)
		{
			CheckOpened();
			CheckNotReadOnly();
			TElKMIPCryptoProvider cp = (TElKMIPCryptoProvider)FCryptoProvider;
			TElCustomCryptoKey symmetricKey = cp.CreateKey(Algorithm, TSBCryptoKeyMode.kmDefault, Params);
			try
			{
				symmetricKey.Generate(Bits, Params, null, null);
				return symmetricKey.KeyHandle;
			}
			finally
			{
				cp.ReleaseKey(ref symmetricKey);
			}
		}

		/// <summary>
		/// Generates an asymmetric pair through one provider key and reads the private and public
		/// unique identifiers straight from its fields.
		/// </summary>
		protected internal void GeneratePublicKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params)
		{
			CheckOpened();
			CheckNotReadOnly();
			PubKeyHandle = "";
			PrivKeyHandle = "";
			TElKMIPCryptoProvider cp = (TElKMIPCryptoProvider)FCryptoProvider;
			TElCustomCryptoKey asymmetricKey = cp.CreateKey(Algorithm, TSBCryptoKeyMode.kmDefault, (TElCPParameters)null);
			try
			{
				asymmetricKey.Generate(Bits, Params, null, null);
				PrivKeyHandle = ((TElKMIPCryptoKey)asymmetricKey).FUniqueIdentifier;
				PubKeyHandle = ((TElKMIPCryptoKey)asymmetricKey).FPublicUniqueIdentifier;
			}
			finally
			{
				cp.ReleaseKey(ref asymmetricKey);
			}
		}

		/// <summary>
		/// Stores certificate bytes as a new crypto object; the certificate class and the key ID
		/// from Params are set on it before PutData is called.
		/// </summary>
		protected internal string CreateCertificateObject(byte[] Data, int StartIndex, int Size, TElCPParameters Params)
		{
			CheckOpened();
			CheckNotReadOnly();
			TElKMIPCryptoProvider cp = (TElKMIPCryptoProvider)FCryptoProvider;
			TElCustomCryptoObject certificateObject = cp.CreateObject(Params);
			try
			{
				((TElKMIPCryptoObject)certificateObject).FObjectClass = TSBKMIPCryptoObjectType.cotCert;
				((TElKMIPCryptoObject)certificateObject).FKeyID = GetBufferTypeParameter(Params, SB_KEYPROP_ID, EmptyArray());
				certificateObject.PutData((byte[])Data, StartIndex, Size);
				return certificateObject.ObjectHandle;
			}
			finally
			{
				cp.ReleaseObject(ref certificateObject);
			}
		}

		/// <summary>
		/// Data objects cannot be created, so AddObject with the data type always throws.
		/// </summary>
		protected internal string CreateDataObject(byte[] Data, int StartIndex, int Size, TElCPParameters Params)
		{
			throw new EElKMIPCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Agrees with the modes Open accepts.
		/// </summary>
		public override bool SupportsAccessMode(TSBKeyContainerAccessMode Mode)
		{
			bool Result;
			switch (Mode)
			{
				case TSBKeyContainerAccessMode.kcamDefault:
				case TSBKeyContainerAccessMode.kcamInstant:
					Result = true;
					break;
				default:
					Result = false;
					break;
			}
			return Result;
		}

		/// <summary>
		/// Starts closed and writable; the pooled lock is returned through Destroy.
		/// </summary>
		public TElKMIPCryptoKeyContainer(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FOpened = false;
			FReadOnly = false;
			FLock = SharedResourcePool().Acquire();
		}

		public override void Destroy()
		{
			SharedResourcePool().ReleaseAndNil(ref FLock);
			base.Destroy();
		}

		/// <summary>
		/// Builds a local key bound to an existing server object. The session is asked for the
		/// key's algorithm, and the value 32767 is what the code treats as no such key. The new key
		/// gets the handle as its unique identifier and is marked as owned by this container, which
		/// ReleaseKey checks. If tagging fails the key is released before rethrowing.
		/// </summary>
		public override TElCustomCryptoKey AcquireKey(string Handle, TElCPParameters Params = null)
		{
			CheckOpened();
			TElKMIPSession kmipSession = ((TElKMIPCryptoProvider)FCryptoProvider).FKMIPSession as TElKMIPSession;
			if (kmipSession == null)
			{
				throw new EElKMIPCryptoProviderError(88104, "KMIP session not found");
			}
			int kalg = kmipSession.GetKeyAlgorithm(Handle);
			if (kalg != 32767)
			{
				TElCustomCryptoKey Result = FCryptoProvider.CreateKey(kalg, TSBCryptoKeyMode.kmDefault, Params);
				try
				{
					Result.SetKeyProp(SB_KEYPROP_KMIP_UNIQUEIDENTIFIER, BytesOfString(Handle));
					((TElKMIPCryptoKey)Result).FKeyContainer = this;
				}
				catch (Exception)
				{
					FCryptoProvider.ReleaseKey(ref Result);
					throw;
				}
				return Result;
			}
			else
			{
				throw new EElKMIPCryptoProviderError(88117, "No key with the provided handle found");
			}
		}

		/// <summary>
		/// Only keys acquired from this container may be released here; the owner link is cleared
		/// before the key goes back to the provider.
		/// </summary>
		public override void ReleaseKey(ref TElCustomCryptoKey Key)
		{
			CheckOpened();
			if ((Key is TElKMIPCryptoKey) && (((TElKMIPCryptoKey)Key).FKeyContainer == this))
			{
				((TElKMIPCryptoKey)Key).FKeyContainer = null;
				FCryptoProvider.ReleaseKey(ref Key);
			}
			else
			{
				throw new EElKMIPCryptoProviderError(88118, "Key does not originate from this key container object");
			}
		}

		/// <summary>
		/// Dispatches by algorithm class: symmetric keys go to AddSymmetricKey, public-key
		/// algorithms to AddPublicKey, and anything else throws.
		/// </summary>
		public override string AddKey(TElCustomCryptoKey Key, TElCPParameters Params = null)
		{
			CheckOpened();
			CheckNotReadOnly();
			string Result;
			if (IsSymmetricKeyAlgorithm(Key.Algorithm))
			{
				Result = AddSymmetricKey(Key, Params);
			}
			else if (IsPublicKeyAlgorithm(Key.Algorithm))
			{
				Result = AddPublicKey(Key, Params);
			}
			else
			{
				throw new EElKMIPCryptoProviderError(88103, "Wrong key type");
			}
			return Result;
		}

		/// <summary>
		/// Adds a pair of public and private keys to the container
		/// </summary>
		/// <remarks>
		/// If the container is read-only, then the method raises an exception. 
		/// </remarks>
		public override void AddKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params = null)
		{
			CheckOpened();
			CheckNotReadOnly();
			AddPublicKeyPair(PubKey, PrivKey, ref PubKeyHandle, ref PrivKeyHandle, Params);
		}

		/// <summary>
		/// Only symmetric algorithms are generated here; pairs go through GenerateKeyPair.
		/// </summary>
		public override string GenerateKey(int Algorithm, int Bits, TElCPParameters Params = null)
		{
			CheckOpened();
			CheckNotReadOnly();
			string Result;
			if (IsSymmetricKeyAlgorithm(Algorithm))
			{
				Result = GenerateSymmetricKey(Algorithm, Bits, Params);
			}
			else
			{
				throw new EElKMIPCryptoProviderError(88103, "Wrong key type");
			}
			return Result;
		}

		/// <summary>
		/// Generates an object inside a container
		/// </summary>
		/// <remarks>
		/// If the container is read-only, then the method raises an exception. 
		/// </remarks>
		public override void GenerateKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params = null)
		{
			CheckOpened();
			CheckNotReadOnly();
			if (IsPublicKeyAlgorithm(Algorithm))
			{
				GeneratePublicKeyPair(Algorithm, Bits, ref PubKeyHandle, ref PrivKeyHandle, Params);
			}
			else
			{
				throw new EElKMIPCryptoProviderError(88103, "Wrong key type");
			}
		}

		/// <summary>
		/// Removes a key from a container
		/// </summary>
		/// <remarks>
		/// If the container is read-only, then the method raises an exception. 
		/// </remarks>
		public override void RemoveKey(TElCustomCryptoKey Key, TElCPParameters Params = null)
		{
			CheckOpened();
			CheckNotReadOnly();
			// Deletes through the provider directly, with no check that the key was acquired from
			// this container.
			FCryptoProvider.DeleteKey(ref Key);
		}

		/// <summary>
		/// Acquires the key by handle, which throws when the session reports no such key, then
		/// deletes it through the provider.
		/// </summary>
		public override void RemoveKey(string Handle, TElCPParameters Params = null)
		{
			CheckOpened();
			CheckNotReadOnly();
			TElCustomCryptoKey key = AcquireKey(Handle);
			try
			{
				FCryptoProvider.DeleteKey(ref key);
			}
			finally
			{
			}
		}

		/// <summary>
		/// StartIndex 0 and MaxCount -1 list every matching key.
		/// </summary>
		public override int ListKeys(TElStringList HandleList, string AssociatedWithHandle, TElCPParameters Params = null)
		{
			int Result = ListKeys(HandleList, AssociatedWithHandle, 0, -1, Params);
			return Result;
		}

		public override int ListKeys(TElStringList HandleList, string AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = null)
		{
			// An empty object type is passed so KeyObjectConditionFunc does not reject every
			// entry.
			int Result = ConditionallyListObjects(HandleList, EmptyArray(), AssociatedWithHandle, StartIndex, MaxCount, KeyObjectConditionFunc, Params);
			return Result;
		}
		
		/// <summary>
		/// Removes each listed key in turn; an exception for one handle is caught so the remaining
		/// handles are still tried.
		/// </summary>
		public override void ClearKeys()
		{
			CheckOpened();
			TElStringList handles = new TElStringList();
			try
			{
				ListKeys(handles, "");
				TElCustomCryptoKey key;
				int tc = handles.Count - 1;
				for (int i = 0; i <= tc; i++)
				{
					try
					{
						key = AcquireKey(handles[i]);
						try
						{
							if (key != null)
							{
								RemoveKey(key);
							}
						}
						finally
						{
						}
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				object XL = handles;
				FreeAndNil(ref XL);
				handles = (TElStringList)XL;
			}
		}

		/// <summary>
		/// Acquires object from a cryptostorage provider container
		/// </summary>
		public override TElCustomCryptoObject AcquireObject(string Handle, TElCPParameters Params = null)
		{
			CheckOpened();
			// Creates a local object for the handle without asking the session whether it exists,
			// unlike AcquireKey; the container link set on it is what ReleaseObject checks.
			TElCustomCryptoObject Result = FCryptoProvider.CreateObject(Params);
			try
			{
				Result.SetObjectProp(SB_KEYPROP_KMIP_UNIQUEIDENTIFIER, BytesOfString(Handle));
				((TElKMIPCryptoObject)Result).SetKeyContainer(this);
			}
			catch (Exception)
			{
				FCryptoProvider.ReleaseObject(ref Result);
				throw;
			}
			return Result;
		}

		/// <summary>
		/// Releases an object obtained with AcquireXXX
		/// </summary>
		public override void ReleaseObject(ref TElCustomCryptoObject Obj)
		{
			CheckOpened();
			// Same ownership rule as ReleaseKey.
			if ((Obj is TElKMIPCryptoObject) && (((TElKMIPCryptoObject)Obj).KeyContainer == this))
			{
				((TElKMIPCryptoObject)Obj).SetKeyContainer(null);
				FCryptoProvider.ReleaseObject(ref Obj);
			}
			else
			{
				throw new EElKMIPCryptoProviderError(88121, "Object was not acquired from this container");
			}
		}

		/// <summary>
		/// Adds an object to a crypto-storage container
		/// </summary>
		public override string AddObject(TElCustomCryptoObject Obj, TElCPParameters Params = null)
		{
			CheckOpened();
			// Serialises the object into memory, rewinds, and passes it to the stream overload
			// with its full size.
			MemoryStream Data = new MemoryStream();
			try
			{
				Obj.GetData(Data);
				Data.Position = 0;
				return AddObject(Obj.ObjectType, Data, StreamSize(Data), Params);
			}
			finally
			{
				object XL = Data;
				FreeAndNil(ref XL);
				Data = (MemoryStream)XL;
			}
		}

		public override string AddObject(byte[] ObjectType, TElCPParameters Params = null)
		{
			CheckOpened();
			string Result = AddObject(ObjectType, EmptyArray(), 0, 0, Params);
			return Result;
		}

		public override string AddObject(byte[] ObjectType, byte[] Data, int StartIndex, int Size, TElCPParameters Params = null)
		{
			CheckOpened();
			string Result;
			// Only certificate and data types are recognised, and data creation itself throws.
			if (CompareContent(ObjectType, SB_OBJTYPE_X509CERTIFICATE))
			{
				Result = CreateCertificateObject((byte[])Data, StartIndex, Size, Params);
			}
			else if (CompareContent(ObjectType, SB_OBJTYPE_DATA))
			{
				Result = CreateDataObject((byte[])Data, StartIndex, Size, Params);
			}
			else
			{
				throw new EElKMIPCryptoProviderError(88123, "Unsupported object type");
			}
			return Result;
		}

		/// <summary>
		/// Adds an object to a crypto-storage container
		/// </summary>
		public override string AddObject(byte[] ObjectType, Stream Stream, long Count, TElCPParameters Params = null)
		{
			byte[] Data = null;
			// A negative Count means all remaining bytes; otherwise it is capped at what remains,
			// so 100 bytes remaining and Count 150 gives 100.
			if (Count < 0)
			{
				Count = StreamBytesRemaining(Stream);
			}
			else
			{
				Count = Min(StreamBytesRemaining(Stream), Count);
			}
			SetLength(ref Data, (int)Count);
			try
			{
				Stream.Read(Data, 0, (Data != null) ? Data.Length : 0);
				return AddObject(ObjectType, (byte[])Data, 0, (Data != null) ? Data.Length : 0, Params);
			}
			finally
			{
				ReleaseArray(ref Data);
			}
		}

		public override void RemoveObject(string Handle, TElCPParameters Params = null)
		{
			CheckOpened();
			// AcquireObject gives a local object for any handle, and the provider's DeleteObject
			// does the removal.
			TElCustomCryptoObject Obj = AcquireObject(Handle);
			try
			{
				FCryptoProvider.DeleteObject(ref Obj);
			}
			finally
			{
			}
		}

		public override void RemoveObject(TElCustomCryptoObject Obj, TElCPParameters Params = null)
		{
			CheckOpened();
			FCryptoProvider.DeleteObject(ref Obj);
		}

		public override int ListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, TElCPParameters Params = null)
		{
			// Lists all matching non-key objects from position 0 with no limit.
			int Result = ListObjects(HandleList, ObjectType, AssociatedWithHandle, 0, -1, Params);
			return Result;
		}

		public override int ListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = null)
		{
			// An empty ObjectType lists both certificates and data objects.
			int Result = ConditionallyListObjects(HandleList, ObjectType, AssociatedWithHandle, StartIndex, MaxCount, NonKeyObjectConditionFunc, Params);
			return Result;
		}

		/// <summary>
		/// Same pattern as ClearKeys for non-key objects; an exception for one handle is caught and
		/// the loop goes on.
		/// </summary>
		public override void ClearObjects()
		{
			CheckOpened();
			TElStringList handles = new TElStringList();
			try
			{
				ListObjects(handles, EmptyArray(), "");
				TElCustomCryptoObject obj;
				int tc = handles.Count - 1;
				for (int i = 0; i <= tc; i++)
				{
					try
					{
						obj = AcquireObject(handles[i]);
						try
						{
							if (obj != null)
							{
								RemoveObject(obj);
							}
						}
						finally
						{
						}
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				object XL = handles;
				FreeAndNil(ref XL);
				handles = (TElStringList)XL;
			}
		}
		
		public override TElCustomCryptoKeyContainer Clone(TElCPParameters Params = null)
		{
			// Cloning is refused.
			throw new EElKMIPCryptoProviderError(88122, "Cannot clone this container");
		}
		
		/// <summary>
		/// Locks the key container for using
		/// </summary>
		public override void Lock()
		{
			// Requires an open container before taking the writer lock.
			CheckOpened();
			FLock.WaitToWrite();
		}

		/// <summary>
		/// Unlocks the key container after using
		/// </summary>
		public override void Unlock()
		{
			// The lock is released in the finally block even when the container was closed in
			// between, in which case the exception from CheckOpened still propagates.
			try
			{
				CheckOpened();
			}
			finally
			{
				FLock.Done();
			}
		}

		/// <summary>
		/// Update, Commit and Persistentiate do nothing; this container holds no pending state for
		/// them to act on.
		/// </summary>
		public override void Update(TElCPParameters Params = null)
		{
		}

		public override void Commit(TElCPParameters Params = null)
		{
		}

		public override void Persistentiate(TElCPParameters Params = null)
		{
		}

		/// <summary>
		/// No container properties are kept: the default comes back and the setter ignores its
		/// input.
		/// </summary>
		public override byte[] GetContainerProp(byte[] PropID, byte[] Default = null)
		{
			byte[] Result = Default;
			return Result;
		}
		
		public override void SetContainerProp(byte[] PropID, byte[] Value)
		{
		}

		public override byte[] GetContainerAttribute(byte[] AttrID, ref bool AProtected, byte[] Default = null)
		{
			// No attributes exist, so AProtected is always false and Default is returned.
			AProtected = false;
			byte[] Result = Default;
			return Result;
		}

		public override void SetContainerAttribute(byte[] AttrID, byte[] AttrValue, bool AProtected)
		{
		}

		public override SBCryptoProv.TElCustomCryptoKeyContainer.MetaClass GetMetaClass()
		{
			return TElKMIPCryptoKeyContainer.MetaClass.Instance;
		}
		
		/// <summary>
		/// Reads a property from Key1 and falls back to Key2 when Key1 is null or yields null or
		/// empty; with both keys null the empty array is returned.
		/// </summary>
		internal static byte[] GetKeyPropFromEither(TElCustomCryptoKey Key1, TElCustomCryptoKey Key2, byte[] PropID)
		{
			byte[] Result = EmptyArray();
			if (Key1 != null)
			{
				Result = Key1.GetKeyProp(PropID, null);
			}
			if (((Result == null) || (Result.Length == 0)) && (Key2 != null))
			{
				Result = Key2.GetKeyProp(PropID, null);
			}
			return Result;
		}

		public class MetaClass : SBCryptoProv.TElCustomCryptoKeyContainer.MetaClass
		{
			public new static readonly MetaClass Instance;

			protected internal MetaClass()
			{
			}

			/// <summary>
			/// Single shared instance, created once by the static constructor.
			/// </summary>
			static MetaClass()
			{
				Instance = new TElKMIPCryptoKeyContainer.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElKMIPCryptoKeyContainer);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElKMIPCryptoKeyContainer(CryptoProvider);
			}
		}

	}

}
