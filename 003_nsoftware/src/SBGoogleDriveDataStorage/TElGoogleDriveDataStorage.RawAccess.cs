/*
 * Implements the raw Google Drive operations behind the generic data-storage layer: server-side
 * copy, ranged downloads, whole and resumable uploads, and object release. It also covers the
 * OAuth2 sign-in that supplies the access token and the lifetime of the HTTP session. Every
 * request goes through the shared FHttpClient, whose request parameters, custom headers and output
 * stream are changed per call and reset in finally blocks. FHttpOutput is the default response
 * buffer. FOAuth lives only from StartAuthorization until tokens are obtained, so
 * CompleteAuthorization must follow StartAuthorization. Read, write and copy work is bracketed by
 * DSStartOperation and DSFinishOperation.
 */
using System;
using System.IO;
using SBHTTPSCommon;
using SBOAuth2;

namespace SBGoogleDriveDataStorage
{
	public partial class TElGoogleDriveDataStorage : SBDataStorage.TElCustomDataStorage
	{
		/// <summary>
		/// Passes a typed variable to FreeAndNil, which takes a ref object, through an object
		/// temporary. Whatever FreeAndNil leaves in the temporary is cast back into the caller's
		/// variable.
		/// </summary>
		private static void FreeAndNilObject<T>(ref T Value) where T : class
		{
			object Temp = Value;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Value = (T) Temp;
		}

