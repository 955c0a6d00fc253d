namespace SBMessages
{
	using System;
	using System.IO;
	using SBTSPClient;
	using SBTypes;

	/// <summary>
	/// Performs timestamping of data using one or more TSP clients.
	/// </summary>
	/// <remarks>
	/// <para>
	/// When using Timestamp method, TElMessageTimestamper generates a timestamp over the provided data block
	/// using the registered TSP clients.
	/// OutBuffer parameter is filled with the created timestamp when the Timestamp method is called. 
	/// OutSize parameter contains the size of the output buffer on input to the Timestamp method, or the size of 
	/// the timestamp on output of the method. If the buffer is not large enough to hold the complete timestamp, 
	/// the error code of 8196 is returned.
	/// </para>
	/// </remarks>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElMessageTimestamper : TElMessageProcessor
	{
		internal bool FIncludeContent;
		internal bool FProtectMetadata;
		internal string FDataURI;
		internal string FFileName;
		internal string FMediaType;
		internal bool FUseUndefSize;
		internal TSBMessageTimestamperTimestampType FTimestampType;
		internal bool FInputIsHash;
		internal SBLists.TSBDisposableObjectList FTSPClientList;

		protected internal TElCustomTSPClient GetTSPClients(int Index) 
		{
			TElCustomTSPClient result;
			
			// An out-of-range index yields null instead of throwing. The indexer and TSPClient,
			// which reads slot 0, both rely on this when the list is empty.
			if (Index < 0 || Index >= FTSPClientList.Count) {
				result = null;
			}
			else {
				result = FTSPClientList[Index] as TElCustomTSPClient;
			}
			return result;
		}

		protected internal int GetTSPClientsCount() 
		{
			int result = FTSPClientList.Count;
			return result;
		}

		protected internal TElCustomTSPClient GetTSPClient() 
		{
			TElCustomTSPClient result = this[0];
			return result;
		}

		/// <summary>
		/// Replaces client 0 if one exists, otherwise appends. The other clients are left in place.
		/// </summary>
		protected internal void SetTSPClient(TElCustomTSPClient Client) 
		{
			if (FTSPClientList.Count > 0) {
				FTSPClientList[0] = Client;
			}
			else {
				this.AddTSPClient(Client);
			}
		}

		/// <summary>
		/// Creates an instance of the TElMessageTimestamper class.
		/// </summary>
		public TElMessageTimestamper(SBBaseClasses.TSBComponentBase AOwner) : base ()
		{
			// Defaults: an RFC 5544 container with the content embedded and undefined ASN.1
			// lengths.
			FUseUndefSize = true;
			FIncludeContent = true;
			FProtectMetadata = false;
			FDataURI = SBStrUtils.__Global.EmptyString;
			FFileName = SBStrUtils.__Global.EmptyString;
			FMediaType = SBStrUtils.__Global.EmptyString;
			FInputIsHash = false;

			FTSPClientList = new SBLists.TSBDisposableObjectList();
			FTimestampType = TSBMessageTimestamperTimestampType.mttRFC5544;
		}

		public TElMessageTimestamper() : this(null)
		{
		}

		/// <summary>
		/// Destroys an instance of the TElMessageTimestamper class.
		/// </summary>
		public override void Destroy()
		{
      // FreeAndNil takes an object by ref, so the field goes through a temporary and is cast back.
      object tmpFTSPClientList = FTSPClientList;
		  SBUtils.__Global.FreeAndNil(ref tmpFTSPClientList);
      FTSPClientList = (SBLists.TSBDisposableObjectList)tmpFTSPClientList;
			base.Destroy();
		}

		/// <summary>
		/// Timestamps the given data block.
		/// </summary>
		/// <param name="InBuffer">[in] The data to be timestamped, or its hash if InputIsHash is set.</param>
		/// <param name="OutBuffer">[in,out]The output timestamp.</param>
		/// <param name="OutSize">[in, out]The size of the provided output buffer on input. Filled with the timestamp size on exit.</param>
		///
		/// <returns>0 is returned on success, error code is returned otherwise.</returns>
		/// <remarks>
		/// <para>OutBuffer parameter is filled with the created timestamp when the Timestamp method is called. 
		/// OutSize parameter contains the size of the output buffer on input to the Timestamp method, or the size of 
		/// the timestamp on output of the method. If the buffer is not large enough to hold the complete timestamp, 
		/// the error code of 8196 is returned.</para>
		/// </remarks>
		public int Timestamp(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			MemoryStream inStream = null;
			MemoryStream outStream = null;
			int result = 0;

			result = 0;
			// If the estimate does not fit, return 8196 with the estimate in OutSize, without
			// contacting any server.
			if (OutSize < this.RequiredBufferSize((InBuffer != null) ? InBuffer.Length : 0)) 
			{
				result = 8196;
				OutSize = this.RequiredBufferSize((InBuffer != null) ? InBuffer.Length : 0);
				return result;
			}
			inStream = new MemoryStream();
			outStream = new MemoryStream();
			try {
				// A null InBuffer is treated as empty input.
				inStream.Write(InBuffer, 0, (InBuffer != null) ? InBuffer.Length : 0);
				inStream.Position = 0;
				result = Timestamp(inStream, outStream);
				if (result == 0) 
				{
					// The real encoding may still exceed OutSize. In that case no bytes are
					// copied, OutSize reports the actual size, and 8196 is returned.
					if (SBStreams.__Global.StreamSize(outStream) <= OutSize) 
					{
						OutSize = (int)(SBStreams.__Global.StreamSize(outStream));
						outStream.Position = 0;
						// OutBuffer must already be at least OutSize bytes long; this call does
						// not allocate it.
						outStream.Read(OutBuffer, 0, OutSize);
					}
					else
					{
						OutSize = (int)(SBStreams.__Global.StreamSize(outStream));
						result = 8196;
					}
				}
			} finally
			{
			   object tmpinStream = inStream;
			   SBUtils.__Global.FreeAndNil(ref tmpinStream);
        inStream = (MemoryStream)tmpinStream;
        tmpinStream = outStream;
				SBUtils.__Global.FreeAndNil(ref tmpinStream);
        outStream = (MemoryStream)tmpinStream;
			}
			return result;
		}

		/// <summary>
		/// Timestamps the given data block.
		/// </summary>
		/// <param name="InBuffer">[in] A byte array containing data to be timestamped.</param>
		/// <param name="InStartIndex">[in] Index of the first byte of data to be timestamped</param>
		/// <param name="InSize">[in] Size of the region to be timestamped, in bytes</param>
		/// <param name="OutBuffer">[in, out] A byte array which receives reply buffer</param>
		/// <param name="OutStartIndex">[in] Index in OutBuffer which identifies the first byte of the output buffer</param>
		/// <param name="OutSize">[in, out] The size of the provided output buffer on input. Filled with the timestamp size on exit.</param>
		///
		/// <returns>0 is returned on success, error code is returned otherwise.</returns>
		/// <remarks>
		/// <para>OutBuffer parameter is filled with the created timestamp when the Timestamp method is called. 
		/// OutSize parameter contains the size of the output buffer on input to the Timestamp method, or the size of 
		/// the timestamp on output of the method. If the buffer is not large enough to hold the complete timestamp, 
		/// the error code of 8196 is returned.</para>
		/// </remarks>
		public int Timestamp(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			byte[] inBuffData = null;
			byte[] outBuffData = null;
			int result = 0;
			
			// Copy only the requested range when it is not the whole array; otherwise clone the
			// whole array.
			if (InStartIndex > 0 || InSize != ((InBuffer != null) ? InBuffer.Length : 0)) 
			{	
				SBUtils.__Global.SetLength(ref inBuffData, InSize);
				SBBufferUtils.__Global.SBMove(InBuffer, InStartIndex, inBuffData, 0, InSize);
			}
			else 
			{
				inBuffData = SBBufferUtils.__Global.CloneArray(InBuffer);
			}

			try {
				// The temporary output is sized to the caller's OutSize, so the size checks of the
				// array overload apply to the caller's space.
				SBUtils.__Global.SetLength(ref outBuffData, OutSize);
				result = Timestamp(inBuffData, ref outBuffData, ref OutSize);
				// The caller's buffer is touched only on success. On 8196, OutSize still carries
				// the size that is needed.
				if (result == 0 && OutSize > 0) 
				{
					SBBufferUtils.__Global.SBMove(outBuffData, 0, OutBuffer, OutStartIndex, OutSize);
				}
			} finally {
				SBUtils.__Global.ReleaseArrays(ref inBuffData, ref outBuffData);
			}
			return result;
		}

		/// <summary>
		/// Timestamps the given data block.
		/// </summary>
		/// <param name="InStream">[in] A stream containing data to be timestamped.</param>
		/// <param name="OutStream">[in, out] The output timestamp.</param>
		/// <param name="InCount">[in] The count of bytes to timestamp beginning at the current stream position. 
		/// If 0, all bytes until the end of stream are timestamped. This parameter is 0 by default.</param>
		///
		/// <returns>0 is returned on success, error code is returned otherwise.</returns>
		public int Timestamp(System.IO.Stream InStream, System.IO.Stream OutStream, long InCount = 0)
		{
			SBPKCS7.TElPKCS7Message timestamp = null;
			int i = 0;
			long initPos = 0;
			long initLen = 0;
			SBHashFunction.TElHashFunction hf = null;
			byte[] buffer = null;
			byte[] hash = null;
			int outSize = 0;
			int outSize2 = 0;
			byte[] outBuf = null;
			int result = 0;

			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.GetTimeLen()) != 1) 
			{
				__Global.TickCounter();
			}
			// With no clients there is nothing to timestamp, so 8217 is returned.
			if (TSPClientsCount < 1)
			{
				result = 8217;
				return result;
			}
			if (FTimestampType == TSBMessageTimestamperTimestampType.mttRFC5544) 
			{
				// A container with no embedded content, no data URI and no file name would not
				// point to any data, so it is rejected with 8228.
				if ((FIncludeContent == false) && string.IsNullOrEmpty(FDataURI) && 
					string.IsNullOrEmpty(FFileName)) 
				{
					result = 8228;
					return result;
				}
				timestamp = new SBPKCS7.TElPKCS7Message();
				try {
					timestamp.ContentType = SBPKCS7.TSBPKCS7ContentType.ctTimestampedData;
					timestamp.TimestampedData.DataURI = SBUtils.__Global.BytesOfString(FDataURI);
					timestamp.TimestampedData.FileName = SBStrUtils.__Global.StrToUTF8(FFileName);
					timestamp.TimestampedData.MediaType = SBUtils.__Global.BytesOfString(FMediaType);
					timestamp.TimestampedData.HashProtected = FProtectMetadata;
					// This must be set before hashing, because the hash step reads it to decide
					// whether the metadata goes in.
					timestamp.TimestampedData.MetaDataAvailable = (FProtectMetadata || !string.IsNullOrEmpty(FFileName) || !string.IsNullOrEmpty(FMediaType));
					timestamp.UseUndefSize = FUseUndefSize;
					if (FInputIsHash == false) 
					{
						try {
							// The data hash uses client 0's algorithm. An unsupported algorithm
							// gives 8212.
							hf = new SBHashFunction.TElHashFunction(this[0].HashAlgorithm, null, FCryptoProviderManager, null);
						} catch (SBHashFunction.EElHashFunctionUnsupportedError) {
							result = 8212;
							return result;
						}
						try {
							// The metadata must go into the hash before the content, so the first
							// timestamp covers both. This relies on MetaDataAvailable having been
							// set above.
							if (timestamp.TimestampedData.MetaDataAvailable && FProtectMetadata) 
							{
								buffer = timestamp.TimestampedData.WriteMetadata();
								hf.Update(buffer);
							}
							initPos = InStream.Position;
							// initLen tracks the absolute stream position reached, not a length.
							// The loop ends once it reaches initPos + InCount.
							initLen = InStream.Position;
							if (InCount == 0) 
							{
								// InCount 0 means the rest of the stream. If the stream is already
								// at its end, nothing is read and the hash covers only the
								// metadata, if any.
								InCount = SBStreams.__Global.StreamSize(InStream) - initPos;
							}
						
						    SBUtils.__Global.SetLength(ref buffer, 32768);
							while (initLen < initPos + InCount) 
							{
								i = InStream.Read(buffer, 0, (int)Math.Min((buffer != null) ? buffer.Length : 0, initPos + InCount - initLen));
								if (i <= 0) break;
								if (i > 0) 
								{
									hf.Update(buffer, 0, i);
									initLen += i;
									// Progress is reported against the whole stream size rather
									// than InCount. Cancelling raises an error; the finally below
									// still frees the hash function.
									if (!this.DoProgress(SBStreams.__Global.StreamSize(InStream), initLen)) 
									{
										this.RaiseCancelledByUserError();
									}
								}
							}
							hash = hf.Finish();
						} finally {
						    object tmphf = hf;
							SBUtils.__Global.FreeAndNil(ref tmphf);
              hf = (SBHashFunction.TElHashFunction)tmphf;
						    SBUtils.__Global.ReleaseArray(ref buffer);
						}
					}
					else
					{
						// With hash input there is no data to embed or to hash with the metadata,
						// so those options are rejected with 8240.
						if (FProtectMetadata || FIncludeContent) 
						{
							result = 8240;
							return result;
						}
						initPos = InStream.Position;
						if (InCount == 0) 
						{
							InCount = SBStreams.__Global.StreamSize(InStream) - initPos;
						}
						
						// In hash mode, the remaining InCount bytes are taken as the hash as they
						// stand, with a single Read.
						SBUtils.__Global.SetLength(ref hash, (int) InCount);
						InStream.Read(hash, 0, (hash != null) ? hash.Length : 0);
					}
					// Rewind so the embedded content below is taken from the original start
					// position.
					InStream.Position = initPos;
					result = this[0].Timestamp(hash, ref outSize, ref outSize2, ref outBuf);
					// Any client failure, or an empty token, gives 8229. Nothing has been written
					// to OutStream yet, because the container is saved only after every client
					// succeeds.
					if (result != 0 || ((outBuf != null) ? outBuf.Length : 0) == 0) 
					{
						result = 8229;
						return result;
					}
					timestamp.TimestampedData.AddTimestamp();
					timestamp.TimestampedData[0].EncodedTimestamp = SBBufferUtils.__Global.CloneArray(outBuf);

					// The clients are chained. Client 0 stamps the data hash, and each later
					// client i stamps the hash of entry i-1's encoded timestamp and CRL, using
					// client i's own hash algorithm. Reordering the clients changes what each
					// timestamp covers.
					int tmp = TSPClientsCount - 1;
					for (i = 1; i <= tmp; i++) 
					{
						try {
							hf = new SBHashFunction.TElHashFunction(this[i].HashAlgorithm, null, FCryptoProviderManager, null);
						} catch (SBHashFunction.EElHashFunctionUnsupportedError) {
							result = 8212;
							return result;
						}
						try {
							buffer = timestamp.TimestampedData.WriteTimestampAndCRL(timestamp.TimestampedData[i - 1]);
							hf.Update(buffer);
							hash = hf.Finish();
						} finally {
						    object tmphf = hf;
							SBUtils.__Global.FreeAndNil(ref tmphf);
              hf = (SBHashFunction.TElHashFunction)tmphf;
						    SBUtils.__Global.ReleaseArray(ref buffer);
						}
						result = this[i].Timestamp(hash, ref outSize, ref outSize2, ref outBuf);
						if (result != 0 || ((outBuf != null) ? outBuf.Length : 0) == 0) 
						{
							result = 8229;
							return result;
						}
						timestamp.TimestampedData.AddTimestamp();
						timestamp.TimestampedData[i].EncodedTimestamp = SBBufferUtils.__Global.CloneArray(outBuf);
					}
					if (FIncludeContent) 
					{
						// The content is described by stream, offset and count. InStream must
						// still hold that range when the container is saved below.
						timestamp.TimestampedData.DataSource.Init(InStream, initPos, InCount);
					}
					timestamp.SaveToStream(OutStream);
					result = 0;
                }
                finally
                {
                    object tmptimestamp = timestamp;
					SBUtils.__Global.FreeAndNil(ref tmptimestamp);
                    timestamp = (SBPKCS7.TElPKCS7Message)tmptimestamp;
                }
			}
			else 
			{
				// Content can only be embedded in the timestamped-data container, so the other
				// types reject it with 8239.
				if (FIncludeContent) 
				{
					result = 8239;
					return result;
				}
				if (FInputIsHash == false) 
				{
					try {
						hf = new SBHashFunction.TElHashFunction(this[0].HashAlgorithm, null, FCryptoProviderManager, null);
					} catch (SBHashFunction.EElHashFunctionUnsupportedError) {
						result = 8212;
						return result;
					}
					try {
						initPos = InStream.Position;
						initLen = InStream.Position;
						if (InCount == 0) 
						{
							InCount = SBStreams.__Global.StreamSize(InStream) - initPos;
						}
						
						SBUtils.__Global.SetLength(ref buffer, 32768);
						while (initLen < initPos + InCount) 
						{
							i = InStream.Read(buffer, 0, (int)Math.Min((buffer != null) ? buffer.Length : 0, initPos + InCount - initLen));
							if (i <= 0) break;
							if (i > 0) 
							{
								hf.Update(buffer, 0, i);
								initLen += i;
								if (!this.DoProgress(SBStreams.__Global.StreamSize(InStream), initLen)) 
								{
									this.RaiseCancelledByUserError();
								}
							}
						}
						hash = hf.Finish();
					} finally {
					    object tmphf = hf;
						SBUtils.__Global.FreeAndNil(ref tmphf);
            hf = (SBHashFunction.TElHashFunction)tmphf;
					    SBUtils.__Global.ReleaseArray(ref buffer);
					}
				}
				else
				{
					initPos = InStream.Position;
					if (InCount == 0) 
					{
						InCount = SBStreams.__Global.StreamSize(InStream) - initPos;
					}
					
					SBUtils.__Global.SetLength(ref hash, (int) InCount);
					InStream.Read(hash, 0, (hash != null) ? hash.Length : 0);
				}
				result = this[0].Timestamp(hash, ref outSize, ref outSize2, ref outBuf);
				if (result != 0 || ((outBuf != null) ? outBuf.Length : 0) == 0) 
				{
					result = 8229;
					return result;
				}
				// Only client 0 is used in these modes. mttCMS writes the signed token; any other
				// type writes client 0's raw reply.
				if (FTimestampType == TSBMessageTimestamperTimestampType.mttCMS) 
				{
					OutStream.Write(outBuf, 0, (outBuf != null) ? outBuf.Length : 0);
				}
				else
				{
					OutStream.Write(this[0].ReplyBlob, 0, (this[0].ReplyBlob != null) ? this[0].ReplyBlob.Length : 0);
				}
			}
			return result;
		}

		/// <summary>
		/// Adds a TSP client.
		/// </summary>
		/// <param name="Client">[in] The TCustomTSPClient descendant instance to add.</param>
		/// <returns>The index of the new client. </returns>
		/// <remarks>
		/// This function can be used to add a TSP client used to timestamp this message. It
		/// is advised to have at least one client.
		/// </remarks>
		public int AddTSPClient(TElCustomTSPClient Client) 
		{
			int result = FTSPClientList.Add(Client);
			return result;
		}

		/// <summary>
		/// Removes a TSP client by its index.
		/// </summary>
		/// <param name="Index">[in] The index of the client to be removed.</param>
		/// <remarks>
		/// This function can be used to remove an existing TSP client. 
		/// </remarks>
		public void RemoveTSPClient(int Index) 
		{
			// An out-of-range index is ignored.
			if (Index >= 0 && Index < FTSPClientList.Count) {
				FTSPClientList.RemoveAt(Index);
			}
		}

		/// <summary>
		/// Removes a TSP client.
		/// </summary>
		/// <param name="Client">[in] The TCustomTSPClient descendant instance to be removed.</param>
		/// <remarks>
		/// This function can be used to remove an existing TSP client. 
		/// </remarks>
		public void RemoveTSPClient(TElCustomTSPClient Client) 
		{
			FTSPClientList.Remove(Client);
		}

		/// <summary>
		/// Indexed access to the TSP client objects.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("TSPClients")]
		public TElCustomTSPClient this[int Index] 
		{
			get {return GetTSPClients(Index);}
		}

		/// <summary>
		/// The number of the TSP client objects.
		/// </summary>
		public int TSPClientsCount 
		{
			get {return GetTSPClientsCount();}
		}

		/// <summary>
		/// The TSP client instance used to communicate with the TSP server.
		/// </summary>
		public TElCustomTSPClient TSPClient 
		{
			get {return GetTSPClient();}
			set {SetTSPClient(value);}
		}

		/// <summary>Specifies whether to include data in the produced timestamp</summary>
		public bool IncludeContent
		{
			get {return FIncludeContent;}
			set {FIncludeContent = value;}
		}

		/// <summary>Specifies whether to protect additional data with hash</summary>
		public bool ProtectMetadata
		{
			get {return FProtectMetadata;}
			set {FProtectMetadata = value;}
		}

		/// <summary>Specifies data URI to include in the produced timestamp</summary>
		public string DataURI
		{
			get {return FDataURI;}
			set {FDataURI = value;}
		}

		/// <summary>Specifies file name of the data to include in the produced timestamp</summary>
		public string FileName
		{
			get {return FFileName;}
			set {FFileName = value;}
		}

		/// <summary>Specifies the media type of the data to include in the produced timestamp</summary>
		public string MediaType
		{
			get {return FMediaType;}
			set {FMediaType = value;}
		}

		/// <summary>Specifies whether to use undefined lengths in produced ASN.1</summary>
		public bool UseUndefSize
		{
			get {return FUseUndefSize;}
			set {FUseUndefSize = value;}
		}

		/// <summary>Specifies the type of timestamp to use</summary>
		public TSBMessageTimestamperTimestampType TimestampType
		{
			get {return FTimestampType;}
			set {FTimestampType = value;}
		}

		/// <summary>Specifies whether the Timestamp method parameter should be treated as hash</summary>
		public bool InputIsHash
		{
			get {return FInputIsHash;}
			set {FInputIsHash = value;}
		}

		internal int RequiredBufferSize(int InputSize) 
		{
		    // Upfront estimate only: the input size, plus 2048, plus 4096 per client. For example,
		    // a 1000-byte input with 2 clients gives 1000 + 2048 + 8192 = 11240 bytes. The real
		    // output can be larger, so Timestamp checks the size again after encoding.
		    int result = InputSize + 2048 + 4096 * this.TSPClientsCount;
			return result;
		}
	}
}
