/*
 * Represents one key of a key storage by container and key ID. It builds the key material object
 * from the container's key on first request and caches it. The material type depends on the key's
 * algorithm: symmetric, public-key through a factory, or generic otherwise. The key's ID property
 * is cached separately behind a retrieved flag, and Invalidate resets that cache while
 * invalidating the material in place. Attribute reads and writes acquire the key afresh and
 * release it on every call.
 */
using System;
using SBBaseClasses;
using SBCryptoProv;
using SBCustomCrypto;
using SBPublicKeyCrypto;
using SBUniversalKeyStorage;
using SBUtils;
using static SBConstants.Unit;
using static SBCryptoProv.Unit;
using static SBUniversalKeyStorage.Unit;
using static SBUtils.Unit;
namespace SBUniversalKeyStorage
{
	internal class TElUniversalKeyStorageContext : TSBDisposableBase
	{
		protected internal TElCustomCryptoKeyContainer FContainer;
		protected internal string FKeyID;
		/// <summary>
		/// Cached material, null until GetKeyMaterial succeeds and freed in Destroy.
		/// </summary>
		protected internal TElKeyMaterial FKeyMaterial;
		protected internal byte[] FKeyKeyID;
		protected internal bool FKeyKeyIDRetrieved;

		/// <summary>
		/// Builds the material once; later calls return the same instance, even after Invalidate.
		/// </summary>
		protected internal TElKeyMaterial GetKeyMaterial()
		{
			TElCustomCryptoKey Key = default(TElCustomCryptoKey);
			TElPublicKeyCryptoFactory Factory = default(TElPublicKeyCryptoFactory);
			unchecked
			{
				if (FKeyMaterial == null)
				{
					// A null result from the container raises code 151553 before anything needs
					// releasing.
					Key = FContainer.AcquireKey(FKeyID, null);
					if (Key == null)
					{
						throw new EElUniversalKeyStorageError(151553, "Key not found");
					}
					try
					{
						// Symmetric is tested first, then public-key. Any other algorithm falls
						// back to the plain TElKeyMaterial.
						if (SBConstants.Unit.IsSymmetricKeyAlgorithm(Key.Algorithm))
						{
							FKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(Key, FContainer.CryptoProvider);
						}
						else
						{
							if (SBConstants.Unit.IsPublicKeyAlgorithm(Key.Algorithm))
							{
								Factory = new TElPublicKeyCryptoFactory(FContainer.CryptoProvider);
								try
								{
									FKeyMaterial = Factory.CreateKeyInstance(Key);
								}
								finally
								{
									// The factory is needed only to create the instance and is
									// freed whether creation succeeds or not.
									object __tmpFreeAndNil49 = (object)Factory;
									SBUtils.__Global.FreeAndNil(ref __tmpFreeAndNil49);
									Factory = (TElPublicKeyCryptoFactory)__tmpFreeAndNil49;
								}
							}
							else
							{
								FKeyMaterial = new TElKeyMaterial(Key, FContainer.CryptoProvider);
							}
						}
					}
					catch (Exception)
					{
						// The key is released only on this failure path. On success it is not
						// released here after being passed to the new material.
						FContainer.ReleaseKey(ref Key);
						throw;
					}
				}
				return FKeyMaterial;
			}
		}

		protected internal byte[] GetKeyKeyID()
		{
			byte[] result = new byte[0];
			TElCustomCryptoKey Key = default(TElCustomCryptoKey);
			unchecked
			{
				if (!FKeyKeyIDRetrieved)
				{
					Key = FContainer.AcquireKey(FKeyID, null);
					if (Key == null)
					{
						throw new EElUniversalKeyStorageError(151553, "Key not found");
					}
					try
					{
						try
						{
							FKeyKeyID = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
						}
						finally
						{
							// The flag is set even if reading the property throws, so the read is
							// not retried until Invalidate clears the flag.
							FKeyKeyIDRetrieved = true;
						}
					}
					finally
					{
						FContainer.ReleaseKey(ref Key);
					}
				}
				result = FKeyKeyID;
				return result;
			}
		}

		/// <summary>
		/// Clears the ID cache and invalidates the material in place. FKeyMaterial stays set, so
		/// KeyMaterial returns the same object afterwards.
		/// </summary>
		protected internal void Invalidate()
		{
			if (FKeyMaterial != null)
			{
				FKeyMaterial.Invalidate();
			}
			FKeyKeyID = SBUtils.__Global.EmptyArray();
			FKeyKeyIDRetrieved = false;
		}

		public TElUniversalKeyStorageContext(TElCustomCryptoKeyContainer Container, string KeyID) : base()
		{
			FContainer = Container;
			FKeyID = KeyID;
			FKeyMaterial = null;
			FKeyKeyID = SBUtils.__Global.EmptyArray();
			FKeyKeyIDRetrieved = false;
		}

		/// <summary>
		/// Frees only the cached material; the container is not freed here.
		/// </summary>
		public override void Destroy()
		{
			object __tmpFreeAndNil50 = (object)FKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref __tmpFreeAndNil50);
			FKeyMaterial = (TElKeyMaterial)__tmpFreeAndNil50;
			base.Destroy();
		}

		/// <summary>
		/// Each call acquires the key, reads the attribute and releases the key in finally; nothing
		/// is cached.
		/// </summary>
		public byte[] GetAttribute(byte[] AttrID, ref bool Protected, byte[] Default)
		{
			byte[] result = new byte[0];
			TElCustomCryptoKey Key = FContainer.AcquireKey(FKeyID, null);
			unchecked
			{
				if (Key == null)
				{
					throw new EElUniversalKeyStorageError(151553, "Key not found");
				}
				try
				{
					result = Key.GetKeyAttribute(AttrID, ref Protected, Default);
					return result;
				}
				finally
				{
					FContainer.ReleaseKey(ref Key);
				}
			}
		}

		public void SetAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			TElCustomCryptoKey Key = FContainer.AcquireKey(FKeyID, null);
			unchecked
			{
				if (Key == null)
				{
					throw new EElUniversalKeyStorageError(151553, "Key not found");
				}
				try
				{
					Key.SetKeyAttribute(AttrID, AttrValue, Protected);
				}
				finally
				{
					FContainer.ReleaseKey(ref Key);
				}
			}
		}


		public string KeyID
		{
			get
			{
				return FKeyID;
			}
		}
		public TElKeyMaterial KeyMaterial
		{
			get
			{
				TElUniversalKeyStorageContext _this = this;
				return _this.GetKeyMaterial();
			}
		}
		public byte[] KeyKeyID
		{
			get
			{
				TElUniversalKeyStorageContext _this = this;
				return _this.GetKeyKeyID();
			}
		}
	}
}
