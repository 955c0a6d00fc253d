using System;
using SBBaseClasses;
using SBUtils;
using SBBufferUtils;
using SBCustomCertStorage;
using SBASN1Tree;
using SBOCSPStorage;
using SBCRLStorage;
using SBLists;


namespace SBPKCS7
{
	/// <summary>
    /// Provides a central means for managing PKCS7SignedAndEnveloped data types.
    /// </summary>
	public class TElPKCS7SignedAndEnvelopedData : TSBDisposableBase, IElPKCS7SignedDataCommon
    	{
		/// <summary>
		/// Context-specific constructed tags [0] and [1], which carry the certificate and CRL
		/// blocks.
		/// </summary>
		private const int SB_ASN1_A0 = 160;
		private const int SB_ASN1_A1 = 161;

		internal int FVersion;
		
		internal ArrayList FRecipientList;

		internal ArrayList FSignerList;

		internal TElPKCS7EncryptedContent FEncryptedContent;

		/// <summary>
		/// Message that encodes the storages; it must be set before SerializeCertsAndCRLs runs with
		/// a non-empty storage.
		/// </summary>
		internal TElPKCS7Message FOwner;

		/// <summary>
		/// Related certificate storage.
		/// </summary>
		internal TElMemoryCertStorage FCertStorage;

		///<summary>
		/// Related CRL storage instance.
		/// </summary>
		internal TElMemoryCRLStorage FCRLStorage;

		/// <summary>
		/// Related OCSP storage instance.
		/// </summary>
		internal TElOCSPResponseStorage FOCSPStorage;

		/// <summary>
		/// Contains pre-encoded [0] element of SignedData (if available).
		/// </summary>
		internal byte[] FEncodedCertificates;

		/// <summary>
		/// Contains pre-encoded [1] element of SignedData (if available).
		/// </summary>
		internal byte[] FEncodedCRLs;

		/// <summary>
		/// Enveloped content prefix (for detached stream output).
		/// </summary>
		internal byte[] FEnvelopedContentPrefix;

		/// <summary>
		/// Enveloped content postfix (for detached stream output).
		/// </summary>
		internal byte[] FEnvelopedContentPostfix;

		/// <summary>
		/// Indicates whether to preserve cached elements when saving
		/// the message.
		/// </summary>
		internal bool FPreserveCachedElements;

		internal void SerializeCertsAndCRLs()
		{
			// Cached encodings are kept only when the flag is set and at least one of them is
			// non-empty. If both are null or empty, both are rebuilt even with the flag set.
			if (((FEncodedCertificates != null && FEncodedCertificates.Length > 0) ||
				(FEncodedCRLs != null && FEncodedCRLs.Length > 0)) && FPreserveCachedElements)
				return;

			// One tag is reused for both blocks; Clear below empties it before the CRL block is
			// built.
			var parent = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (FCertStorage.Count > 0)
				{
					FOwner.SaveCertificates(FCertStorage, parent);
					// Set after filling so the encoded block carries the [0] tag.
					parent.TagId = SB_ASN1_A0;
					var tmpLength = 0;
					// The first pass sizes the buffer and the second writes it. The second
					// SetLength trims to the length actually written, and CloneArray leaves the
					// field holding its own array.
					parent.SaveToBuffer(ref FEncodedCertificates, 0, ref tmpLength);
					SBUtils.__Global.SetLength(ref FEncodedCertificates, tmpLength);
					parent.SaveToBuffer(ref FEncodedCertificates, 0, ref tmpLength);
					SBUtils.__Global.SetLength(ref FEncodedCertificates, tmpLength);
					FEncodedCertificates = SBBufferUtils.__Global.CloneArray(FEncodedCertificates);
				}
				else
					FEncodedCertificates = SBUtils.__Global.EmptyArray();

				parent.Clear();
				// The [1] block is built when either CRLs or OCSP responses are held.
				if (FCRLStorage.Count > 0 || FOCSPStorage.Count > 0)
				{
					FOwner.SaveCRLs(FCRLStorage, FOCSPStorage, parent);
					parent.TagId = SB_ASN1_A1;
					var tmpLength = 0;
					parent.SaveToBuffer(ref FEncodedCRLs, 0, ref tmpLength);
					SBUtils.__Global.SetLength(ref FEncodedCRLs, tmpLength);
					parent.SaveToBuffer(ref FEncodedCRLs, 0, ref tmpLength);
					SBUtils.__Global.SetLength(ref FEncodedCRLs, tmpLength);
					FEncodedCRLs = SBBufferUtils.__Global.CloneArray(FEncodedCRLs);
				}
				else
					FEncodedCRLs = SBUtils.__Global.EmptyArray();
			}
			finally
			{
				object o;
				o = parent; SBUtils.__Global.FreeAndNil(ref o); parent = (TElASN1ConstrainedTag)o;
			}
		}
		// Serialize certificates and CRLs if preserveCachedElements = false.
		//It is important to call this method BEFORE attributes are serialized,
		// as certain attributes depend on this serialization.

