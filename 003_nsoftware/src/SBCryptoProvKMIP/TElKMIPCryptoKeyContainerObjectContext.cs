/*
 * Describes one KMIP object by its unique identifier, object type, key ID, subject, issuer and
 * list of links, and answers type questions about it. The constructor runs the byte arrays through
 * CloneArray and fills a list of its own from the caller's links. Destroy releases that list. The
 * properties only return the stored fields.
 */
using SBBaseClasses;
using SBStringList;

namespace SBCryptoProvKMIP
{
	internal class TElKMIPCryptoKeyContainerObjectContext : TSBDisposableBase
	{
		protected internal string FUniqueIdentifier;
		protected internal TSBKMIPCryptoObjectType FObjectType;
		protected internal byte[] FKeyID;
		protected internal byte[] FSubject;
		protected internal byte[] FIssuer;
		protected internal TElStringList FLinks;
		
		public TElKMIPCryptoKeyContainerObjectContext(string UniqueIdentifier, TSBKMIPCryptoObjectType ObjectType, byte[] KeyID, byte[] Subject, byte[] Issuer, TElStringList Links)
		{
			FUniqueIdentifier = UniqueIdentifier;
			FObjectType = ObjectType;
			FKeyID = SBBufferUtils.__Global.CloneArray(KeyID);
			FSubject = SBBufferUtils.__Global.CloneArray(Subject);
			FIssuer = SBBufferUtils.__Global.CloneArray(Issuer);
			// A list of its own means Destroy frees only this list, never the caller's Links.
			FLinks = new TElStringList();
			FLinks.Assign(Links);
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object by ref, so the field goes through a local and is written
			// back, which leaves FLinks null.
			object links = FLinks;
			SBUtils.__Global.FreeAndNil(ref links);
			FLinks = (TElStringList)links;
		}

		public bool IsKeyObject()
		{
			// cotSymKey or cotPrivKey is true here; otherwise the next line tests cotPubKey. For
			// example, cotCert fails both tests and gives false.
			bool isSymOrPriv = (FObjectType != TSBKMIPCryptoObjectType.cotSymKey) ? FObjectType == TSBKMIPCryptoObjectType.cotPrivKey : true;
			bool r = (!isSymOrPriv) ? FObjectType == TSBKMIPCryptoObjectType.cotPubKey : true;
			return r;
		}

		public bool IsAsymmetricKeyObject()
		{
			// True only for cotPrivKey or cotPubKey.
			bool r = (FObjectType != TSBKMIPCryptoObjectType.cotPrivKey) ? FObjectType == TSBKMIPCryptoObjectType.cotPubKey : true;
			return r;
		}

		public bool IsSymmetricKeyObject()
		{
			bool r = FObjectType == TSBKMIPCryptoObjectType.cotSymKey;
			return r;
		}

		public bool IsCertificateObject()
		{
		    bool r = FObjectType == TSBKMIPCryptoObjectType.cotCert;
		    return r;
		}

		public bool IsDataObject()
		{
		    bool r = FObjectType == TSBKMIPCryptoObjectType.cotData;
		    return r;
		}

		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
		}

		public TSBKMIPCryptoObjectType ObjectType
		{
			get { return FObjectType; }
		}

		public byte[] KeyID
		{
			get { return FKeyID; }
		}

		public byte[] Subject
		{
			get { return FSubject; }
		}

		public byte[] Issuer
		{
			get { return FIssuer; }
		}

		public TElStringList Links
		{
			get { return FLinks; }
		}
	}

}
