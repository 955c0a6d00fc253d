/*
 * Base class for public-key material that wraps one provider-owned crypto key (FCryptoKey) and
 * exposes that key's provider-specific properties, such as the certificate context, PINs and the
 * PKCS11 and CNG handles, as typed properties kept as byte buffers in the key's property bag. Most
 * format operations here throw "Unsupported operation" and are meant to be overridden per
 * algorithm; the stream and no-argument overloads route into those buffer overloads. Save, Load,
 * Copy and MergeFrom build on the public and secret load/save pairs. Generation runs either inline
 * or on a TElPublicKeyMaterialWorkingThread: BeginGenerate sets FBusy, OnThreadTerminate records
 * the outcome and raises FAsyncOperationFinished, and EndGenerate polls that flag and clears
 * FBusy.
 */
using System;
using System.IO;

using SBUtils;
using SBStrUtils;
using SBStreams;
using SBCryptoProv;
using SBBaseClasses;
using SBAlgorithmIdentifier;
using SBHashFunction;
using SBCustomCrypto;
using SBThreading;
using static SBUtils.__Global;

namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElPublicKeyMaterial : TElKeyMaterial
	{
		/// <summary>
		/// Set by BeginGenerate and cleared by EndGenerate and CancelAsyncOperation; while set,
		/// Generate, SetPEMEncode and SetOnAsyncOperationFinished do nothing and the Prepare
		/// methods throw.
		/// </summary>
		protected internal bool FBusy;
		/// <summary>
		/// Assigned only by the manager constructor and cleared in Destroy.
		/// </summary>
		protected internal TElCustomCryptoProviderManager FProviderManager;
		protected internal TSBKeyStoreFormat FStoreFormat;
		/// <summary>
		/// The three async result fields are reset by BeginGenerate and written by
		/// OnThreadTerminate.
		/// </summary>
		protected internal bool FAsyncOperationFinished;
		protected internal bool FAsyncOperationSucceeded;
		protected internal string FAsyncOperationError;
		protected internal TSBAsyncOperationFinishedEvent FOnAsyncOperationFinished;
		/// <summary>
		/// Set in BeginGenerate, cleared in OnThreadTerminate and Destroy; CancelAsyncOperation
		/// uses it to decide between stopping the thread and cancelling on the key.
		/// </summary>
		protected internal TElThread FWorkingThread;
		/// <summary>
		/// Cached fingerprint; an empty array means it has not been computed yet.
		/// </summary>
		protected internal byte[] FFingerprint;
		protected internal bool FPEMEncode;

		/// <summary>
		/// Skips leading tab, LF, CR and space bytes inside [Start, Start+Size), then checks for
		/// the five-dash marker there. For "\r\n-----BEGIN" with Start 0 and Size 12, pos stops at
		/// 2 and the marker is compared at offset 2. The test uses a strict less-than, so the
		/// marker must be followed by at least one more byte; a buffer holding only whitespace and
		/// the marker returns false.
		/// </summary>
		protected internal bool IsPEM(
			byte[] Buffer, int Start, int Size
		)
		{
			int pos = Start;

			while ((pos < (Start + Size)) && ((Buffer[pos] == 9) || (Buffer[pos] == 10) || (Buffer[pos] == 13) || (Buffer[pos] == 32)))
				pos++;

			return pos + SBUtils.__Global.ConstLength(SBConstants.__Global.FiveDashesByteArray) < (Start + Size) && SBBufferUtils.__Global.CompareMem(SBConstants.__Global.FiveDashesByteArray, 0, Buffer, pos, SBUtils.__Global.ConstLength(SBConstants.__Global.FiveDashesByteArray));
		}

		/// <summary>
		/// Subclasses override this to do the actual generation; Generate calls it directly.
		/// </summary>
		protected internal virtual void InternalGenerate(
			int Bits
		)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		/// <summary>
		/// Copies Success and ErrorMessage from the worker thread before raising the handler, and
		/// sets FAsyncOperationFinished only afterwards, so EndGenerate and CancelAsyncOperation
		/// keep waiting until the handler has returned.
		/// </summary>
		protected internal void OnThreadTerminate(
			object Sender
		)
		{
			this.FAsyncOperationSucceeded = (FWorkingThread as TElPublicKeyMaterialWorkingThread).Success;
			this.FAsyncOperationError = (FWorkingThread as TElPublicKeyMaterialWorkingThread).ErrorMessage;
			if (this.FOnAsyncOperationFinished != null)
				this.FOnAsyncOperationFinished(this, FAsyncOperationSucceeded);
			this.FAsyncOperationFinished = true;
			this.FWorkingThread = null;
		}
		
		/// <summary>
		/// A missing property comes back as the empty default buffer and is converted to a pointer
		/// from that.
		/// </summary>
		protected internal IntPtr GetCertHandle()
		{
			return SBCryptoProvUtils.__Global.GetPointerFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT, SBUtils.__Global.EmptyArray()));
		}

		public IntPtr CertHandle
		{
			get
			{
				return this.GetCertHandle();
			}
			set
			{
				this.SetCertHandle(value);
			}
		}
		
		protected internal void SetCertHandle(IntPtr Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT, SBCryptoProvUtils.__Global.GetBufferFromPointer(Value));
		}
		
		/// <summary>
		/// Both PINs are stored in the key as UTF-8 bytes and decoded back on read.
		/// </summary>
		protected internal string GetKeyExchangePIN()
		{
			return SBStrUtils.__Global.UTF8ToStr(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_KEYEXCHANGEPIN, SBUtils.__Global.EmptyArray()));
		}

		public string KeyExchangePIN
		{
			get
			{
				return this.GetKeyExchangePIN();
			}
			set
			{
				this.SetKeyExchangePIN(value);
			}
		}
		
		protected internal void SetKeyExchangePIN(string Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_KEYEXCHANGEPIN, SBStrUtils.__Global.StrToUTF8(Value));
		}
		
		protected internal string GetSignaturePIN()
		{
			return SBStrUtils.__Global.UTF8ToStr(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_SIGNATUREPIN, SBUtils.__Global.EmptyArray()));
		}

		public string SignaturePIN
		{
			get
			{
				return this.GetSignaturePIN();
			}
			set
			{
				this.SetSignaturePIN(value);
			}
		}
		
		protected internal void SetSignaturePIN(string Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_SIGNATUREPIN, SBStrUtils.__Global.StrToUTF8(Value));
		}

		/// <summary>
		/// PKCS11 handles are stored as 64-bit buffers, read with default 0 and truncated to uint
		/// on the way out.
		/// </summary>
		protected internal uint GetKeyHandle()
		{
			return (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyArray()), 0);
		}

		public uint KeyHandle
		{
			get
			{
				return this.GetKeyHandle();
			}
			set
			{
				this.SetKeyHandle(value);
			}
		}
		
		protected internal void SetKeyHandle(uint Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Value));
		}
		
		protected internal uint GetPublicKeyHandle()
		{
			return (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBUtils.__Global.EmptyArray()), 0);
		}

		public uint PublicKeyHandle
		{
			get
			{
				return this.GetPublicKeyHandle();
			}
			set
			{
				this.SetPublicKeyHandle(value);
			}
		}
		
		protected internal void SetPublicKeyHandle(uint Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Value));
		}
		
		protected internal uint GetSessionHandle()
		{
			return (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE, SBUtils.__Global.EmptyArray()), 0);
		}

		public uint SessionHandle
		{
			get
			{
				return this.GetSessionHandle();
			}
			set
			{
				this.SetSessionHandle(value);
			}
		}
		
		protected internal void SetSessionHandle(uint Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Value));
		}

		/// <summary>
		/// Reads back false when the key does not carry this property.
		/// </summary>
		protected internal bool GetAlwaysAuthenticate()
		{
			return SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ALWAYS_AUTHENTICATE, SBUtils.__Global.EmptyArray()), false);
		}

		public bool AlwaysAuthenticate
		{
			get
			{
				return this.GetAlwaysAuthenticate();
			}
		}

		/// <summary>
		/// CNG handles go through the same 64-bit buffer form, cast between nint and long.
		/// </summary>
		protected internal nint GetCNGKeyHandle()
		{
			return (nint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_KEY_HANDLE, SBUtils.__Global.EmptyArray()), 0);
		}

		public nint CNGKeyHandle
		{
			get
			{
				return this.GetCNGKeyHandle();
			}
			set
			{
				this.SetCNGKeyHandle(value);
			}
		}

		protected internal void SetCNGKeyHandle(nint Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((long)Value));
		}

		protected internal nint GetCNGProvHandle()
		{
			return (nint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_PROV_HANDLE, SBUtils.__Global.EmptyArray()), 0);
		}

		public nint CNGProvHandle
		{
			get
			{
				return this.GetCNGProvHandle();
			}
			set
			{
				this.SetCNGProvHandle(value);
			}
		}

		protected internal void SetCNGProvHandle(nint Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_PROV_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((long)Value));
		}

		protected internal override bool GetValid()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Reports false while no key has been assigned; GetIsSecretKey and GetExportable follow
		/// the same rule.
		/// </summary>
		protected internal bool GetIsPublicKey()
		{
			if (FCryptoKey != null)
				return FCryptoKey.IsPublic;

			return false;
		}

		public bool PublicKey
		{
			get
			{
				return this.GetIsPublicKey();
			}
		}

		protected internal bool GetIsSecretKey()
		{
			if (FCryptoKey != null)
				return FCryptoKey.IsSecret;

			return false;
		}
				
		public bool SecretKey
		{
			get
			{
				return this.GetIsSecretKey();
			}
		}

		protected internal override bool GetExportable()
		{
			if (FCryptoKey != null)
				return FCryptoKey.IsExportable;

			return false;
		}
		
		/// <summary>
		/// A null provider is replaced with the default manager's default provider; the key starts
		/// unassigned with no cached fingerprint, raw store format and PEM output off.
		/// </summary>
		public TElPublicKeyMaterial(TElCustomCryptoProvider Prov = null)
		{
			if (Prov == null)
				Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;
			FProvider = Prov;

			FCryptoKey = null;

			FBusy = false;
		
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FOnAsyncOperationFinished = null;
			FAsyncOperationError = "";
		
			FWorkingThread = null;
			
			FFingerprint = SBUtils.__Global.EmptyArray();
			
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;

			FPEMEncode = false;
		}

		/// <summary>
		/// The manager is consulted only when Prov is null, falling back to the default manager
		/// when both are null; that resolved manager is what gets stored, whereas a given Prov with
		/// a null Manager stores null.
		/// </summary>
		public TElPublicKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
		{
			if (Prov == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();

				Prov = Manager.DefaultCryptoProvider;
			}

			FProvider = Prov;
			
			FProviderManager = Manager;

			FCryptoKey = null;

			FBusy = false;
		
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FOnAsyncOperationFinished = null;
			FAsyncOperationError = "";
		
			FWorkingThread = null;
			
			FFingerprint = SBUtils.__Global.EmptyArray();
			
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
		}
		
		/// <summary>
		/// Releases the key through its provider only when both are still alive, then drops the
		/// references before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			if (IsAlive(FCryptoKey) && IsAlive(FProvider))
				FProvider.ReleaseKey(ref FCryptoKey);
		
			FProvider = null;
			FProviderManager = null;

			FWorkingThread = null;

			base.Destroy();
		}

		/// <summary>
		/// Reads the limit from the provider's options using the base MetaClass.
		/// </summary>
		public static int GetMaxPublicKeySize(TElCustomCryptoProvider Prov)
		{
			return ReadMaxPublicKeySize(MetaClass.Instance, Prov);
		}

		/// <summary>
		/// Releases any key already held, then keeps a clone made by the incoming key's own
		/// provider and switches FProvider to that provider; Key must not be null.
		/// </summary>
		public override void AssignCryptoKey(TElCustomCryptoKey Key)
		{
			if (IsAlive(FProvider) && IsAlive(FCryptoKey))
				FProvider.ReleaseKey(ref FCryptoKey);

			FCryptoKey = Key.CryptoProvider.CloneKey(Key);

			FProvider = Key.CryptoProvider;
		}

		/// <summary>
		/// Returns silently while an async generation is pending, unlike BeginGenerate, which
		/// throws.
		/// </summary>
		public override void Generate(int Bits)
		{
			if (FBusy)
				return;

			InternalGenerate(Bits);
		}

		public virtual void LoadPublic(byte[] Buffer, int Index, int Size)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}

		/// <summary>
		/// A Count of 0 means the rest of the stream: with 100 bytes remaining, a 100-byte buffer
		/// is read. Only the bytes actually read are passed on, and the buffer is released even if
		/// parsing throws.
		/// </summary>
		public void LoadPublic(Stream Stream, int Count = 0)
		{
			byte[] buff = null;

			try
			{
				if (Count == 0)
					Count = (int)SBStreams.__Global.StreamBytesRemaining(Stream);

				SetLength(ref buff, Count);

				Count = (int)SBStreams.__Global.StreamReadAvailable(Stream, buff, 0, Count);

				LoadPublic(buff, 0, Count);
			}
			finally
			{
				ReleaseArray(ref buff);
			}
		}

		public virtual void LoadSecret(byte[] Buffer, int Index, int Size)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		public void LoadSecret(Stream Stream, int Count = 0)
		{
			byte[] buff = null;

			try
			{
				if (Count == 0)
					Count = (int)SBStreams.__Global.StreamBytesRemaining(Stream);

				SetLength(ref buff, Count);

				Count = (int)SBStreams.__Global.StreamReadAvailable(Stream, buff, 0, Count);

				LoadSecret(buff, 0, Count);
			}
			finally
			{
				ReleaseArray(ref buff, true);
			}
		}

		/// <summary>
		/// Callers use this in two passes: first with Size 0 to learn the needed length, then with
		/// a buffer of that length, after which Size holds the bytes written.
		/// </summary>
		public virtual void SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		/// <summary>
		/// The first call reports the required size, the array is grown to it, the second call
		/// fills it, and the last resize trims it to the size actually written.
		/// </summary>
		public byte[] SavePublic()
		{
			int size = 0;
			byte[] val = default;

			SavePublic(ref val, 0, ref size);

			Array.Resize(ref val, size);

			SavePublic(ref val, 0, ref size);

			Array.Resize(ref val, size);

			return val;
		}
		
		/// <summary>
		/// Uses the same two-pass sizing and writes exactly the reported number of bytes to the
		/// stream.
		/// </summary>
		public virtual void SavePublic(Stream Stream)
		{
			byte[] buff = null;
			int size = 0;

			SavePublic(ref buff, 0, ref size);

			SetLength(ref buff, size);

			SavePublic(ref buff, 0, ref size);

			SBStreams.__Global.StreamWrite(Stream, buff, 0, (int)size);

			ReleaseArray(ref buff);
		}

		public virtual void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		public byte[] SaveSecret()
		{
			int size = 0;
			byte[] val = default;

			SaveSecret(ref val, 0, ref size);

			Array.Resize(ref val, size);

			SaveSecret(ref val, 0, ref size);

			Array.Resize(ref val, size);

			return val;
		}
		
		public virtual void SaveSecret(Stream Stream)
		{
			byte[] buff = null;
			int size = 0;

			SaveSecret(ref buff, 0, ref size);

			SetLength(ref buff, size);

			SaveSecret(ref buff, 0, ref size);

			SBStreams.__Global.StreamWrite(Stream, buff, 0, (int)size);

			ReleaseArray(ref buff, true);
		}
		
		/// <summary>
		/// Computes the fingerprint lazily by hashing the public encoding with the hash constant
		/// shown. Any exception is swallowed and an empty public encoding is skipped, so the result
		/// stays empty and the work is tried again on the next call.
		/// </summary>
		public virtual byte[] GetFingerprint()
		{
			var me = this;
			if ((FFingerprint == null ? 0 : FFingerprint.Length) == 0)
			{
				try
				{
					var pk = me.SavePublic();

					if ((pk == null ? 0 : pk.Length) > 0)
						me.FFingerprint = TElHashFunction.Hash(28932, pk, 0, (pk == null ? 0 : pk.Length));
				}
				catch (Exception)
				{
				}
			}
			
			return FFingerprint;
		}

		public virtual void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		public virtual void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		/// <summary>
		/// Writes the secret form when the key holds a secret part, otherwise only the public form.
		/// </summary>
		public override void Save(Stream Stream)
		{
			var me = this;
			if (me.SecretKey)
				SaveSecret(Stream);
			else
				SavePublic(Stream);
		}

		/// <summary>
		/// Tries the secret form first from the saved stream position. If that throws and
		/// DefaultExceptionHandler returns false, the stream is rewound and read as a public key; a
		/// true result rethrows. The stream therefore has to support Position.
		/// </summary>
		public override void Load(Stream Stream, int Count = 0)
		{
			var me = this;
			var pos = Stream.Position;
			bool raise = true;
			try
			{
				me.LoadSecret(Stream, Count);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, me.InternalObjectID))
					throw;
				raise = false;
			}

			if (!raise)
			{
				Stream.Position = pos;
				me.LoadPublic(Stream, Count);
			}
		}
		
		public virtual void LoadFromXML(string Str)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		public virtual string SaveToXML(bool IncludePrivateKey = false)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		public override TElKeyMaterial Clone()
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}

		/// <summary>
		/// Moves the key to another provider by exporting it into memory streams and importing into
		/// a new instance from a factory bound to CryptoProvider. The secret part is exported only
		/// when present. A result that is not TElPublicKeyMaterial is returned without loading
		/// anything. The factory and both streams are freed in the finally blocks.
		/// </summary>
		public override TElKeyMaterial Copy(TElCustomCryptoProvider CryptoProvider)
		{
			var me = this;
			TElPublicKeyCryptoFactory Factory = null;
			TElKeyMaterial result = null;
			// Export - Import
			bool sk = me.SecretKey;
			var privateMS = new MemoryStream();
			var publicMS = new MemoryStream();

			try
			{
				this.SavePublic(publicMS);
				publicMS.Position = 0;

				if (sk)
				{
					this.SaveSecret(privateMS);
					privateMS.Position = 0;
				}

				Factory = new TElPublicKeyCryptoFactory(CryptoProvider);
				try
				{
					result = Factory.CreateKeyInstance(me.Algorithm);

					if (result is TElPublicKeyMaterial)
					{
						(result as TElPublicKeyMaterial).LoadPublic(publicMS);

						if (sk)
							(result as TElPublicKeyMaterial).LoadSecret(privateMS);
					}
				}
				finally
				{
					object factoryObj = Factory;
					FreeAndNil(ref factoryObj);
				}
			}
			finally
			{
				object streamObj = publicMS;
				FreeAndNil(ref streamObj);
				streamObj = privateMS;
				FreeAndNil(ref streamObj);
			}
			return result;
		}

		public override bool Equals(TElKeyMaterial Source, bool PublicOnly)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		public virtual bool Matches(TElKeyMaterial Source)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}

		/// <summary>
		/// Algorithms must match. Only the parts Key has and this object lacks are copied: if this
		/// holds just the public part and Key holds both, only the secret is loaded. Both exports
		/// happen before any import, and the public part loads before the secret part.
		/// </summary>
		public virtual void MergeFrom(TElPublicKeyMaterial Key)
		{
			var me = this;
			if (Key.Algorithm != me.Algorithm)
				throw new EElPublicKeyCryptoError("Invalid key material type: " + SBStrUtils.__Global.IntToStr(Key.Algorithm));

			var copySec = false;
			var copyPub = false;
			byte[] skBuff = null, pkBuff = null;

			if (Key.PublicKey && !me.PublicKey)
			{
				pkBuff = Key.SavePublic();
				copyPub = true;
			}

			if (Key.SecretKey && !me.SecretKey)
			{
				skBuff = Key.SaveSecret();
				copySec = true;
			}

			if (copyPub)
				me.LoadPublic(pkBuff, 0, (pkBuff == null ? 0 : pkBuff.Length));


			if (copySec)
				me.LoadSecret(skBuff, 0, (skBuff == null ? 0 : skBuff.Length));
		}
		
		public virtual void ClearSecret()
		{
		}
		
		public virtual void ClearPublic()
		{
		}
		
		/// <summary>
		/// Clears the public part before the secret part; both are no-ops unless overridden.
		/// </summary>
		public void Clear()
		{
			ClearPublic();
			ClearSecret();
		}

		/// <summary>
		/// Throws if a generation is already pending, resets the result flags, then starts a
		/// self-freeing worker carrying the bit count; the reference to it is cleared in
		/// OnThreadTerminate.
		/// </summary>
		public void BeginGenerate(int Bits)
		{
			if (FBusy)
				throw new EElPublicKeyCryptoError("Async operation pending");

			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FBusy = true;

			FWorkingThread = new TElPublicKeyMaterialWorkingThread(this);
			(FWorkingThread as TElPublicKeyMaterialWorkingThread).Bits = Bits;
			(FWorkingThread as TElPublicKeyMaterialWorkingThread).FreeOnTerminate = true;
			(FWorkingThread as TElPublicKeyMaterialWorkingThread).Resume();
		}
		
		/// <summary>
		/// Polls every 50 ms until OnThreadTerminate has run, then clears FBusy before checking the
		/// result, so a failed run still leaves the object ready for a new one. The exception does
		/// not carry FAsyncOperationError.
		/// </summary>
		public void EndGenerate()
		{
			if (!FBusy)
				throw new EElPublicKeyCryptoError("No async operation pending");

			while (!FAsyncOperationFinished)
				SBThreading.__Global.Sleep(50);

			FBusy = false;

			if (!FAsyncOperationSucceeded)
				throw new EElPublicKeyCryptoError("Async operation failed");
		}
		
		/// <summary>
		/// When a worker thread exists, asks it to terminate and waits for OnThreadTerminate;
		/// otherwise forwards the cancel to the key. FBusy is cleared in both cases.
		/// </summary>
		public void CancelAsyncOperation()
		{
			if (FBusy && FWorkingThread != null)
			{
				FWorkingThread.Terminate();
				while (!FAsyncOperationFinished)
					SBThreading.__Global.Sleep(50);
			}
			else
			{
				FCryptoKey.CancelPreparation();
			}

			FBusy = false;
		}

		/// <summary>
		/// Both Prepare methods refuse to run while an async generation holds the object and
		/// otherwise delegate to the key.
		/// </summary>
		public virtual void PrepareForEncryption(bool MultiUse = false)
		{
			if (FBusy)
				throw new EElPublicKeyCryptoError("Async operation pending");

			FCryptoKey.PrepareForEncryption(MultiUse);
		}
		
		public virtual void PrepareForSigning(bool MultiUse = false)
		{
			if (FBusy)
				throw new EElPublicKeyCryptoError("Async operation pending");

			FCryptoKey.PrepareForSigning(MultiUse);
		}

		public bool Busy
		{
			get
			{
				return FBusy;
			}
		}
		
		public TSBKeyStoreFormat StoreFormat
		{
			get
			{
				return FStoreFormat;
			}
			set
			{
				FStoreFormat = value;
			}
		}
		
		public bool AsyncOperationFinished
		{
			get
			{
				return GetAsyncOperationFinished();
			}
		}

		/// <summary>
		/// Adding or removing handlers through the event is allowed even while busy, unlike
		/// SetOnAsyncOperationFinished.
		/// </summary>
		public event TSBAsyncOperationFinishedEvent OnAsyncOperationFinished
		{
			add
			{
				FOnAsyncOperationFinished = Delegate.Combine(FOnAsyncOperationFinished, value) as TSBAsyncOperationFinishedEvent;
			}
			remove
			{
				FOnAsyncOperationFinished = Delegate.Remove(FOnAsyncOperationFinished, value) as TSBAsyncOperationFinishedEvent;
			}
		}

		protected internal void SetOnAsyncOperationFinished(TSBAsyncOperationFinishedEvent Value)
		{
			if (FBusy)
				return;
			FOnAsyncOperationFinished = Value;
		}
			
		/// <summary>
		/// Reports finished when either this object's own async flag or the key's own async
		/// operation says so.
		/// </summary>
		protected internal virtual bool GetAsyncOperationFinished()
		{
			var result = FAsyncOperationFinished;
			if (!result)
				result = FCryptoKey.AsyncOperationFinished();

			return result;
		}

		public bool PEMEncode
		{
			get
			{
				return FPEMEncode;
			}
			set
			{
				this.SetPEMEncode(value);
			}
		}

		protected internal void SetPEMEncode(bool Value)
		{
			if (FBusy)
				return;
			FPEMEncode = Value;
		}

		public virtual MetaClass GetMetaClass()
		{
			return TElPublicKeyMaterial.MetaClass.Instance;
		}

		/// <summary>
		/// A null provider falls back to the default manager's default provider, and the value
		/// comes from that provider's MaxPublicKeySize option.
		/// </summary>
		public static int ReadMaxPublicKeySize(MetaClass MetaClassInstance, TElCustomCryptoProvider Prov)
		{
			if (Prov == null)
				Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;

			var result = Prov.Options.MaxPublicKeySize;

			return result;
		}

		/// <summary>
		/// A singleton created in the static constructor that lets callers construct instances and
		/// query key-size limits through a virtual type handle; each subclass can supply its own
		/// MetaClass returned from GetMetaClass.
		/// </summary>
		public class MetaClass
		{
			public static readonly MetaClass Instance;
			protected internal MetaClass(){}

			static MetaClass()
			{
				Instance = new MetaClass();
			}


			public virtual Type ActualType()
			{
				return typeof(TElPublicKeyMaterial);
			}

			/// <summary>
			/// Allows a MetaClass to be used wherever a Type is expected, resolving to whatever
			/// ActualType returns.
			/// </summary>
			public static implicit operator Type(MetaClass aInst)
			{
				return aInst.ActualType();
			}


			public virtual object CreateWithProvider(TElCustomCryptoProvider Prov)
			{
				return new TElPublicKeyMaterial(Prov);
			}
			public virtual object CreateWithManager(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElPublicKeyMaterial(Manager, Prov);
			}
			public virtual object Create()
			{
				return new TElPublicKeyMaterial();
			}

			public virtual int GetMaxPublicKeySize(TElCustomCryptoProvider Prov)
			{
				return TElPublicKeyMaterial.ReadMaxPublicKeySize(this, Prov);
			}

		} // class MetaClass
	} // class TElPublicKeyMaterial
} // unit SBPublicKeyCrypto
