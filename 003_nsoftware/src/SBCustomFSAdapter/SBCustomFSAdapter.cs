using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;

namespace SBCustomFSAdapter
{
    /// <summary>
    /// Holds attributes of a file or folder in a file system adapter.
    /// </summary>
    public class TElVFSEntryInformation : SBBaseClasses.TSBDisposableBase
    {
        protected internal int FAccessMode;
        protected internal int FAttributes;
        protected internal DateTime FDateAccessed;
        protected internal DateTime FDateCreated;
        protected internal DateTime FDateModified;
        protected internal TSBFileType FFileType;
        protected internal string FName;
        protected internal string FFullName;
        protected internal string FOwnerName;
        protected internal long FSize;

        public override void Destroy()
        {
            // The three name strings are released before the base teardown; the date, size and
            // numeric fields need no release.
            SBUtils.__Global.ReleaseString(ref FName);
            SBUtils.__Global.ReleaseString(ref FFullName);
            SBUtils.__Global.ReleaseString(ref FOwnerName);
            base.Destroy();
        }

        /// <summary>
        /// Copies every attribute from Source through the property setters, so the name strings are
        /// shared rather than duplicated. Source must not be null.
        /// </summary>
        public void Assign(TElVFSEntryInformation Source)
        {
            this.AccessMode = Source.AccessMode;
            this.Attributes = Source.Attributes;
            this.DateAccessed = Source.DateAccessed;
            this.DateCreated = Source.DateCreated;
            this.DateModified = Source.DateModified;
            this.FileType = Source.FileType;
            this.Name = Source.Name;
            this.FullName = Source.FullName;
            this.OwnerName = Source.OwnerName;
            this.Size = Source.Size;
        }

        #region Properties

        /// <summary>
        /// Access mode (if any) for the file or folder.
        /// </summary>
        public int AccessMode { get { return FAccessMode; } set { FAccessMode = value; } }
        /// <summary>
        /// Attributes of the item (file or folder).
        /// </summary>
        public int Attributes { get { return FAttributes; } set { FAttributes = value; } }
        /// <summary>
        /// Date and time the file or folder was last accessed (opened).
        /// </summary>
        public DateTime DateAccessed { get { return FDateAccessed; } set { FDateAccessed = value; } }
        /// <summary>
        /// Date and time the file or folder was created.
        /// </summary>
        public DateTime DateCreated { get { return FDateCreated; } set { FDateCreated = value; } }
        /// <summary>
        /// Date and time the file or folder was last modified.
        /// </summary>
        public DateTime DateModified { get { return FDateModified; } set { FDateModified = value; } }
        /// <summary>
        /// Type of item: file or folder 
        /// </summary>
        public TSBFileType FileType { get { return FFileType; } set { FFileType = value; } }
        /// <summary>
        /// Name of the item (file or folder), without path.
        /// </summary>
        public string Name { get { return FName; } set { FName = value; } }
        /// <summary>
        /// Item's name, including path.
        /// </summary>
        public string FullName { get { return FFullName; } set { FFullName = value; } }
        /// <summary>
        /// Owner name (if any) for the file or folder.
        /// </summary>
        public string OwnerName { get { return FOwnerName; } set { FOwnerName = value; } }
        /// <summary>
        /// Size of the file or folder.
        /// </summary>
        public long Size { get { return FSize; } set { FSize = value; } }

        #endregion
    }
}

namespace SBArcZip
{
	#region TElZipStrongEncryptionSignatureInfo

	/// <summary>
	/// A digital signature extension in strongly encrypted archives.
	/// </summary>
	public class TElZipStrongEncryptionSignatureInfo : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBZipEntities.TElZipEntitySignatureExtension FSignatureExtension;
		protected internal SBRDN.TElRelativeDistinguishedName FIssuer;
		protected internal byte[] FSerialNumber;
		protected internal byte[] FSignatureData;
		protected internal uint FHashAlgorithm;
		protected internal byte[] FContentHash;
		protected internal SBX509.TElX509Certificate FSigningCertificate;

