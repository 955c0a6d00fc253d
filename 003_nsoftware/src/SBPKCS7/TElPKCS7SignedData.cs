namespace SBPKCS7
{
using System.IO;
using SBASN1Tree;
using System;
#region PKCS#7 SignedData

/// <summary>
/// <para>implements PKCS#7 signed data message.</para>
/// </summary>
public class TElPKCS7SignedData : SBBaseClasses.TSBDisposableBase, IElPKCS7SignedDataCommon
{
	private const int SB_ASN1_SEQUENCE = 0x30;
	private const int SB_ASN1_OBJECT = 0x06;
	private const int SB_ASN1_OCTETSTRING = 0x04;
	/// <summary>
	/// 0xA0 and 0xA1 are the context-specific constructed tags [0] and [1].
	/// </summary>
	private const int SB_ASN1_A0 = 0xA0;
	private const int SB_ASN1_A1 = 0xA1;

	internal int FVersion;
	internal SBLists.ArrayList FSignerList;

	internal SBCustomCertStorage.TElMemoryCertStorage FCertStorage;

	internal SBCRLStorage.TElMemoryCRLStorage FCRLStorage;

	internal SBOCSPStorage.TElOCSPResponseStorage FOCSPStorage;
	internal TElPKCS7Message FOwner;
	internal byte[] FEncodedCertificates;
	internal byte[] FEncodedCRLs;
	internal byte[] FEnvelopedContentPrefix;
	internal byte[] FEnvelopedContentPostfix;
	internal byte[] FEnvelopedContentPrefixDER;
	internal byte[] FContentType;
	internal SBLists.ArrayList FContentParts;

	internal MemoryStream FCurrContentSerializationStream;
	internal long FCurrContentSerializationStartOffset;
	internal long FCurrContentSerializationEndOffset;

	internal bool FIsMultipart;
	internal byte[] FRawMultipartContent;
	internal bool FPreserveCachedContent;

	internal bool FPreserveCachedElements;
	internal bool FWriteNullInDigestAlgID;

	/// <summary>
	/// The source is cloned into a new object that the list owns. The caller keeps, and must free,
	/// its own instance.
	/// </summary>
	internal int AddContentPart(ASN1DataSource DataSource)
	{
		ASN1DataSource tmpDataSource = new ASN1DataSource();
		DataSource.Clone(tmpDataSource);
		int result = FContentParts.Add(tmpDataSource);
		return result;
	}

	internal int AddContentPart(byte[] Data)
	{
		ASN1DataSource tmpDataSource = new ASN1DataSource();
		tmpDataSource.Init(Data);
		int result = FContentParts.Add(tmpDataSource);
		return result;
	}

	internal int AddContentPart(byte[] Buffer, int StartIndex, int Size)
	{
		ASN1DataSource tmpDataSource = new ASN1DataSource();
		tmpDataSource.Init(Buffer, StartIndex, Size);
		int result = FContentParts.Add(tmpDataSource);
		return result;
	}

	/// <summary>
	/// <para>Adds a new content data unit for signed data.</para>
	/// </summary>
	/// <returns>
	/// <para>Index of the newly added content unit.</para>
	/// </returns>
	/// <remarks>Data source as returned by <see cref="TElPKCS7SignedData.GetContentPart">GetContentPart</see> should be used to add data to the
	/// content unit.</remarks>
	public int AddContentPart()
	{
		int result = FContentParts.Add(new ASN1DataSource());
		return result;
	}

	internal SBCustomCertStorage.TElMemoryCertStorage GetCertificates()
	{
		SBCustomCertStorage.TElMemoryCertStorage result = FCertStorage;
		return result;
	}
	SBCustomCertStorage.TElMemoryCertStorage IElPKCS7SignedDataCommon.GetCertificates()
	{
		return GetCertificates();
	}

	internal SBCRLStorage.TElMemoryCRLStorage GetCRLs()
	{
		SBCRLStorage.TElMemoryCRLStorage result = FCRLStorage;
		return result;
	}
	SBCRLStorage.TElMemoryCRLStorage IElPKCS7SignedDataCommon.GetCRLs()
	{
		return GetCRLs();
	}

	internal SBOCSPStorage.TElOCSPResponseStorage GetOCSPs()
	{
		SBOCSPStorage.TElOCSPResponseStorage result = FOCSPStorage;
		return result;
	}
	SBOCSPStorage.TElOCSPResponseStorage IElPKCS7SignedDataCommon.GetOCSPs()
	{
		return GetOCSPs();
	}

	internal byte[] GetEncodedCertificates()
	{
		byte[] result = FEncodedCertificates;
		return result;
	}
	byte[] IElPKCS7SignedDataCommon.GetEncodedCertificates()
	{
		return GetEncodedCertificates();
	}

	internal byte[] GetEncodedCRLs()
	{
		byte[] result = FEncodedCRLs;
		return result;
	}
	byte[] IElPKCS7SignedDataCommon.GetEncodedCRLs()
	{
		return GetEncodedCRLs();
	}

	internal byte[] GetEnvelopedContentPrefix()
	{
		byte[] result = FEnvelopedContentPrefix;
		return result;
	}
	byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPrefix()
	{
		return GetEnvelopedContentPrefix();
	}

	internal byte[] GetEnvelopedContentPostfix()
	{
		byte[] result = FEnvelopedContentPostfix;
		return result;
	}
	byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPostfix()
	{
		return GetEnvelopedContentPostfix();
	}

	internal byte[] GetEnvelopedContentPrefixDER()
	{
		byte[] result = FEnvelopedContentPrefixDER;
		return result;
	}
	byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPrefixDER()
	{
		return GetEnvelopedContentPrefixDER();
	}

	internal int GetSignerCount()
	{
		int result = FSignerList.Count;
		return result;
	}
	int IElPKCS7SignedDataCommon.GetSignerCount()
	{
		return GetSignerCount();
	}

	internal int GetContentPartCount()
	{
		int result = FContentParts.Count;
		return result;
	}


	internal byte[] GetContent()
	{
		System.Byte[] tmpBuf;

		// With no parts the result is an empty array. Parts are joined in index order, and each
		// intermediate array is released once it is replaced.
		byte[] result = SBUtils.__Global.EmptyArray();
		
		int idx;
		int upper;
		idx = 0;
		upper = ContentPartCount - 1;
		if (idx <= upper) 
		{
			upper ++;
			do 
			{
				tmpBuf = result;
				result = SBBufferUtils.__Global.SBConcatArrays(result, get_ContentParts(idx).ToBuffer());
				SBUtils.__Global.ReleaseArray(ref tmpBuf);
				idx ++;
			}
			while (idx != upper);
		}
		
		return result;
	}
	
	/// <summary>
	/// Existing parts are freed, so data sources obtained earlier through GetContentPart or
	/// DataSource must not be used afterwards. The value becomes the only part, even when it is
	/// empty.
	/// </summary>
	internal void SetContent(byte[] Value)
	{
		ClearContentParts();
		AddContentPart(Value);
	}

	/// <summary>
	/// Creates an empty first part when there are none, so even the DataSource getter can change
	/// ContentPartCount.
	/// </summary>
	internal ASN1DataSource GetDataSource()
	{
		if (GetContentPartCount() == 0)
		{
			FContentParts.Add(new ASN1DataSource());
		}

		ASN1DataSource result = GetContentPart(0);
		return result;
	}


	internal byte[] GetContentType()
	{
		byte[] result = FContentType;
		return result;
	}
	byte[] IElPKCS7SignedDataCommon.GetContentType()
	{
		return GetContentType();
	}

	internal void SetContentType(byte[] V)
	{
		FContentType = SBBufferUtils.__Global.CloneArray(V);
	}
	void IElPKCS7SignedDataCommon.SetContentType(byte[] V)
	{
		SetContentType(V);
	}

	internal void SerializeCertsAndCRLs()
	{
		TElASN1ConstrainedTag tmpAtags;
		int TagSz;
		System.Byte[] tmpTags = null;

		// Cached encodings are kept only when the preserve flag is on and at least one of them is
		// non-empty. If both are empty, they are rebuilt even with the flag set.
		if (((FEncodedCertificates != null? (Int32)FEncodedCertificates.Length : (Int32)0) > 0 || 
			(FEncodedCRLs != null? (Int32)FEncodedCRLs.Length : (Int32)0) > 0) && FPreserveCachedElements)
		{
			return;
		}

		tmpAtags = TElASN1ConstrainedTag.CreateInstance();
		try
		{
			if (FCertStorage.Count > 0)
			{
				FOwner.SaveCertificates(FCertStorage, tmpAtags);
				// The certificate list is retagged as context-specific [0].
				tmpAtags.TagId = SB_ASN1_A0;
				// The first SaveToBuffer call, with TagSz at 0, is used to learn the needed size.
				// The buffer is resized to it, the second call fills it, and the length is trimmed
				// to what was written.
				TagSz = 0;
				tmpAtags.SaveToBuffer(ref tmpTags, 0, ref TagSz);
				SBUtils.__Global.SetLength(ref tmpTags, TagSz);
				tmpAtags.SaveToBuffer(ref tmpTags, 0, ref TagSz);
				SBUtils.__Global.SetLength(ref tmpTags, TagSz);
				FEncodedCertificates = SBBufferUtils.__Global.CloneArray(tmpTags);
			}
			else
			{
				// An empty array, not null, marks that there are no certificates; the same holds
				// for CRLs below.
				FEncodedCertificates = SBUtils.__Global.EmptyArray();
			}

			// The same tag object is reused for the CRL list, so the certificate fields must be
			// removed first.
			tmpAtags.Clear();
			if (FCRLStorage.Count > 0 || FOCSPStorage.Count > 0)
			{
				FOwner.SaveCRLs(FCRLStorage, FOCSPStorage, tmpAtags);
				// The CRL list is retagged as context-specific [1].
				tmpAtags.TagId = SB_ASN1_A1;
				TagSz = 0;
				tmpAtags.SaveToBuffer(ref tmpTags, 0, ref TagSz);
				SBUtils.__Global.SetLength(ref tmpTags, TagSz);
				tmpAtags.SaveToBuffer(ref tmpTags, 0, ref TagSz);
				SBUtils.__Global.SetLength(ref tmpTags, TagSz);
				FEncodedCRLs = SBBufferUtils.__Global.CloneArray(tmpTags);
			}
			else
			{
				FEncodedCRLs = SBUtils.__Global.EmptyArray();
			}
		}
		finally
		{
			object tmpObj = tmpAtags;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
		}
	}

	internal void SerializeEnvelopedContent()
	{
		TElASN1ConstrainedTag FirstContentTag; 
		TElASN1SimpleTag CurTag;
		int TagSz;
		System.Byte[] tmpTags = null;
		System.Byte[] ContentPrefixBuf = null;
		System.Byte[] ContentPostfixBuf = null;
		object tmpObj;

		FirstContentTag = TElASN1ConstrainedTag.CreateInstance();
		try
		{
			FirstContentTag.TagId = SB_ASN1_SEQUENCE;
			CurTag = (TElASN1SimpleTag)FirstContentTag.GetField(FirstContentTag.AddField(false));
			CurTag.TagId = SB_ASN1_OBJECT;
			// An empty or null content type falls back to the PKCS#7 data OID.
			if ((FContentType != null? (Int32)FContentType.Length : (Int32)0) > 0)
				CurTag.Content = SBBufferUtils.__Global.CloneArray(FContentType);
			else
				CurTag.Content = (byte[])__Global.SB_OID_PKCS7_DATA;

			// Reading DataSource may add an empty first part (see GetDataSource). Only part 0 goes
			// into the encoded content; further parts are not read here.
			if (DataSource.Size > 0)
			{
				// With implicit content the payload sits directly in the [0] tag. Otherwise [0] is
				// constructed and wraps an OCTET STRING that holds the payload.
				if (FOwner.UseImplicitContent)
				{
					CurTag = (TElASN1SimpleTag)FirstContentTag.GetField(FirstContentTag.AddField(false));
					CurTag.TagId = SB_ASN1_A0;
					DataSource.CloneVirtual(CurTag.DataSource);
				}
				else
				{
					TElASN1ConstrainedTag tmpATag = (TElASN1ConstrainedTag)FirstContentTag.GetField(FirstContentTag.AddField(true));
					tmpATag.TagId = SB_ASN1_A0;
					tmpATag.UndefSize = FOwner.UseUndefSize;
					CurTag = (TElASN1SimpleTag)tmpATag.GetField(tmpATag.AddField(false));
					CurTag.TagId = SB_ASN1_OCTETSTRING;
					DataSource.CloneVirtual(CurTag.DataSource);
				}

				// The begin and end handlers record stream positions around the content payload.
				// They must be attached before SaveToStream runs, and the stream field must
				// already be set, because both handlers read its Position.
				CurTag.OnContentWriteBegin += HandleContentTagContentWriteBegin;
				CurTag.OnContentWriteEnd += HandleContentTagContentWriteEnd;
				CurTag.DataSource.SkipVirtualData = true;
				FirstContentTag.UndefSize = FOwner.UseUndefSize;
				// Offsets start at zero. If no handler fires, the prefix comes out empty and the
				// postfix is the whole stream.
				FCurrContentSerializationStartOffset = 0;
				FCurrContentSerializationEndOffset = 0;
				FCurrContentSerializationStream = new MemoryStream();
				try
				{
					FirstContentTag.SaveToStream(FCurrContentSerializationStream);
					// The prefix is every byte written before the content payload began. For
					// example, with a start offset of 19, an end offset of 1043 and a 1045-byte
					// stream, the prefix is the first 19 bytes and the postfix is the last 2.
					SBUtils.__Global.SetLength(ref ContentPrefixBuf, (Int32)FCurrContentSerializationStartOffset);
					FCurrContentSerializationStream.Position = 0;
					SBStreams.__Global.StreamRead(FCurrContentSerializationStream, ContentPrefixBuf, 0, (ContentPrefixBuf != null? (Int32)ContentPrefixBuf.Length : (Int32)0));
					// The postfix runs from the end offset to the end of the stream, so it holds
					// whatever the encoder wrote after the payload.
					SBUtils.__Global.SetLength(ref ContentPostfixBuf, (Int32)(SBStreams.__Global.StreamSize(FCurrContentSerializationStream) - FCurrContentSerializationEndOffset));
					FCurrContentSerializationStream.Position = FCurrContentSerializationEndOffset;
					SBStreams.__Global.StreamRead(FCurrContentSerializationStream, ContentPostfixBuf, 0, (ContentPostfixBuf != null? (Int32)ContentPostfixBuf.Length : (Int32)0));
					FEnvelopedContentPrefix = SBBufferUtils.__Global.CloneArray(ContentPrefixBuf);
					FEnvelopedContentPostfix = SBBufferUtils.__Global.CloneArray(ContentPostfixBuf);
				}
				finally
				{
					tmpObj = FCurrContentSerializationStream;
					SBUtils.__Global.FreeAndNil(ref tmpObj);
					// FreeAndNil leaves tmpObj null, so the field is cleared and the write
					// handlers have no stream outside this block.
					FCurrContentSerializationStream = (MemoryStream)tmpObj;
				}
			}
			else
			{
				// With no content the structure holds only the content type, so the whole encoding
				// is the prefix and the postfix is empty.
				FirstContentTag.UndefSize = FOwner.UseUndefSize;
				TagSz = 0;
				FirstContentTag.SaveToBuffer(ref tmpTags, 0, ref TagSz);
				SBUtils.__Global.SetLength(ref tmpTags, TagSz);
				FirstContentTag.SaveToBuffer(ref tmpTags, 0, ref TagSz);
				SBUtils.__Global.SetLength(ref tmpTags, TagSz);
				FEnvelopedContentPrefix = SBBufferUtils.__Global.CloneArray(tmpTags);
				FEnvelopedContentPostfix = SBUtils.__Global.EmptyArray();
			}
		}
		finally
		{
			tmpObj = FirstContentTag;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
		}
	}

	/// <summary>
	/// Called only while SerializeEnvelopedContent saves to its memory stream; outside that window
	/// the stream field is null.
	/// </summary>
	internal void HandleContentTagContentWriteBegin(object Sender)
	{
		FCurrContentSerializationStartOffset = FCurrContentSerializationStream.Position;
	}
	internal void HandleContentTagContentWriteEnd(object Sender)
	{
		FCurrContentSerializationEndOffset = FCurrContentSerializationStream.Position;
	}


	/// <summary>
	/// <para>Returns the signer with the specified index.</para>
	/// </summary>
	/// <param name="Index">
	/// <para>Index of the signer.</para>
	/// </param>
	[System.Runtime.CompilerServices.SpecialName]
	public TElPKCS7Signer get_Signers(int Index)
	{
		return GetSigner(Index);
	}

	/// <summary>
	/// <para>Returns the content part of the signed data message.</para>
	/// </summary>
	/// <param name="Index">
	/// <para>Index of a content part to return.</para>
	/// </param>
	/// <returns>
	/// <para>The content part.</para>
	/// </returns>
	[System.Runtime.CompilerServices.SpecialName]
	public ASN1DataSource get_ContentParts(int Index)
	{
		ASN1DataSource result;

		TElPKCS7SignedData Self = (TElPKCS7SignedData)this;
		result = Self.GetContentPart(Index);
		return result;
	}

	/// <summary>
	/// <para>Returns the container for the signature and certificate information for the specified signer.</para>
	/// </summary>
	/// <param name="Index">
	/// <para>Index of the signer.</para>
	/// </param>
	/// <returns>
	/// <para>Signer.</para>
	/// </returns>
	public TElPKCS7Signer GetSigner(int Index)
	{
		TElPKCS7Signer result = FSignerList[Index] as TElPKCS7Signer;
		return result;
	}

	/// <summary>
	/// <para>Returns the content part of the signed data message.</para>
	/// </summary>
	/// <param name="Index">
	/// <para>Index of a content part to return.</para>
	/// </param>
	/// <returns>
	/// <para>The content part.</para>
	/// </returns>
	public ASN1DataSource GetContentPart(int Index)
	{
		ASN1DataSource result = FContentParts[Index] as ASN1DataSource;
		return result;
	}

	/// <summary>
	/// <para>Initializes an instance of the class.</para>
	/// </summary>
	public TElPKCS7SignedData()
	{
		// FOwner is not set here. It must be assigned before the serialize or save methods run,
		// because they all call through it.
		FCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
		FCRLStorage = new SBCRLStorage.TElMemoryCRLStorage();
		FOCSPStorage = new SBOCSPStorage.TElOCSPResponseStorage();
		FSignerList = new SBLists.ArrayList();
		FContentParts = new SBLists.ArrayList();
		FIsMultipart = false;
		SBUtils.__Global.SetLength(ref FRawMultipartContent, 0);
		FPreserveCachedContent = false;
		FPreserveCachedElements = false;
		FWriteNullInDigestAlgID = true;
	}

	/// <summary>
	/// <para>Destroys an instance of the class and releases the resources used.</para>
	/// </summary>
	public override void Destroy()
	{
		TElPKCS7SignedData Self = (TElPKCS7SignedData)this;
		// Parts are freed before the list that holds them is freed.
		Self.ClearContentParts();
		object tmpObj = FContentParts;
		SBUtils.__Global.FreeAndNil(ref tmpObj);
		FContentParts = (SBLists.ArrayList)tmpObj;
		tmpObj = FCertStorage;
		SBUtils.__Global.FreeAndNil(ref tmpObj);
		FCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)tmpObj;
		tmpObj = FCRLStorage;
		SBUtils.__Global.FreeAndNil(ref tmpObj);
		FCRLStorage = (SBCRLStorage.TElMemoryCRLStorage)tmpObj;
		tmpObj = FOCSPStorage;
		SBUtils.__Global.FreeAndNil(ref tmpObj);
		FOCSPStorage = (SBOCSPStorage.TElOCSPResponseStorage)tmpObj;
		TElPKCS7Signer CurSigner;
		// The list owns its signers, so each one is freed before removal.
		while (FSignerList.Count > 0)
		{
			CurSigner = FSignerList[0] as TElPKCS7Signer;
			tmpObj = CurSigner;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FSignerList.RemoveAt(0);
		}
		tmpObj = FSignerList;
		SBUtils.__Global.FreeAndNil(ref tmpObj);
		FSignerList = (SBLists.ArrayList)tmpObj;
		SBUtils.__Global.ReleaseArrays(ref FEncodedCertificates, ref FEncodedCRLs, ref FEnvelopedContentPrefix, ref FEnvelopedContentPostfix, ref FContentType, ref FRawMultipartContent);
		base.Destroy();
	}

	/// <summary>
	/// <para>Clears all the content parts in the signed data message.</para>
	/// </summary>
	public void ClearContentParts()
	{
		ASN1DataSource Part;
		object tmpObj;

		int i;
		int upper;
		i = 0;
		upper = FContentParts.Count - 1;
		if (i <= upper) 
		{
			upper ++;
			do 
			{
				// The list owns its parts, so each one is freed before the list is emptied.
				Part = FContentParts[i] as ASN1DataSource;
				tmpObj = Part;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				i ++;
			}
			while (i != upper);
		}
		FContentParts.Clear();
	}

	/// <summary>
	/// <para>Adds the empty signer info to the message, allowing you to further initialize it.</para>
	/// </summary>
	/// <returns>
	/// <para>The index of the added signer.</para>
	/// </returns>
	public int AddSigner()
	{
		int result = FSignerList.Add(new TElPKCS7Signer());
		return result;
	}

	/// <summary>
	/// <para>Deletes the specified signer from the signed data message.</para>
	/// </summary>
	/// <param name="Index">
	/// <para>The index of the signer to remove.</para>
	/// </param>
	/// <returns>
	/// <para>True if the signer was deleted, false otherwise.</para>
	/// </returns>
	public bool RemoveSigner(int Index)
	{
		TElPKCS7Signer S;
		object tmpObj;
		bool result; 

		// Only an index past the end returns false. The removed signer is freed, so any reference
		// obtained from GetSigner becomes invalid.
		if (Index < FSignerList.Count)
		{
			S = FSignerList[Index] as TElPKCS7Signer;
			tmpObj = S;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FSignerList.RemoveAt(Index);
			result = true;
		}
		else
		{
			result = false;
		}

		return result;
	}

	/// <summary>
	/// <para>Serializes the properties of the PKCS#7 structure into a buffer.</para>
	/// </summary>
	/// <param name="Buffer">
	/// <para>The buffer to store the data into.</para>
	/// </param>
	/// <param name="StartIndex">
	/// <para>The offset into the buffer where the first data byte should be stored.</para>
	/// </param>
	/// <param name="Size">
	/// <para>The number of bytes stored in the buffer.</para>
	/// </param>
	/// <returns>
	/// <para>True if serialized successfully, false otherwise.</para>
	/// </returns>
	public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
	{
		bool result = false;
		TElASN1ConstrainedTag SignedData;
		byte[] TmpBuf = null;

		SignedData = TElASN1ConstrainedTag.CreateInstance();
		try
		{
			// The owner builds the full structure into SignedData; only its first field is written
			// out.
			FOwner.SaveSignedData(SignedData);
			// When the owner produces no fields, false is returned and Size is left unchanged.
			if (SignedData.Count > 0)
			{
				// On entry Size is the room available. The encoding goes into a temporary buffer
				// of that length and is copied to Buffer at StartIndex only when the save
				// succeeds, so Buffer must hold StartIndex plus Size bytes.
				SBUtils.__Global.SetLength(ref TmpBuf, Size);
				result = SignedData.GetField(0).SaveToBuffer(ref TmpBuf, ref Size);
				if (result)
					SBBufferUtils.__Global.SBMove(TmpBuf, 0, Buffer, StartIndex, Size);
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
			}
		}
		finally
		{
			object tmpObj = SignedData;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
		}

		return result;
	}



	/// <summary>
	/// <para>Serializes the properties of the PKCS#7 structure into a stream.</para>
	/// </summary>
	/// <param name="Stream">
	/// <para>The stream to save the data to.</para>
	/// </param>
	public void SaveToStream(Stream Stream)
	{
		TElASN1ConstrainedTag SignedData = TElASN1ConstrainedTag.CreateInstance();
		try
		{
			FOwner.SaveSignedData(SignedData);
			// Nothing is written when the owner produced no fields.
			if (SignedData.Count > 0)
			{
				SignedData.GetField(0).SaveToStream(Stream);
			}
		}
		finally
		{
			object tmpObj = SignedData;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
		}
	}

	/// <summary>
	/// <para>Serializes fields' values into internal buffers or data sources.</para>
	/// </summary>
	/// <param name="SerializeContent">
	/// <para>If serialization of enveloped content is desired, this parameter should be set to True.</para>
	/// </param>
	/// <param name="SerializeCertsAndCrls">
	/// <para>If serialization of certificates and CRLs is desired, this parameter should be set to True.</para>
	/// </param>
	public void PreSerialize(bool SerializeContent, bool SerializeCertsAndCrls)
	{
		TElPKCS7SignedData Self = (TElPKCS7SignedData)this;
		if (SerializeCertsAndCrls)
		{
			Self.SerializeCertsAndCRLs();
		}

		if (SerializeContent)
		{
			Self.SerializeEnvelopedContent();
		}
	}

	/// <summary>
	/// <para>Specifies the version of the signed data message as defined in PKCS#7 and CMS specifications.</para>
	/// </summary>
	public int Version
	{
		get
		{
			return this.FVersion;
		}
		set
		{
			this.FVersion = value;
		}
	}

	public int SignerCount
	{
		get
		{
			int result;

			result = this.GetSignerCount();
			return result;
		}
	}

	/// <summary>
	/// <para>Returns the container for digital certificates used in the message.</para>
	/// </summary>
	/// <returns>
	/// <para>A container for digital certificates.</para>
	/// </returns>
	/// <seealso cref="M:SBPKCS7.TElPKCS7Message.Sign">Sign</seealso>
	public SBCustomCertStorage.TElMemoryCertStorage Certificates
	{
		get
		{
			SBCustomCertStorage.TElMemoryCertStorage result;

			result = this.GetCertificates();
			return result;
		}
	}

	/// <summary>
	/// <para>Returns the container for CRLs used in the message.</para>
	/// </summary>
	/// <returns>
	/// <para>A container for CRLs.</para>
	/// </returns>
	/// <seealso cref="M:SBPKCS7.TElPKCS7Message.Sign">Sign</seealso>
	/// <seealso cref="P:SBPKCS7.TElPKCS7Message.AddCRLsToSignedData">AddCRLsToSignedData</seealso>
	public SBCRLStorage.TElMemoryCRLStorage CRLs
	{
		get
		{
			SBCRLStorage.TElMemoryCRLStorage result;

			result = this.GetCRLs();
			return result;
		}
	}

	/// <summary>
	/// <para>Returns the container for OCSP responses used in the message.</para>
	/// </summary>
	/// <returns>
	/// <para>A container for OCSP responses.</para>
	/// </returns>
	/// <seealso cref="M:SBPKCS7.TElPKCS7Message.Sign">Sign</seealso>
	public SBOCSPStorage.TElOCSPResponseStorage OCSPs
	{
		get
		{
			SBOCSPStorage.TElOCSPResponseStorage result;

			result = this.GetOCSPs();
			return result;
		}
	}

	/// <summary>
	/// <para>Specifies the content that was signed.</para>
	/// </summary>
	public byte[] Content
	{
		get
		{
			byte[] result;

			TElPKCS7SignedData Self = (TElPKCS7SignedData)this;
			result = Self.GetContent();
			return result;
		}
		set
		{
			TElPKCS7SignedData Self = (TElPKCS7SignedData)this;
			Self.SetContent(value);
		}
	}

	/// <summary>
	/// <para>Specifies the original type of the data.</para>
	/// </summary>
	public byte[] ContentType
	{
		get
		{
			byte[] result;

			result = this.GetContentType();
			return result;
		}
		set
		{
			this.SetContentType(value);
		}
	}

	/// <summary>
	/// <para>Returns the number of content parts for this signed data message.</para>
	/// </summary>
	public int ContentPartCount
	{
		get
		{
			TElPKCS7SignedData Self = (TElPKCS7SignedData)this;
			int result = Self.GetContentPartCount();
			return result;
		}
	}

	/// <summary>
	/// <para>Returns the first content part of the signed data message.</para>
	/// </summary>
	/// <remarks>Normally this property should be used when the message only contains one content part which is
	/// the most common case.</remarks>
	public ASN1DataSource DataSource
	{
		get
		{
			ASN1DataSource result;

			TElPKCS7SignedData Self = (TElPKCS7SignedData)this;
			result = Self.GetDataSource();
			return result;
		}
	}

	/// <summary>
	/// <para>Returns a buffer containing a DER encoding of certificates in the certificate storage.</para>
	/// </summary>
	public byte[] EncodedCertificates
	{
		get
		{
			byte[] result;

			result = this.GetEncodedCertificates();
			return result;
		}
	}

	/// <summary>
	/// <para>Returns a buffer containing a DER encoding of CRLs in the CRL storage.</para>
	/// </summary>
	public byte[] EncodedCRLs
	{
		get
		{
			byte[] result;

			result = this.GetEncodedCRLs();
			return result;
		}
	}

	/// <summary>
	/// <para>Returns the encoded prefix that precedes the content.</para>
	/// </summary>
	/// <seealso cref="P:SBPKCS7.TElPKCS7SignedData.EnvelopedContentPostfix">EnvelopedContentPostfix</seealso>
	public byte[] EnvelopedContentPrefix
	{
		get
		{
			byte[] result;

			result = this.GetEnvelopedContentPrefix();
			return result;
		}
	}

	/// <summary>
	/// <para>Returns the encoded postfix that follows the content.</para>
	/// </summary>
	/// <seealso cref="P:SBPKCS7.TElPKCS7SignedData.EnvelopedContentPrefix">EnvelopedContentPrefix</seealso>
	public byte[] EnvelopedContentPostfix
	{
		get
		{
			byte[] result;

			result = this.GetEnvelopedContentPostfix();
			return result;
		}
	}

	/// <summary>
	/// <para>Returns the DER-encoded prefix that precedes the content.</para>
	/// </summary>
	public byte[] EnvelopedContentPrefixDER
	{
		get
		{
			byte[] result;

			result = this.GetEnvelopedContentPrefixDER();
			return result;
		}
	}

	/// <summary>
	/// <para>Indicates whether the signed data was loaded from multipart PKCS#7 message.</para>
	/// </summary>
	public bool IsMultipart
	{
		get
		{
			return this.FIsMultipart;
		}
	}

	/// <summary>
	/// <para>Contains the raw content of the multipart message.</para>
	/// </summary>
	/// <remarks>This property is valid only if <see cref="P:SBPKCS7.TElPKCS7SignedData.IsMultipart">IsMultipart</see>
	/// property is set to True.</remarks>
	public byte[] RawMultipartContent
	{
		get
		{
			return this.FRawMultipartContent;
		}
	}

	/// <summary>
	/// <para>Specifies whether the object should preserve the cached content of the message.</para>
	/// </summary>
	public bool PreserveCachedContent
	{
		get
		{
			return this.FPreserveCachedContent;
		}
		set
		{
			this.FPreserveCachedContent = value;
		}
	}

	/// <summary>
	/// <para>Specifies whether the object should preserve cached elements of signed data structures stored in the message.</para>
	/// </summary>
	/// <remarks>If this property is set to True, the object will not refresh the serialized content of the 
	/// certificate list and CRL list - such as <see cref="P:SBPKCS7.TElPKCS7SignedData.EncodedCertificates">EncodedCertificates</see>
	/// and <see cref="P:SBPKCS7.TElPKCS7SignedData.EncodedCRLs">EncodedCRLs</see> properties,
	/// when the message is saved.</remarks>
	/// <seealso cref="P:SBPKCS7.TElPKCS7SignedData.PreserveCachedContent">PreserveCachedContent</seealso>
	public bool PreserveCachedElements
	{
		get
		{
			return this.FPreserveCachedElements;
		}
		set
		{
			this.FPreserveCachedElements = value;
		}
	}
}
#endregion PKCS#7 SignedData
}