		internal byte[] GetContentType()
		{
			// Returns the stored array itself, while the setter stores a clone, so later changes
			// to the caller's array don't reach this object.
			byte[] Result = FEncryptedContent.FContentType;
			return Result;
		}
		byte[] IElPKCS7SignedDataCommon.GetContentType()
        {
            return GetContentType();
        }

		internal void SetContentType(byte[] V)
		{
			FEncryptedContent.FContentType = SBBufferUtils.__Global.CloneArray(V);
		}
		void IElPKCS7SignedDataCommon.SetContentType(byte[] V)
        {
            SetContentType(V);
        }

		/// <summary>
		/// The storages are handed out by reference. This object owns them and frees them in
		/// Destroy, so they must not be used after it is destroyed.
		/// </summary>
		internal TElMemoryCertStorage GetCertificates()
		{
			TElMemoryCertStorage Result = FCertStorage;
			return Result;
		}
		TElMemoryCertStorage IElPKCS7SignedDataCommon.GetCertificates()
        {
            return GetCertificates();
        }

		internal TElMemoryCRLStorage GetCRLs()
		{
			TElMemoryCRLStorage Result = FCRLStorage;
			return Result;
		}
		TElMemoryCRLStorage IElPKCS7SignedDataCommon.GetCRLs()
        {
            return GetCRLs();
        }

		internal TElOCSPResponseStorage GetOCSPs()
		{
			TElOCSPResponseStorage Result = FOCSPStorage;
			return Result;
		}
		TElOCSPResponseStorage IElPKCS7SignedDataCommon.GetOCSPs()
        {
            return GetOCSPs();
        }

		internal byte[] GetEncodedCertificates()
		{
			byte[] Result = FEncodedCertificates;
			return Result;
		}
		byte[] IElPKCS7SignedDataCommon.GetEncodedCertificates()
        {
            return GetEncodedCertificates();
        }

		internal byte[] GetEncodedCRLs()
		{
			byte[] Result = FEncodedCRLs;
			return Result;
		}
		byte[] IElPKCS7SignedDataCommon.GetEncodedCRLs()
        {
            return GetEncodedCRLs();
        }

		internal byte[] GetEnvelopedContentPrefix()
		{
			byte[] Result = FEnvelopedContentPrefix;
			return Result;
		}
		byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPrefix()
        {
            return GetEnvelopedContentPrefix();
        }

		internal byte[] GetEnvelopedContentPostfix()
		{
			byte[] Result = FEnvelopedContentPostfix;
			return Result;
		}
		byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPostfix()
        {
            return GetEnvelopedContentPostfix();
        }

		internal byte[] GetEnvelopedContentPrefixDER()
		{
			// This type has no DER prefix; this is always an empty array.
			byte[] Result = SBUtils.__Global.EmptyArray();
			return Result;
		}
		byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPrefixDER()
        {
            return GetEnvelopedContentPrefixDER();
        }

		internal int GetSignerCount()
		{
			int Result = FSignerList.Count;
			return Result;
		}
		int IElPKCS7SignedDataCommon.GetSignerCount()
        {
            return GetSignerCount();
        }

		internal int GetRecipientCount()
		{
			int Result = FRecipientList.Count;
			return Result;
		}