		/// <summary>
		/// Fills issuer, serial number, signature bytes and hash algorithm from
		/// FSignatureExtension, which must already hold the extension data. Any signing certificate
		/// found earlier is dropped, and ContentHash is left untouched.
		/// </summary>
		protected internal void LoadFromExtension()
		{
			SBASN1Tree.TElASN1ConstrainedTag ASN1Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				byte[] IssuerAndSerial = FSignatureExtension.IssuerName;
				// The issuer buffer must parse as exactly one constructed ASN.1 element; an empty
				// or null buffer, several top-level elements or a primitive element all raise
				// error 124959.
				if (!ASN1Tag.LoadFromBuffer(IssuerAndSerial, 0, IssuerAndSerial != null ? IssuerAndSerial.Length : 0) || (ASN1Tag.Count != 1) || !ASN1Tag.GetField(0).IsConstrained)
					throw (new SBZipUtils.EElZipError(124959, "Invalid signature data"));

				// The second argument is passed as false to the issuer loader; if parsing the
				// issuer fails, the same invalid-data error is raised.
				if (!FIssuer.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)ASN1Tag.GetField(0), false))
					throw (new SBZipUtils.EElZipError(124959, "Invalid signature data"));

				// The serial number and signature are stored in reverse byte order in the
				// extension, so both are flipped before being exposed. For example, stored bytes
				// 01 02 03 become 03 02 01.
				FSerialNumber = SBZipUtils.__Global.ReverseBuffer(FSignatureExtension.SerialNumber);
				FSignatureData = SBZipUtils.__Global.ReverseBuffer(FSignatureExtension.Signature);
				FHashAlgorithm = FSignatureExtension.HashAlgorithm;
				// Cleared on every load so that a certificate matched to a previous signature
				// cannot remain attached to the new one.
				FSigningCertificate = null;
			}
			finally
			{
				// The temporary tag is freed even when parsing throws, so a failed load leaks no
				// ASN.1 tree.
				object TagObject = ASN1Tag;
				SBUtils.__Global.FreeAndNil(ref TagObject);
			}
		}

		/// <summary>
		/// Creates the instance of the class.
		/// </summary>
		public TElZipStrongEncryptionSignatureInfo()
		{
			FIssuer = new SBRDN.TElRelativeDistinguishedName();
			FSignatureExtension = new SBZipEntities.TElZipEntitySignatureExtension();
			// The arrays start out empty rather than null, so callers can read their length before
			// anything is loaded. ContentHash stays unset until it is assigned.
			FSerialNumber = SBUtils.__Global.EmptyArray();
			FSignatureData = SBUtils.__Global.EmptyArray();
			FHashAlgorithm = 0;
			FSigningCertificate = null;
		}

		/// <summary>
		/// Releases all the resources held by the class.
		/// </summary>
		public override void Destroy() 
		{
			object Obj = FIssuer;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FIssuer = null;
			Obj = FSignatureExtension;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSignatureExtension = null;
			SBUtils.__Global.ReleaseArray(ref FSerialNumber);
			SBUtils.__Global.ReleaseArray(ref FSignatureData);
			SBUtils.__Global.ReleaseArray(ref FContentHash);
			// The signing certificate is only set to null and not freed here, since it is supplied
			// from outside through the property.
			FSigningCertificate = null;

			base.Destroy();
		}

		/// <summary>
		/// Contains the Issuer of the signer's certificate.
		/// </summary>
		public SBRDN.TElRelativeDistinguishedName Issuer { get { return FIssuer; } }

		/// <summary>
		/// Contains the serial number of the signer's certificate.
		/// </summary>
		public byte[] SerialNumber { get { return FSerialNumber; } }

		/// <summary>
		/// Contains the data signature itself.
		/// </summary>
		public byte[] SignatureData { get { return FSignatureData; } }

		/// <summary>
		/// Contains the hashing algorithm identifier.
		/// </summary>
		public uint HashAlgorithm { get { return FHashAlgorithm; } }

		/// <summary>
		/// Contains the hash value of the TElZipEntity contents.
		/// </summary>
		public byte[] ContentHash { get { return FContentHash; } set { FContentHash = value; } }

		/// <summary>
		/// Contains the signer's certificate.
		/// </summary>
		public SBX509.TElX509Certificate SigningCertificate { get { return FSigningCertificate; } set { FSigningCertificate = value; } }
	}
	#endregion
}
