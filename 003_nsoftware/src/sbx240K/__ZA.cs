/*
 * Defines list containers and data holders built on the base types QC, Qm and vu, plus a cache of
 * ddf values keyed by long id. Each list class overrides vn to build an empty list of its own
 * kind, vU to build one element of its item type, and Ya to check the source type before the base
 * copy runs. ObjectCache keeps ObjectCacheEntry records in an ArrayList. Every Store, Find,
 * Release and ClearEntries call holds the write side of a pooled TElSharedResource, so these calls
 * run one at a time. VendorInfo and SAMLServiceProviderData hold plain fields behind getter and
 * setter pairs, and the SAML class fills itself from a TElSAMLServiceProviderInfo in LoadFrom.
 */
using System;


using SBBufferUtils;
using SBHTTPSCommon;
using SBSharedResource;

using System.Runtime.CompilerServices;

namespace sbx240K
{
	#region KMIP
	/// <summary>
	/// Holds dXz elements: vU builds a new dXz, and GetItem casts what Q returns back to dXz.
	/// </summary>
	[aO("KMIPObjectList", "KMIPObject")]
	public class KMIPObjectList : QC, System.Collections.IList
	{
		/// <summary>
		/// Returns a fresh, empty KMIPObjectList in place of the base type.
		/// </summary>
		public override QC vn()
		{
			return new KMIPObjectList();
		}

		public override Qm vU()
		{
			return new dXz();
		}

		public dXz GetItem(int Index)
		{
			return (dXz)Q(Index);
		}
		
		public KMIPObjectList() : base()
		{
		}
		
		public override void vo()
		{
			base.vo();
		}
		
		public override void Ya(QC source)
		{
			// Checks the source's type before the base copy. Qe.Q runs when the source is any
			// other kind of list, and the base copy follows only if that call returns.
			if (!(source is KMIPObjectList))
			{
				Qe.Q();
			}
			
			base.Ya(source);
		}

		/// <summary>
		/// Linear search that returns the first item whose Jy() matches FieldName under
		/// StringEquals with its third argument true. Later items with the same value are never
		/// reached.
		/// </summary>
		public dXz ItemByFieldValue(string FieldName)
		{
			KMIPObjectList __this = this;
			dXz result = null;
			
			// The bound is Count - 1, and the do/while runs only if 0 <= bound. An empty list has
			// bound -1, skips the body and returns null. With Count 3 the loop tests indexes 0, 1
			// and 2 and stops when the index reaches 3.
			int i = __this.Count - 1;
			int __for_index = 0;
			if (__for_index <= i)
			do
			{
				if (SBStrUtils.__Global.StringEquals(__this.GetItem(__for_index).Jy(), FieldName, true))
				{
					result = (dXz)__this.Q(__for_index);
					return result;
				}

				__for_index++;
			}
			while (__for_index != i + 1);
			return result;
		}
	}
	#endregion

	#region Object cache
	/// <summary>
	/// Entries released by id stay in the list for Store to reuse until the list grows past
	/// maxEntries. From then on, a released entry is removed at once.
	/// </summary>
	public class ObjectCache : Qf
	{
		protected System.Collections.ArrayList entries;
		protected SBSharedResource.TElSharedResource sharedResource;
		/// <summary>
		/// Soft limit on the list size. Release removes an entry only while Count exceeds this
		/// value, so the list can grow larger when few ids are released.
		/// </summary>
		protected int maxEntries;

		/// <summary>
		/// Every public operation takes the write side, the read-only Find included, so no two
		/// calls touch entries at the same time. Each call pairs this with EndWrite in a finally
		/// block.
		/// </summary>
		protected void BeginWrite()
		{
			this.sharedResource.WaitToWrite();
		}

		protected void EndWrite()
		{
			this.sharedResource.Done();
		}

		public ObjectCache()
		{
			entries = new System.Collections.ArrayList();
			// Takes a shared resource from the pool. vo hands it back, so the cache must not be
			// used after vo.
			this.sharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
			maxEntries = 100;
		}