		/// <summary>
		/// Creates an instance of TElPKCS7SignedAndEnvelopedData class.
		/// </summary>
		public TElPKCS7SignedAndEnvelopedData() : base()
		{
			// The encoded certificate and CRL fields stay null until SerializeCertsAndCRLs runs,
			// while prefix and postfix start as empty arrays.
			FEncryptedContent = new TElPKCS7EncryptedContent();
			FCertStorage = new TElMemoryCertStorage(null);
			FCRLStorage = new TElMemoryCRLStorage();
			FOCSPStorage = new TElOCSPResponseStorage();
			FPreserveCachedElements = false;

			FRecipientList = new ArrayList();
			FSignerList = new ArrayList();

			FEnvelopedContentPrefix = SBUtils.__Global.EmptyArray();
			FEnvelopedContentPostfix = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Destroys an instance of TElPKCS7SignedAndEnvelopedData class.
		/// </summary>
		public override void Destroy()
		{
			object tmp;

			// Each recipient and signer is freed before it is removed, since the lists own them.
			// The lists themselves are freed only after they are emptied.
			tmp = FEncryptedContent; SBUtils.__Global.FreeAndNil(ref tmp); FEncryptedContent = (TElPKCS7EncryptedContent)tmp;

			TElPKCS7Recipient recipient;
			TElPKCS7Signer signer;

			while (FRecipientList.Count > 0)
			{
				recipient = (TElPKCS7Recipient)(FRecipientList[0] as TElPKCS7Recipient);
				tmp = recipient; SBUtils.__Global.FreeAndNil(ref tmp); recipient = (TElPKCS7Recipient)tmp;
				FRecipientList.RemoveAt(0);
			}

			while (FSignerList.Count > 0)
			{
				signer = (TElPKCS7Signer)(FSignerList[0] as TElPKCS7Signer);
				tmp = signer; SBUtils.__Global.FreeAndNil(ref tmp); signer = (TElPKCS7Signer)tmp;
				FSignerList.RemoveAt(0);
			}

			tmp = FCertStorage; SBUtils.__Global.FreeAndNil(ref tmp); FCertStorage = (TElMemoryCertStorage)tmp;
			tmp = FCRLStorage; SBUtils.__Global.FreeAndNil(ref tmp); FCRLStorage = (TElMemoryCRLStorage)tmp;
			tmp = FOCSPStorage; SBUtils.__Global.FreeAndNil(ref tmp); FOCSPStorage = (TElOCSPResponseStorage)tmp;

			tmp = FRecipientList; SBUtils.__Global.FreeAndNil(ref tmp); FRecipientList = (ArrayList)tmp;
			tmp = FSignerList; SBUtils.__Global.FreeAndNil(ref tmp); FSignerList = (ArrayList)tmp;

			SBUtils.__Global.ReleaseArrays(ref FEncodedCertificates, ref FEncodedCRLs, ref FEnvelopedContentPrefix, ref FEnvelopedContentPostfix);

			base.Destroy();
		}

		/// <summary>
		/// Returns the specified recipient info.
		/// </summary>
		/// <param name="Index">Zero-based index of the recipient info to obtain.</param>
		/// <returns>TElPKCS7Recipient object at the specified index, or null if index is out of range.</returns>
		public TElPKCS7Recipient  GetRecipient(int Index) 
		{
			TElPKCS7Recipient  result;
			if (Index < FRecipientList.Count) 
				result = (TElPKCS7Recipient)(FRecipientList[Index] as TElPKCS7Recipient);
			else 
				result = null;
			return result;
		}

		/// <summary>
		/// Returns the specified signer info.
		/// </summary>
		/// <param name="Index">Zero-based index of the signer info to obtain.</param>
		/// <returns>TElPKCS7Signer object at the specified index, or null if index is out of range.</returns>
		public TElPKCS7Signer  GetSigner(int Index)
		{
			TElPKCS7Signer  result;
			if (Index < FSignerList.Count)
				result = (TElPKCS7Signer)(FSignerList[Index] as TElPKCS7Signer);
			else 
				result = null;
			return result;
		}

		/// <summary>
		/// Adds new recipient and returns the index of the new element.
		/// </summary>
		/// <returns>Zero-based index of the recipient info added.</returns>
		public int AddRecipient() 
		{
			// The list owns the new recipient; it is freed by RemoveRecipient or Destroy.
			int result = FRecipientList.Add(new TElPKCS7Recipient());
			return result;
		}

		/// <summary>
		/// Adds new signer and returns the index of the new element.
		/// </summary>
		/// <returns>Zero-based index of the signer info added.</returns>
		public int AddSigner() 
		{
			int result = FSignerList.Add(new TElPKCS7Signer());
			return result;
		}

		/// <summary>
		/// Removes the recipient info at the specified position.
		/// </summary>
		/// <param name="Index">Zero-based index of the recipient info to remove.</param>
		/// <returns>True if recipient info was removed, False if index is out of range.</returns>
		public bool RemoveRecipient(int Index)
		{
			TElPKCS7Recipient  r;
			object tmp;
			bool result;
			if (Index < FRecipientList.Count) 
			{
				r = (TElPKCS7Recipient)(FRecipientList[Index] as TElPKCS7Recipient);
				// The recipient is freed, not just unlinked, so a reference obtained earlier from
				// GetRecipient or the indexer must not be used afterwards. Later indexes shift
				// down by one.
				tmp = r; SBUtils.__Global.FreeAndNil(ref tmp); r = (TElPKCS7Recipient)tmp;
				FRecipientList.RemoveAt(Index);
				result = true;
			}
			else 
				result = false;
			return result;
		}

		/// <summary>
		/// Removes the signer info at the specified position.
		/// </summary>
		/// <param name="Index">Zero-based index of the signer info to remove.</param>
		/// <returns>True if signer info was removed, False if index is out of range.</returns>
		public bool RemoveSigner(int Index)
		{
			TElPKCS7Signer  s;
			object tmp;
			bool result;
			if (Index < FSignerList.Count)
			{
				s = (TElPKCS7Signer)(FSignerList[Index] as TElPKCS7Signer);
				// The signer is freed as well, so earlier references to it become unusable and
				// later indexes shift down by one.
				tmp = s; SBUtils.__Global.FreeAndNil(ref tmp); s = (TElPKCS7Signer)tmp;
				FSignerList.RemoveAt(Index);
				result = true;
			}
			else 
				result = false;
			return result;
		}

		public void PreSerialize(bool SerializeContent, bool SerializeCertsAndCrls)
		{
			// Only certificates and CRLs are prepared here, and only on request; the
			// cached-element rule in SerializeCertsAndCRLs still applies.
			if (SerializeCertsAndCrls)
				SerializeCertsAndCRLs();
		}

		/// <summary>
        /// Indicates the version of the SignedAndEnveloped data structure.
        /// </summary>
        public int Version
        {
            get
            {
                return FVersion;
            }

            set
            {
	            FVersion = value;
            }
        }
        
        /// <summary>
        /// Indicates the type of data over which the signatures are created.
        /// This is always OID_PKCS7_DATA if only a detached signature is present.
        /// This can be OID_PKCS7_DATA or any other value if the signed content is also embedded.
        /// </summary>
        public byte[] ContentType
        {
            get
            {
                return GetContentType();
            }
            set
            {
                SetContentType(value);
            }
        }

        /// <summary>
        /// Allows one to access Recipients from the underlying recipient list by index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Recipients")]
        public TElPKCS7Recipient this[int Index]
        {
            get
            {
				TElPKCS7SignedAndEnvelopedData This = this;
                // Returns null for an index at or past RecipientCount.
                return This.GetRecipient(Index);
            }
        }

        /// <summary>
        /// Allows one to access Signers from the underlying signer list by index.
        /// </summary>
        public TElPKCS7Signer get_Signers(int Index)
        {
            return GetSigner(Index);
        }

        /// <summary>
        /// Indicates the amount of recipients present in the underlying recipient list.
        /// </summary>
        public int RecipientCount
        {
            get
            {
				TElPKCS7SignedAndEnvelopedData This = this;
                return This.GetRecipientCount();
            }
        }

        /// <summary>
        /// Returns the encrypted content of the PKCS7 signed and envelop structure.
        /// </summary>
        public TElPKCS7EncryptedContent EncryptedContent
        {
            get { return FEncryptedContent; }
        }

        /// <summary>
        /// Certificates stored for this message.
        /// </summary>
        public TElMemoryCertStorage Certificates
        {
            get
            {
                return GetCertificates();
            }
        }

        /// <summary>
        /// CRLs stored for this message.
        /// </summary>
        public TElMemoryCRLStorage CRLs
        {
            get
            {
                return GetCRLs();
            }
        }

        /// <summary>
        /// OCSPs stored for this message.
        /// </summary>
        public TElOCSPResponseStorage OCSPs
        {
            get
            {
                return GetOCSPs();
            }
        }

        /// <summary>
        /// Returns the encoded presentation of certificates stored for this message.
        /// </summary>
        public byte[] EncodedCertificates
        {
            get
            {
	            return GetEncodedCertificates();
            }
        }

        /// <summary>
        /// Returns the encoded representation of CRLs stored for this message.
        /// </summary>
        public byte[] EncodedCRLs
        {
            get
            {
	            return GetEncodedCRLs();
            }
        }
        
        /// <summary>
        /// Returns the content prefix when stream I/O methods are used.
        /// </summary>
        public byte[] EnvelopedContentPrefix
        {
            get
            {
	            return GetEnvelopedContentPrefix();
            }
        }

        /// <summary>
        /// Returns the content postfix when stream I/O methods are used.
        /// </summary>
        public byte[] EnvelopedContentPostfix
        {
            get
            {
	            return GetEnvelopedContentPostfix();
            }
        }

        public byte[] EnvelopedContentPrefixDER
        {
            get
            {
	            return GetEnvelopedContentPrefixDER();
            }
        }

        /// <summary>
        /// Indicates the amount of signers present in the underlying signer list.
        /// </summary>
        public int SignerCount
        {
            get
            {
				TElPKCS7SignedAndEnvelopedData This = this;
	            return This.GetSignerCount();
            }
        }

		/// <summary>
		/// When true and a cached encoding is non-empty, SerializeCertsAndCRLs keeps the cached
		/// bytes even if the storages have changed since.
		/// </summary>
		public bool PreserveCachedElements
		{
			get { return FPreserveCachedElements; }
			set { FPreserveCachedElements = value;  }
		}
   	}
}