		/// <summary>
		/// Copies a Drive object on the server with FileCopy and builds a new data object from the
		/// JSON it returns; the caller owns that object. With no Params, the copy reuses the
		/// source's name, description and starred flag, gets no parents and does not keep revisions
		/// forever. A TSBGoogleDriveNewFile in Params supplies all five values instead.
		/// ProgressFunc is not used here.
		/// </summary>
		protected internal override SBDataStorage.TElCustomDataStorageObject DSRawCopyObject(SBDataStorage.TElCustomDataStorageObject Obj, object Params, byte[] Metadata, bool PreserveMetadata, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
		{
			TElGoogleDriveDataStorage Self = this;
			string[] Parents = null;
			// Diagnostic output is written only when a dumper exists and its level is not ddlNone;
			// this guard recurs in every method below.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawCopyObject", "Metadata: ");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawCopyObject", Metadata, 0, Metadata != null ? Metadata.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawCopyObject", "PreserveMetadata: " + SBUtils.__Global.SBBoolToStr(PreserveMetadata));
			}
			// Obj must be a Drive object and Params must be null or a TSBGoogleDriveNewFile;
			// anything else fails before any request is made.
			if ((Obj == null) || !(Obj is TElGoogleDriveDataStorageObject))
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			if ((Params != null) && !(Params is TSBGoogleDriveNewFile))
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			string Name;
			string Description;
			bool Starred;
			bool KeepRevisionForever;
			if (Params == null)
			{
				Name = ((TElGoogleDriveDataStorageObject) Obj).Name;
				Description = ((TElGoogleDriveDataStorageObject) Obj).Description;
				Starred = ((TElGoogleDriveDataStorageObject) Obj).Starred;
				KeepRevisionForever = false;
				// Without Params the copy gets an empty parents array rather than the source's
				// parents.
				SBUtils.__Global.SetLength(ref Parents, 0);
			}
			else
			{
				Name = ((TSBGoogleDriveNewFile) Params).GetName();
				Description = ((TSBGoogleDriveNewFile) Params).GetDescription();
				Starred = ((TSBGoogleDriveNewFile) Params).GetStarred();
				KeepRevisionForever = ((TSBGoogleDriveNewFile) Params).GetKeepRevisionForever();
				Parents = ((TSBGoogleDriveNewFile) Params).GetParents();
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSAcquireObject", "CopyName: " + Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSAcquireObject", "CopyDesc: " + Description);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSAcquireObject", "Starred: " + SBUtils.__Global.SBBoolToStr(Starred));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSAcquireObject", "KeepRevisionForever: " + SBUtils.__Global.SBBoolToStr(KeepRevisionForever));
			}
			Self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoCopy);
			SBJSON.TElJsonObject JSON = Self.FileCopy(((TElGoogleDriveDataStorageObject) (Obj)).ID, Name, Description, Starred, Parents, KeepRevisionForever, "");
			SBDataStorage.TElCustomDataStorageObject Result;
			try
			{
				// If Load throws, the partly built result is freed before rethrowing, so the
				// caller never gets a half-loaded object.
				Result = Self.CreateDataObject(JSON);
				try
				{
					((TElGoogleDriveDataStorageObject) (Result)).Load(JSON, false);
				}
				catch (Exception)
				{
					FreeAndNilObject(ref Result);
					throw;
				}
			}
			finally
			{
				// The response JSON is freed on both success and failure, since the result object
				// keeps only what Load copied from it.
				FreeAndNilObject(ref JSON);
			}
			// Reached only when the copy and load succeed; an exception skips DSFinishOperation.
			Self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoCopy);
			return Result;
		}
		
		/// <summary>
		/// Downloads file content with a GET on the file URL plus "alt=media" and streams the body
		/// through a progress proxy into Stream. Read is set from how far Stream's position moved,
		/// not from the requested Size.
		/// </summary>
		protected internal override void DSRawReadBlock(long Offset, long Size, Stream Stream, ref long Read, SBDataStorage.TElCustomDataStorageObject Obj, object Params, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
		{
			TElGoogleDriveDataStorage Self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawReadBlock", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawReadBlock", "Size: " + SBStrUtils.__Global.IntToStr(Size));
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawReadBlock", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawReadBlock", Stream);
				}
			}
			if ((Obj == null) || !(Obj is TElGoogleDriveDataStorageObject))
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			// Folders and Google document objects have no binary content to download here, so both
			// are rejected before any request.
			if (Obj is TElGoogleDriveFolder)
				throw new EElGoogleDriveDataStorageError(129074, "Cannot read from a folder object");
			if (Obj is TElGoogleDocument)
				throw new EElGoogleDriveDataStorageError(129074, "Cannot read from a Google document object; use export instead");
			long StartPos = SBStreams.__Global.StreamPosition(Stream);
			int Index = -1;
			string Header;
			// Offset and Size both non-positive means the whole file: Size becomes FileSize and no
			// Range header is sent. For example, Offset 100 with Size 50 gives "Range:
			// bytes=100-149".
			if (Size <= 0 && Offset <= 0)
				Size = ((TElGoogleDriveFile) (Obj)).FileSize;
			else
			{
				// A negative offset with a positive size is clamped to 0, so Offset -5 with Size
				// 10 requests "bytes=0-9".
				if (Offset < 0)
					Offset = 0;
				if (Size <= 0)
				{
					// A positive offset with a non-positive size reads to the end: with FileSize
					// 1000 and Offset 100, Size becomes 900 and the header is "bytes=100-999". If
					// Size comes out as exactly 0, the range is left open as "bytes=1000-".
					Size = ((TElGoogleDriveFile) (Obj)).FileSize - Offset;
					if (Size < 0)
						throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
				}
				Header = "Range: bytes=" + SBStrUtils.__Global.IntToStr(Offset) + "-";
				if (Size > 0)
					Header += SBStrUtils.__Global.IntToStr(Offset + Size - 1);
				// The header's index is kept so the finally block removes exactly this Range entry
				// from the shared header list.
				Index = FHttpClient.RequestParameters.CustomHeaders.Add(Header);
			}
			Self.CheckTransport();
			Self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoRead);
			// The proxy is sized to the expected byte count and carries ProgressFunc. Making it
			// the client's output stream sends the body to the caller's stream instead of
			// FHttpOutput.
			SBDataStorageUtils.TElProxyStream Proxy = Self.CreateProxyStream(Stream, Size, false, ProgressFunc);
			FHttpClient.OutputStream = Proxy;
			int Result;
			string URL;
			try
			{
				URL = Self.FileComposeUrl(((TElGoogleDriveFile) (Obj)).ID, "", "") + "alt=media";
				Result = FHttpClient.Get(URL);
			}
			finally
			{
				// Shared request state is restored even when Get throws: IfMatch cleared,
				// FHttpOutput reinstated as the output stream, proxy freed and Range header
				// removed.
				FHttpClient.RequestParameters.IfMatch = "";
				FHttpClient.OutputStream = FHttpOutput;
				FreeAndNilObject(ref Proxy);
				if (Index >= 0)
					FHttpClient.RequestParameters.CustomHeaders.RemoveAt(Index);
			}
			// 200 is a full response and 206 a partial one for a ranged request; any other status
			// raises an error carrying the status and reason phrase.
			if (Result != 200 && Result != 206)
				throw new EElGoogleDriveDataStorageError(129029, Result, "HTTP request to Google Drive server failed\r\nStatus: {0}; message: {1}", Result, FHttpClient.ServerReasonPhrase);
			Read = SBStreams.__Global.StreamPosition(Stream) - StartPos;
			Self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoRead);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawReadBlock", "Read: " + SBStrUtils.__Global.IntToStr(Read));
		}
		
		/// <summary>
		/// Passing -1 for both offset and size selects the whole-file branch of DSRawReadBlock; the
		/// byte count it reports is discarded.
		/// </summary>
		protected internal override void DSRawReadObject(Stream Stream, SBDataStorage.TElCustomDataStorageObject Obj, object Params, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
		{
			long Read = 0;
			DSRawReadBlock(-1, -1, Stream, ref Read, Obj, Params, ProgressFunc);
		}
		
		/// <summary>
		/// Block-level writes at an offset are not offered by this storage; content is uploaded
		/// only through DSRawWriteObject.
		/// </summary>
		protected internal override void DSRawWriteBlock(Stream Stream, long Count, long Offset, byte[] Metadata, bool OverwriteMetadata, ref long Written, SBDataStorage.TElCustomDataStorageObject Obj, object Params, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
		{
			throw new EElGoogleDriveDataStorageError(129026, "Unsupported operation");
		}
		
		/// <summary>
		/// Uploads Stream's content, obtaining the upload URL in one of three ways. With no Obj,
		/// FileInsert creates a new file from TSBGoogleDriveResumableUpload params. For an existing
		/// file without a resumable URL, FileUpdate is used. For a file with a stored resumable
		/// URL, FileResume reports how many bytes the server already holds, and the upload
		/// continues from there.
		/// </summary>
		protected internal override void DSRawWriteObject(Stream Stream, long Count, byte[] Metadata, SBDataStorage.TElCustomDataStorageObject Obj, object Params, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
		{
			TElGoogleDriveDataStorage Self = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawWriteObject", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawWriteObject", Stream);
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawWriteObject", "Count: " + SBStrUtils.__Global.IntToStr(Count));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawWriteObject", "Metadata:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawWriteObject", Metadata, 0, Metadata != null ? Metadata.Length : 0);
			}
			// Separate metadata is not accepted for Drive uploads; any non-empty array is an
			// error.
			if ((Metadata != null ? Metadata.Length : 0) > 0)
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			long CurrentPos = 0;
			TSBGoogleDriveResumableUpload resumableUpload;
			string UploadURL;
			if (Obj == null)
			{
				if ((Params == null) || !(Params is TSBGoogleDriveResumableUpload))
					throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
				resumableUpload = (TSBGoogleDriveResumableUpload) Params;
				UploadURL = Self.FileInsert(resumableUpload.GetName(), resumableUpload.GetDescription(), resumableUpload.GetMimeType(), resumableUpload.GetStarred(), resumableUpload.GetParents());
				// Obj is a by-value parameter, so the newly created file is handed back through
				// resumableUpload.DataObject. The file keeps the resumable URL so a later call can
				// resume the same upload.
				Obj = new TElGoogleDriveFile(this);
				((TElGoogleDriveFile) Obj).FName = resumableUpload.GetName();
				((TElGoogleDriveFile) Obj).FDescription = resumableUpload.GetDescription();
				((TElGoogleDriveFile) Obj).FMimeType = resumableUpload.GetMimeType();
				((TElGoogleDriveFile) Obj).FStarred = resumableUpload.GetStarred();
				((TElGoogleDriveFile) Obj).FParents = SBBufferUtils.__Global.CloneArray(resumableUpload.GetParents());
				((TElGoogleDriveFile) Obj).FResumableUploadUrl = UploadURL;
				resumableUpload.DataObject = ((TElGoogleDriveDataStorageObject) (Obj));
			}
			else
			{
				if (!(Obj is TElGoogleDriveDataStorageObject))
					throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
				if (Obj is TElGoogleDriveFolder)
					throw new EElGoogleDriveDataStorageError(129074, "Cannot write to a folder object");
				if (Obj is TElGoogleDocument)
					throw new EElGoogleDriveDataStorageError(129026, "Unsupported operation");
				// An empty ResumableUploadUrl means there is no upload to resume, so a fresh
				// update upload URL is requested for the file.
				if (SBStrUtils.__Global.StringIsEmpty(((TElGoogleDriveFile) (Obj)).ResumableUploadUrl))
					UploadURL = Self.FileUpdate(((TElGoogleDriveDataStorageObject) (Obj)).ID, false, FUpdateViewedDateOnWrite);
				else
				{
					// CurrentPos becomes the first byte the server does not yet have, and upload
					// restarts there.
					CurrentPos = Self.FileResume(((TElGoogleDriveFile) (Obj)).ResumableUploadUrl);
					UploadURL = ((TElGoogleDriveFile) (Obj)).ResumableUploadUrl;
				}
			}
			if (Stream != null)
			{
				long StartPos = SBStreams.__Global.StreamPosition(Stream);
				// If the resume position differs from where Stream currently sits, Stream is moved
				// to CurrentPos and a non-zero Count is shifted by the difference. For example,
				// StartPos 0, CurrentPos 4096 and Count 10000 give Count 5904; a zero Count stays
				// 0, meaning the rest of the stream.
				if (CurrentPos != 0 && StartPos != CurrentPos)
				{
					if (Count != 0)
						Count = Count + StartPos - CurrentPos;
					SBStreams.__Global.SetStreamPosition(Stream, CurrentPos);
					StartPos = SBStreams.__Global.StreamPosition(Stream);
				}
				// Size is what remains in the stream, capped by a positive Count. If nothing is
				// left, the method returns before any operation starts, though a new file object
				// has already been attached to the params.
				long Size = SBStreams.__Global.StreamSize(Stream) - StartPos;
				if (Count > 0 && Count < Size)
					Size = Count;
				if (Size <= 0)
					return;
				Self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoWrite);
				SBDataStorageUtils.TElProxyStream Proxy = Self.CreateProxyStream(Stream, Size, true, ProgressFunc);
				long ChunkSize;
				SBDataStorageUtils.TElProxyStream Chunk;
				int Result=0;
				string UploadStatus;
				int ST;
				SBJSON.TElJsonObject JSON;
				try
				{
					// Chunked mode is chosen when the data's end position reaches
					// FChunkedUploadThreshold, which defaults to 157286400 bytes (150 MiB).
					// Smaller uploads go out in one PUT.
					if (CurrentPos + Size >= FChunkedUploadThreshold)
					{
						// Protected upload streams are refused in chunked mode, before any chunk
						// is sent.
						if (Stream is SBDataStorageUtils.TElProtectedObjectUploadStream)
							throw new EElGoogleDriveDataStorageError(129026, "Cannot write protected objects in chunked mode.");
						while (true)
						{
							// FHttpOutput is cleared each round so that any error body parsed
							// below belongs to this chunk's response.
							SBStreams.__Global.StreamClear(FHttpOutput);
							if (Size < Self.ChunkedUploadChunkSize)
								ChunkSize = Size;
							else
								ChunkSize = Self.ChunkedUploadChunkSize;
							// The chunk is a window of ChunkSize bytes at StartPos over the proxy;
							// a size mismatch means the stream ran short.
							Chunk = new SBDataStorageUtils.TElProxyStream(Proxy, StartPos, ChunkSize, true);
							try
							{
								if (SBStreams.__Global.StreamSize(Chunk) != ChunkSize)
									throw new EElGoogleDriveDataStorageError(129025, "Invalid operation parameter(s)");
								// Content-Range covers this chunk out of the whole stream's size.
								// For example, StartPos 0 and ChunkSize 4194304 give bytes
								// 0-4194303 of the full length.
								FHttpClient.RequestParameters.ContentRangeStart = StartPos;
								FHttpClient.RequestParameters.ContentRangeEnd = StartPos + ChunkSize - 1;
								FHttpClient.RequestParameters.ContentRangeFullSize = SBStreams.__Global.StreamSize(Stream);
								FHttpClient.RequestParameters.ContentType = ((TElGoogleDriveDataStorageObject) (Obj)).MimeType;
								FHttpClient.RequestParameters.CustomHeaders.Clear();

								Result = FHttpClient.Put(UploadURL, Chunk, false);
								// Status 200 means the server has the complete file, which ends
								// the loop.
								if (Result == 200)
									break;
								// Status 308 means the server kept part of the data and reports
								// what it has in a Range header such as "bytes=0-4194303". The
								// text after the last '-', or after a space if there is no '-', is
								// parsed and incremented, giving the next byte to send (4194304
								// here).
								if (Result == 308)
								{
									UploadStatus = TElHTTPUtils.GetHeaderByName(FHttpClient.ResponseHeaders, "Range");
									if (SBStrUtils.__Global.StringIsEmpty(UploadStatus))
										throw new EElGoogleDriveDataStorageError(129070, 129071, "Cannot resume file upload\r\nReason:\r\nno Range header field in server response");
									ST = SBStrUtils.__Global.StringLastIndexOf(UploadStatus, '-');
									if (ST < 0)
										ST = SBStrUtils.__Global.StringLastIndexOf(UploadStatus, ' ');
									if (ST < 0)
										throw new EElGoogleDriveDataStorageError(129070, 129071, "invalid Range field format \"{0}\"");
									UploadStatus = SBStrUtils.__Global.StringSubstring(UploadStatus, ST + 1);
									if (!SBStrUtils.__Global.TryStrToInt64(UploadStatus, out CurrentPos))
									 throw new EElGoogleDriveDataStorageError(129070, 129071, "invalid integer in Range field \"{0}\"");
									CurrentPos++;
									// If the server stored fewer bytes than were sent, ChunkSize
									// shrinks to the accepted amount. For example, if the server
									// reports "bytes=0-1048575" after 4194304 bytes were sent,
									// ChunkSize becomes 1048576, and both StartPos and the
									// remaining Size move by that much before the next chunk.
									if (StartPos + ChunkSize != CurrentPos)
										ChunkSize = CurrentPos - StartPos;
									StartPos = CurrentPos;
									Size = Size - ChunkSize;
									continue;
								}
								// Any other status is treated as an error: an empty body raises
								// directly, otherwise the parsed body goes to RaiseServerError.
								if (SBStreams.__Global.StreamSize(FHttpOutput) == 0)
									throw new EElGoogleDriveDataStorageError(129075, "Failed to complete the resumable upload\r\nStatus: {0}; message: {1}");
								JSON = Self.ParseServerResponse();
								Self.RaiseServerError(Result, ref JSON);
							}
							finally
							{
								// The chunk window is freed after every round, including when the
								// loop breaks or continues.
								FreeAndNilObject(ref Chunk);
							}
						}
					}
					else
					{
						SBStreams.__Global.StreamClear(FHttpOutput);
						// For a fresh single upload, the range fields are zeroed so the whole body
						// is sent. When resuming, they describe CurrentPos through
						// CurrentPos+Size-1 of the full stream size.
						if (CurrentPos == 0)
						{
							FHttpClient.RequestParameters.ContentRangeStart = 0;
							FHttpClient.RequestParameters.ContentRangeEnd = 0;
							FHttpClient.RequestParameters.ContentRangeFullSize = 0;
						}
						else
						{
							FHttpClient.RequestParameters.ContentRangeStart = CurrentPos;
							FHttpClient.RequestParameters.ContentRangeEnd = CurrentPos + Size - 1;
							FHttpClient.RequestParameters.ContentRangeFullSize = SBStreams.__Global.StreamSize(Stream);
						}
						FHttpClient.RequestParameters.ContentType = ((TElGoogleDriveDataStorageObject) (Obj)).MimeType;
						FHttpClient.RequestParameters.CustomHeaders.Clear();
						Result = FHttpClient.Put(UploadURL, Proxy, false);
						// The single-request path accepts only 200; this error reports the
						// client's server status code.
						if (Result != 200)
							throw new EElGoogleDriveDataStorageError(129029, FHttpClient.ServerStatusCode, "HTTP request to Google Drive server failed\r\nStatus: {0}; message: {1}", FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
					}
				}
				finally
				{
					// The proxy is freed and the shared range, content-type and IfMatch settings
					// are reset, so later requests through FHttpClient do not inherit them.
					FreeAndNilObject(ref Proxy);
					SBUtils.__Global.ReleaseString(ref UploadURL);
					FHttpClient.RequestParameters.IfMatch = "";
					FHttpClient.RequestParameters.ContentRangeStart = 0;
					FHttpClient.RequestParameters.ContentRangeEnd = 0;
					FHttpClient.RequestParameters.ContentRangeFullSize = 0;
					FHttpClient.RequestParameters.ContentType = "";
				}
				// The final successful response in FHttpOutput carries the file's resource JSON,
				// which refreshes Obj through Load(JSON, true).
				if (SBStreams.__Global.StreamSize(FHttpOutput) == 0)
					throw new EElGoogleDriveDataStorageError(129069, "Empty server response received");
				JSON = Self.ParseServerResponse();
				try
				{
					((TElGoogleDriveFile) Obj).Load(JSON, true);
				}
				finally
				{
					FreeAndNilObject(ref JSON);
				}
				Self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoWrite);
			}
		}
		
		/// <summary>
		/// Drive files first go through FinishUploading; then the object is freed and the caller's
		/// variable is updated through the ref parameter. Non-Drive objects are rejected.
		/// </summary>
		protected internal override void DSReleaseObject(ref SBDataStorage.TElCustomDataStorageObject Obj, object Params)
		{
			TElGoogleDriveDataStorage Self = this;
			if (!(Obj is TElGoogleDriveDataStorageObject))
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			if (Obj is TElGoogleDriveFile)
				Self.FinishUploading(Obj as TElGoogleDriveFile);
			FreeAndNilObject(ref Obj);
		}
		
		/// <summary>
		/// Security metadata has no place in this storage, so this entry point only raises.
		/// </summary>
		protected internal override void DSSetSecMetadata(byte[] Metadata, SBDataStorage.TElCustomDataStorageObject Obj, object Params)
		{
			throw new EElGoogleDriveDataStorageError(129067, "This operation must not be executed");
		}
		
		/// <summary>
		/// Returns the specified team drive related to the current Google account.
		/// </summary>
		/// <param name="Index">index of a team drive.</param>
		/// <returns>a TeamDrive related to the current Google account</returns>
		/// <seealso cref="TElGoogleDriveTeamDrive">TElGoogleDriveTeamDrive class</seealso>
		public TElGoogleDriveTeamDrive GetTeamDrive(int Index)
		{
			// Index is passed straight to the FTeamDrives collection's indexer.
			return FTeamDrives[Index];
		}

		/// <summary>
		/// Sets the defaults: chunked uploads start at 157286400 bytes (150 MiB) and use chunks of
		/// 4194304 bytes (4 MiB). Overwrite is on, and viewed dates are updated on write. The HTTP
		/// client, output buffer and OAuth client start as null.
		/// </summary>
		public TElGoogleDriveDataStorage() : base()
		{
			FAccessToken = "";
			FAccessTokenExpiresAt =  SBDateUtils.__Global.EmptyDateTime();
			FChunkedUploadThreshold = (long)157286400;
			FChunkedUploadChunkSize = (long)4194304;
			FClientID = "";
			FClientSecret = "";
			base.FEmbeddedMetadataMode = true;
			FHttpClient = null;
			FHttpOutput = null;
			FOAuth = null;
			FOverwrite = true;
			FReadOnly = false;
			FRedirectURL = "";
			FRefreshToken = "";
			FRoot = TSBGoogleDriveRoot.gdrDrive;
			FUpdateViewedDateOnWrite = true;
			FUsePatchMethod = true;
			FTeamDrives = new TElGoogleDriveTeamDrives(this);
			FUseTeamDrives = false;
		}

		/// <summary>
		/// <para>Performs the necessary finalization prior to component destruction.</para>
		/// </summary>
		public override void Destroy()
		{
			// The HTTPClient property is cleared through its setter before the output buffer,
			// OAuth client, team drive list and stored credentials are released.
			TElGoogleDriveDataStorage Self = this;
			Self.HTTPClient = null;
			FreeAndNilObject(ref FHttpOutput);
			FreeAndNilObject(ref FOAuth);
			FreeAndNilObject(ref FTeamDrives);
			SBUtils.__Global.ReleaseString(ref FAccessToken);
			SBUtils.__Global.ReleaseString(ref FClientID);
			SBUtils.__Global.ReleaseString(ref FClientSecret);
			SBUtils.__Global.ReleaseString(ref FRefreshToken);

			base.Destroy();
		}

		/// <summary>
		/// Obtains the authorization URL for OAuth2 authorization code flow.
		/// </summary>
		/// <returns>Authorization URL</returns>
		/// <remarks>
		/// If an access token is already present, or a new one has been obtained with the refresh token,
		/// an empty string is returned. Otherwise the returned URL must be opened in a browser; the
		/// authorization code received afterwards must be passed to the
		/// <see cref="CompleteAuthorization">CompleteAuthorization</see> method.
		/// </remarks>
		public string StartAuthorization()
		{
			// Returns an empty string when an access token already exists or the refresh token
			// yields a new one. Otherwise it returns the authorization URL, and FOAuth is kept for
			// CompleteAuthorization. A failed refresh falls through to the URL flow instead of
			// raising.
			TElGoogleDriveDataStorage Self = this;
			byte[] Output = null;
			string Result = "";
			// Any previous, unfinished flow is discarded first, even when the method returns
			// early.
			FreeAndNilObject(ref FOAuth);
			if (!SBStrUtils.__Global.StringIsEmpty(FAccessToken))
				return Result;
			// Closing the session clears the access token and response buffer; CheckTransport
			// follows so the client is ready before it is configured.
			Self.CloseSession();
			Self.CheckTransport();
			// OAuth2 mode is switched off and the password cleared, so the token request carries
			// no stale access token.
			FHttpClient.UseOAuth2 = false;
			FHttpClient.RequestParameters.Password = "";
			FHttpClient.MaxRedirections = 3;
			FHttpClient.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
			FHttpClient.HTTPVersion = SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;
			FOAuth = Self.CreateOAuthClient();
			if (!SBStrUtils.__Global.StringIsEmpty(FRefreshToken))
			{
				FOAuth.RefreshToken = FRefreshToken;
				TElOAuth2Request Request = FOAuth.Refresh();
				try
				{
					FHttpClient.RequestParameters.CustomHeaders.Assign(Request.Header);
					SBStreams.__Global.StreamClear(FHttpOutput);
					try
					{
						FHttpClient.Post(Request.URL, Request.Body);
					}
					finally
					{
						FHttpClient.RequestParameters.CustomHeaders.Clear();
					}
					// The token response is copied out of FHttpOutput into a byte array for
					// FOAuth.Process, then the buffer is cleared.
					SBUtils.__Global.SetLength(ref Output, (int)(SBStreams.__Global.StreamSize(FHttpOutput)));
					if ((Output != null ? Output.Length : 0) > 0)
					{
						SBStreams.__Global.StreamRewind(FHttpOutput);
						SBStreams.__Global.StreamRead(FHttpOutput, Output, 0, Output != null ? Output.Length : 0);
						SBStreams.__Global.StreamClear(FHttpOutput);
					}
					FreeAndNilObject(ref Request);
					// A null result from Process means the tokens were obtained and no further
					// request is needed.
					Request = FOAuth.Process(FHttpClient.ResponseHeaders, Output);
					if (Request == null)
					{
						FAccessToken = FOAuth.AccessToken;
						FAccessTokenExpiresAt = FOAuth.ExpiresAt;
						// The stored refresh token is replaced only when the server issues a new
						// one.
						if (!SBStrUtils.__Global.StringIsEmpty(FOAuth.RefreshToken))
							FRefreshToken = FOAuth.RefreshToken;
						FHttpClient.UseOAuth2 = true;
						FHttpClient.RequestParameters.Password = FAccessToken;
						FHttpClient.RequestParameters.CustomHeaders.Clear();
						FreeAndNilObject(ref FOAuth);
						return Result;
					}
				}
				finally
				{
					FreeAndNilObject(ref Request);
				}
			}
			// "access_type=offline" asks Google to issue a refresh token. The custom parameter is
			// cleared after the URL is built so it does not carry into later requests.
			FOAuth.SetCustomParam("access_type", "offline");
			TElOAuth2Request Result2 = FOAuth.Start();
			try
			{
				Result = Result2.URL;
				FOAuth.ClearCustomParams();
			}
			finally
			{
				FreeAndNilObject(ref Result2);
			}
			return Result;
		}
		
		/// <summary>
		/// Completes OAuth2 authorization code flow procedure and obtains the tokens required for accessing the Google Drive server.
		/// </summary>
		/// <param name="AuthorizationCode">Authorization code</param>
		/// <remarks>
		/// This method must be called after an authorization URL has been obtained via a call to
		/// the <see cref="StartAuthorization">StartAuthorization</see> method. On success the access and refresh
		/// tokens are stored and the access token is available via the <see cref="AccessToken">AccessToken</see> property.
		/// </remarks>
		/// <seealso cref="StartAuthorization">StartAuthorization method</seealso>
		public void CompleteAuthorization(string AuthorizationCode)
		{
			// Raises unless StartAuthorization has left FOAuth in place and a non-empty code is
			// given. The code is fed to FOAuth.Process as a synthetic "GET /?code=... HTTP/1.1"
			// request line, as if the browser redirect had delivered it. The token request Process
			// returns is then posted, and the second Process call must return null, or
			// authorization fails.
			byte[] Output = null;
			if (FOAuth == null)
				throw new EElGoogleDriveDataStorageError(129056, "Authorization not started; call StartAuthorization() method first");
			if (SBStrUtils.__Global.StringIsEmpty(AuthorizationCode))
				throw new EElGoogleDriveDataStorageError(129058, "Authorization code could not be empty");
			TElOAuth2Request Request = new TElOAuth2Request();
			try
			{
				SBStringList.TElStringList Header = new SBStringList.TElStringList();
				try
				{
					Header.Add("GET /?code=" + SBEncoding.__Global.URLEncode(AuthorizationCode) + " HTTP/1.1");
					// The empty request made above is freed before Process returns the token
					// request that replaces it.
					FreeAndNilObject(ref Request);
					Request = FOAuth.Process(Header, SBUtils.__Global.EmptyArray());
				}
				finally
				{
					FreeAndNilObject(ref Header);
				}
				FHttpClient.RequestParameters.CustomHeaders.Assign(Request.Header);
				SBStreams.__Global.StreamClear(FHttpOutput);
				try
				{
					FHttpClient.Post(Request.URL, Request.Body);
				}
				finally
				{
					FHttpClient.RequestParameters.CustomHeaders.Clear();
				}
				SBUtils.__Global.SetLength(ref Output, (int)(SBStreams.__Global.StreamSize(FHttpOutput)));
				if ((Output != null ? Output.Length : 0) > 0)
				{
					FHttpOutput.Position = 0;
					SBStreams.__Global.StreamRead(FHttpOutput, Output, 0, Output != null ? Output.Length : 0);
					SBStreams.__Global.StreamClear(FHttpOutput);
				}
				FreeAndNilObject(ref Request);
				Request = FOAuth.Process(FHttpClient.ResponseHeaders, Output);
				if (Request != null)
					throw new EElGoogleDriveDataStorageError(129052, "Authorization failed");
				SBUtils.__Global.ReleaseArray(ref Output);
			}
			finally
			{
				FreeAndNilObject(ref Request);
			}
			// Tokens are stored only after both Process steps succeed. FOAuth is then freed, so
			// another code exchange needs a new StartAuthorization.
			FAccessToken = FOAuth.AccessToken;
			FAccessTokenExpiresAt = FOAuth.ExpiresAt;
			FRefreshToken = FOAuth.RefreshToken;
			FHttpClient.RequestParameters.Password = FAccessToken;
			FHttpClient.UseOAuth2 = true;
			FreeAndNilObject(ref FOAuth);
		}
		
		/// <summary>
		/// <para>Closes an active session with a Google Drive server.</para>
		/// </summary>
		/// <remarks>
		/// This method closes the HTTP client connection, if any, and clears the current access token.
		/// </remarks>
		public void CloseSession()
		{
			// Detaches the output stream before closing the HTTP connection, then drops the OAuth
			// client, response buffer and access token along with its expiry time. The refresh
			// token is kept.
			if (FHttpClient != null)
			{
				FHttpClient.OutputStream = null;
				FHttpClient.Close(false);
			}
			FreeAndNilObject(ref FOAuth);
			FreeAndNilObject(ref FHttpOutput);
			FAccessToken = "";
			FAccessTokenExpiresAt =  SBDateUtils.__Global.EmptyDateTime();
		}
		
		/// <summary>
		/// <para>Acquires an existing object.</para>
		/// </summary>
		/// <remarks>
		/// This method acquires an existing object by its unique identifier.
		/// </remarks>
		public TElGoogleDriveDataStorageObject AcquireObject(string ObjectID)
		{
			// The ID is wrapped in a temporary Dataset for DSAcquireObject, which is freed
			// afterwards. The "as" cast yields null if the acquired object is not a Drive object.
			Dataset NewDataset = new Dataset(ObjectID, "");
			try
			{
				return DSAcquireObject(NewDataset) as TElGoogleDriveDataStorageObject;
			}
			finally
			{
				FreeAndNilObject(ref NewDataset);
			}
		}
		
		/// <summary>
		/// <para>Copies a cloud storage object to a new location.</para>
		/// </summary>
		/// <param name="Obj">object to be copied.</param>
		/// <param name="Destination">destination folder where the object is to be copied.</param>
		/// <returns>a copy of the source object.</returns>
		/// <remarks>
		/// This method copies a file to the specified destination without changing the file's name or description.
		/// </remarks>
		/// <seealso cref="AcquireObject">AcquireObject method</seealso>
		public TElGoogleDriveDataStorageObject CopyObject(TElGoogleDriveDataStorageObject Obj, TElGoogleDriveFolder Destination)
		{
			TElGoogleDriveDataStorage Self = this;
			// Delegates to the four-argument overload, passing the source's own name and
			// description.
			return Self.CopyObject(Obj, Obj.Name, Obj.Description, Destination);
		}
	}
}