		public override void vo()
		{
			// ClearEntries still needs the shared resource for its lock, so it has to run before
			// the resource goes back to the pool at the end of vo.
			ClearEntries();
			// The list goes through Qe.G by reference, and whatever comes back is stored, so
			// entries may hold a different value afterwards.
			object list = entries;
			Qe.G(ref list);
			entries = (System.Collections.ArrayList)list;
			SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref this.sharedResource);
		}

		public void Store(long id, ddf value)
		{
			BeginWrite();
			try
			{
				ObjectCacheEntry entry = null;
				// Store looks for the first entry marked Released and reuses its slot. The new id
				// is written even if a live entry already has that id, and Find then returns
				// whichever of the two comes first.
				for (int i = 0; i < entries.Count; i++)
				{
					if ((entries[i] as ObjectCacheEntry).Released)
					{
						entry = entries[i] as ObjectCacheEntry;
						break;
					}
				}

				if (entry != null)
				{
					entry.Released = false;
					entry.Id = id;
					// If the reused entry already holds this very object, nothing is replaced.
					// Otherwise the old value goes through Qe.G and is cleared. A new ddf is
					// filled through Rm only when zs.dB(value) holds, so the entry can end with a
					// null Value.
					if (!object.ReferenceEquals(entry.Value, value))
					{
						if (entry.Value != null)
						{
							object oldValue = entry.Value;
							Qe.G(ref oldValue);
							entry.Value = null;
						}

						if (zs.dB(value))
						{
							entry.Value = new ddf();
							entry.Value.Rm(value);
						}
					}
				}
				else
				{
					// No released slot exists, so a new entry is appended with its own new ddf,
					// filled from value by Rm.
					entry = new ObjectCacheEntry();
					entry.Owner = this;
					entry.Released = false;
					entry.Id = id;
					entry.Value = new ddf();
					entry.Value.Rm(value);
					entries.Add(entry);
				}
			}
			finally
			{
				EndWrite();
			}
		}

		/// <summary>
		/// Returns the Value of the first entry whose Id matches, without checking Released. A
		/// released entry that was not removed is still found until Store reuses it. The returned
		/// ddf is the cached object itself. Null means either no match or a null Value.
		/// </summary>
		public ddf Find(long id)
		{
			BeginWrite();
			try
			{
				ObjectCacheEntry entry = null;
				for (int i = 0; i < entries.Count; i++)
				{
					if ((entries[i] as ObjectCacheEntry).Id == id)
					{
						entry = entries[i] as ObjectCacheEntry;
						break;
					}
				}

				if (entry != null)
				{
					return entry.Value;
				}
				else
				{
					return null;
				}
			}
			finally
			{
				EndWrite();
			}
		}

		/// <summary>
		/// Marks the first entry with this id as released. With maxEntries 100, releasing an id
		/// while the list holds 101 entries removes that entry and leaves 100. At 100 entries or
		/// fewer, the entry stays in place for Store to reuse. An unknown id changes nothing.
		/// </summary>
		public void Release(long id)
		{
			BeginWrite();
			try
			{
				for (int i = 0; i < entries.Count; i++)
				{
					ObjectCacheEntry entry = entries[i] as ObjectCacheEntry;
					if (entry.Id == id)
					{
						entry.Released = true;
						if (entries.Count > maxEntries)
						{
							if (entry.Value != null)
							{
								object oldValue = entry.Value;
								Qe.G(ref oldValue);
							}

							// The value and the entry go through Qe.G before RemoveAt. The loop
							// breaks right after, so removing at i cannot disturb indexes still to
							// be visited.
							object oldEntry = entry;
							Qe.G(ref oldEntry);
							entries.RemoveAt(i);
						}
						break;
					}
				}
			}
			finally
			{
				EndWrite();
			}
		}

