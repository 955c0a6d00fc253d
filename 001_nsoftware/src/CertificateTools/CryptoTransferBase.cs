/*
 * Layers optional symmetric encryption, compression, hashing, fragmented uploads, resumable
 * downloads and throttled progress events on top of HttpClient2, leaving the actual sending and
 * body reporting to subclasses. Data comes from a byte buffer, the LocalFiles list or
 * UploadStream, and goes to DownloadStream, a local file or a temporary file that UploadBuffer
 * later passes through ProcessFile to decrypt or decompress. StartTransfer or TransferFragments
 * begin a transfer, ExecuteRequest runs it, and FinishTransfer or ResetTransferState tear it down.
 * The progress fields are shared between BeginProgress, BeginFragmentedProgress, UpdateProgress
 * (driven by the start, transfer and end events) and ClearProgress. Events reach the owner only
 * when it implements ITransferProgressListener.
 */
using System;
using System.IO;
using Asn1Support;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace CertificateTools
{
	internal abstract partial class CryptoTransferBase : HttpClient2
	{
		#region Constants 

		#region Transfer States 

		public const int                   StateIdle           =                    0;
		public const int                   StateConnecting     =                    1;
		public const int                   StateSending        =                    2;
		public const int                   StateReceiving      =                    3;
		public const int                   StateComplete       =                    4;
		public const int                   StateFailed         =                    5;

		#endregion

		#region Encryption Algorithms 

		/// <summary>
		/// Codes accepted by SetEncryptionAlgorithm run from 0 (AlgorithmAes) to 12
		/// (AlgorithmSalsa20), and GetAlgorithmName turns each into the name handed to
		/// CryptoFacade.
		/// </summary>
		public const int                AlgorithmAes =                           0;
		public const int                AlgorithmBlowfish =                      1;
		public const int                AlgorithmCast5 =                         2;

		public const int 				AlgorithmDes =                  			3;
		public const int				AlgorithmIdea = 							4;
		public const int				AlgorithmRc2 =								5;
		public const int				AlgorithmRc4 =								6;
		public const int				AlgorithmXxtea =							7;
		public const int				Algorithm3Des =								8;
		public const int				AlgorithmTwofish =							9;
		public const int				AlgorithmRijndael =							10;
		public const int 				AlgorithmChaCha20 = 						11;
		public const int 				AlgorithmSalsa20 = 							12;

		#endregion

		/// <summary>
		/// Besides naming modes, these act as plain 0 and 1: the fragment count rounds up by adding
		/// SecondaryMode, and UpdateProgress accepts direction 0 only in upload states and
		/// direction 1 only in download states.
		/// </summary>
		protected internal const int				PrimaryMode =						0;
		protected internal const int				SecondaryMode =						1;

		#region Buffers 

		/// <summary>
		/// Chunk size of 256 KiB used for reads in TransformStream and in the plain copy loop of
		/// ProcessFile.
		/// </summary>
		public const int				CipherBufferSize =							262144;

		#endregion

		private const int				PhaseNone =									0;
		private const int				PhaseStart =								1;
		private const int				PhaseData =									2;
		private const int				PhaseEnd =									3;

		public const int                OptionOff =                              0;
		public const int                OptionOn =                               1;

		#region Constants 

		public const string ForwardSlash =     "/"; 
		public const string BackSlash =     "\\";
		public const string JsonContentType =     "application/json";
		public const string BinaryContentType =     "application/octet-stream";
		public const string XmlContentType =     "application/xml";

        public const int DefaultFragmentSize =				10485760; // 10MB
        public const int MinFragmentSize =					1;
		/// <summary>
		/// Equals int.MaxValue, the upper bound SetFragmentSize enforces, so any positive int is a
		/// valid fragment size.
		/// </summary>
		public const int MaxFragmentSize =					2147483647;

		#endregion

		#region Headers 

		public const string ContentLengthHeader =         "Content-Length";
		public const string ContentMd5Header =            "Content-MD5";
		public const string ETagHeader =                  "ETag";
		public const string IfMatchHeader =               "If-Match";
		public const string LastModifiedHeader =          "Last-Modified";
		public const string LocationHeader =              "Location";
		public const string RangeHeader =                 "Range";
		public const string MsRangeHeader =               "x-ms-range";

		#endregion

		/// <summary>
		/// ExecuteRequest sends these as action 5 after overriding the request method text with
		/// PATCH, MOVE or OPTIONS; AppendHttpMethod has no text for 9 and throws for it.
		/// </summary>
		public const int 			PatchAction =							7;
		public const int 			MoveAction =							8;
		public const int 			OptionsAction = 						9;

		public const string 		PayloadDelimiter =   "<#[|]#>"; 


		#region Internal Error Codes

		/// <summary>
		/// Codes from 600 upward are thrown by this class; the property setters throw 202 directly
		/// for out-of-range values.
		/// </summary>
		public const int				ErrorInternal =								600; 	
		public const int				ErrorUnsupportedAlgorithm =					601;
		public const int				ErrorRequestNotTracked =					602;
		public const int				ErrorNotImplemented = 						603; 
		public const int				ErrorMissingValue =							604;
		public const int				ErrorInvalidArgument =						605;
		public const int				ErrorAbortedByUser =						606;
		public const int				ErrorSeekFailed =							607;
		public const int				ErrorFileExists =							608;
		public const int				ErrorResumeEncrypted =						609;
		public const int				ErrorTempFileRequired =						610;
		public const int				ErrorFileAccess =							611;
		public const int				ErrorStreamAccess =							612;

		#endregion
		#region Request Config Params

		public const string CompressionParam = "comp";
		public const string DelimiterParam = "delimiter";
		public const string DescriptionParam = "description";
		public const string FieldsParam = "fields";
		public const string FileParam = "file";
		public const string FolderParam = "folder";
		public const string IdParam = "id";
		public const string LimitParam = "limit";
		public const string MarkerParam = "marker";
		public const string MaxResultsParam = "maxresults";
		public const string NameParam = "name";
		public const string OffsetParam = "offset";
		public const string OperationParam = "op";
		public const string PathParam = "path";
		public const string PrefixParam = "prefix";
		public const string QueryParam = "query";
		public const string RecursiveParam = "recursive";
		public const string ResTypeParam = "restype";
		public const string TypeParam = "type";
		public const string IncludeParam = "include";

		#endregion

		/// <summary>
		/// StartIndex is the zero offset used for buffers in TransformStream, BuildRangeHeader and
		/// SplitPath.
		/// </summary>
		private const int				StartIndex =								0;
		private const int				NextIndex =									1;

		/// <summary>
		/// Also passed to UpdateProgress by OnStartTransfer to mean no byte count, and used by
		/// AddHeader to skip the lookup when appending.
		/// </summary>
		private const int				NotFound =									-1;

		private const int				ProgressUnknown =							-1;
		/// <summary>
		/// OnEndTransfer passes TransferEnded as the byte count so UpdateProgress can finish a
		/// direction or rebase progress for the next part.
		/// </summary>
		private const int				TransferEnded =								-2;

		/// <summary>
		/// BeginFragmentedProgress sets UploadStart and BeginProgress sets DownloadStart; the first
		/// UpdateProgress call for the matching direction moves each to Uploading or Downloading.
		/// </summary>
		private const int				ProgressIdle =								0;
		private const int				ProgressUploadStart =						1;
		private const int				ProgressUploading =							2;
		private const int				ProgressDownloadStart =						3;
		private const int				ProgressDownloading =						4;

		public const int				ModeDefault =								0;
		public const int				ModeAlternate =								1;
		public const int				ModeExtended =								2;

		/// <summary>
		/// StartDownload passes this so BeginProgress leaves the total unknown and UpdateProgress
		/// fills it in when the download starts.
		/// </summary>
		public const long				UnknownLength =								-1L;

		public const string				JsonIdPath =								"/json/id";

		public const int				TransferModeNone =							0;
		public const int				TransferModeRead =							1;
		public const int				TransferModeWrite =							2;
		public const int				TransferModeBoth =							3;

		#endregion

		#region Structures

		protected internal bool			AccumulatePages;
		/// <summary>
		/// When true, FireTransfer calls ResetTransferredData for every response whose status code
		/// does not start with 4 or 5.
		/// </summary>
		private bool                    allowTransferEventOnly;

		/// <summary>
		/// Stored here and handed to the base only by SeekTransferStart(true); ResetTransferState
		/// and Reset put the base limit back to 0.
		/// </summary>
		protected internal long         TransferredDataLimit;
		protected internal int			EncryptionAlgorithm;
		protected internal int			EncryptionPasswordKdf;
		/// <summary>
		/// Bytes per upload fragment in TransferFragments; SetFragmentSize keeps it between 1 and
		/// int.MaxValue.
		/// </summary>
		protected internal int			FragmentSize;
		protected internal bool         Overwrite;
		protected internal bool         ProgressAbsolute;
		/// <summary>
		/// Minimum rise in percent between two progress events, 0 to 99; ReportProgress fires at -1
		/// and 100 regardless of it.
		/// </summary>
		protected internal int          ProgressStep;
		/// <summary>
		/// Offset to resume from; SetStartByte never stores a negative value. TransferFragments
		/// skips this many source bytes and sets it back to 0 when done, and BuildRangeHeader
		/// shifts the Range header by it.
		/// </summary>
		protected internal long         StartByte;
		protected internal	bool		TransferredRequest;
		private int						compressionMethod;

		/// <summary>
		/// The owner when it implements ITransferProgressListener, else null; every event method
		/// checks for null before forwarding.
		/// </summary>
		private ITransferProgressListener	listener;
		/// <summary>
		/// SetLocalFile and SetLocalFiles set both streams to null whenever LocalFiles._Ar() is
		/// non-zero afterwards, and setting a non-null stream calls LocalFiles._OIC().
		/// </summary>
		protected internal ByteStream		DownloadStream;
		protected internal ByteStream		UploadStream;
		protected internal bool			LogRequests;

		/// <summary>
		/// Set by TransferFragments for the running upload and passed to OnFragmentProgress; both
		/// return to 0 when it ends.
		/// </summary>
		private int						fragmentCount;
		private int						fragmentIndex;
		/// <summary>
		/// Set by CancelRequest, cleared at the start of ExecuteRequest, and cleared by
		/// ThrowIfInterrupted just before it throws.
		/// </summary>
		private bool					interrupted;

		protected internal bool			ResumeDisabled;
		/// <summary>
		/// The reported position is progressBase + progressCurrent out of progressTotal (-1 when
		/// unknown); lastPercent holds the last percent sent, and progressDepth counts nested
		/// BeginFragmentedProgress calls.
		/// </summary>
		private int						progressState;
		private long					progressBase;
		private int						lastPercent;
		private long					progressCurrent;
		private int						progressDepth;
		private long 					progressTotal;



		/// <summary>
		/// Intermediate file for downloads that must be decrypted or decompressed; UploadBuffer
		/// runs it through ProcessFile, then deletes it and clears this value.
		/// </summary>
		protected internal TextBuffer		DownloadTempFile = new TextBuffer();
		protected internal TextBuffer		EncryptionIV = new TextBuffer();
		protected internal TextBuffer		EncryptionKey = new TextBuffer();
		protected internal TextBuffer		EncryptionPassword = new TextBuffer();
		protected internal LocalFileList	LocalFiles = new LocalFileList();
		protected internal TextBuffer		Range = new TextBuffer();
		protected internal TextBuffer		RawRequest = new TextBuffer();
		protected internal TextBuffer		RawResponse = new TextBuffer();
		protected internal TextBuffer		TempPath = new TextBuffer();
		/// <summary>
		/// Initialize does not touch this, so Reset keeps its current value.
		/// </summary>
		protected internal bool			OAuthResetData = true;

		/// <summary>
		/// SetRequest* calls always append to RequestHeaders, even for a name already present;
		/// SetForm* calls replace the value of an existing SecondaryHeaders entry.
		/// </summary>
		protected internal ObjectList       RequestHeaders = new ObjectList();
		protected internal ObjectList   	SecondaryHeaders = new ObjectList();
		protected internal TextBuffer		PendingBuffer = new TextBuffer();

		/// <summary>
		/// ReadResponseBody skips this prefix at the start of a response body before decoding it as
		/// text.
		/// </summary>
		public static byte[]           Utf8Bom = new byte[] { 0xEF, 0xBB, 0xBF };

		/// <summary>
		/// Shared by ProcessPayload and HashStream; ProcessPayload restarts it with StartHash on
		/// each call, while TransferFragments uses its own instance.
		/// </summary>
		private CryptoFacade                hasher = new CryptoFacade();

		#endregion

		#region Abstract Methods

		/// <summary>
		/// SendRequestWithBody passes the encoded body with NotFound (-1) as length.
		/// </summary>
		protected internal abstract void SendData(string url, int action, byte[] data, int length, bool processResponse);

		/// <summary>
		/// ExecuteRequest calls this with the response text before rethrowing a failure, unless the
		/// body is empty or the error code is _NWA or 201.
		/// </summary>
		protected internal abstract void ReportErrorBody(TextBuffer body);

		/// <summary>
		/// Called by ExecuteRequest after a successful request, only when reportResponse is true.
		/// </summary>
		protected internal abstract void ReportResponseBody(TextBuffer body);

		#endregion
		
		#region Constructors

		/// <summary>
		/// Events are forwarded only when the owner implements ITransferProgressListener; otherwise
		/// they are dropped.
		/// </summary>
		public CryptoTransferBase(Object owner, Object context) : base(owner, context)
		{
			if (owner is ITransferProgressListener)
			{
				listener = (ITransferProgressListener) owner;
			}

			Initialize();
		}

		/// <summary>
		/// Returns every transfer setting to its default; the constructor and Reset both call it,
		/// so a field added here is reset in both places.
		/// </summary>
		private void Initialize()
		{
			AccumulatePages = true;
			LogRequests = false;
			DownloadStream = null;
			TransferredDataLimit = 0L;
			EncryptionAlgorithm = 0;
			EncryptionPasswordKdf = 0;
			fragmentCount = 0;
			fragmentIndex = 0;
			FragmentSize = DefaultFragmentSize;
			interrupted = false;
			Overwrite = false;

			ProgressAbsolute = true;
			progressDepth = 0;
			ProgressStep = 1;
			ResumeDisabled = false;

			StartByte = 0L;
			UploadStream = null;
			TransferredRequest = false;
			
			// With progressDepth already 0, ClearProgress puts the state back to idle and the
			// counters to -1.
			EndProgress();
			ClearLogBuffers();
			_v5E(_xaC);

			DownloadTempFile._lk();
			EncryptionIV._lk();
			EncryptionKey._lk();
			EncryptionPassword._lk();
			LocalFiles._OIC();
			RequestHeaders.Clear();
			SecondaryHeaders.Clear();
			Range._lk();
			PendingBuffer._lk();
			TempPath._lk();

			SetAlwaysFireStart(true);
			allowTransferEventOnly = false;
			TextEncoder._n1e("utf-8");
			TextEncoder._C8F("utf-8");		
			compressionMethod = 0;

		}

		#endregion
 
		#region Methods
		
		#region Property accessors

		public int GetEncryptionAlgorithm()
		{
			return EncryptionAlgorithm;
		}

		/// <summary>
		/// Only the range 0 to 12 is checked here; FIPS restrictions and key setup are checked
		/// later in CreateCipher and DeriveKeyAndIv.
		/// </summary>
		public void SetEncryptionAlgorithm(int value)
		{
			if (value < 0 || value > AlgorithmSalsa20)
			{
				throw new NativeException(202, "Invalid encryption algorithm.");
			}

			EncryptionAlgorithm = value;
		}

		public string GetEncryptionIv()
		{
			return EncryptionIV._qsj();
		}

		public void SetEncryptionIv(string value)
		{
			EncryptionIV._aQj(value);
		}

		public string GetEncryptionKey()
		{
			return EncryptionKey._qsj();
		}

		public void SetEncryptionKey(string value)
		{
			EncryptionKey._aQj(value);
		}

		public string GetEncryptionPassword()
		{
			return EncryptionPassword._qsj();
		}

		public void SetEncryptionPassword(string value)
		{
			EncryptionPassword._aQj(value);
		}

		public int GetEncryptionPasswordKdf()
		{
			return EncryptionPasswordKdf;
		}

		/// <summary>
		/// Only 0 and 1 are valid: DeriveKeyAndIv uses PasswordDeriver for 0 and PBKDF2 with
		/// HMAC-SHA256 for 1.
		/// </summary>
		public void SetEncryptionPasswordKdf(int value)
		{
			if (value < 0 || value > 1)
			{
				throw new NativeException(202, "Invalid KDF algorithm.");
			}

			EncryptionPasswordKdf = value;
		}

		public virtual int GetFragmentSize()
		{
			return FragmentSize;
		}

		public virtual void SetFragmentSize(int value)
		{
			if (value < 1 || value > MaxFragmentSize)
			{
				throw new NativeException(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
			}

			FragmentSize = value;
		}

		public string GetLocalFile()
		{
			return GetLocalFileName();
		}

		/// <summary>
		/// If the list is non-empty afterwards, both streams are dropped, so StartTransfer and
		/// TransferFragments take the local file as target and source.
		/// </summary>
		public void SetLocalFile(string value)
		{
			LocalFiles._V3H(value);

			if (LocalFiles._Ar() != 0)
			{
				SetDownloadStream2(null);
				SetUploadStream2(null);
			}
		}

		public string GetLocalFileName()
		{
			return LocalFiles._WdB();
		}

		public LocalFileList GetLocalFiles()
		{
			return LocalFiles;
		}

		/// <summary>
		/// Same stream handling as SetLocalFile, applied after the list is taken over through _BIA.
		/// </summary>
		public void SetLocalFiles(LocalFileList value)
		{	
			LocalFiles._BIA(value);

			if (LocalFiles._Ar() != 0)
			{
				SetDownloadStream2(null);
				SetUploadStream2(null);
			}
		}

		protected internal virtual void OnLocalFilesChanged(LocalFileList files)
		{
		
		}

		public bool GetOverwrite()
		{
			return Overwrite;
		}

		public void SetOverwrite(bool value)
		{
			Overwrite = value;
		}

		public int GetProgressStep()
		{
			return ProgressStep;
		}

		public void SetProgressStep(int value)
		{
			if (value < 0 || value > 99)
			{
				throw new NativeException(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
			}

			ProgressStep = value;
		}

		public long GetStartByte()
		{
			return StartByte;
		}

		/// <summary>
		/// Negative values are stored as 0 rather than rejected, e.g. -5 becomes 0.
		/// </summary>
		public void SetStartByte(long value)
		{
			StartByte = value < 0 ? 0 : value;
		}

		public bool GetTransferredRequest2()
		{
			return TransferredRequest;
		}

		public void SetTransferredRequest(bool value)
		{
			TransferredRequest = value;
		}

		/// <summary>
		/// Accepts 0 to 3; 0 turns compression off, and the streams receive compressionMethod - 1,
		/// so 1 to 3 become 0 to 2.
		/// </summary>
		public void SetCompressionMethod(int value)
		{
			if (value < 0 || value > 3)
			{
				throw new NativeException(202, "Invalid compression method.");
			}

			compressionMethod = value;
		}

		public int GetCompressionMethod()
		{
			return compressionMethod;
		}

		/// <summary>
		/// The base is reset first; then the base transfer limit goes to 0 and Initialize restores
		/// this class's fields.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			SetTransferredDataLimit(0);
			Initialize();
		}

		/// <summary>
		/// Handles one named setting: when request._5We() is true it returns the current value as
		/// text, otherwise it applies the value carried by the request. Names not matched here go
		/// to the base, and an applied setting returns an empty string.
		/// </summary>
		protected internal override String HandleProperty(PropertyRequest request)
        {
			if (request._iZd("AccumulatePages"))
			{
                if(request._5We())
				{
					return AccumulatePages == false ? "False" : "True";
				}

			    AccumulatePages = request._lqH(); 
			}

            else if (request._iZd("AllowTransferEventOnly"))
		    {
                if(request._5We())
			    {
				    return allowTransferEventOnly == false ? "False" : "True";
			    }

			    allowTransferEventOnly = request._lqH(); 
		    }

			else if (request._iZd("DownloadTempFile"))
			{
			    if(request._5We())
				{
					return DownloadTempFile._qsj();
				}

				DownloadTempFile._aQj(request._ZKc()); 
			}
			
			else if (request._iZd("EncryptionIV"))
		   {
			    if(request._5We())
				{
					return GetEncryptionIv();
				}

				SetEncryptionIv(request._ZKc()); 
			}

			else if (request._iZd("EncryptionKey"))
		    {
			    if(request._5We())
				{
					return GetEncryptionKey();
				}

				SetEncryptionKey(request._ZKc()); 
			}

			else if (request._iZd("EncryptionPasswordKDF"))
		    {
			    if(request._5We())
				{
					return GetEncryptionPasswordKdf().ToString();
				}

				SetEncryptionPasswordKdf(request._oSg()); 
			}

			else if (request._iZd("FragmentSize"))
		    {
			    if(request._5We())
				{
					return GetFragmentSize().ToString();
				}

				SetFragmentSize(request._oSg()); 
			}

			else if (request._iZd("Interrupt"))
		    {
			    if(request._5We())
				{
					base.CancelRequest();
				}
			}

			else if (request._iZd("ProgressAbsolute"))
			{
			    if(request._5We())
				{
					return ProgressAbsolute == false ? "False" : "True";
				}

				ProgressAbsolute = request._lqH();
			}

			else if (request._iZd("ProgressStep"))
			{
			    if(request._5We())
				{
					return GetProgressStep().ToString();
				}

				SetProgressStep(request._oSg());
			}

			else if (request._iZd("RawRequest") || request._iZd("FullRequest"))
		   {
			    if(!IsTrackingRequest())
				{
					throw new NativeException(ErrorRequestNotTracked, "You must set TransferredRequest to On first.");
				}

				if(request._5We())
				{
					return RawRequest._qsj();
				}
			}

			else if (request._iZd("RawResponse") || request._iZd("FullResponse"))
			{
			    if(!IsTrackingRequest())
				{
					throw new NativeException(ErrorRequestNotTracked, "You must set TransferredRequest to On first.");
				}

				if(request._5We())
				{
					return RawResponse._qsj();
				}
			}

			else if (request._iZd("TempPath"))
		    {
				if(request._5We())
				{
					return TempPath._qsj();
				}
			    
				TempPath._aQj(request._ZKc());
			}

			else if (request._iZd("TransferredDataLimit"))
		    {
			    if(request._5We())
				{
					return TransferredDataLimit.ToString();
				}

				// Only stored here; the base sees it when SeekTransferStart(true) runs at the
				// start of a download.
				TransferredDataLimit = request._aBd(); 
			}

			else if (request._iZd("OAuthResetData"))
			{
				if (request._5We())
				{
					return OAuthResetData.ToString();
				}

				OAuthResetData = request._lqH();
			}

		    else
			{
				return base.HandleProperty(request);
			}

			return "";
        }
        
		/// <summary>
		/// The flag is raised before the base cancels, so a later ThrowIfInterrupted call in a
		/// longer operation throws.
		/// </summary>
		public override void CancelRequest()
		{
			interrupted = true;
			base.CancelRequest();
		}

		public void SetDownloadStream2(ByteStream stream)
		{
			DownloadStream = stream;

			if (DownloadStream != null)
			{
				LocalFiles._OIC();
			}
		}

		public void SetUploadStream2(ByteStream stream)
		{
			UploadStream = stream;

			if (UploadStream != null)
			{
				LocalFiles._OIC();
			}
		}

		/// <summary>
		/// The flag is cleared before throwing, so one cancel produces one exception.
		/// </summary>
		protected internal void ThrowIfInterrupted()
		{
			if (interrupted)
			{
				interrupted = false;
				throw new NativeException(_NWA, "Interrupted.");
			}
		}

		/// <summary>
		/// Maps a verb to the action code used by AppendHttpMethod and ExecuteRequest: GET 1, POST
		/// 2, HEAD 3, PUT 5, DELETE 6, PATCH 7, MOVE 8. A match is a _fVC result of 0; any other
		/// verb yields defaultAction, and code 4 is never returned.
		/// </summary>
		protected internal int ParseHttpMethod(string method, int defaultAction)
		{
			if (_fVC("GET", method) == 0)
			{
				return 1;
			}

			else if (_fVC("POST", method) == 0)
			{
				return 2;
			}

			else if (_fVC("HEAD", method) == 0)
			{
				return 3;
			}

			else if (_fVC("PUT", method) == 0)
			{
				return 5;
			}

			else if (_fVC("DELETE", method) == 0)
			{
				return 6;
			}

			else if (_fVC("PATCH", method) == 0)
			{
				return 7;
			}

			else if (_fVC("MOVE", method) == 0)
			{
				return 8;
			}

			return defaultAction;
		}

		/// <summary>
		/// Writes the verb for an action code, reversing ParseHttpMethod; any other code, including
		/// 4 and OptionsAction (9), throws 202.
		/// </summary>
		protected internal void AppendHttpMethod(int action, TextBuffer output)
		{
			switch (action)
			{
				case 1:
					output._aQj("GET");
					break;
				case 2:
					output._aQj("POST");
					break;
				case 3:
					output._aQj("HEAD");
					break;
				case 5:
					output._aQj("PUT");
					break;
				case 6:
					output._aQj("DELETE");
					break;
				case 7:
					output._aQj("PATCH");
					break;
				case 8:
					output._aQj("MOVE");
					break;
				default:
					throw new NativeException(202, "Invalid HTTP action.");
			}
		}

		protected internal bool IsProgressActive()
		{
			return progressState != ProgressIdle;
		}

		/// <summary>
		/// Does nothing without a stream or for a negative position, the value GetUploadPosition
		/// returns when there is no stream; IO failures become ErrorStreamAccess.
		/// </summary>
		protected internal void SeekUploadStream(long position)
		{
			if (UploadStream == null || position < 0)
			{
				return;
			}

			try
			{
				UploadStream.baseStream.Seek(position, SeekOrigin.Begin);
			}
			catch (IOException ex)
			{
				throw new NativeException(ErrorStreamAccess, NativeException._9NG(ex));
			}
		}

		/// <summary>
		/// Returns -1 without an upload stream. A stream that cannot seek is refused because
		/// ProcessPayload has to return to this position after hashing.
		/// </summary>
		protected internal long GetUploadPosition()
		{	
			if (UploadStream == null)
			{
				return -1L;
			}

			if (!UploadStream.IsSeekable())
			{
				throw new NativeException(ErrorStreamAccess, "Upload stream must support seeking.");
			}

			return UploadStream.baseStream.Position;
		}

		/// <summary>
		/// Only sets the base transfer limit: TransferredDataLimit when useLimit is true, otherwise
		/// 0.
		/// </summary>
		protected internal void SeekTransferStart(bool useLimit)
		{
			SetTransferredDataLimit(useLimit ? TransferredDataLimit : 0L);
		}

		/// <summary>
		/// Hashes one source with the named algorithm and writes the digest to result, as encoded
		/// text when encodeResult is true or as raw bytes otherwise. Sources are tried in order:
		/// data, fileName, UploadStream, the file from GetLocalFileName, then fallbackData. For the
		/// upload stream the position is saved and restored, so a later upload still starts where
		/// it did, unless closeStream closes and drops the stream.
		/// </summary>
		protected internal void ProcessPayload(string algorithm, string fileName, ByteBuffer2 data, ByteBuffer2 fallbackData, bool closeStream, bool encodeResult, TextBuffer result)
		{
			byte[] hash;
			ByteStream fileStream;

			try
			{
				// An unknown algorithm surfaces as code 2801 before any data is read.
				hasher.StartHash(algorithm);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new NativeException(2801, ex.Message);
			}

			hash = null;
			fileStream = null;

			try
			{
				if (data != null)
				{
                    // Buffer input is hashed in one call with the final flag set; the stream paths
                    // append in chunks through HashStream instead.
                    hasher.AppendHashRange(data._SWi(), 0, data._y8C(), true);
				}
				else if (fileName.Length > 0)
				{
					fileStream = new FileReadStream(fileName);
					HashStream(fileStream);
				}
				else if (UploadStream != null)
				{
					long position = GetUploadPosition();
					HashStream(UploadStream);
					SeekUploadStream(position);

					if (closeStream)
					{
						UploadStream.Close();
						UploadStream = null;
					}
				}
				else if (LocalFiles._Ar() > 0)
				{
					fileStream = new FileReadStream(GetLocalFileName());
					HashStream(fileStream);
				}
				else
				{
                    hasher.AppendHashRange(fallbackData._SWi(), 0, fallbackData._y8C(), true);
				}

				hash = hasher.FinishHash();
			}
			catch(Exception ex)
			{
				throw new NativeException(ex);
			}
			finally
			{
				if (fileStream != null)
				{
					try
					{
						fileStream.Close();
					}
					catch (Exception)
					{
					}
				}
			}

			if (encodeResult)
			{
				result._aQj(StringUtil._TDH(StringUtil._Joh(hash, false)));
			}
			else
            {
                result._lk();
                result._kdE(hash);
                result._lxC();
            }
		}

		/// <summary>
		/// Reads the stream from its current position in 32 KiB pieces until ReadRange returns 0 or
		/// less, feeding each piece without the final flag, then ends with one AppendHashData call
		/// with the flag set.
		/// </summary>
		private void HashStream(ByteStream stream)
		{
			try
			{
				byte[] buffer = new byte[32768];
				int read = 0;

				while ((read = stream.ReadRange(buffer, 0, buffer.Length)) > 0)
				{
					hasher.AppendHashRange(buffer, 0, read, false);
				}

				hasher.AppendHashData(ByteConstants._yQc, true);
			}
			catch (Exception)
			{
				throw;
			}
		}


		/// <summary>
		/// Any one of password, IV or key being non-empty turns encryption on; DeriveKeyAndIv then
		/// needs both key and IV or a password, so a key alone with no password throws
		/// ErrorMissingValue.
		/// </summary>
		protected internal bool IsEncryptionEnabled()
		{
			return EncryptionPassword._jEh() > 0 || EncryptionIV._jEh() > 0 || EncryptionKey._jEh() > 0;
		}

		protected internal bool IsCompressionEnabled()
		{
			return compressionMethod != 0;
		}

		/// <summary>
		/// Unknown codes throw ErrorUnsupportedAlgorithm; GetKeyLength, GetIvLength and the cipher
		/// setup all depend on these names.
		/// </summary>
		protected internal string GetAlgorithmName(int algorithm)
		{
			switch (algorithm)
			{
				case AlgorithmAes:
					return "aes";
				case AlgorithmDes:
					return "des";
				case AlgorithmIdea:
					return "idea";
				case AlgorithmRc2:
					return "rc2";
				case AlgorithmRc4:
					return "rc4";
                case AlgorithmChaCha20:
                    return "chacha20";
                case Algorithm3Des:
					return "3des";
				case AlgorithmBlowfish:
					return "blowfish";
				case AlgorithmTwofish:
					return "twofish";
				case AlgorithmCast5:
					return "cast5";
				case AlgorithmXxtea:
					return "xxtea";
                case AlgorithmRijndael:
                    return "Rijndael";
                case AlgorithmSalsa20:
                    return "salsa20";
				default:
					throw new NativeException(ErrorUnsupportedAlgorithm, "Unsupported algorithm");
			}
		}

		/// <summary>
		/// RC2, RC4, 3DES and Blowfish use the fixed byte lengths listed; every other algorithm
		/// divides CryptoFacade's key size for the name by 8, e.g. 256 gives 32 bytes.
		/// </summary>
		protected internal int GetKeyLength(int algorithm)
		{
            switch (algorithm)
            {
                case AlgorithmRc2: // rc2
                    return 16;
                case AlgorithmRc4: // rc4
                    return 256;
                case Algorithm3Des: // 3des
                    return 24;
                case AlgorithmBlowfish: // blowfish
                    return 56;

                default:
                    return CryptoFacade.GetSymmetricKeySizeByName (GetAlgorithmName(algorithm)) / 8;
            }
		}

		/// <summary>
		/// ChaCha20 and Salsa20 use fixed lengths of 12 and 24 bytes; otherwise the IV is one
		/// cipher block, the block size divided by 8, e.g. 128 gives 16.
		/// </summary>
		internal int GetIvLength(int algorithm)
		{
            if(algorithm == AlgorithmChaCha20)
                return 12;
            else if (algorithm == AlgorithmSalsa20)
                return 24;
            else
                return CryptoFacade.GetSymmetricBlockSizeByName(GetAlgorithmName(algorithm)) / 8;
		}

		/// <summary>
		/// Encrypts or decrypts input into output, reading CipherBufferSize bytes at a time. Stream
		/// ciphers (RC4, ChaCha20, Salsa20) transform all pending bytes each round. Block ciphers
		/// transform only whole blocks and always hold back at least one block, so the final call
		/// with the flag set has input in which to finish or remove PKCS7 padding.
		/// </summary>
		private void TransformStream(ByteStream input, ByteStream output, bool encrypt)
		{
			CryptoFacade cipher = new CryptoFacade();
			string algorithmName = GetAlgorithmName(EncryptionAlgorithm);
			bool isStreamCipher = (EncryptionAlgorithm == AlgorithmRc4 || EncryptionAlgorithm == AlgorithmChaCha20 || EncryptionAlgorithm == AlgorithmSalsa20);
			TextBuffer key = new TextBuffer();
			TextBuffer iv = new TextBuffer();
			DeriveKeyAndIv(key, iv);

			try
			{
                // The mode is always CBC with PKCS7 padding; the fourth argument is !encrypt.
                cipher.CreateSymmetricAlgorithm(algorithmName, key._Lve(), iv._Lve(), !encrypt, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new NativeException(ErrorUnsupportedAlgorithm, ex.Message);
			}

			byte[] buffer = new byte[CipherBufferSize];
			int read = 0;
			ByteBuffer2 outputBuffer = new ByteBuffer2();
			ByteBuffer2 pending = new ByteBuffer2();
			int phase = 0;

			try
			{
                do
                {
                    read = input.ReadInto(buffer);

                    if (read > 0)
                    {
                        byte[] transformed;
                        int length = 0;
                        int transformedLength = 0;
                        outputBuffer._3Xd();

                        int blockSize = CryptoFacade.GetSymmetricBlockSizeByName(algorithmName) / 8;

                        // Records that at least one chunk was read, 2 when encrypting and 3 when
                        // decrypting; it stays 0 for empty input.
                        phase = (encrypt ? 2 : 3);
                        pending._aFE(buffer, read);

                        if (isStreamCipher)
                        {
                            length = pending._y8C();
                        }
                        else
                        {
                            // One block is kept back, e.g. with 16-byte blocks 40 pending bytes
                            // give ((40/16)-1)*16 = 16 bytes transformed now; with fewer than two
                            // blocks pending the result is 0 or negative and nothing is
                            // transformed this round.
                            length = (((pending._y8C() / blockSize) - 1) * blockSize);
                        }

                        if (length > 0)
                        {
                            try
                            {
                                if (encrypt)
                                {
                                    transformed = cipher.EncryptSymmetric(pending._LJH(), StartIndex, length, false);
                                }
                                else
                                {
                                    transformed = cipher.DecryptSymmetric(pending._LJH(), StartIndex, length, false);
                                }

                                transformedLength = transformed.Length;
                                outputBuffer._aFE(transformed, transformedLength);
                            }
                            catch (Exception ex)
                            {
                                throw new NativeException(NativeException._9NG(ex));
                            }

                            pending._g5A(length);
                        }

                        output.WriteBytes(outputBuffer._LJH());
                    }
                }
                while (read > 0);

                // Empty input fails when decrypting, except with RC4; an empty encryption still
                // goes on to the final call.
                if (read <= 0 && !encrypt && phase != 3 && EncryptionAlgorithm != AlgorithmRc4)
                {
                    throw new NativeException("Input cannot be empty.");
                }

                byte[] finalBlock;
                try
                {
                    if (encrypt)
                    {
                        // The held-back tail goes through with the final flag set, and its result
                        // is written last.
                        finalBlock = cipher.EncryptSymmetric(pending._LJH(), StartIndex, pending._y8C(), true);
                    }
                    else
                    {
                        finalBlock = cipher.DecryptSymmetric(pending._LJH(), StartIndex, pending._y8C(), true);
                    }
                }
                catch (Exception ex)
                {
                    throw new NativeException(NativeException._YsE(ex), NativeException._9NG(ex));
                }

                output.WriteBytes(finalBlock);
            }
			catch (IOException ex)
			{
				throw new NativeException(_GRD, "An I/O exception has occurred: " + NativeException._9NG(ex));
			}
		}

		/// <summary>
		/// Moves data between the file at path and the caller's side. Encrypting reads source, data
		/// or the local file and writes path; decrypting reads path and writes the local file, or
		/// data when there is no local file. Compression sits on the opposite side: the input is
		/// wrapped in DecompressingStream when encrypting and the output in CompressingStream when
		/// decrypting. Without encryption the bytes are copied unchanged.
		/// </summary>
		protected internal void ProcessFile(string path, bool encrypt, ByteBuffer2 data, ByteStream source)
		{
            // Checked before source is considered, so a caller that passes only source must still
            // pass data or have a local file name.
            if (data == null && _wIA(GetLocalFileName()) == 0)
				throw new NativeException(_MRb, "Must provide either a file or data to encrypt/decrypt.");

			ByteStream input = null;
			ByteStream output = null;
			ResettableStream memoryOutput = null;
			bool closeInput = true;
			bool closeOutput = true;

			if (encrypt)
			{
				try
				{
					output = new FileWriteStream(path);
				}
				catch (FileNotFoundException ex)
				{
					throw new NativeException(_5Nb, "An I/O exception has occurred: " + NativeException._9NG(ex));
				}

				if (source != null)
				{
					// Whether the caller's source is closed at the end depends on _63E(); streams
					// opened here are always closed.
					closeInput = _63E();
					input = source;
				}
                else if (data != null && data._y8C() > 0)
				{
                    input = new ArrayStream(data._LJH());
				}
				else
				{
					try
					{
						input = new FileReadStream(GetLocalFileName());
					}
					catch (FileNotFoundException ex)
					{
						throw new NativeException(_GRD, "An I/O exception has occurred: " + NativeException._9NG(ex));
					}
				}

				if (IsCompressionEnabled())
				{
					input = new DecompressingStream(input, compressionMethod - 1);
				}
			}
			else
			{
				try
				{
					input = new FileReadStream(path);
				}
				catch (FileNotFoundException ex)
				{
					throw new NativeException(_GRD, "An I/O exception has occurred: " + NativeException._9NG(ex));
				}

				if (_wIA(GetLocalFileName()) > 0)
				{
					try
					{
						output = new FileWriteStream(GetLocalFileName());
					}
					catch (FileNotFoundException ex)
					{
						throw new NativeException(_5Nb, "An I/O exception has occurred: " + NativeException._9NG(ex));
					}
				}
				else
				{
					// Kept in its own variable so its bytes can be copied into data once output,
					// possibly a CompressingStream wrapping it, has been closed.
					output = memoryOutput = new ResettableStream();
				}

				if (IsCompressionEnabled())
				{
					output = new CompressingStream(output, compressionMethod - 1);
				}
			}

			try
			{
				if (IsEncryptionEnabled())
				{
					TransformStream(input, output, encrypt);
				}
				else
				{
					byte[] buffer = new byte[CipherBufferSize];
					int read = 0;

					do
					{
						read = input.ReadInto(buffer);

						if (read > 0)
						{
							output.WriteRange(buffer, 0, read);
						}
					}
					while (read > 0);
				}
			}
			catch (IOException ex)
			{
				throw new NativeException(_GRD, "An I/O exception has occurred: " + NativeException._9NG(ex));
			}
			finally
			{
				try
				{
					if (closeInput && input != null)
					{
						input.Close();
						input = null;
					}

					if (closeOutput && output != null)
					{
						output.Close();
						output = null;

						// data receives the result only when decrypting with no local file, and
						// only after output was closed.
						if (memoryOutput != null && !encrypt && _wIA(GetLocalFileName()) == 0)
						{
							data._Osi(memoryOutput.CopyBytes());
						}
					}
				}
				catch (IOException)
				{
					// A close failure on either stream is reported as a write error.
					throw new NativeException(_K9f, "Error writing data.");
				}
			}
		}

		/// <summary>
		/// Flushes only an EncryptingStream and only when _63E() is false; FinishTransfer passes
		/// the base's download stream, which StartTransfer wraps in EncryptingStream when
		/// decrypting to DownloadStream.
		/// </summary>
		private void FlushEncryptingStream(ByteStream stream)
		{
			if (stream != null && (stream is EncryptingStream) && !_63E())
			{
				try
				{
					stream.Flush();
				}
				catch (Exception ex)
				{
					throw new NativeException(ex, 2801, "Error during decryption.");
				}
			}
		}

		/// <summary>
		/// Builds a cipher for EncryptionAlgorithm from the derived key and IV. The key is derived
		/// first, so password errors come before the algorithm check. When ByteConstants._2Jc is
		/// set, only AES passes, plus 3DES when CryptoFacade.IsFipsOrAllowed() is true.
		/// </summary>
		protected internal CryptoFacade CreateCipher()
		{
			TextBuffer key = new TextBuffer();
			TextBuffer iv = new TextBuffer();

			DeriveKeyAndIv(key, iv);

			if (ByteConstants._2Jc && EncryptionAlgorithm != AlgorithmAes)
			{
				if (EncryptionAlgorithm != Algorithm3Des || !CryptoFacade.IsFipsOrAllowed())
				{
					throw new NativeException("FIPS does not support this algorithm.");
				}
			}
				
			try
			{
				CryptoFacade cipher = new CryptoFacade();
                cipher.CreateSymmetricAlgorithm(GetAlgorithmName(EncryptionAlgorithm), key._Lve(), iv._Lve(), true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);

				return cipher;
			}
			catch (Exception ex)
			{
                throw new NativeException(ex.Message);
			}
		}

		/// <summary>
		/// With both EncryptionKey and EncryptionIV set, each goes through DeriveKeyFromPassword
		/// and the password is ignored. Otherwise a password is required, and the lengths come from
		/// GetKeyLength and GetIvLength. KDF 1 derives key and IV as one PBKDF2 output salted with
		/// the password's SHA-256 hash and splits it in order, e.g. a 32-byte key and 16-byte IV
		/// need 48 bytes: 0-31 key, 32-47 IV.
		/// </summary>
		protected internal void DeriveKeyAndIv(TextBuffer key, TextBuffer iv)
		{
			if (EncryptionKey._jEh() > 0 && EncryptionIV._jEh() > 0)
			{
				DeriveKeyFromPassword(EncryptionKey._Lve(), key);
				DeriveKeyFromPassword(EncryptionIV._Lve(), iv);
				return;
			}

			if (EncryptionPassword._jEh() == 0)
			{
				throw new NativeException(ErrorMissingValue, "EncryptionPassword must be set unless both EncryptionKey and EncryptionIV are specified.");
			}

			// With ByteConstants._2Jc set, KDF 0 is refused; the message names FIPS.
			if (ByteConstants._2Jc && EncryptionPasswordKdf == 0)
			{
				throw new NativeException(ErrorUnsupportedAlgorithm, "The specified EncryptionPasswordKDF is not FIPS compliant.");
			}

			try
			{
				int keyLength = GetKeyLength(EncryptionAlgorithm);
				int ivLength = GetIvLength(EncryptionAlgorithm);

				byte[] keyBytes = new byte[keyLength];
				byte[] ivBytes = new byte[ivLength];

				if (EncryptionPasswordKdf == 0)
				{
                    PasswordDeriver deriver = new PasswordDeriver();
                    deriver._e1b(EncryptionPassword._qsj());
					deriver._Z4h(10, keyBytes, ivBytes, false);
				}
				else if (EncryptionPasswordKdf == 1)
                {
                    byte[] salt = CryptoFacade.ComputeHash("sha256", EncryptionPassword._Lve());
                    byte[] derived = CryptoFacade.DerivePbkdf2Key("HMACSHA256", EncryptionPassword._Lve(), salt, _n5f, keyLength + ivLength);

                    ArrayUtil._V1e(derived, 0, keyBytes, 0, keyBytes.Length);
                    ArrayUtil._V1e(derived, keyBytes.Length, ivBytes, 0, ivBytes.Length);
                }

                key._lTg(keyBytes);
                iv._lTg(ivBytes);
            }
			catch (Exception)
			{
				throw new NativeException(2801, "Error when generating Key and IV.");
			}
		}

		/// <summary>
		/// Runs value through an AuthBuffer decoder and hands its _0VC() result to output; if _EBb
		/// throws NativeException, output first receives ByteConstants._yQc and then the decoder
		/// result as well.
		/// </summary>
		protected internal void DeriveKeyFromPassword(byte[] value, TextBuffer output)
		{
			AuthBuffer decoder = new AuthBuffer(null, _lxD);
			decoder._yVc(false);
			decoder._NYF(value);
			decoder._toj(8);

			try
			{
				decoder._EBb();
			}
			catch (NativeException)
			{
				output._lTg(ByteConstants._yQc);
			}
			
			output._lTg(decoder._0VC());
		}

		/// <summary>
		/// Calls ExpiryInfo._vd on the local file name only when _Aw[1]._rNA is 0; IO failures
		/// become ErrorFileAccess.
		/// </summary>
		protected internal void CreateEmptyLocalFile()
		{
			if (_Aw[1]._rNA == 0L)
			{
				try
				{
					new ExpiryInfo(GetLocalFileName())._vd();
				}
				catch (IOException ex)
				{
					throw new NativeException(ErrorFileAccess, NativeException._9NG(ex));
				}
			}
		}

		/// <summary>
		/// Ignores a null or empty path and swallows every failure, so the cleanup in
		/// UploadBuffer's finally never replaces the original error.
		/// </summary>
		protected internal void DeleteLocalFile(string path)
		{
			if (path == null || path.Length == 0)
			{
				return;
			}

			try
			{
				new ExpiryInfo(path)._AdG();
			}
			catch (Exception)
			{
			}
		}
	
		/// <summary>
		/// The name comes from ExpiryInfo based on TempPath; StartTransfer stores it in
		/// DownloadTempFile when none is set.
		/// </summary>
		protected internal void BuildTempFileName(TextBuffer output)
		{
			string tempName = ExpiryInfo._Qbc(TempPath._qsj())._3lf();
			output._aQj(tempName);
		}

		/// <summary>
		/// An empty path returns 0 without touching the file system.
		/// </summary>
		protected internal long GetFileSize(string path)
		{
			if (_wIA(path) > 0)
			{
				return new ExpiryInfo(path)._28g;
			}

			return 0L;
		}

		/// <summary>
		/// Uses the same source order as TransferFragments: the upload stream (length minus
		/// position, 0 if that fails), then the local file size, then the size of data.
		/// </summary>
		protected internal long GetRemainingLength(ByteBuffer2 data)
		{
			long remaining = 0;

			if (UploadStream != null)
			{
				try
				{
					remaining = UploadStream.baseStream.Length - UploadStream.baseStream.Position;
				}
				catch (Exception)
				{
					remaining = 0;
				}
			}
			else if (LocalFiles._Ar() != 0)
			{
				return new ExpiryInfo(GetLocalFileName())._28g;
			}
			else if (data._y8C() != 0)
			{
				return data._y8C();
			}

			return remaining;
		}

		/// <summary>
		/// Throws ErrorFileAccess when ExpiryInfo._vTA() is false for the local file; with no local
		/// file it does nothing.
		/// </summary>
		protected internal void ValidateLocalFileReadable()
		{
			if (LocalFiles._Ar() > 0)
			{
				if (!new ExpiryInfo(GetLocalFileName())._vTA())
				{
					throw new NativeException(ErrorFileAccess, "Cannot open file \"" + GetLocalFileName() + "\" for reading.");
				}
			}
		}

		/// <summary>
		/// Refuses an existing local file when Overwrite is false, except for a resume: StartByte
		/// above 0, or resume enabled with a Range for which _ycD("0-") is false.
		/// </summary>
		protected internal void ValidateLocalFileOverwrite()
		{
			if (LocalFiles._Ar() > 0)
			{
				bool exists = new ExpiryInfo(GetLocalFileName())._vTA();

				if (!Overwrite && exists && StartByte == 0L)

				{
					if (ResumeDisabled || Range._jEh() == 0 || Range._ycD("0-")) 
					{
						throw new NativeException(ErrorFileExists, "LocalFile exists and Overwrite is set to False.");
					}
				}
			}
		}

		/// <summary>
		/// Without StartByte the Range value follows "bytes=". With StartByte, the number before
		/// Range's dash is added to StartByte to give the start, and the part after the dash, if
		/// any, becomes the end, which must be greater than the start. The header then reads
		/// bytes=start-end, or bytes=start- when there is no end; with no Range the start is
		/// StartByte alone.
		/// </summary>
		protected internal void BuildRangeHeader(TextBuffer header)
		{
			header._lk();

			if (StartByte <= 0 && Range._jEh() > 0)
			{
				header._aQj("bytes=");
				header._zaI(Range._qsj());
			}
			else if (StartByte > 0L)
			{	
				long start = StartByte;
				long end = -1L;

				if (Range._jEh() > 0)
				{
					int dashIndex = Range._Gqi('-');

					// A dash at index 0 or no dash at all (-1) is rejected with 202.
					if (dashIndex <= 0)
					{ 
						throw new NativeException(202, "The Range property's value is not formatted correctly."); 
					}

					header._zni(Range);

					header._heg(StartIndex, dashIndex);
					start += header._M6g();

					if (Range._jEh() > dashIndex + 1)
					{
						header._aQj(Range._6yb(dashIndex + 1));
						end = header._M6g();

						if (start >= end){ 
							throw new NativeException(202, "The StartByte property must be less than the size of the byte range specified by the Range property."); 
						}
					}
				}

				header._aQj("bytes=");
				header._ycf(start);
				header._Vgb('-');

				if (end > -1L)
				{
					header._ycf(end);
				}
			}
		}

		/// <summary>
		/// For a resume (StartByte above 0, or resume enabled with a Range for which _ycD("0-") is
		/// false) it calls SetAppend(true). With decryption or compression the target is
		/// DownloadTempFile, and only when that is set, while a DownloadStream is refused;
		/// otherwise the local file is appended to.
		/// </summary>
		protected internal void ResumeDownload(bool decrypt)
		{
			if (StartByte > 0L || (!ResumeDisabled && Range._jEh() > 0 && !Range._ycD("0-")))
			{
				if ((decrypt && IsEncryptionEnabled()) || IsCompressionEnabled())
				{
					if (DownloadStream != null)
					{
						throw new NativeException(ErrorResumeEncrypted, "Resuming a download of an encrypted file to a stream is not supported.");
					}

					if (DownloadTempFile._jEh() > 0)
					{
						SetAppend(true);
					}
				}
				else if (LocalFiles._Ar() > 0)
				{
					SetAppend(true);
				}
			}
		}

		/// <summary>
		/// Passes UnknownLength, so the total is read from the response when the download begins.
		/// </summary>
		protected internal void StartDownload(bool decrypt)
		{
			StartDownloadWithOffset(decrypt, UnknownLength);		
		}
	
		protected internal void StartDownloadWithOffset(bool decrypt, long length)
		{
			StartTransfer(decrypt, length, true);
		}

		/// <summary>
		/// Runs the overwrite check and applies the transfer limit, then picks the base's download
		/// target. With decryption or compression, DownloadStream is wrapped (CompressingStream
		/// inside, EncryptingStream outside, so incoming data meets the cipher first), or data goes
		/// to DownloadTempFile for UploadBuffer to process later. Otherwise DownloadStream or the
		/// local file is used as is.
		/// </summary>
		protected internal void StartTransfer(bool decrypt, long length, bool beginProgress)
		{
			if (DownloadStream == null && LocalFiles._Ar() > 0)
			{
				ValidateLocalFileOverwrite();
			}

			SeekTransferStart(true);

			if ((decrypt && IsEncryptionEnabled()) || IsCompressionEnabled())
			{
				if (DownloadStream != null)
				{
					ByteStream stream = DownloadStream;

					if (IsCompressionEnabled())
					{
						stream = new CompressingStream(DownloadStream, compressionMethod - 1);
					}

					if (decrypt && IsEncryptionEnabled())
					{
						stream = new EncryptingStream(stream, CreateCipher());
					}

					base.SetDownloadStream(stream);
				}
				else
				{
					if (DownloadTempFile._jEh() == 0)
					{
						// A resume without a DownloadTempFile throws ErrorTempFileRequired rather
						// than generating a new name.
						if (StartByte > 0 || (!ResumeDisabled && Range._jEh() > 0 && !Range._ycD("0-")))
						{
						    throw new NativeException(ErrorTempFileRequired, "DownloadTempFile must be specified when resuming download of an encrypted file.");
						}

						BuildTempFileName(DownloadTempFile);	
					}

					base._TaF(DownloadTempFile._qsj());
				}
			}
			else if (DownloadStream != null)
			{
				base.SetDownloadStream(DownloadStream);
			}
			else if (LocalFiles._Ar() > 0)
			{
				base._TaF(GetLocalFile());
			}

			if (beginProgress)
			{
				BeginProgress(length);
			}
		}

		/// <summary>
		/// Ends progress, turns append off and zeroes the base limit before FinishTransfer clears
		/// the headers and detaches the base's targets.
		/// </summary>
		protected internal void ResetTransferState()
		{
			EndProgress();
			SetAppend(false);
			SeekTransferStart(false);			

			FinishTransfer();
		}

		/// <summary>
		/// Copies the body into output only for a plain in-memory response: no compression, no
		/// encryption settings, no temp file, no stream and no local file.
		/// </summary>
		protected internal void GetResponseBytes(ByteBuffer2 output)
		{
			if (IsCompressionEnabled() || IsEncryptionEnabled() || DownloadTempFile._jEh() > 0)
			{
				return;
			}

			if (DownloadTempFile._jEh() == 0 && DownloadStream == null && LocalFiles._Ar() == 0)
			{
				output._Osi(GetResponseBody());
			}
		}

		/// <summary>
		/// Finishes a download. Unless a temp file holds data still to be processed, an in-memory
		/// response is copied to output, or CreateEmptyLocalFile is called for a local file target.
		/// When decrypting or decompressing through DownloadTempFile, ProcessFile writes the result
		/// to the local file or output, and the temp file is deleted and cleared even if that
		/// fails.
		/// </summary>
		protected internal void UploadBuffer(ByteBuffer2 output, bool decrypt)
		{
			if ((!decrypt && !IsCompressionEnabled()) || DownloadTempFile._jEh() == 0)
			{
				if (DownloadStream == null)
				{
					if (LocalFiles._Ar() == 0)
					{
						WriteResponseTo(output);
					}
					else
					{
						CreateEmptyLocalFile();
					}
				}
			}

			if (decrypt || IsCompressionEnabled())
			{
                if (DownloadTempFile._jEh() > 0)
                {
                    try
                    {
                        ProcessFile(DownloadTempFile._qsj(), false, output, null);
                    }
                    finally
                    {
                        DeleteLocalFile(DownloadTempFile._qsj());
                        DownloadTempFile._lk();
                    }
                }
			}
		}

		/// <summary>
		/// Tries path, UploadStream and the local file in that order and hands the first one to the
		/// base; returns true only when none is available.
		/// </summary>
		protected internal bool TryUseLocalSource(string path)
		{
			if (_wIA(path) > 0)
			{
				_NvA(path);
			}
			else if (UploadStream != null)
			{
				base.SetUploadStream(UploadStream);
			}
			else if (LocalFiles._Ar() > 0)
			{
				_NvA(GetLocalFileName());
			}
			else
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Fills fragment with min(FragmentSize, total - StartByte) bytes, e.g. total 25,000,000,
		/// size 10,000,000 and StartByte 20,000,000 give 5,000,000. A stream or file is read in a
		/// loop until the full length arrives, and an early end becomes ErrorFileAccess or
		/// ErrorStreamAccess. From data the bytes start at StartByte; StartByte itself is not moved
		/// here.
		/// </summary>
		private void ReadFragment(ByteStream source, ByteBuffer2 data, bool fromFile, long total, ByteBuffer2 fragment)
		{
			int length = (int)(total - StartByte > FragmentSize ? (int)FragmentSize : total - StartByte);
			if (UploadStream != null | fromFile)
			{
				fragment._iqH(length);
				int remaining = length;

				while (remaining > 0)
				{
					try
					{
						int read = source.ReadRange(fragment._SWi(), length - remaining, remaining);

						if (read <= 0)
						{
							throw new IOException("Unexpected end of data.");
						}

						remaining -= read;
					}
					catch (IOException ex)
					{	
						fragment._3Xd();

						if (fromFile)
						{
							throw new NativeException(ErrorFileAccess, "Error when reading file: " + NativeException._9NG(ex));
						}

						throw new NativeException(ErrorStreamAccess, "Error when reading stream: " + NativeException._9NG(ex));
					}
				}
			}
			else
			{
				fragment._YLc(data._osd((int)StartByte), length);
			}
		}

		/// <summary>
		/// A fragmented transfer with no hashing: empty algorithm and null result.
		/// </summary>
		protected internal void ReportProgressFragment(long total, ByteBuffer2 data, string path)
		{
			TransferFragments(total, data, path, "", null);
		}

		/// <summary>
		/// Drives a fragmented upload. It opens the source (path, else the local file when there is
		/// no stream, else UploadStream) and skips StartByte bytes. Each fragment is then read,
		/// passed to OnFragmentTransferred, optionally hashed, and followed by OnFragmentProgress,
		/// which may abort. Afterwards StartByte and the counters return to 0, the file is closed,
		/// and the upload stream is closed when _63E() is true.
		/// </summary>
		protected internal void TransferFragments(long total, ByteBuffer2 data, string path, string hashAlgorithm, TextBuffer hashResult)
		{
			ByteBuffer2 fragment;
			
			// An empty payload still raises a start event and a 100 percent event, ignoring
			// listener errors, and leaves hashResult untouched.
			if (total == 0)
			{
				try
				{
					RaiseProgress(0, 0, 0, 0);
				}
				catch (Exception)
				{
				}

				try
				{
					RaiseProgress(0, 0, 0, 100);
				}
				catch (Exception)
				{
				}

				return;
			}

			bool fromFile = false;
			CryptoFacade fragmentHasher = null;
			bool computeHash = _wIA(hashAlgorithm) > 0 && hashResult != null;
			FileReadStream fileStream;

			if (computeHash)
			{
				try
				{
					hashResult._lk();
					fragmentHasher = new CryptoFacade();
					fragmentHasher.StartHash(hashAlgorithm);
				}
				catch (System.Security.Cryptography.CryptographicException ex)
				{
					throw new NativeException(2801, ex.Message);
				}
			}

			fileStream = null;

			if (_wIA(path) > 0 || (UploadStream == null && LocalFiles._Ar() > 0))
			{
				string fileName = _wIA(path) > 0 ? path : GetLocalFileName();

				try
				{
					fileStream = new FileReadStream(fileName);

					if (StartByte > 0)
					{
						fileStream.SkipBytes(StartByte);
					}
				}
				catch (Exception)
				{
					if (fileStream != null)
					{
						try
						{
							fileStream.Close();
						}
						catch (IOException) { }
					}
					
					throw new NativeException(ErrorFileAccess, "Cannot open file \"" + fileName + "\" for reading.");
				}

				fromFile = true;
			}
			else if (UploadStream != null && StartByte > 0)
			{
				try
				{
					UploadStream.SkipBytes(StartByte);
				}
				catch (Exception)
				{
					throw new NativeException(ErrorStreamAccess, "Could not seek upload stream to StartByte.");
				}
			}

			// Rounds up, e.g. 25,000,000 bytes at 10,000,000 per fragment give 2 + 1 = 3
			// fragments; fragmentIndex starts at StartByte / FragmentSize, so a resume at
			// 20,000,000 starts at 2.
			fragmentCount = (int)(total / FragmentSize) + (total % FragmentSize == 0L ? PrimaryMode : SecondaryMode);
			fragmentIndex = (int)(StartByte / FragmentSize);

			// When StartByte is already at or past total no fragment is read, but a requested hash
			// is still finished.
			if (StartByte < total)
			{
				BeginFragmentedProgress(total);

				try
				{
					fragment = new ByteBuffer2();

					while (StartByte < total)
					{
						_LMC();

						if (!fromFile)
						{
							ReadFragment(UploadStream, data, fromFile, total, fragment);
						}
						else
						{
							ReadFragment(fileStream, data, fromFile, total, fragment);
						}

						OnFragmentTransferred(fragment, total);

						if (computeHash)
						{
							try
							{
								fragmentHasher.AppendHashRange(fragment._SWi(), 0, fragment._y8C(), false);
							}
							catch (System.Security.Cryptography.CryptographicException ex)
							{
								throw new NativeException(2801, ex.Message);
							}
						}

						fragmentIndex++;
						// The one-element array lets an override report an abort; a true value
						// throws ErrorAbortedByUser after the current fragment was already
						// handled.
						bool[] abort = new bool[1];
						OnFragmentProgress(fragmentIndex, fragmentCount, abort);

						if (abort[0])
						{
							throw new NativeException(ErrorAbortedByUser, "Upload was aborted by user.");
						}	
					}
				}
				catch (NativeException)
				{
					// Only a NativeException closes the file here before rethrowing; the finally
					// ends progress on every exit.
					if (fromFile)
					{
						try
						{
							fileStream.Close();
						}
						catch (IOException) { }
					}
	
					throw;
				}
				finally
				{
					EndProgress();
				}
			}

			if (computeHash)
			{
				try
				{
					fragmentHasher.AppendHashData(ByteConstants._yQc, true);
					hashResult._aQj(StringUtil._TDH(StringUtil._Joh(fragmentHasher.FinishHash(), false)));
				}
				catch (System.Security.Cryptography.CryptographicException ex)
				{
					throw new NativeException(2801, ex.Message);
				}
			}

			StartByte = 0L;
			fragmentIndex = fragmentCount = PrimaryMode;

			if (UploadStream != null && _63E())
			{
				try
				{
					UploadStream.Close();
				}
				catch (Exception ex)
				{
					throw new NativeException(ErrorStreamAccess, "Error when closing stream: " + NativeException._9NG(ex));
				}
			}

			if (fromFile)
			{
				try
				{
					fileStream.Close();
				}
				catch (IOException ex)
				{
					throw new NativeException(ErrorFileAccess, "Error when closing file: " + NativeException._9NG(ex));
				}
			}
		}

		protected internal virtual void OnFragmentTransferred(ByteBuffer2 fragment, long total)
		{

		}

		/// <summary>
		/// Divides progressBase + progressCurrent by progressTotal and truncates, e.g. 2,500 of
		/// 10,000 gives 25; an exact match gives 100 and an unknown total gives -1. A zero total
		/// reports 100 once uploading or downloading is running and 0 before that.
		/// </summary>
		private int GetProgressPercent()
		{
			long current = progressBase + progressCurrent;

			if (progressTotal == -1)
			{
				return -1;
			}

			if (current == 0L)
			{
				if (progressTotal == 0L){
					if (progressState == ProgressUploading || progressState == ProgressDownloading)
					{
						return 100;
					}
				}

				return PrimaryMode;
			}

			if (current == progressTotal)
			{
				return 100;
			}

			return  (int)((double)current / (double)progressTotal * 100.0);
		}

		protected internal void BeginProgressUnknown()
		{
			BeginProgress(-1);
		}
		
		/// <summary>
		/// With ProgressAbsolute, counting starts at StartByte against the full total; otherwise
		/// both are relative, e.g. StartByte 400 and total 1,000 report from 0 toward 600. A
		/// negative total leaves the total unknown for UpdateProgress to fill in.
		/// </summary>
		protected internal void BeginProgress(long total)
		{
			EndProgress();
			progressBase = ProgressAbsolute ? StartByte : 0L;
			progressCurrent = 0L;

			if (total >= 0L)
			{
				progressTotal = total;

				if (!ProgressAbsolute)
				{
					progressTotal -= StartByte;
				}
			}

			progressState = ProgressDownloadStart;
		}

		/// <summary>
		/// Nested calls only raise progressDepth, so the outermost caller's totals stay in effect
		/// until the same number of EndProgress calls have run.
		/// </summary>
		protected internal void BeginFragmentedProgress(long total)
		{
			if (progressDepth == 0)
			{
				EndProgress();
				progressDepth = 1;
				progressBase = ProgressAbsolute ? StartByte : 0L;
				progressCurrent = 0L;
				progressTotal = total;

				if (!ProgressAbsolute)
				{
					progressTotal -= StartByte;
				}

				progressState = ProgressUploadStart;
			}
			else
			{
				progressDepth++;
			}
		}

		/// <summary>
		/// Rebases progress so that end - start remains: total 1,000 with range 600 to 1,000 sets
		/// progressBase to 600 and progressCurrent to 0. It does nothing while idle.
		/// </summary>
		protected internal void UpdateProgressOffset(long start, long end)
		{
			if (progressState == ProgressIdle)
			{
				return;
			}

			progressBase = progressTotal - (end - start);

			progressCurrent = 0L;
		}

		/// <summary>
		/// Fires at -1, at 100, or when the percent has risen by at least ProgressStep since the
		/// last event; with step 10 after 20 it fires at 30 but not at 29. Because lastPercent is
		/// -1 after ClearProgress, the first percent usually fires.
		/// </summary>
		private void ReportProgress(int direction)
		{
			int percent = GetProgressPercent();

			if (percent == -1 || percent == 100 || percent - lastPercent >= ProgressStep)
			{
				lastPercent = percent;
				RaiseProgress(direction, progressBase + progressCurrent, progressTotal, lastPercent);
			}
		}

		protected internal void EndProgress()
		{
			ClearProgress(false);
		}

		/// <summary>
		/// Unwinds one nesting level and resets the fields only when depth reaches 0 or force is
		/// set; UpdateProgress forces it on completion, whatever the nesting.
		/// </summary>
		private void ClearProgress(bool force)
		{
            if (progressDepth > 0)
            {
                progressDepth--;
            }

			if (force || progressDepth <= 0)
			{
				progressDepth = 0;
				progressState = ProgressIdle;
				progressBase = progressCurrent = progressTotal = -1;
				lastPercent = -1;
			}
		}

		/// <summary>
		/// State machine fed by the transfer events. Start states report once and move to the
		/// running state. Running states store the byte count, clamp uploads at the total, and
		/// clear progress once the total is reached. TransferEnded finishes a completed count
		/// normally, folds an unfinished upload's count into progressBase for the next part, and
		/// clears a download whose total is unknown.
		/// </summary>
		private void UpdateProgress(int direction, long bytes)
		{
			if (progressState == ProgressIdle || (progressState <= ProgressUploading && direction != PrimaryMode) || (progressState >= ProgressDownloadStart && direction != SecondaryMode))
			{
				return;
			}

			switch (progressState)
			{
				case ProgressUploadStart:
					try
					{
						ReportProgress(direction);
					}
					finally
					{
						progressState = ProgressUploading;
					}

					break;

				case ProgressUploading:
					// A count of -1 comes from OnStartTransfer and carries no position, so a
					// running upload ignores it.
					if (bytes != -1)
					{
						if (bytes == TransferEnded)
						{
							if (progressBase + progressCurrent == progressTotal)
							{
								bytes = 0;
							}
							else
							{	
								progressBase += progressCurrent;
								progressCurrent = 0;
								return;
							}
						}
						else if (progressBase + bytes > progressTotal)
						{
							bytes = progressTotal - progressBase;
						}

						if (bytes >= 0)
						{
							progressCurrent = bytes;
						}

						try
						{
							ReportProgress(direction);
						}
						finally
						{
							if (progressBase + progressCurrent == progressTotal)
							{
								ClearProgress(true);
							}
						}
					}

					break;

				case ProgressDownloadStart:
					if (progressTotal < 0)
					{
						// When GetState() and GetChunkState() both return 2, the total stays -1;
						// otherwise it is taken from _Aw[1]._rNA, plus StartByte in absolute mode.
						if ((GetState() == 2) && (GetChunkState() == 2))
						{
							progressTotal = -1;
						}
						else
						{
							progressTotal = _Aw[1]._rNA;

							if (ProgressAbsolute)
							{
								progressTotal += StartByte;
							}
						}
					}

					try
					{
						ReportProgress(direction);
					}
					finally
					{
						progressState = ProgressDownloading;
					}

					break;

				case ProgressDownloading:
					// An ended download with a known but unreached total falls through with bytes
					// still -2, so progressCurrent keeps its value for the report.
					if (bytes == TransferEnded)
					{
						if (progressBase + progressCurrent == progressTotal)
						{
							bytes = 0;
						}
						else if (progressTotal == -1)
						{
							ClearProgress(true);
							return;
						}
					}

					if (bytes >= 0)
					{
						progressCurrent = bytes;
					}

					try
					{
						ReportProgress(direction);
					}
					finally
					{
						if (progressBase + progressCurrent == progressTotal)
						{
							ClearProgress(true);
						}
					}

					break;
			}
		}

		protected internal void SendStringRequest(string url, int action, string body)
        {
			SendRequestWithBody(url, action, body, true);
        }

		protected internal void SendRequestWithBody(string url, int action, string body, bool processResponse)
		{
			SendData(url, action, TextEncoder._LSE(body), NotFound, processResponse);
		}

		/// <summary>
		/// Clears both header lists and detaches the base's file targets and streams. The download
		/// stream is fetched through _3gA before detaching so FlushEncryptingStream can still flush
		/// it afterwards.
		/// </summary>
		protected internal virtual void FinishTransfer()
		{
			RequestHeaders.Clear();
			SecondaryHeaders.Clear();
			base._TaF("");
			_NvA("");

			ByteStream stream = _3gA();
			base.SetDownloadStream(null);
			base.SetUploadStream(null);
			
			FlushEncryptingStream(stream);
		}

		/// <summary>
		/// When ByteBuffer2._6GI(body, Utf8Bom) is true, decoding starts after those bytes;
		/// otherwise the whole body is decoded.
		/// </summary>
		protected internal void ReadResponseBody(TextBuffer output)
		{
			byte[] body = GetResponseBody();
			if (ByteBuffer2._6GI(body, Utf8Bom))
			{
				output._aQj(TextEncoder._Y3E(body, Utf8Bom.Length, body.Length - Utf8Bom.Length));
			}
			else
			{
				output._aQj(TextEncoder._EgB(body));
			}
		}

		protected internal virtual void OnTransferFailed()
		{

		}

		protected internal void WriteResponseTo(ByteBuffer2 output)
		{
			output._Osi(GetResponseBody());
		}

		/// <summary>
		/// PATCH, MOVE and OPTIONS go out as action 5 with the method text overridden, and the
		/// override is cleared in finally even on failure. On failure the response text is read: a
		/// non-empty body with a code other than _NWA or 201 goes to ReportErrorBody, otherwise a
		/// HEAD (action 3) failure also calls OnTransferFailed, and the error is rethrown in every
		/// case.
		/// </summary>
		protected internal void ExecuteRequest(int action, bool reportResponse)
		{
			// Clearing the flag here means a cancel made before the request starts is not carried
			// into it.
			interrupted = false;
			NativeException error = null;

			try
			{
				if (action == PatchAction)
                {
                    SetRequestMethod("PATCH");
                    action = 5;
                }
                else if (action == 8)
                {
                    SetRequestMethod("MOVE");
                    action = 5;
                }
                else if (action == 9)
                {
                    SetRequestMethod("OPTIONS");
                    action = 5;
                }
                ExecuteMethod(action);
			}
			catch (NativeException ex)
			{
				error = ex;
			}
			finally
			{
                SetRequestMethod("");
            }	
       
			TextBuffer body = new TextBuffer();

			if (error != null)
			{
				ReadResponseBody(body);

				if (body._jEh() > 0 && error._DpE() != _NWA && error._DpE() != 201)
				{
					ReportErrorBody(body);
					throw error;
				}
				
				if (action == 3)
				{
					OnTransferFailed();
				}

				throw error;
			}
			else if (reportResponse)
			{
				ReadResponseBody(body);
				ReportResponseBody(body);
			}
		}
		
		/// <summary>
		/// Writes sentBytes as text when present, followed by HttpRequestInfo._abG().
		/// </summary>
		private void AppendRequestLog(TextBuffer output)
		{
			if (!IsTrackingRequest())
			{
				throw new NativeException(ErrorRequestNotTracked, "You must set TransferredRequest to ON first.");
			}

			output._zaI((sentBytes != null ? StringUtil._JH(sentBytes) : "") + StringUtil._JH(HttpRequestInfo._abG()));
		}

		/// <summary>
		/// Writes the status line, headers and body, separated by _rxG.
		/// </summary>
		private void AppendResponseLog(TextBuffer output)
		{
			if (!IsTrackingRequest())
			{
				throw new NativeException(ErrorRequestNotTracked, "You must set TransferredRequest to ON first.");
			}

			output._zaI(GetStatusLine() + _rxG + GetTransferredHeaders() + _rxG + StringUtil._TDH(GetResponseBody()));
		}

		/// <summary>
		/// Searches the base's GetRequestHeaders list, not RequestHeaders, and returns the first
		/// match or an empty string.
		/// </summary>
		protected internal string GetHeaderValue(string name)
		{
			ObjectList headers = GetRequestHeaders();

			for (int i = 0; i < headers.Count; i++)
			{
				Header2 header = (Header2)headers[i];

				if (header.IsNamed(name))
				{
					return header.GetHeaderValue();
				}
			}

			return "";
		}

		/// <summary>
		/// When tracking is on, adds this transfer's request and response to RawRequest and
		/// RawResponse; the marker lines appear only with LogRequests, and any failure is swallowed
		/// so logging cannot stop a transfer.
		/// </summary>
		protected internal void LogTransfer()
		{
			if (!IsTrackingRequest())
			{
				return;
			}

			try
			{
				if (LogRequests)
				{
					RawRequest._zaI("*********BEGIN REQUEST*********\r\n");
				}

				AppendRequestLog(RawRequest);
			
				if (LogRequests)
				{
					RawRequest._zaI("\r\n*********END REQUEST*********\r\n");
					RawResponse._zaI("*********BEGIN RESPONSE*********\r\n");
				}
			
				AppendResponseLog(RawResponse);
			
				if (LogRequests)
				{
					RawResponse._zaI("\r\n*********END RESPONSE*********\r\n");
				}
			}
			catch (Exception)
			{

			}			
		}

		protected internal void ClearLogBuffers()
		{
			RawRequest._lk();
			RawResponse._lk();
		}

		protected internal void SetRequestHeader(string name, string value)
        {
            SetHeaderInternal(RequestHeaders, name, value, true);
        }

		protected internal void SetRequestIntHeader(string name, int value)
        {
			TextPair pair = new TextPair();
            pair.SetFirst(name);
            pair.SetSecondToInt(value);
            AddHeader(RequestHeaders, pair, true);
        }

		protected internal void SetRequestLongHeader(string name, long value)
		{
			TextPair pair = new TextPair();
			pair.SetFirst(name);
			pair.SetSecondToLong(value);
			AddHeader(RequestHeaders, pair, true);
		}
	    
		protected internal void SetRequestHeaderIfValue(string name, string value)
		{
			if (value != null && _wIA(value) > 0)
			{
				SetRequestHeader(name, value);
			}
		}

		protected internal void SetFormHeaderInt(string name, int value)
		{
			TextPair pair = new TextPair();
			pair.SetFirst(name);
			pair.SetSecondToInt(value);
			AddHeader(SecondaryHeaders, pair, false);
		}

		protected internal void SetFormHeaderLong(string name, long value)
		{
			TextPair pair = new TextPair();
			pair.SetFirst(name);
			pair.SetSecondToLong(value);
			AddHeader(SecondaryHeaders, pair, false);
		}

		protected internal void SetFormHeader(string name, string value)
		{
			SetHeaderInternal(SecondaryHeaders, name, value, false);
		}

		protected internal void SetHeaderInternal(ObjectList headers, string name, string value, bool append)
		{
			TextPair pair = new TextPair();
			pair.SetFirst(name);
			pair.SetSecond(value);
			AddHeader(headers, pair, append);
		}

		/// <summary>
		/// Empty names are dropped. With append the lookup is skipped and the pair is always added;
		/// otherwise the first entry FindHeaderIndex matches gets the new value, and the pair is
		/// added only when none matches.
		/// </summary>
		private void AddHeader(ObjectList headers, TextPair pair, bool append)
		{
			if (_wIA(pair.GetFirst()) == 0)
			{
				return;
			}

			int index = append ? NotFound : FindHeaderIndex(headers, pair.GetFirst());

			if (index >= 0)
			{
				((TextPair)headers[index]).SetSecond(pair.GetSecond());
			}
			else
			{
				headers.Add(pair);
			}
		}

		/// <summary>
		/// These three add a form header only when condition is true.
		/// </summary>
		protected internal void SetOptionalInt(bool condition, string name, int value)
		{
			if (condition)
			{
				SetFormHeaderInt(name, value);
			}
		}

		protected internal void SetOptionalLong(bool condition, string name, long value)
		{
			if (condition)
			{
				SetFormHeaderLong(name, value);
			}
		}

		protected internal void SetOptionalString(bool condition, string name, string value)
		{
			if (condition)
			{
				SetFormHeader(name, value);
			}
		}

		/// <summary>
		/// Adds a form header only for a non-null, non-empty value; unlike SetRequestHeaderIfValue
		/// it writes to SecondaryHeaders.
		/// </summary>
		protected internal void SetNonEmptyHeader(string name, string value)
		{
			SetOptionalString(value != null && _wIA(value) > 0, name, value);
		}

		protected internal bool HasHeader(ObjectList headers, string name)
		{
			return FindHeaderIndex(headers, name) >= 0;
		}

		/// <summary>
		/// Linear search comparing with _wPA and returning the first match or -1, so with
		/// duplicates RemoveHeader removes one entry per call.
		/// </summary>
		protected internal int FindHeaderIndex(ObjectList headers, string name)
		{
			for (int i = 0; i < headers.Count; i++)
			{
				TextPair pair = (TextPair)headers[i];

				if (_wPA(name, pair.GetFirst()) == 0)
				{
					return i;
				}
			}

			return -1;
		}

		protected internal void RemoveHeader(ObjectList headers, string name)
		{
			int index = FindHeaderIndex(headers, name);

			if (index >= 0)
			{
				headers.RemoveAt(index);
			}
		}

		/// <summary>
		/// True only when every bit of flag is set: value 6 with flag 2 is true, with flag 3 false
		/// because 6 &amp; 3 is 2.
		/// </summary>
		protected internal bool HasFlag(int value, int flag)
		{
			return (value & flag) == flag;
		}

		protected internal void AppendTimestamp(TextBuffer output)
		{
			output._aQj(StringUtil._laj());
		}

		/// <summary>
		/// Puts separator only between items, e.g. a, b, c with "," give a,b,c; an empty list
		/// writes nothing.
		/// </summary>
		protected internal void JoinStrings(StringList values, string separator, TextBuffer output)
		{
			output._lk();

			if (values._DQB() == 0)
			{
				return;
			}

			for (int i = 0; i < values._DQB(); i++)
			{
				if (i > 0)
				{
					output._zaI(separator);
				}

				output._zaI(values._7Ei(i));
			}
		}

		protected internal void ListFiles(string path, string separator, StringList result)
		{
			ListFilesInternal(path, separator, result, true, false, false);
		}

		/// <summary>
		/// Splits path by separator through FileEnumerator into result. With trim, each item goes
		/// through _o7e() and empty ones are skipped unless keepEmpty; a value already in result is
		/// skipped unless allowDuplicates. An empty path returns before result is touched.
		/// </summary>
		protected internal void ListFilesInternal(string path, string separator, StringList result, bool trim, bool keepEmpty, bool allowDuplicates)
		{
			if (_wIA(path) == 0)
			{
				return;
			}

			FileEnumerator enumerator = new FileEnumerator(path, separator, false);
			enumerator._BeF(!keepEmpty);
			result._A6D();
			TextBuffer item = new TextBuffer();

			while (enumerator._8YI())
			{
				item._aQj(enumerator._rxE());

				if (trim)
				{
					item._o7e();

					if (!keepEmpty && item._jEh() == 0)
					{
						continue;
					}
				}

				if (allowDuplicates || result._TOe(item._qsj()) < 0)
				{
					result._bxA(item._qsj());
				}
			}
		}

		/// <summary>
		/// Runs the list through ListFiles (trim on, empties and duplicates dropped) and joins it
		/// again with the same separator.
		/// </summary>
		protected internal void ListFilesJoined(string path, string separator, TextBuffer output)
		{
			if (_wIA(path) == 0)
			{
				return;
			}

			StringList files = new StringList();
			ListFiles(path, separator, files);
			JoinStrings(files, separator, output);
		}

		/// <summary>
		/// Splits path at a forward slash into parent and name: fromStart drops one leading slash
		/// and searches with _Y7A, otherwise _ROj is used. The text after the slash becomes name,
		/// unless the slash is last, and parent keeps the text before it. With no slash and
		/// fromStart false, the whole path becomes name and parent is set to an empty string.
		/// </summary>
		public static void SplitPath(string path, TextBuffer parent, TextBuffer name, bool fromStart)
		{
			parent._aQj(path);

			if (fromStart && parent._ycD(ForwardSlash))
			{
				parent._8EC(SecondaryMode);
			}

			int index = fromStart ? parent._Y7A(ForwardSlash) : parent._ROj(ForwardSlash);

			if (index > -1)
			{
				if (index < parent._jEh() - 1)
				{
					name._aQj(parent._6yb(index + 1));
				}

				parent._heg(StartIndex, index);
			}
			else if (!fromStart)
			{
				name._aQj(parent._qsj());
				parent._aQj("");
			}
		}
		
		protected internal void ValidateNotEmpty(string value, string message)
		{
			ValidateNotEmptyInternal(value, message, false);
		}

		/// <summary>
		/// missing selects ErrorMissingValue instead of 202 for a null or empty value.
		/// </summary>
		protected internal void ValidateNotEmptyInternal(string value, string message, bool missing)
		{
			if (value == null || _wIA(value) == 0)
			{
				throw new NativeException(missing ? ErrorMissingValue : 202, message);
			}
		}

        #endregion
        #region Event Methods

		/// <summary>
		/// Forwards to the listener first, then passes TransferEnded so UpdateProgress can complete
		/// or rebase progress.
		/// </summary>
		public override void OnEndTransfer(int direction)
		{
			if (listener != null)
				listener.FireEndTransfer(direction);
			UpdateProgress(direction, TransferEnded);
		}
		
		public override void RaiseError(int code, string description)
		{
			if (listener != null)
				listener.FireError(code, description);
		}

		/// <summary>
		/// Receives the 1-based number of the fragment just sent and the total; setting abort[0] to
		/// true stops TransferFragments.
		/// </summary>
		public virtual void OnFragmentProgress(int index, int count, bool[] abort)
		{
			
		}
		
		public override void FireHeader(string field, string value)
		{
			if (listener != null)
				listener.FireHeader(field, value);
		}

		public override void OnLog(int level, string message, string logType)
		{
			if (listener != null)
				listener.FireLog(level, message, logType);
		}

		public void RaiseProgress(int direction, long bytesTransferred, long totalBytes, int percent)
		{
			if (listener != null)
				listener.FireProgress(direction, bytesTransferred, totalBytes, percent);
		}

		/// <summary>
		/// Passes NotFound, so UpdateProgress only moves a start state to running without recording
		/// bytes.
		/// </summary>
		public override void OnStartTransfer(int direction)
		{
			if (listener != null)
				listener.FireStartTransfer(direction);
			UpdateProgress(direction, NotFound);
		}
        
		/// <summary>
		/// With allowTransferEventOnly, transferred data is reset for responses whose status code
		/// does not start with 4 or 5; a status line that fails to parse gives an empty code and so
		/// also resets. The listener then gets the event, and progress is updated with
		/// GetBytesTransferred().
		/// </summary>
		public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
		    if(allowTransferEventOnly)
		    {
			    string statusCode = "";

			    try
			    {
				    statusCode = ParseStatusCode(statusLine);
			    }
			    catch (Exception)
			    {
			    }

			    if (!statusCode.StartsWith("4", StringComparison.Ordinal) && !statusCode.StartsWith("5", StringComparison.Ordinal))
			    {
				    ResetTransferredData();
			    }
		    }

			if (listener != null)
				listener.FireTransfer(direction, bytesTransferred, percentDone, text);
			UpdateProgress(direction, GetBytesTransferred());
		}

		#endregion
		#endregion

    }
}
