/*
 * Holds one certificate entry of a certificate storage. It remembers the container and object ID
 * and loads the X.509 certificate from the container only when first asked, then caches it. While
 * loading, it matches the container's key IDs for the object against the owning storage's keys and
 * attaches a match, preferring a key with a secret part over a public-only key. The certificate
 * and its ID property are cached, and Invalidate resets only the ID cache. The attribute accessors
 * acquire and release the container object on every call, and Destroy frees the cached
 * certificate.
 */
using System;
using SBBaseClasses;
using SBCryptoProv;
using SBCustomCrypto;
using SBDumper;
using SBPublicKeyCrypto;
using SBSRV;
using SBStrUtils;
using SBStringList;
using SBUniversalCertStorage;
using SBUniversalKeyStorage;
using SBUtils;
using SBX509;
using static SBConstants.Unit;
using static SBCryptoProv.Unit;
using static SBCustomCrypto.Unit;
using static SBDumper.Unit;
using static SBPublicKeyCrypto.Unit;
using static SBSRV.Unit;
using static SBStrUtils.Unit;
using static SBStringList.Unit;
using static SBUniversalCertStorage.Unit;
using static SBUniversalKeyStorage.Unit;
using static SBUtils.Unit;
using static SBX509.Unit;
namespace SBUniversalCertStorage
{
	internal class TElUniversalCertStorageContext : TSBDisposableBase
	{
		/// <summary>
		/// Storage that owns this entry; its key list is searched when a certificate is loaded.
		/// </summary>
		protected internal TElUniversalCertStorage FOwner;
		protected internal TElCustomCryptoKeyContainer FContainer;
		protected internal string FObjectID;
		/// <summary>
		/// Cached certificate, null until the first successful GetCertificate and freed in Destroy.
		/// </summary>
		protected internal TElX509Certificate FCert;
		/// <summary>
		/// Cached ID property of the object. The flag below records that a read was attempted, even
		/// one that threw.
		/// </summary>
		protected internal byte[] FCertKeyID;
		protected internal bool FCertKeyIDRetrieved;
		/// <summary>
		/// Caches only a fully built certificate. If parsing or key attachment throws, FCert stays
		/// null and the next call starts over from the container.
		/// </summary>
		protected internal TElX509Certificate GetCertificate()
		{
			TElX509Certificate result = default(TElX509Certificate);
			TElCustomCryptoObject Obj = default(TElCustomCryptoObject);
			TElX509Certificate Cert = default(TElX509Certificate);
			byte[] Value = new byte[0];
			TElStringList Keys = default(TElStringList);
			int i = 0;
			int Index1 = 0;
			int Index2 = 0;
			int Index3 = 0;
			int k = 0;
			TElKeyMaterial KeyMat = default(TElKeyMaterial);
			unchecked
			{
				if (FCert == null)
				{
					// Logging runs only when a dumper exists and its level is not ddlNone, so the
					// message string is not built otherwise.
					if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBUniversalCertStorage", "TElUniversalCertStorage", "GetCertificate", "Loading certificate on demand, object id is " + FObjectID);
					}
					Obj = FContainer.AcquireObject(FObjectID, null);
					// A missing object raises the not-found error before the try block, so there
					// is nothing to release on this path.
					if (Obj == null)
					{
						throw new EElUniversalCertStorageError(152065, "Certificate with the provided ID not found in the storage");
					}
					try
					{
						// Checked before parsing. A non-certificate object raises code 152066, and
						// the finally below still releases the object.
						if (!SBBufferUtils.__Global.CompareContent(Obj.ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
						{
							throw new EElUniversalCertStorageError(152066, "Object is not a certificate");
						}
						Value = Obj.GetData();
						Cert = new TElX509Certificate(null);
						try
						{
							Cert.CryptoProvider = FContainer.CryptoProvider;
							// A null data buffer is passed with length 0 rather than dereferenced.
							Cert.LoadFromBuffer(Value, 0, Value != null ? ((System.Array)(Value)).Length : 0);
							Keys = new TElStringList();
							try
							{
								// Keys receives the container's key IDs for this object's handle.
								// Each ID is compared as a string with every key ID of the owning
								// storage.
								FContainer.ListKeys(Keys, Obj.ObjectHandle, null);
								// Three candidates, where -1 means none: Index1 is the first owner
								// key with a secret part, Index2 the first with a public part and
								// no secret part, and Index3 the first with a public part.
								// Example: if owner keys 0 (public only) and 1 (public plus
								// secret) are both listed, the result is Index1 = 1, Index2 = 0
								// and Index3 = 0, so key 1 is attached.
								Index1 = -1;
								Index2 = -1;
								Index3 = -1;
								for (k = 0; k <= (Keys.Count - 1); k++)
								{
									for (i = 0; i <= (FOwner.KeyCount - 1); i++)
									{
										if (SBStrUtils.__Global.StringEquals(FOwner.GetKeyID(i), Keys[k]))
										{
											// A key that cannot be fetched from the owner counts
											// as no match instead of aborting the load. Material
											// that is not public-key material is skipped the same
											// way.
											try
											{
												KeyMat = FOwner.GetKey(i);
											}
											catch (Exception)
											{
												KeyMat = null;
											}
											if (KeyMat is TElPublicKeyMaterial)
											{
												if (Index1 < 0)
												{
													if (((KeyMat as TElPublicKeyMaterial)).SecretKey)
													{
														Index1 = i;
													}
												}
												if ((Index2 < 0) && ((KeyMat as TElPublicKeyMaterial)).PublicKey)
												{
													if (!((KeyMat as TElPublicKeyMaterial)).SecretKey)
													{
														Index2 = i;
													}
												}
												if (Index3 < 0)
												{
													if (((KeyMat as TElPublicKeyMaterial)).PublicKey)
													{
														Index3 = i;
													}
												}
												// This break leaves only the scan of owner keys.
												// Later entries of Keys are still visited, but they
												// cannot change anything, since each index is set
												// only while it is still negative.
												if ((Index1 >= 0) && (Index2 >= 0) && (Index3 >= 0))
												{
													break;
												}
											}
										}
									}
								}
								// Priority is Index1, then Index2, then Index3. If none was found,
								// the certificate is left without key material.
								if (Index1 >= 0)
								{
									Cert.SetKeyMaterial(FOwner[Index1] as TElPublicKeyMaterial);
								}
								else
								{
									if (Index2 >= 0)
									{
										Cert.SetKeyMaterial(FOwner[Index2] as TElPublicKeyMaterial);
									}
									else
									{
										if (Index3 >= 0)
										{
											Cert.SetKeyMaterial(FOwner[Index3] as TElPublicKeyMaterial);
										}
									}
								}
							}
							finally
							{
								// The temporary list is freed whether matching succeeds or throws.
								object __tmpFreeAndNil46 = (object)Keys;
								SBUtils.__Global.FreeAndNil(ref __tmpFreeAndNil46);
								Keys = (TElStringList)__tmpFreeAndNil46;
							}
						}
						catch (System.Exception)
						{
							{
								// On any failure the half-built certificate is freed and the
								// exception rethrown, leaving FCert null.
								object __tmpFreeAndNil47 = (object)Cert;
								SBUtils.__Global.FreeAndNil(ref __tmpFreeAndNil47);
								Cert = (TElX509Certificate)__tmpFreeAndNil47;
							}
							throw;
						}
						FCert = Cert;
						if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
						{
							SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PKI", "SBUniversalCertStorage", "TElUniversalCertStorage", "GetCertificate", "Certificate loaded: " + Cert.SubjectRDN.SaveToDNString() + ". Private key: " + SBUtils.__Global.SBBoolToStr(Cert.PrivateKeyExists) + ".");
						}
					}
					finally
					{
						// The object is released on every path after acquisition, including the
						// not-a-certificate error.
						FContainer.ReleaseObject(ref Obj);
					}
				}
				result = FCert;
				return result;
			}
		}

		/// <summary>
		/// Reads the object's ID property once and caches it. An empty array is passed as the
		/// default.
		/// </summary>
		protected internal byte[] GetCertificateKeyID()
		{
			byte[] result = new byte[0];
			TElCustomCryptoObject Obj = default(TElCustomCryptoObject);
			unchecked
			{
				if (!FCertKeyIDRetrieved)
				{
					Obj = FContainer.AcquireObject(FObjectID, null);
					if (Obj == null)
					{
						throw new EElUniversalCertStorageError(152065, "Certificate with the provided ID not found in the storage");
					}
					try
					{
						try
						{
							FCertKeyID = Obj.GetObjectProp(SBCryptoProv.__Global.SB_OBJPROP_ID, SBUtils.__Global.EmptyArray());
						}
						finally
						{
							// Set in finally, so a failed read still marks the ID as retrieved.
							// Later calls then return the current cached value, which is empty
							// after construction or Invalidate, without asking the container
							// again.
							FCertKeyIDRetrieved = true;
						}
					}
					finally
					{
						FContainer.ReleaseObject(ref Obj);
					}
				}
				result = FCertKeyID;
				return result;
			}
		}

		/// <summary>
		/// Resets only the key-ID cache and forwards invalidation to the cached certificate. FCert
		/// itself is kept, so the Certificate property does not reload it afterwards.
		/// </summary>
		protected internal void Invalidate()
		{
			if (FCert != null)
			{
				FCert.Invalidate();
			}
			FCertKeyID = SBUtils.__Global.EmptyArray();
			FCertKeyIDRetrieved = false;
		}

		/// <summary>
		/// Only stores references. Nothing is read from the container until a property or attribute
		/// method is used.
		/// </summary>
		public TElUniversalCertStorageContext(TElUniversalCertStorage Owner, TElCustomCryptoKeyContainer Container, string ObjectID) : base()
		{
			FOwner = Owner;
			FContainer = Container;
			FObjectID = ObjectID;
			FCertKeyID = SBUtils.__Global.EmptyArray();
			FCertKeyIDRetrieved = false;
			FCert = null;
		}
		/// <summary>
		/// Frees only the cached certificate; the owner and container are left alone.
		/// </summary>
		public override void Destroy()
		{
			object __tmpFreeAndNil48 = (object)FCert;
			SBUtils.__Global.FreeAndNil(ref __tmpFreeAndNil48);
			FCert = (TElX509Certificate)__tmpFreeAndNil48;
			base.Destroy();
		}
		/// <summary>
		/// Not cached: each call acquires the object, reads the attribute through it and releases
		/// it in finally. Protected and Default are passed straight through.
		/// </summary>
		public byte[] GetAttribute(byte[] AttrID, ref bool Protected, byte[] Default)
		{
			byte[] result = new byte[0];
			TElCustomCryptoObject Obj = FContainer.AcquireObject(FObjectID, null);
			unchecked
			{
				if (Obj == null)
				{
					throw new EElUniversalCertStorageError(152065, "Certificate with the provided ID not found in the storage");
				}
				try
				{
					result = Obj.GetObjectAttribute(AttrID, ref Protected, Default);
					return result;
				}
				finally
				{
					FContainer.ReleaseObject(ref Obj);
				}
			}
		}

		/// <summary>
		/// Writes through a freshly acquired object each time and releases it even if the write
		/// throws.
		/// </summary>
		public void SetAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			TElCustomCryptoObject Obj = FContainer.AcquireObject(FObjectID, null);
			unchecked
			{
				if (Obj == null)
				{
					throw new EElUniversalCertStorageError(152065, "Certificate with the provided ID not found in the storage");
				}
				try
				{
					Obj.SetObjectAttribute(AttrID, AttrValue, Protected);
				}
				finally
				{
					FContainer.ReleaseObject(ref Obj);
				}
			}
		}


		public string ObjectID
		{
			get
			{
				return FObjectID;
			}
		}
		public TElX509Certificate Certificate
		{
			get
			{
				TElUniversalCertStorageContext _this = this;
				return _this.GetCertificate();
			}
		}
		public byte[] CertificateKeyID
		{
			get
			{
				TElUniversalCertStorageContext _this = this;
				return _this.GetCertificateKeyID();
			}
		}
	}
}