		/// <summary>
		/// Passes each entry's non-null Value, then the entry itself, through Qe.G, and then
		/// empties the list. The lock is held across both steps, so no Store can run in between.
		/// </summary>
		public void ClearEntries()
		{
			BeginWrite();
			try
			{
				for (int i = 0; i < entries.Count; i++)
				{
					ObjectCacheEntry entry = entries[i] as ObjectCacheEntry;
					if (entry.Value != null)
					{
						object oldValue = entry.Value;
						Qe.G(ref oldValue);
					}

					object oldEntry = entry;
					Qe.G(ref oldEntry);
				}
				entries.Clear();
			}
			finally
			{
				EndWrite();
			}
		}
	}

	/// <summary>
	/// Record for one cache slot. Released marks a slot that Store may overwrite with a new id and
	/// value.
	/// </summary>
	internal sealed class ObjectCacheEntry
	{
		protected internal ObjectCache owner;
		protected internal long id;
		protected internal ddf cachedValue;
		protected internal bool released;

		public ObjectCache Owner
		{
			set { this.owner = value; }
		}

		public long Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		public ddf Value
		{
			get { return this.cachedValue; }
			set { this.cachedValue = value; }
		}

		public bool Released
		{
			get { return this.released; }
			set { this.released = value; }
		}

		public ObjectCacheEntry()
		{
		}
	}
	#endregion

	/// <summary>
	/// Holds vendor and firmware strings plus two integers. The constructor starts the strings
	/// empty, capabilities at 33 and requiredLockCount at 0.
	/// </summary>
	public class VendorInfo : Qm
	{
		protected internal string internationalVendorId;
		protected internal string vendorIdentification;
		protected internal string firmwareDateStr;
		protected internal string firmwareRevision;
		protected internal System.Int32 capabilities;
		protected internal System.Int32 requiredLockCount;
		public override Qm vS()
		{
			return new VendorInfo();
		}

		/// <summary>
		/// Copies all six fields from source after the type check. Copying the string references is
		/// enough because .NET strings are immutable.
		/// </summary>
		public override void YB(Qm source)
		{
			if (!(source is VendorInfo))
			{
				Qe.Q();
			}
			
			internationalVendorId = ((VendorInfo)source).internationalVendorId;
			vendorIdentification = ((VendorInfo)source).vendorIdentification;
			firmwareDateStr = ((VendorInfo)source).firmwareDateStr;
			firmwareRevision = ((VendorInfo)source).firmwareRevision;
			capabilities = ((VendorInfo)source).capabilities;
			requiredLockCount = ((VendorInfo)source).requiredLockCount;
		}

		public string GetInternationalVendorId()
		{
			return this.internationalVendorId;
		}

		public void SetInternationalVendorId(string value)
		{
			this.internationalVendorId = value;
		}

		public string GetVendorIdentification()
		{
			return this.vendorIdentification;
		}

		public void SetVendorIdentification(string value)
		{
			this.vendorIdentification = value;
		}

		public string GetFirmwareDateStr()
		{
			return this.firmwareDateStr;
		}

		public void SetFirmwareDateStr(string value)
		{
			this.firmwareDateStr = value;
		}

		public string GetFirmwareRevision()
		{
			return this.firmwareRevision;
		}

		public void SetFirmwareRevision(string value)
		{
			this.firmwareRevision = value;
		}

		public System.Int32 GetCapabilities()
		{
			return this.capabilities;
		}

		public void SetCapabilities(System.Int32 value)
		{
			this.capabilities = value;
		}

		public System.Int32 GetRequiredLockCount()
		{
			return this.requiredLockCount;
		}

		public void SetRequiredLockCount(System.Int32 value)
		{
			this.requiredLockCount = value;
		}

		public string InternationalVendorId
		{
            get { return GetInternationalVendorId(); }
            set { SetInternationalVendorId(value); }
		}

		public string VendorIdentification
		{
            get { return GetVendorIdentification(); }
            set { SetVendorIdentification(value); }
		}

		public string FirmwareDateStr
		{
            get { return GetFirmwareDateStr(); }
            set { SetFirmwareDateStr(value); }
		}

		public string FirmwareRevision
		{
            get { return GetFirmwareRevision(); }
            set { SetFirmwareRevision(value); }
		}

		public System.Int32 Capabilities
		{
            get { return GetCapabilities(); }
            set { SetCapabilities(value); }
		}

		/// <summary>
		/// Read-only as a property. Changes go through SetRequiredLockCount or through the field
		/// itself.
		/// </summary>
		public System.Int32 RequiredLockCount
		{
            get { return GetRequiredLockCount(); }
		}
		
		public VendorInfo() : base()
		{
			internationalVendorId = "";
			vendorIdentification = "";
			firmwareDateStr = "";
			firmwareRevision = "";
			capabilities = 33;
			requiredLockCount = 0;
		}

		public override void vo()
		{
			base.vo();
		}
	}

	#region SAML
	/// <summary>
	/// Holds service-provider metadata as strings, with each certificate kept only as a SHA-256
	/// hash string. Most values arrive through LoadFrom.
	/// </summary>
	public class SAMLServiceProviderData : Qm
	{
		protected internal dtw updatedHandler;
		protected internal string contactPerson;
		protected internal string encryptionCertificateHash;
		protected internal string encryptionMethods;
		protected internal string entityID;
		protected internal int index;
		protected internal string nameIDFormats;
		protected internal string organizationDisplayName;
		protected internal string organizationName;
		protected internal string organizationURL;
		protected internal string organizationLang;
		protected internal int signatureValidationResult;
		protected internal bool signed;
		protected internal string metaSigningCertificateHash;
		protected internal string signingCertificateHash;
		protected internal string tag;

		public override Qm vS()
		{
			return new SAMLServiceProviderData();
		}

		public override void YB(Qm source)
		{
			if (!(source is SAMLServiceProviderData))
			{
				Qe.Q();
			}
		}

		public void Prepare()
		{
		}

		public string GetContactPerson()
		{
			return this.contactPerson;
		}

		public void SetContactPerson(string value)
		{
			this.contactPerson = value;
		}

		public string GetEncryptionCertificateHash()
		{
			return encryptionCertificateHash;
		}

		public void SetEncryptionCertificateHash(string value)
		{
			encryptionCertificateHash = value;
		}

		public string GetEncryptionMethods()
		{
			return encryptionMethods;
		}

		public void SetEncryptionMethods(string value)
		{
			encryptionMethods = value;
		}

		public string GetEntityID()
		{
			return entityID;
		}

		public void SetEntityID(string value)
		{
			entityID = value;
		}

		public int GetIndex()
		{
			return index;
		}

		public void SetIndex(int value)
		{
			index = value;
		}

		public string GetNameIDFormats()
		{
			return this.nameIDFormats;
		}

		public void SetNameIDFormats(string value)
		{
			this.nameIDFormats = value;
		}

		public string GetOrganizationDisplayName()
		{
			return this.organizationDisplayName;
		}

		public void SetOrganizationDisplayName(string value)
		{
			this.organizationDisplayName = value;
		}

		public string GetOrganizationName()
		{
			return this.organizationName;
		}

		public void SetOrganizationName(string value)
		{
			this.organizationName = value;
		}

		public string GetOrganizationURL()
		{
			return organizationURL;
		}

		public void SetOrganizationURL(string value)
		{
			organizationURL = value;
		}

		public string GetOrganizationLang()
		{
			return organizationLang;
		}

		public void SetOrganizationLang(string value)
		{
			organizationLang = value;
		}

		public int GetSignatureValidationResult()
		{
			return signatureValidationResult;
		}

		public bool GetSigned()
		{
			return signed;
		}

		public string GetMetaSigningCertificateHash()
		{
			return metaSigningCertificateHash;
		}

		public string GetSigningCertificateHash()
		{
			return signingCertificateHash;
		}

		public void SetSigningCertificateHash(string value)
		{
			signingCertificateHash = value;
		}

		public string GetTag()
		{
			return tag;
		}

		public void SetTag(string value)
		{
			tag = value;
		}

		/// <summary>
		/// GetReserved returns null in every case, and SetReserved keeps nothing.
		/// </summary>
		public string GetReserved()
		{
			return null;
		}

		public void SetReserved(string value)
		{
		}

		/// <summary>
		/// Strings start empty rather than null, so the getters return no null before a setter or
		/// LoadFrom runs. signatureValidationResult starts at 1.
		/// </summary>
		public SAMLServiceProviderData() : base()
		{
			this.contactPerson = "";
			encryptionCertificateHash = "";
			encryptionMethods = "";
			entityID = "";
			index = 0;
			this.nameIDFormats = "";
			this.organizationDisplayName = "";
			this.organizationName = "";
			organizationURL = "";
			organizationLang = "";
			signatureValidationResult = 1;
			signed = false;
			metaSigningCertificateHash = "";
			signingCertificateHash = "";
			tag = "";
		}

		public override void vo()
		{
			base.vo();
		}

		/// <summary>
		/// Overwrites every field from info. info must not be null, because its members are read
		/// without a guard.
		/// </summary>
		public void LoadFrom(SBSAMLIdentityProvider.TElSAMLServiceProviderInfo info)
		{
			this.contactPerson = info.ContactPerson;
			if (info.EncryptionCertificate != null)
			{
				// Each certificate is reduced to its SHA-256 digest, turned into a byte array and
				// then into a string by BinaryToString. A missing certificate yields an empty
				// string, so callers can detect absence by checking for empty.
				encryptionCertificateHash = SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray256(info.EncryptionCertificate.GetHashSHA256()));
			}
			else
			{
				encryptionCertificateHash = "";
			}

			if (info.SigningCertificate != null)
			{
				signingCertificateHash = SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray256(info.SigningCertificate.GetHashSHA256()));
			}
			else
			{
				signingCertificateHash = "";
			}

			encryptionMethods = info.EncryptionMethods;
			entityID = info.EntityID;
			// Index and tag are reset here rather than read from info, so a caller that sets Index
			// must do so after LoadFrom.
			index = 0;
			this.nameIDFormats = info.NameIDFormats;
			this.organizationDisplayName = info.OrganizationDisplayName;
			this.organizationName = info.OrganizationName;
			organizationURL = info.OrganizationURL;
			organizationLang = info.OrganizationLang;
			// The provider's validation result is mapped to an int through dtu.jY.
			signatureValidationResult = dtu.jY(info.SignatureValidationResult);
			signed = info.Signed;
			// The metadata signing hash is filled only when the metadata is signed and also
			// carries a certificate. If Signed is true but no certificate is present, the hash
			// stays empty.
			if (info.Signed && info.MetaSigningCertificate != null)
			{
				metaSigningCertificateHash = SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray256(info.MetaSigningCertificate.GetHashSHA256()));
			}
			else
			{
				metaSigningCertificateHash = "";
			}

			tag = "";
		}

		public string ContactPerson
		{
			get { return GetContactPerson(); }
		}

		public string EncryptionCertificateHash
		{
			get { return GetEncryptionCertificateHash(); }
		}

		public string EntityID
		{
			get { return GetEntityID(); }
		}

		public int Index
		{
			set { SetIndex(value); }
		}

		public string OrganizationDisplayName
		{
			get { return GetOrganizationDisplayName(); }
		}

		public string OrganizationName
		{
			get { return GetOrganizationName(); }
		}

		public string OrganizationURL
		{
			get { return GetOrganizationURL(); }
		}

		public string OrganizationLang
		{
			get { return GetOrganizationLang(); }
		}

		public string SigningCertificateHash
		{
			get { return GetSigningCertificateHash(); }
		}

		/// <summary>
		/// Handlers are merged with Delegate.Combine and taken out with Delegate.Remove. Removing
		/// the last handler leaves updatedHandler null.
		/// </summary>
		public event dtw Updated
		{
			add { updatedHandler = System.Delegate.Combine(updatedHandler, value) as dtw; }
			remove { updatedHandler = System.Delegate.Remove(updatedHandler, value) as dtw; }
		}
	}
	#endregion

	/// <summary>
	/// List of dtp elements with an indexer that forwards to GetItem. It follows the same vn, vU
	/// and Ya pattern as KMIPObjectList.
	/// </summary>
	public class ObjectItemList : QC, System.Collections.IList
	{
		public override QC vn()
		{
			return new ObjectItemList();
		}

		public override Qm vU()
		{
			return new dtp();
		}

		public dtp GetItem(int Index)
		{
			return (dtp)Q(Index);
		}

		public ObjectItemList() : base()
		{
		}

		public override void vo()
		{
			base.vo();
		}

		public override void Ya(QC source)
		{
			if (!(source is ObjectItemList))
			{
				Qe.Q();
			}

			base.Ya(source);
		}

		public dtp this[int Index]
		{
			get { return GetItem(Index); }
		}
	}

	#region HTTPS client
	/// <summary>
	/// Plain record of one HTTP request: URL and host, content type, method, body bytes and a
	/// Handled flag. No logic in this file acts on it.
	/// </summary>
	internal sealed class PendingHttpRequest
	{
		public string Url;
		public string Host;
		public string ContentType;
		public SBHTTPSCommon.TSBHTTPMethod Method;
		public bool Handled;
		public byte[] Data;

		public PendingHttpRequest()
		{
		}
	}
	#endregion

	internal sealed class CertificateStoreEntry
	{
		public SBCustomCertStorage.TElMemoryCertStorage Storage;
		public long Id;
		public string Name;

		public void Load(long id, string name, ddH certificates)
		{
			// Each Load creates a new memory storage with no owner component, replacing any
			// earlier one. A null certificates list leaves the new storage empty.
			Storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			if (certificates != null)
			{
				for (int i = 0; i < certificates.Count; i++)
				{
					// Each element's fL() result is cast to TElX509Certificate, so every element
					// must yield an X509 certificate or the cast throws. The second Add argument
					// is false.
					Storage.Add((SBX509.TElX509Certificate)certificates.E(i).fL(), false);
				}
			}

			this.Id = id;
			Name = name;
		}

		public void Release()
		{
			// Storage goes through Qe.G by reference and is then set to null whatever came back,
			// so the entry holds no storage after Release.
			object storage = Storage;
			Qe.G(ref storage);
			Storage = (SBCustomCertStorage.TElMemoryCertStorage)storage;
			Storage = null;
		}

		public CertificateStoreEntry()
		{
		}
	}

	#region ASiC
	/// <summary>
	/// Empty type that carries only its aQ attribute and a parameterless constructor.
	/// </summary>
	[aQ("ASiCExtractionMode")]
	public class ASiCExtractionModeType
	{
		public ASiCExtractionModeType()
		{}
	}

	/// <summary>
	/// List of dta elements. Its base is vu, yet vn, vU and Ya use QC and Qm as in the other lists,
	/// and the indexer forwards to GetItem.
	/// </summary>
	[aO("ASiCSignatureList", "ASiCSignature")]
	public class ASiCSignatureList : vu, System.Collections.IList
	{
		public override QC vn()
		{
			return new ASiCSignatureList();
		}

		public override Qm vU()
		{
			return new dta();
		}

		public dta GetItem(int Index)
		{
			return (dta)Q(Index);
		}
		
		public ASiCSignatureList() : base()
		{
		}
		
		public override void vo()
		{
			base.vo();
		}
		
		public override void Ya(QC source)
		{
			if (!(source is ASiCSignatureList))
			{
				Qe.Q();
			}
			
			base.Ya(source);
		}

		public dta this[int Index]
		{
			get { return GetItem(Index); }
		}
	}
	#endregion
}
