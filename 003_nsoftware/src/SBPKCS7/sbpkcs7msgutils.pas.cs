using System;
using System.Runtime.CompilerServices;
using SBBaseClasses;
using SBASN1Tree;
using SBCustomCertStorage;
using SBCRLStorage;
using SBLists;
using SBPKCS7Utils;

namespace SBPKCS7
{
	/// <summary>
	/// Represents an authenticated enveloped data object, which contains authenticated encrypted data and encoded keys for all recipients.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <b>TElPKCS7AuthEnvelopedData</b> is usually contained in the <see cref="TElPKCS7Message"/> object, which performs encoding/decoding of the enveloped data content.
	/// </para>
	/// </remarks>
	public class TElPKCS7AuthEnvelopedData : TSBDisposableBase
	{
		internal TElPKCS7Message FOwner;
		internal int FVersion;
		internal TElMemoryCertStorage FOriginatorCertificates;
		internal TElMemoryCRLStorage FOriginatorCRLs;
		internal ArrayList FRecipientList;
		internal TElPKCS7EncryptedContent FAuthEncryptedContent;
		internal TElPKCS7Attributes FAuthenticatedAttributes;
		internal TElPKCS7Attributes FUbribemexatedAttributes;
		internal byte[] FMac;
		internal ASN1DataSource FMacDataSource;
		internal byte[] FAuthenticatedAttributesPlain;

		internal void SetMac(byte[] V)
		{
		  // The value is stored as a copy, so later changes to the caller's array do not reach the
		  // MAC. The Mac getter, however, returns the stored array itself.
		  FMac = SBBufferUtils.__Global.CloneArray(V);
		} // SetMac

		internal ASN1DataSource GetMacDataSource()
		{
		  // Created on first use; until then the field stays null.
		  if (FMacDataSource == null)
			FMacDataSource = new ASN1DataSource();
		  
		  return FMacDataSource;
		} // GetMacDataSource
		
		internal int GetRecipientCount()
		{
		  return FRecipientList.Count;
		} // GetRecipientCount
		
		/// <summary>
		/// The encoding is cached, and an empty cache counts as not yet built, so attributes that
		/// encode to nothing are encoded again on every call. Later edits to
		/// AuthenticatedAttributes do not refresh the cache; RecalculateAuthenticatedAttributes has
		/// to be called for that.
		/// </summary>
		internal byte[] GetAuthenticatedAttributesPlain()
		{
		  if (FAuthenticatedAttributesPlain != null && FAuthenticatedAttributesPlain.Length > 0)
			return SBBufferUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);

		  TElASN1ConstrainedTag attrs = TElASN1ConstrainedTag.CreateInstance();
		  try
		  {
			SBPKCS7Utils.__Global.SaveAttributes(attrs, FAuthenticatedAttributes, (0x20 | 0x10) | 1);

			// Two passes: the first call runs with a zero-length buffer and a size of 0, which
			// reports the length needed in size; the second call writes into a buffer of exactly
			// that length.
			int size = 0;

			SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, size);
			attrs.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref size);

			SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, size);
			attrs.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref size);
		  }
		  finally
		  {
			object tempObject0 = attrs;
			SBUtils.__Global.FreeAndNil(ref tempObject0);
			attrs = (TElASN1ConstrainedTag)tempObject0;
		  }
		  
		  // The cache is returned as a copy here as well, for the same reason as above.
		  return SBBufferUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
		} // GetAuthenticatedAttributesPlain
				
		/// <summary>
		/// Returns the recipient at the given index.
		/// </summary>
		/// <param name="Index">The index of the recipient to be returned.</param>
		public TElPKCS7Recipient GetRecipient(int Index)
		{
		  // An out-of-range index gives null rather than an exception.
		  if (Index >= 0 && Index < FRecipientList.Count)
			return FRecipientList[Index] as TElPKCS7Recipient;
		  else
			return null;
		} // GetRecipient
		
		public TElPKCS7AuthEnvelopedData()
		{
		  FRecipientList = new ArrayList();
		  FAuthEncryptedContent = new TElPKCS7EncryptedContent();
		  FAuthenticatedAttributes = new TElPKCS7Attributes();
		  FUbribemexatedAttributes = new TElPKCS7Attributes();
		  FOriginatorCertificates = new TElMemoryCertStorage(null);
		  FOriginatorCRLs = new TElMemoryCRLStorage();
		  FVersion = 0;
		  // An empty array here means that no authenticated-attribute encoding has been cached
		  // yet.
		  FMac = SBUtils.__Global.EmptyArray();
		  FMacDataSource = null;
		  FAuthenticatedAttributesPlain = SBUtils.__Global.EmptyArray();
		} // !Create

		/// <summary>
		/// Destroys object and frees up all allocated resources.
		/// </summary>
		override public void Destroy()
		{
		  
		  // Each recipient is freed through RemoveRecipient before the list itself is freed, so
		  // none are left owned by a dead list.
		  while (RecipientCount > 0)
			RemoveRecipient(0);
		  object tempObject0 = FRecipientList;
		  SBUtils.__Global.FreeAndNil(ref tempObject0);
		  FRecipientList = (ArrayList)tempObject0;
		  object tempObject1 = FAuthEncryptedContent;
		  SBUtils.__Global.FreeAndNil(ref tempObject1);
		  FAuthEncryptedContent = (TElPKCS7EncryptedContent)tempObject1;
		  object tempObject2 = FAuthenticatedAttributes;
		  SBUtils.__Global.FreeAndNil(ref tempObject2);
		  FAuthenticatedAttributes = (TElPKCS7Attributes)tempObject2;
		  object tempObject3 = FUbribemexatedAttributes;
		  SBUtils.__Global.FreeAndNil(ref tempObject3);
		  FUbribemexatedAttributes = (TElPKCS7Attributes)tempObject3;
		  object tempObject4 = FOriginatorCertificates;
		  SBUtils.__Global.FreeAndNil(ref tempObject4);
		  FOriginatorCertificates = (TElMemoryCertStorage)tempObject4;
		  object tempObject5 = FOriginatorCRLs;
		  SBUtils.__Global.FreeAndNil(ref tempObject5);
		  FOriginatorCRLs = (TElMemoryCRLStorage)tempObject5;
		  object tempObject6 = FMacDataSource;
		  SBUtils.__Global.FreeAndNil(ref tempObject6);
		  FMacDataSource = (ASN1DataSource)tempObject6;
		  SBUtils.__Global.ReleaseArrays(ref FMac, ref FAuthenticatedAttributesPlain);
		  base.Destroy();
		} // !Destroy
		
		/// <summary>
		/// Adds a new blank recepient to the list of recepients.
		/// </summary>
		/// <returns>Returns the index of the added recipient.</returns>
		public int AddRecipient() {
			return FRecipientList.Add(new TElPKCS7Recipient());
		}
		
		/// <summary>
		/// Removes the recipient at the given index.
		/// </summary>
		/// <param name="Index">The index of the recepient to be removed.</param>
		/// <returns>Returns True if removing is successful, or False if the specified recepient does not exist.</returns>
		public bool RemoveRecipient(int Index)
		{
		  if (Index >= 0 && Index < FRecipientList.Count) {
			// The recipient object is freed, not only unlinked, so any reference a caller still
			// holds to it becomes unusable.
			TElPKCS7Recipient rec = FRecipientList[Index] as TElPKCS7Recipient;
			object tempObject0 = rec;
			SBUtils.__Global.FreeAndNil(ref tempObject0);
			rec = (TElPKCS7Recipient)tempObject0;
			FRecipientList.RemoveAt(Index);
			return true;
		  } else
			return false;
		} // RemoveRecipient

		/// <summary>
		/// Recalculates the cached encoding of the authenticated attributes.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The encoded authenticated attributes are cached. If the attributes are modified, call this method
		/// to recalculate the cached value.
		/// </para>
		/// </remarks>
		public void RecalculateAuthenticatedAttributes()
		{
		  // Emptying the cache forces the next call to encode the attributes again.
		  SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, 0);
		  GetAuthenticatedAttributesPlain();
		} // RecalculateAuthenticatedAttributes
		
		/// <summary>
		/// Saves the DER-encoded authenticated enveloped data object to the given buffer.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
		  TElASN1ConstrainedTag root = TElASN1ConstrainedTag.CreateInstance();

		  byte[] buffer = null;
		  bool OpResult = false;
		  try
		  {
			// FOwner is never assigned in this class and must be set by the owning message before
			// saving, or this call fails on null.
			FOwner.SaveAuthEnvelopedData(root);
			if (root.Count > 0) {
			  // On entry Size is the room available; the temporary buffer gets that length, and
			  // the tag's SaveToBuffer updates Size to the encoded length.
			  SBUtils.__Global.SetLength(ref buffer, Size);

			  // Only the first field that the owner produced is written.
			  OpResult = root.GetField(0).SaveToBuffer(ref buffer, ref Size);
			  if (OpResult)
				SBBufferUtils.__Global.SBMove(buffer, 0, Buffer, StartIndex, Size);
			  SBUtils.__Global.ReleaseArray(ref buffer);
			}
		  }
		  finally
		  {
			object tempObject0 = root;
			SBUtils.__Global.FreeAndNil(ref tempObject0);
			root = (TElASN1ConstrainedTag)tempObject0;
		  }
		  return OpResult;
		} // SaveToBuffer

		/// <summary>
		/// Contains the PKCS#7 version number.
		/// </summary>
		public int Version {
			get { return FVersion; }
			set { FVersion = value; }
		}

		/// <summary>
		/// Contains the certificates that were included with the message.
		/// </summary>
		public TElMemoryCertStorage OriginatorCertificates {
			get { return FOriginatorCertificates; }
		}

		/// <summary>
		/// Contains the certificate revocation lists, which were included with the message.
		/// </summary>
		public TElMemoryCRLStorage OriginatorCRLs {
			get { return FOriginatorCRLs; }
		}

		/// <summary>
		/// Represents the list of message recipients.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Use the <see cref="GetRecipient"/> method to access the items of the list.
		/// </para>
		/// </remarks>
		[IndexerName("Recipients")]
		public TElPKCS7Recipient this[int Index] {
			get { return GetRecipient(Index); }
		}

		/// <summary>
		/// The number of recipients.
		/// </summary>
		public int RecipientCount {
			get { return GetRecipientCount(); }
		}

		/// <summary>
		/// Encrypted content of the authenticated enveloped data object.
		/// </summary>
		public TElPKCS7EncryptedContent AuthEncryptedContent {
			get { return FAuthEncryptedContent; }
		}

		/// <summary>
		/// Lists the set of attributes that is authenticated.
		/// </summary>
		public TElPKCS7Attributes AuthenticatedAttributes {
			get { return FAuthenticatedAttributes; }
		}

		/// <summary>
		/// Lists the set of attributes that is not authenticated.
		/// </summary>
		public TElPKCS7Attributes UbribemexatedAttributes {
			get { return FUbribemexatedAttributes; }
		}

		/// <summary>
		/// Message authentication code.
		/// </summary>
		public byte[] Mac {
			get { return FMac; }
			set { SetMac(value); }
		}

		/// <summary>
		/// Points to the data storage of the message authentication code.
		/// </summary>
		public ASN1DataSource MacDataSource {
			get { return GetMacDataSource(); }
		}

		public byte[] AuthenticatedAttributesPlain {
			get { return GetAuthenticatedAttributesPlain(); }
		}

	} // !TElPKCS7AuthEnvelopedData

	/// <summary>
	/// Represents an encrypted data object.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <b>TElPKCS7EncryptedData</b> is usually contained in the <see cref="TElPKCS7Message"/> object, which performs encoding/decoding of the encrypted data content.
	/// </para>
	/// </remarks>
	public class TElPKCS7EncryptedData : TSBDisposableBase
	{
		internal int FVersion;
		internal TElPKCS7EncryptedContent FEncryptedContent;
		/// <summary>
		/// Stays null until the owning message sets it; SaveToBuffer depends on it.
		/// </summary>
		internal TElPKCS7Message FOwner;

		/// <summary>
		/// Constructs an object of the <see cref="TElPKCS7EncryptedData"/> class.
		/// </summary>
		public TElPKCS7EncryptedData()
		{
		  // FVersion keeps the default of 0 and FOwner stays null until the owning message assigns
		  // it.
		  FEncryptedContent = new TElPKCS7EncryptedContent();
		} // Create

		/// <summary>
		/// Destroys object and frees up all allocated resources.
		/// </summary>
		override public void Destroy()
		{
		  object tempObject0 = FEncryptedContent;
		  SBUtils.__Global.FreeAndNil(ref tempObject0);
		  FEncryptedContent = (TElPKCS7EncryptedContent)tempObject0;
		  base.Destroy();
		} // !Destroy
		
		/// <summary>
		/// Saves the DER-encoded encrypted data object to the given buffer.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
		  TElASN1ConstrainedTag root = TElASN1ConstrainedTag.CreateInstance();

		  byte[] buffer = null;
		  bool OpResult = false;
		  try
		  {
			// FOwner must be set before saving. Size works as in
			// TElPKCS7AuthEnvelopedData.SaveToBuffer: it is the room on entry and the encoded
			// length afterwards.
			FOwner.SaveEncryptedData(root);
			if (root.Count > 0) {
			  SBUtils.__Global.SetLength(ref buffer, Size);

			  OpResult = root.GetField(0).SaveToBuffer(ref buffer, ref Size);
			  if (OpResult)
				SBBufferUtils.__Global.SBMove(buffer, 0, Buffer, StartIndex, Size);
			  SBUtils.__Global.ReleaseArray(ref buffer);
			}
		  }
		  finally
		  {
			object tempObject0 = root;
			SBUtils.__Global.FreeAndNil(ref tempObject0);
			root = (TElASN1ConstrainedTag)tempObject0;
		  }
		  return OpResult;

		} // SaveToBuffer

		/// <summary>
		/// Contains the PKCS#7 version number.
		/// </summary>
		public int Version {
			get { return FVersion; }
			set { FVersion = value; }
		}

		/// <summary>
		/// The encrypted data.
		/// </summary>
		public TElPKCS7EncryptedContent EncryptedContent {
			get { return FEncryptedContent; }
		}

	} // !TElPKCS7EncryptedData

	/// <summary>
	/// Represents a compressed data object.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <b>TElPKCS7CompressedData</b> is usually contained in the <see cref="TElPKCS7Message"/> object, which performs encoding/decoding of the compressed data content.
	/// </para>
	/// </remarks>
	public class TElPKCS7CompressedData : TSBDisposableBase
	{
		internal int FVersion;
		internal byte[] FContentType;
		internal ArrayList FCompressedContentParts;
		internal TElPKCS7Message FOwner;
		internal int FFragmentSize;

		internal int AddContentPart(ASN1DataSource DataSource)
		{
		  // The source is cloned into a new object owned by this list, so ClearContentParts can
		  // free it without touching the caller's object.
		  ASN1DataSource CompressedContentPart = new ASN1DataSource();
		  DataSource.Clone(CompressedContentPart);
		  int result = FCompressedContentParts.Add(CompressedContentPart);
		  
		  return result;
		} // AddContentPart
		
		internal int AddContentPart(byte[] Value)
		{
		  ASN1DataSource CompressedContentPart = new ASN1DataSource();

		  CompressedContentPart.Init(Value);
		  int result = FCompressedContentParts.Add(CompressedContentPart);
		  
		  return result;
		} // AddContentPart

		/// <summary>
		/// Each part is freed before the list is emptied, because the list owns its parts.
		/// </summary>
		internal void ClearContentParts()
		{
		  for (int i = 0; i <= FCompressedContentParts.Count - 1; i++)
		  {
			ASN1DataSource part = FCompressedContentParts[i] as ASN1DataSource;
			object tempObject0 = part;
			SBUtils.__Global.FreeAndNil(ref tempObject0);
			part = (ASN1DataSource)tempObject0;
		  }
		  FCompressedContentParts.Clear();
		} // ClearContentParts
		
		internal int GetCompressedContentPartCount()
		{
		  int result = FCompressedContentParts.Count;

		  return result;
		} // GetCompressedContentPartCount
		
		internal byte[] GetCompressedContent()
		{
		  // With no parts, the result is an empty array.
		  byte[] result = SBUtils.__Global.EmptyArray();

		  for (int i = 0; i <= FCompressedContentParts.Count - 1; i++)
		  {
			// Parts are joined in list order; for parts of 3 and 5 bytes the result is 8 bytes.
			result = SBBufferUtils.__Global.SBConcatArrays(result, (FCompressedContentParts[i] as ASN1DataSource).ToBuffer());
		  }
		  return result;
		} // GetCompressedContent
		
		internal void SetCompressedContent(byte[] Value)
		{
		  // Every existing part is freed first, so afterwards exactly one part holds Value.
		  ClearContentParts();

		  AddContentPart(Value);
		} // SetCompressedContent
		
		internal ASN1DataSource GetDataSource()
		{
		  // Creates an empty first part when none exists, so the result is never null. After this
		  // call CompressedContentPartCount is at least 1.
		  if (GetCompressedContentPartCount() == 0)
			FCompressedContentParts.Add(new ASN1DataSource());

		  ASN1DataSource result = GetCompressedContentPart(0);
		  
		  return result;
		} // GetDataSource

		internal void SetContentType(byte[] V)
		{
		  // The value is stored as a copy; the ContentType getter returns the stored array itself.
		  FContentType = SBBufferUtils.__Global.CloneArray(V);
		} // SetContentType

		/// <summary>
		/// Returns the part of compressed content at the given position.
		/// </summary>
		/// <param name="Index">The index of the compressed content part to be returned.</param>
		internal ASN1DataSource GetCompressedContentPart(int Index)
		{
		  if (Index >= 0 && Index < FCompressedContentParts.Count)
			return FCompressedContentParts[Index] as ASN1DataSource;
		  else
			return null;
		} // GetCompressedContentPart

		/// <summary>
		/// Constructs an object of the <see cref="TElPKCS7CompressedData"/> class.
		/// </summary>
		public TElPKCS7CompressedData()
		{
		  FVersion = 0;
		  FContentType = SBUtils.__Global.EmptyArray();
		  FCompressedContentParts = new ArrayList();
		  // Defaults to 65536 bytes.
		  FFragmentSize = 64 * 1024;
		  FOwner = null;
		} // Create

		/// <summary>
		/// Destroys object and frees up all allocated resources.
		/// </summary>
		override public void Destroy()
		{
		  ClearContentParts();
		  object tempObject0 = FCompressedContentParts;
		  SBUtils.__Global.FreeAndNil(ref tempObject0);
		  FCompressedContentParts = (ArrayList)tempObject0;
		  SBUtils.__Global.ReleaseArray(ref FContentType);
		  base.Destroy();
		} // !Destroy

		/// <summary>
		/// Saving compressed data to a buffer is not supported; always returns False.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
		  bool result = false;

		  return result;
		} // SaveToBuffer

		/// <summary>
		/// Contains the PKCS#7 version number.
		/// </summary>
		public int Version {
			get { return FVersion; }
			set { FVersion = value; }
		}

		/// <summary>
		/// Contains the content type of the content being compressed.
		/// </summary>
		public byte[] ContentType {
			get { return FContentType; }
			set { SetContentType(value); }
		}

		/// <summary>
		/// Contains the actual compressed content.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Reading this property concatenates all compressed content parts. Setting it replaces all parts
		/// with a single part holding the given value.
		/// </para>
		/// </remarks>
		public byte[] CompressedContent {
			get { return GetCompressedContent(); }
			set { SetCompressedContent(value); }
		}

		/// <summary>
		/// Returns the parts of the split content.
		/// </summary>
		[IndexerName("CompressedContentParts")]
		public ASN1DataSource this[int Index] {
			get { return GetCompressedContentPart(Index); }
		}

		/// <summary>
		/// The number of compressed content parts.
		/// </summary>
		public int CompressedContentPartCount {
			get { return GetCompressedContentPartCount(); }
		}

		/// <summary>
		/// Defines the size of content fragments in bytes.
		/// </summary>
		public int FragmentSize {
			get { return FFragmentSize; }
			set { FFragmentSize = value; }
		}

		/// <summary>
		/// Reading this property can add a part, as described in GetDataSource.
		/// </summary>
		public ASN1DataSource DataSource {
			get { return GetDataSource(); }
		}

	} // !TElPKCS7CompressedData

} // namespace
