/*
 * Wraps a Windows named pipe and a set of per-channel read handles in an event-driven session. It
 * sends bytes with overlapped writes and parses incoming bytes into lines, terminator-delimited
 * messages or fixed-size frames. Writes go from QueueSend to SendBlocking or SendNonBlocking and
 * then to WriteOverlapped. A pending write registers a one-shot thread-pool wait whose callback,
 * OnWriteSignaled, finishes it through CompleteWrite. Finished reads reach OnReadSignaled, then
 * CompleteRead, then ProcessLines or ProcessTerminated, and finally DispatchData and the virtual
 * DeliverChunk/OnDataReceived hooks. State shared between callers and callbacks is guarded by
 * SyncRoot, and native callbacks find the instance through GCHandles passed as the wait context.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Transport.Streams;
namespace AeadCipher {
	internal partial class PipeTransport: ExpectSession {
		/// <summary>
		/// Sizes in bytes; 65536 is also the chunk size SendInputStream uses when OutBufferSize is
		/// 0, and the same figure caps the message length limit in ProcessTerminated.
		/// </summary>
		protected internal const int DefaultInBufferSize = 65536;
		protected internal const int ReadChunkLimit = 65536;
		protected internal const int DefaultMaxLineLength = 2048;
		protected internal const int DefaultOutBufferSize = 65536;
		/// <summary>
		/// ServiceException codes raised by this transport; CreateError appends a text for the
		/// accompanying Win32 error code.
		/// </summary>
		protected internal const int ErrorEventCreate = 401;
		protected internal const int ErrorSecurityDescriptor = 402;
		protected internal const int ErrorCode403 = 403;
		protected internal const int ErrorCode404 = 404;
		protected internal const int ErrorConnectionClosed = 405;
		protected internal const int ErrorCode406 = 406;
		protected internal const int ErrorCode407 = 407;
		protected internal const int ErrorSending = 408;
		protected internal const int ErrorCode409 = 409;
		protected internal const int ErrorInvalidMaxLine = 410;
		protected internal const int ErrorReading = 411;
		protected internal const int ErrorWaitRegister = 412;
		protected internal const int ErrorWouldBlock = 413;
		protected internal const int ErrorPipeNotFound = 414;
		protected internal const int ErrorAlreadyConnected = 415;
		protected internal const int ErrorConnectFailed = 416;
		protected internal const int ErrorNotConnected = 417;
		protected internal const int ErrorCode418 = 418;
		protected internal const int ErrorNonBlocking = 419;
		protected internal const int ErrorCreatePipe = 420;
		protected internal const int ErrorSetHandleInformation = 421;
		protected internal const int ErrorCreateProcess = 422;
		protected internal const int ErrorCode423 = 423;
		protected internal const int ErrorInvalidConnectionId = 424;
		/// <summary>
		/// Values for ReadMode; BeginReads starts no reads when ReadMode is ModeOne.
		/// </summary>
		protected internal const int ModeOne = 1;
		protected internal const int ModeTwo = 2;
		protected internal const int ModeThree = 3;
		protected internal const string DefaultPipeName = "NsoftwareRalsaZaPipeName";
		/// <summary>
		/// Win32 error values compared with GetLastError results after pipe, read and write calls,
		/// or turned into text by DescribeError.
		/// </summary>
		protected const uint ErrorBrokenPipe = 109u;
		protected const uint ErrorPipeNotConnected = 233u;
		protected const uint ErrorCode536 = 536u;
		protected const uint ErrorIoIncomplete = 996u;
		protected const uint ErrorIoPending = 997u;
		protected const uint ErrorPipeBusy = 231u;
		protected const uint ErrorInvalidParameter = 87u;
		/// <summary>
		/// InfiniteWait is the Win32 INFINITE timeout and WaitExecuteOnce the WT_EXECUTEONLYONCE
		/// flag, so each registered wait fires at most once and must be registered again for the
		/// next operation.
		/// </summary>
		protected const uint InfiniteWait = 0xffffffff;
		protected const uint WaitExecuteOnce = 8;
		protected const uint FlagNone = 0u;
		protected const uint OptionThree = 3u;
		protected const uint OptionOne = 1u;
		protected const uint OptionTwo = 2u;
		protected const uint GenericWriteFlag = 0x40000000;
		protected const uint ErrorPipeAlreadyConnected = 535u;
		/// <summary>
		/// Size and field offsets of the native OVERLAPPED structure, set in the static constructor
		/// because they depend on pointer width.
		/// </summary>
		protected static int OverlappedSize;
		protected static int OverlappedOffsetPointer;
		protected static int OverlappedOffsetLong;
		protected static int OverlappedOffsetEvent;
		protected const uint DefaultFlags = 0u;
		protected const uint DefaultOptions = 0u;
		/// <summary>
		/// SDDL string: a DACL with a single allow entry granting generic all access, inherited by
		/// objects and containers, to the account put in {0}.
		/// </summary>
		const string SecurityDescriptorFormat = "D:(A;OICI;GA;;;{0})";
		protected const uint ReadFlagOne = 1u;
		/// <summary>
		/// Values of the Win32 CreateFile creation-disposition argument.
		/// </summary>
		protected enum CreationDisposition: uint {
			New = 1u,
			CreateAlways = 2u,
			OpenExisting = 3u,
			OpenAlways = 4u,
			TruncateExisting = 5u
		}
		/// <summary>
		/// Win32 file attribute and flag bits for CreateFile; Overlapped is the flag a handle needs
		/// for ReadFile/WriteFile calls that pass an OVERLAPPED pointer, and FirstPipeInstance is a
		/// named-pipe open-mode flag.
		/// </summary>
		protected enum FileAttributeFlags: uint {
			Readonly = 0x00000001,
			Hidden = 0x00000002,
			System = 0x00000004,
			Directory = 0x00000010,
			Archive = 0x00000020,
			Device = 0x00000040,
			Normal = 0x00000080,
			Temporary = 0x00000100,
			SparseFile = 0x00000200,
			ReparsePoint = 0x00000400,
			Compressed = 0x00000800,
			Offline = 0x00001000,
			NotContentIndexed = 0x00002000,
			Encrypted = 0x00004000,
			WriteThrough = 0x80000000,
			Overlapped = 0x40000000,
			NoBuffering = 0x20000000,
			RandomAccess = 0x10000000,
			SequentialScan = 0x08000000,
			DeleteOnClose = 0x04000000,
			BackupSemantics = 0x02000000,
			PosixSemantics = 0x01000000,
			OpenReparsePoint = 0x00200000,
			OpenNoRecall = 0x00100000,
			FirstPipeInstance = 0x00080000
		}
		/// <summary>
		/// Set from the constructor and the InBufferSize/OutBufferSize settings; OutBufferSize also
		/// sets the chunk size SendInputStream reads with.
		/// </summary>
		protected internal int InBufferSize;
		protected internal int OutBufferSize;
		/// <summary>
		/// Set by MarkConnected under SyncRoot; QueueSend refuses to send while it is false, and a
		/// broken pipe triggers ResetConnection only while it is true.
		/// </summary>
		protected internal bool Connected;
		[DllImport("kernel32.dll", EntryPoint = "CreateEvent", SetLastError = true)]
		protected extern static IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name);
		[DllImport("kernel32.dll", EntryPoint = "SetEvent", SetLastError = true)]
		protected static extern bool SetEvent(IntPtr eventHandle);
		[DllImport("kernel32.dll", EntryPoint = "ConnectNamedPipe", SetLastError = true)]
		protected extern static int ConnectNamedPipe(IntPtr pipeHandle, IntPtr overlapped);
		[DllImport("kernel32.dll", EntryPoint = "CreateNamedPipe", SetLastError = true)]
		protected extern static IntPtr CreateNamedPipe(string name, uint openMode, uint pipeMode, uint maxInstances, uint outBufferSize, uint inBufferSize, uint defaultTimeout, ref SecurityAttributes securityAttributes);
		[DllImport("kernel32.dll", EntryPoint = "CreateNamedPipe", SetLastError = true)]
		protected extern static IntPtr CreateNamedPipe(string name, uint openMode, uint pipeMode, uint maxInstances, uint outBufferSize, uint inBufferSize, uint defaultTimeout, IntPtr securityAttributes);
		[DllImport("kernel32.dll", EntryPoint = "WaitNamedPipe", SetLastError = true)]
		protected extern static bool WaitNamedPipe(string name, uint timeout);
		[DllImport("kernel32.dll", EntryPoint = "GetLastError")]
		protected extern static uint GetLastError();
		[DllImport("kernel32.dll", EntryPoint = "DisconnectNamedPipe", SetLastError = true)]
		protected extern static bool DisconnectNamedPipe(IntPtr pipeHandle);
		[DllImport("kernel32.dll", EntryPoint = "PeekNamedPipe", SetLastError = true)]
		protected extern static bool PeekNamedPipe(IntPtr pipeHandle, byte[] buffer, uint bufferSize, ref uint bytesRead, ref uint totalBytesAvailable, ref uint bytesLeftThisMessage);
		[DllImport("kernel32.dll", EntryPoint = "CreateFile", SetLastError = true)]
		protected extern static IntPtr CreateFile(string fileName, FileAccessRights desiredAccess, FileShareMode shareMode, IntPtr securityAttributes, CreationDisposition creationDisposition, FileAttributeFlags flagsAndAttributes, IntPtr templateFile);
		[DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
		protected extern static bool CloseHandle(IntPtr handle);
		[DllImport("Advapi32.dll", EntryPoint = "ConvertStringSecurityDescriptorToSecurityDescriptor", SetLastError = true)]
		protected extern static bool ConvertStringSecurityDescriptorToSecurityDescriptor(string descriptor, uint revision, ref IntPtr securityDescriptor, IntPtr securityDescriptorSize);
		[DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
		protected extern static IntPtr LocalFree(IntPtr memory);
		[DllImport("kernel32.dll", EntryPoint = "ReadFile", SetLastError = true)]
		protected extern static bool ReadFile(IntPtr file, IntPtr buffer, uint bytesToRead, out uint bytesRead, IntPtr overlapped);
		[DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
		protected extern static bool WriteFile(IntPtr file, IntPtr buffer, uint bytesToWrite, out uint bytesWritten, IntPtr overlapped);
		[DllImport("kernel32.dll", EntryPoint = "WaitForSingleObjectEx", SetLastError = true)]
		protected extern static uint WaitForSingleObjectEx(IntPtr handle, uint milliseconds, bool alertable);
		[DllImport("kernel32.dll", EntryPoint = "GetOverlappedResult", SetLastError = true)]
		protected extern static bool GetOverlappedResult(IntPtr file, IntPtr overlapped, out uint bytesTransferred, bool wait);
		/// <summary>
		/// Callback shape RegisterWaitForSingleObject invokes on a pool thread; lpParam is the
		/// GCHandle passed as context and isTimeout is nonzero when the wait timed out.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		protected delegate void PipeWaitCallback(IntPtr lpParam, byte isTimeout);
		[DllImport("kernel32.dll", EntryPoint = "RegisterWaitForSingleObject", SetLastError = true)]
		protected extern static bool RegisterWaitForSingleObject(out IntPtr waitHandle, IntPtr objectHandle, [MarshalAs(UnmanagedType.FunctionPtr)] PipeWaitCallback callback, IntPtr context, uint milliseconds, uint flags);
		[DllImport("kernel32.dll", EntryPoint = "UnregisterWait", SetLastError = true)]
		protected extern static bool UnregisterWait(IntPtr waitHandle);
		/// <summary>
		/// HANDLE_FLAG values for SetHandleInformation; INHERIT decides whether a child created
		/// with inheritHandles receives the handle.
		/// </summary>
		protected enum HandleFlagOptions: uint {
			NONE = 0u,
			INHERIT = 1u,
			PROTECT_FROM_CLOSE = 2u
		}
		[DllImport("kernel32.dll", EntryPoint = "SetHandleInformation", SetLastError = true)]
		protected extern static bool SetHandleInformation(IntPtr handle, HandleFlagOptions mask, HandleFlagOptions flags);
		[DllImport("kernel32.dll", EntryPoint = "CreateProcess", SetLastError = true)]
		protected extern static bool CreateProcess(string applicationName, string commandLine, ref SecurityAttributes processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory, ref StartupInfo startupInfo, out ProcessInfo processInfo);
		[DllImport("kernel32.dll", EntryPoint = "TerminateProcess", SetLastError = true)]
		protected extern static bool TerminateProcess(IntPtr process, uint exitCode);
		[DllImport("kernel32.dll", EntryPoint = "GetExitCodeProcess", SetLastError = true)]
		protected extern static bool GetExitCodeProcess(IntPtr process, out uint exitCode);
		/// <summary>
		/// When false, ProcessLines and ProcessTerminated stop mid-buffer and CompleteRead starts
		/// no new read, leaving the unparsed bytes for SetReadingEnabled(true).
		/// </summary>
		protected internal bool ReadingEnabled = true;
		/// <summary>
		/// Outgoing bytes not yet confirmed written: QueueSend appends to it and sends its whole
		/// content, and CompleteWrite removes TransferredCount bytes from its front when a write
		/// finishes outside a stream transfer.
		/// </summary>
		protected internal LineBuffer InputQueue = new LineBuffer();
		protected internal bool CloseStreamAfterTransfer = true;
		/// <summary>
		/// When non-empty, GetSecurityDescriptor returns this text instead of the per-user default.
		/// </summary>
		protected internal string CustomSecurityDescription = "";
		protected internal int ReadMode = ModeThree;
		/// <summary>
		/// Sets the default sizes, pipe name and line length, points waitState at this instance and
		/// pins it behind SelfHandle, the context given to the write wait, then allocates the
		/// unmanaged OVERLAPPED used by WriteOverlapped; OnInterruptRequest(true) frees both.
		/// </summary>
		public PipeTransport(object owner, object parent): base(parent) {
			SetInBufferSize(DefaultInBufferSize);
			SetOutBufferSize(ReadChunkLimit);
			SetPipeName(DefaultPipeName);
			SetMaxLineLength(DefaultMaxLineLength);
			waitState.Value = this;
			SelfHandle = GCHandle.Alloc(waitState);
			OverlappedPtr = Marshal.AllocHGlobal(OverlappedSize);
		}
		/// <summary>
		/// On release, native waits are unregistered before the memory they touch goes away: the
		/// write wait before the pipe is closed and the write buffer and OVERLAPPED are freed, and
		/// each channel's read wait before its read is cancelled, its handle closed and its
		/// OVERLAPPED freed. The pinned GCHandles are freed last, under SyncRoot.
		/// </summary>
		public override void OnInterruptRequest(bool release) {
			if (release && !IsDisposed) {
				UnregisterWriteWait();
				ClosePipe();
				FreeWriteBuffer();
				Marshal.FreeHGlobal(OverlappedPtr);
				OverlappedPtr = IntPtr.Zero;
				for (int channel = 0; channel < ChannelCount; channel++) {
					UnregisterReadWait(channel);
					CancelRead(channel);
					CloseChannel(channel);
					Marshal.FreeHGlobal(OverlappedBuffers[channel]);
					OverlappedBuffers[channel] = IntPtr.Zero;
				}
				lock (SyncRoot) {
					SelfHandle.Free();
					if (GcHandles != null) {
						for (int i = 0; i < GcHandles.Length; i++) {
							GCHandle handle = GcHandles[i];
							handle.Free();
						}
					}
				}
			}
			base.OnInterruptRequest(release);
		}
		/// <summary>
		/// Bytes confirmed written since QueueSend or SendInputStream last reset it to 0.
		/// </summary>
		protected internal int TransferredCount;
		/// <summary>
		/// Byte sequence ending a message in ProcessTerminated; with an empty array no byte ever
		/// ends a message, and buffered bytes are passed on with endOfLine false at the end of each
		/// read.
		/// </summary>
		protected internal byte[] Terminator;
		protected internal string PipeName;
		/// <summary>
		/// When true, CR and LF end lines, and Terminator and MaxLineLength are not consulted.
		/// </summary>
		protected internal bool LineMode;
		protected internal int MaxLineLength;
		protected internal ChunkStream InputStream;
		protected internal bool CloseInputAfter;
		protected internal ChunkStream OutputStream;
		/// <summary>
		/// When positive, DispatchData regroups delivered data into frames of exactly this many
		/// bytes.
		/// </summary>
		protected internal int FrameSize;
		private LineBuffer[] FrameBuffers;
		protected internal bool IgnoreTimeout;
		protected internal int ChannelCount;
		/// <summary>
		/// True from the moment WriteFile reports ERROR_IO_PENDING until OnWriteSignaled clears it;
		/// QueueSend and WriteOverlapped throw and ProcessPendingInput does nothing while it is
		/// set.
		/// </summary>
		protected internal bool WouldBlock;
		/// <summary>
		/// Set while SendInputStream pushes a stream; CompleteWrite then leaves InputQueue and
		/// OnTransferComplete alone, and a second SendInputStream returns at once.
		/// </summary>
		protected internal bool ReadingActive;
		protected IntPtr PipeHandle = IntPtr.Zero;
		/// <summary>
		/// Unmanaged memory keeps a fixed address for the whole asynchronous write; WriteBuffer is
		/// replaced on each write and freed on completion or failure.
		/// </summary>
		protected IntPtr OverlappedPtr = IntPtr.Zero;
		protected IntPtr EventHandle = IntPtr.Zero;
		protected IntPtr WaitRegistration = IntPtr.Zero;
		protected IntPtr WriteBuffer = IntPtr.Zero;
		protected GCHandle SelfHandle;
		/// <summary>
		/// Per-channel state indexed by channel and sized by SetChannelCount: ReadBuffers receive
		/// bytes copied from the unmanaged ReadPointers buffers, BytesRead and ReadPositions bound
		/// the unparsed span, LineBuffers hold the partial line or message, and
		/// TerminatorMatched/TerminatorIndex track a partly matched terminator.
		/// </summary>
		protected IntPtr[] ChannelHandles;
		protected byte[][] ReadBuffers;
		protected uint[] BytesRead;
		protected int[] ReadPositions;
		protected IntPtr[] OverlappedBuffers;
		protected LineBuffer[] LineBuffers;
		protected bool[] TerminatorMatched;
		protected int[] TerminatorIndex;
		protected IntPtr[] EventHandles;
		protected IntPtr[] WaitHandles;
		protected IntPtr[] ReadPointers;
		protected GCHandle[] GcHandles;
		/// <summary>
		/// Record behind SelfHandle; OnWriteSignaled reads the transport from Value and the pending
		/// write length from Position.
		/// </summary>
		protected internal SlotRecord waitState = new SlotRecord();
		/// <summary>
		/// Static fields keep the callback delegates reachable while native waits hold function
		/// pointers to them.
		/// </summary>
		protected static PipeWaitCallback CompletionCallback;
		protected static PipeWaitCallback ReadCallback;
		protected static PipeWaitCallback WaitCallback;
		/// <summary>
		/// With 8-byte pointers the size is 8*3+8 = 32 and hEvent sits at 8*2+8 = 24; with 4-byte
		/// pointers the figures are 20 and 16. This follows OVERLAPPED: two pointer-sized fields,
		/// an 8-byte offset pair, then the event handle.
		/// </summary>
		static PipeTransport() {
			OverlappedSize = IntPtr.Size * 3 + 8;
			OverlappedOffsetPointer = IntPtr.Size;
			OverlappedOffsetLong = (IntPtr.Size * 2);
			OverlappedOffsetEvent = (IntPtr.Size * 2) + 8;
			ReadCallback = OnReadSignaled;
			WaitCallback = OnWriteSignaled;
		}
		public virtual void OnConnected() { }
		public void OnStatusMessage(int code, string message) { }
		/// <summary>
		/// All parsed data passes here: with FrameSize above 0 it is regrouped into frames,
		/// otherwise it goes to DeliverChunk as is.
		/// </summary>
		public void DispatchData(int channel, byte[] data, bool endOfLine) {
			if (FrameSize > 0) {
				DispatchFrames(channel, data, endOfLine);
				return;
			}
			DeliverChunk(channel, data, endOfLine);
		}
		public virtual void DeliverChunk(int channel, byte[] data, bool endOfLine) {
			OnDataReceived(data, endOfLine);
		}
		public virtual void OnDataReceived(byte[] data, bool endOfLine) { }
		public virtual void OnDisconnected() { }
		public virtual void OnTransferComplete() { }
		public void SetInBufferSize(int size) {
			InBufferSize = size;
		}
		public int GetInBufferSize() {
			return InBufferSize;
		}
		public void SetOutBufferSize(int size) {
			OutBufferSize = size;
		}
		public int GetOutBufferSize() {
			return OutBufferSize;
		}
		public bool IsReadingEnabled() {
			return ReadingEnabled;
		}
		/// <summary>
		/// Returns early only when reading is already on and is turned on again; any other call
		/// stores the flag and, while connected, parses bytes already read and starts reads.
		/// </summary>
		public void SetReadingEnabled(bool enabled) {
			if (ReadingEnabled & enabled) {
				return;
			}
			ReadingEnabled = enabled;
			if (IsConnected()) {
				ProcessAllChannels();
				BeginReads();
			}
		}
		public int GetTransferredCount() {
			return TransferredCount;
		}
		public bool IsConnected() {
			return Connected;
		}
		public int GetFrameSize() {
			return FrameSize;
		}
		public void SetFrameSize(int size) {
			FrameSize = size;
		}
		/// <summary>
		/// Only a change from connected to false has an effect, calling Disconnect.
		/// </summary>
		public void SetConnected(bool active) {
			if (IsConnected() && (!active)) {
				Disconnect();
			}
		}
		public byte[] GetInputBytes() {
			return InputQueue.ToArray();
		}
		public void SendRange(byte[] data, int offset, int count) {
			SendBytes(BufferHelper.CopyRange(data, offset, count));
		}
		/// <summary>
		/// A nonzero TimeoutValue selects the blocking send; otherwise one overlapped attempt is
		/// made, which can end in an ErrorWouldBlock exception while the write is still in
		/// progress.
		/// </summary>
		public void SendBytes(byte[] data) {
			QueueSend(data, (TimeoutValue != 0));
		}
		public byte[] GetTerminator() {
			return Terminator;
		}
		public void SetTerminatorRange(byte[] data, int offset, int count) {
			SetTerminator(BufferHelper.CopyRange(data, offset, count));
		}
		public void SetTerminator(byte[] terminator) {
			Terminator = terminator;
		}
		public string GetPipeName() {
			return PipeName;
		}
		public void SetPipeName(string name) {
			PipeName = name;
		}
		public bool IsLineMode() {
			return LineMode;
		}
		public void SetLineMode(bool enabled) {
			LineMode = enabled;
		}
		public int GetMaxLineLength() {
			return MaxLineLength;
		}
		/// <summary>
		/// Zero and negative lengths are rejected; values above 65536 are stored, but
		/// ProcessTerminated caps its limit at 65536.
		/// </summary>
		public void SetMaxLineLength(int length) {
			if (length <= 0) {
				throw new ServiceException(ErrorInvalidMaxLine, "Invalid max line length.");
			}
			MaxLineLength = length;
		}
		public void SetIgnoreTimeout(bool ignore) {
			IgnoreTimeout = ignore;
		}
		public bool IsIgnoreTimeout() {
			return IgnoreTimeout;
		}
		/// <summary>
		/// After the base wait, sends any available bytes of an attached stream.
		/// </summary>
		internal override void WaitFor(int timeout) {
			base.WaitFor(timeout);
			ProcessPendingInput();
		}
		public void WriteBytes(byte[] data) {
			SendBytes(data);
		}
		public void WriteRange(byte[] data, int offset, int count) {
			SendRange(data, offset, count);
		}
		/// <summary>
		/// Opens the file as a buffered chunk stream that is closed after the transfer; an
		/// IOException while opening becomes a ServiceException with ErrorCannotOpenFile.
		/// </summary>
		public void AttachFile(string fileName) {
			try {
				AttachStream(ChunkStream.Wrap(new BufferedChunk(ChunkStream.FromSource(new FileByteSource(fileName)))), true);
			} catch (IOException ex) {
				string message = "Could not open file: " + ServiceException.FullMessage(ex);
				throw new ServiceException(ErrorCannotOpenFile, message);
			}
		}
		/// <summary>
		/// EndOfLine is appended before TextEncoder turns the text into bytes.
		/// </summary>
		public void SendLine(string line) {
			SendBytes(TextEncoder.GetBytes(line + EndOfLine));
		}
		public virtual void StartReading() {
			SetReadingEnabled(true);
		}
		public virtual void Disconnect() { }
		/// <summary>
		/// For each name handled here a query returns the current value as text and an assignment
		/// returns an empty string; IgnoreTimeoutParam answers "True" or "False". Any other name
		/// goes to the base class.
		/// </summary>
		protected internal override string ApplySetting(PropertyReader setting) {
			if (setting.NameIs("InBufferSize")) {
				if (setting.IsQuery()) {
					return GetInBufferSize().ToString() ?? "";
				}
				SetInBufferSize(setting.GetInt());
				return "";
			}
			if (setting.NameIs("OutBufferSize")) {
				if (setting.IsQuery()) {
					return GetOutBufferSize().ToString() ?? "";
				}
				SetOutBufferSize(setting.GetInt());
				return "";
			}
			if (setting.NameIs("CloseStreamAfterTransfer")) {
				if (setting.IsQuery()) {
					return CloseStreamAfterTransfer.ToString() ?? "";
				}
				CloseStreamAfterTransfer = setting.GetBool();
				return "";
			}
			if (setting.NameIs("CustomSecurityDescription")) {
				if (setting.IsQuery()) {
					return CustomSecurityDescription;
				}
				CustomSecurityDescription = setting.GetValue();
				return "";
			}
			if (setting.NameIs("IgnoreTimeoutParam")) {
				if (setting.IsQuery()) {
					if (!IsIgnoreTimeout()) {
						return "False";
					}
					return "True";
				}
				SetIgnoreTimeout(setting.GetBool());
				return "";
			}
			return base.ApplySetting(setting);
		}
		/// <summary>
		/// The stream is later sent by SendInputStream, reached through ProcessPendingInput;
		/// closeAfter decides whether it is closed once sent.
		/// </summary>
		protected internal void AttachStream(ChunkStream stream, bool closeAfter) {
			InputStream = stream;
			CloseInputAfter = closeAfter;
			WaitRemaining();
		}
		/// <summary>
		/// Appends to the channel's frame buffer and delivers each complete FrameSize-byte frame
		/// with endOfLine false; the rest waits for more data. Example: FrameSize 4 and 10 buffered
		/// bytes give two frames and leave 2 bytes. If a handler sets FrameSize to 0 or less during
		/// delivery, the remaining bytes go out at once with the caller's endOfLine.
		/// </summary>
		protected internal void DispatchFrames(int channel, byte[] data, bool endOfLine) {
			FrameBuffers[channel].Append(data);
			while (FrameBuffers[channel].Count() >= FrameSize) {
				byte[] frame = FrameBuffers[channel].Slice(0, FrameSize);
				FrameBuffers[channel] = FrameBuffers[channel].RemoveRange(0, FrameSize);
				DeliverChunk(channel, frame, false);
				if (FrameSize <= 0) {
					data = FrameBuffers[channel].ToArray();
					FrameBuffers[channel].Clear();
					DeliverChunk(channel, data, endOfLine);
					return;
				}
			}
		}
		/// <summary>
		/// Does nothing for an unchanged count; otherwise allocates fresh per-channel arrays, an
		/// unmanaged OVERLAPPED per channel, and a pinned SlotState per channel holding the
		/// transport and its index, which OnReadSignaled uses to find the channel. The previous
		/// GCHandles are freed first.
		/// </summary>
		protected internal void SetChannelCount(int count) {
			if (ChannelCount == count) {
				return;
			}
			ChannelCount = count;
			ChannelHandles = new IntPtr[ChannelCount];
			ReadBuffers = new byte[ChannelCount][];
			BytesRead = new uint[ChannelCount];
			ReadPositions = new int[ChannelCount];
			OverlappedBuffers = new IntPtr[ChannelCount];
			LineBuffers = new LineBuffer[ChannelCount];
			FrameBuffers = new LineBuffer[ChannelCount];
			for (int channel = 0; channel < ChannelCount; channel++) {
				LineBuffers[channel] = new LineBuffer();
				FrameBuffers[channel] = new LineBuffer();
				OverlappedBuffers[channel] = Marshal.AllocHGlobal(OverlappedSize);
			}
			TerminatorMatched = new bool[ChannelCount];
			TerminatorIndex = new int[ChannelCount];
			EventHandles = new IntPtr[ChannelCount];
			WaitHandles = new IntPtr[ChannelCount];
			ReadPointers = new IntPtr[ChannelCount];
			if (GcHandles != null) {
				for (int i = 0; i < GcHandles.Length; i++) {
					GCHandle handle = GcHandles[i];
					handle.Free();
				}
			}
			GcHandles = new GCHandle[ChannelCount];
			for (int i = 0; i < GcHandles.Length; i++) {
				SlotState state = new SlotState();
				state.Value = this;
				state.Index = i;
				GcHandles[i] = GCHandle.Alloc(state);
			}
		}
		/// <summary>
		/// Starts one read per channel through BeginRead unless ReadMode is ModeOne.
		/// </summary>
		protected internal void BeginReads() {
			if (ReadMode == ModeOne) {
				return;
			}
			for (int channel = 0; channel < ChannelCount; channel++) {
				BeginRead(channel);
			}
		}
		protected internal void WriteAllBytes(byte[] data) {
			WriteOverlapped(data, data.Length);
		}
		/// <summary>
		/// Starts one overlapped WriteFile of length bytes. Immediate success completes at once
		/// through CompleteWrite; ERROR_IO_PENDING hands completion to OnWriteSignaled and throws
		/// ErrorWouldBlock; any other error frees the buffer and throws ErrorSending.
		/// </summary>
		protected internal void WriteOverlapped(byte[] data, int length) {
			if (WouldBlock) {
				throw new ServiceException(ErrorWouldBlock, "Operation would block.");
			}
			uint written, error;
			lock (SyncRoot) {
				// The event is created once, manual-reset and initially signaled, and reused for
				// every later write.
				if (EventHandle == IntPtr.Zero) {
					EventHandle = CreateEvent(IntPtr.Zero, true, true, null);
					if (EventHandle == IntPtr.Zero) {
						throw CreateError(ErrorEventCreate, "Failed to create event", GetLastError());
					}
				}
				// The OVERLAPPED is reused, so it is reset before each WriteFile; the data is
				// copied into a new unmanaged buffer because the native write may still read it
				// after this method returns.
				InitOverlapped(ref OverlappedPtr, EventHandle);
				FreeWriteBuffer();
				WriteBuffer = Marshal.AllocHGlobal(length);
				Marshal.Copy(data, 0, WriteBuffer, length);
			}
			written = 0u;
			bool succeeded = WriteFile(PipeHandle, WriteBuffer, (uint)length, out written, OverlappedPtr);
			error = GetLastError();
			if (succeeded) {
				CompleteWrite(length);
				return;
			}
			// The write continues in the background: the length is stored in waitState, and a
			// one-shot infinite wait on the event calls OnWriteSignaled when it ends. The caller
			// still gets ErrorWouldBlock.
			if (error == ErrorIoPending) {
				lock (SyncRoot) {
					WouldBlock = true;
					UnregisterWriteWait();
					((SlotRecord)SelfHandle.Target).Position = length;
					if (!RegisterWaitForSingleObject(out WaitRegistration, EventHandle, WaitCallback, (IntPtr)SelfHandle, 0xffffffff, WaitExecuteOnce)) {
						FreeWriteBuffer();
						throw CreateError(ErrorWaitRegister, "Error invoking function RegisterWaitForSingleObject", GetLastError());
					}
				}
				throw new ServiceException(ErrorWouldBlock, "Operation would block.");
			}
			FreeWriteBuffer();
			throw CreateError(ErrorSending, "Error sending data", error);
		}
		/// <summary>
		/// A null or empty name falls back to DefaultPipeName; names starting with two backslashes
		/// are returned as given. Example: "demo" becomes \\.\pipe\demo.
		/// </summary>
		protected internal string GetFullPipePath() {
			string name = (((PipeName == null) || (PipeName.Length == 0)) ? DefaultPipeName: PipeName);
			if (name.StartsWith("\\\\", StringComparison.Ordinal)) {
				return name;
			}
			return string.Format("\\\\.\\pipe\\{0}", name);
		}
		/// <summary>
		/// Frees the write buffer and queries the result without waiting; TransferredCount grows by
		/// the requested length, not the reported count. Outside a stream transfer the confirmed
		/// bytes leave InputQueue and OnTransferComplete fires; a failed query throws ErrorSending.
		/// </summary>
		protected internal void CompleteWrite(int length) {
			uint transferred = 0u;
			FreeWriteBuffer();
			if (GetOverlappedResult(PipeHandle, OverlappedPtr, out transferred, false)) {
				lock (SyncRoot) {
					TransferredCount += length;
				}
				if ((!ReadingActive) && (InputQueue.Count() > 0)) {
					lock (SyncRoot) {
						InputQueue.RemoveRange(0, TransferredCount);
					}
				}
				if (!ReadingActive) {
					OnTransferComplete();
					return;
				}
			} else {
				throw CreateError(ErrorSending, "Error sending data", GetLastError());
			}
		}
		/// <summary>
		/// Acts only when Connected is false: creates any missing per-channel events (manual-reset,
		/// initially signaled), calls OnConnected and OnTransferComplete, then starts the reads.
		/// </summary>
		protected internal void MarkConnected() {
			lock (SyncRoot) {
				if (Connected) {
					return;
				}
				Connected = true;
			}
			for (int channel = 0; channel < ChannelCount; channel++) {
				if (EventHandles[channel] == IntPtr.Zero) {
					EventHandles[channel] = CreateEvent(IntPtr.Zero, true, true, null);
					if (EventHandles[channel] == IntPtr.Zero) {
						throw CreateError(ErrorEventCreate, "Failed to create event", GetLastError());
					}
				}
			}
			OnConnected();
			OnTransferComplete();
			BeginReads();
		}
		/// <summary>
		/// For each channel, cancels the read and drops its wait before any partial line is passed
		/// on with endOfLine false.
		/// </summary>
		protected internal void FlushAllChannels() {
			for (int channel = 0; channel < ChannelCount; channel++) {
				CancelRead(channel);
				UnregisterReadWait(channel);
				FlushChannel(channel);
			}
		}
		/// <summary>
		/// The partial line is copied under SyncRoot, but DispatchData runs outside the lock, and
		/// the buffer is cleared afterwards.
		/// </summary>
		protected internal void FlushChannel(int channel) {
			byte[] pending = null;
			lock (SyncRoot) {
				if (LineBuffers[channel].Count() > 0) {
					pending = LineBuffers[channel].ToArray();
				}
			}
			if (pending != null) {
				DispatchData(channel, pending, false);
				lock (SyncRoot) {
					LineBuffers[channel].Clear();
				}
			}
		}
		/// <summary>
		/// Runs when a read sees a broken or disconnected pipe: partial data is flushed,
		/// WaitRemaining runs, then OnReset is called.
		/// </summary>
		protected internal void ResetConnection() {
			FlushAllChannels();
			WaitRemaining();
			OnReset();
		}
		protected internal virtual void OnReset() { }
		/// <summary>
		/// Sends an attached stream when no write is pending and it has bytes available;
		/// IOException and ObjectDisposedException are swallowed, so a closed stream ends the
		/// transfer silently.
		/// </summary>
		public void ProcessPendingInput() {
			if (!WouldBlock) {
				try {
					if ((InputStream != null) && (InputStream.Available() > 0)) {
						SendInputStream();
					}
				} catch(IOException) { }
				catch(ObjectDisposedException) { }
			}
		}
		/// <summary>
		/// Example: 231 gives "Pipe instance is busy." and 5 gives "Error code: 5.".
		/// </summary>
		private string DescribeError(uint code) {
			if (code == ErrorPipeBusy) {
				return "Pipe instance is busy.";
			}
			if (code == ErrorInvalidParameter) {
				return "The parameter is incorrect.";
			}
			return "Error code: " + code.ToString() + ".";
		}
		/// <summary>
		/// Example: CreateError(408, "Error sending data", 231) gives the message "Error sending
		/// data, Pipe instance is busy.".
		/// </summary>
		protected ServiceException CreateError(int code, string message, uint systemError) {
			return new ServiceException(code, message + ", " + DescribeError(systemError));
		}
		/// <summary>
		/// Resets TransferredCount and adds data to InputQueue, then sends the queue's whole
		/// content, so bytes still queued from an earlier send go out again ahead of the new data.
		/// </summary>
		private void QueueSend(byte[] data, bool blocking) {
			if (!Connected) {
				throw new ServiceException(ErrorNotConnected, "Named pipe not connected.");
			}
			if (WouldBlock) {
				throw new ServiceException(ErrorWouldBlock, "Operation would block.");
			}
			lock (SyncRoot) {
				TransferredCount = 0;
				InputQueue.AppendAll(data);
			}
			if (blocking) {
				SendBlocking(InputQueue.ToArray(), InputQueue.Count());
				return;
			}
			SendNonBlocking(InputQueue.ToArray());
		}
		/// <summary>
		/// Starts the write, treating ErrorWouldBlock as "in progress", then calls WaitRemaining
		/// until OnWriteSignaled clears WouldBlock; error 201 follows if the deadline passes during
		/// the wait or before the write ends.
		/// </summary>
		private void SendBlocking(byte[] data, int length) {
			lock (SyncRoot) {
				// The deadline is TimeoutValue*TimeoutUnit milliseconds; with a TimeoutValue of 0 it
				// falls back to 10000 ms (10 s).
				Asn1Time deadline = new Asn1Time().AddMilliseconds((TimeoutValue > 0 ? TimeoutValue * TimeoutUnit : 10000));
				try {
					WriteOverlapped(data, length);
				} catch(ServiceException ex) {
					if (ex.GetErrorCode() != ErrorWouldBlock) {
						throw ex;
					}
				}
				while (WouldBlock) {
					WaitRemaining();
					if (deadline.CompareTo3(Asn1Time.CreateNow()) < 0) {
						throw new ServiceException(201, "Timeout.");
					}
				}
				if (deadline.CompareTo3(Asn1Time.CreateNow()) < 0) {
					throw new ServiceException(201, "Timeout.");
				}
			}
		}
		/// <summary>
		/// One write attempt under SyncRoot; a write still in progress comes back as an
		/// ErrorWouldBlock exception.
		/// </summary>
		private void SendNonBlocking(byte[] data) {
			lock (SyncRoot) {
				WriteAllBytes(data);
			}
		}
		/// <summary>
		/// Collects a finished read without waiting, copies the bytes from unmanaged memory into
		/// ReadBuffers and mirrors them to OutputStream. While reading is enabled it parses them
		/// and starts the next read; otherwise they stay in ReadBuffers with BytesRead set.
		/// </summary>
		private void CompleteRead(int channel) {
			BytesRead[channel] = 0u;
			if (GetOverlappedResult(ChannelHandles[channel], OverlappedBuffers[channel], out BytesRead[channel], false)) {
				UnregisterReadWait(channel);
				Marshal.Copy(ReadPointers[channel], ReadBuffers[channel], 0, (int)BytesRead[channel]);
				if (OutputStream != null) {
					lock (SyncRoot) {
						OutputStream.Write(ReadBuffers[channel], 0, (int)BytesRead[channel]);
					}
				}
				if (IsReadingEnabled()) {
					ProcessChannel(channel);
					BeginRead(channel);
					return;
				}
			} else {
				uint error = GetLastError();
				// The read has not finished; the channel state is left untouched.
				if (error == ErrorIoIncomplete) {
					return;
				}
				UnregisterReadWait(channel);
				// A broken or disconnected pipe resets a connected session and is ignored
				// otherwise; any other error throws ErrorReading.
				if (error == ErrorBrokenPipe || error == ErrorPipeNotConnected) {
					if (Connected) {
						ResetConnection();
						return;
					}
				} else {
					throw CreateError(ErrorReading, "Error reading data", error);
				}
			}
		}
		private void ProcessAllChannels() {
			for (int channel = 0; channel < ChannelCount; channel++) {
				ProcessChannel(channel);
			}
		}
		private void ProcessChannel(int channel) {
			if (IsLineMode()) {
				ProcessLines(channel);
				return;
			}
			ProcessTerminated(channel);
		}
		/// <summary>
		/// CR and LF each end a line, and the line goes out without them; an empty buffer sends
		/// nothing, so CRLF yields a single line. Example: "ab\r\ncd" delivers "ab" with endOfLine
		/// true and keeps "cd" for the next read. MaxLineLength is not applied here.
		/// </summary>
		private void ProcessLines(int channel) {
			while (ReadPositions[channel] < BytesRead[channel]) {
				if (!IsReadingEnabled()) {
					return;
				}
				byte current = ReadBuffers[channel][ReadPositions[channel]];
				if ((current == 13) || (current == 10)) {
					byte[] line = null;
					lock (SyncRoot) {
						if (LineBuffers[channel].Count() > 0) {
							line = LineBuffers[channel].ToArray();
						}
					}
					if (line != null) {
						DispatchData(channel, line, true);
						lock (SyncRoot) {
							LineBuffers[channel].Clear();
						}
					}
				} else {
					lock (SyncRoot) {
						LineBuffers[channel].AppendByte(current);
					}
				}
				ReadPositions[channel]++;
			}
			BytesRead[channel] = 0u;
			ReadPositions[channel] = 0;
		}
		/// <summary>
		/// The message is complete when TerminatorIndex + 1 equals the terminator length; it goes
		/// out without the terminator bytes and the match state resets to -1.
		/// </summary>
		private void CheckTerminatorComplete(int channel) {
			if ((Terminator.Length == (TerminatorIndex[channel] + 1))) {
				byte[] message = null;
				lock (SyncRoot) {
					message = LineBuffers[channel].ToArray();
				}
				DispatchData(channel, message, true);
				lock (SyncRoot) {
					LineBuffers[channel].Clear();
					TerminatorMatched[channel] = false;
					TerminatorIndex[channel] = -1;
				}
			}
		}
		/// <summary>
		/// Splits bytes on Terminator across reads. Example with terminator CR LF: "ab\r\ncd"
		/// appends a and b, CR starts a match at index 0, LF advances to index 1 and completes it,
		/// delivering "ab" with endOfLine true; "cd" stays buffered because a terminator is set.
		/// </summary>
		private void ProcessTerminated(int channel) {
			int limit = (MaxLineLength > 65536 ? 65536 : MaxLineLength);
			byte current;
			while (ReadPositions[channel] < BytesRead[channel]) {
				if (!IsReadingEnabled()) {
					return;
				}
				current = ReadBuffers[channel][ReadPositions[channel]];
				// Continuing a partial match: a byte equal to the next terminator byte advances
				// it.
				if (TerminatorMatched[channel]) {
					if (current == Terminator[TerminatorIndex[channel] + 1]) {
						lock (SyncRoot) {
							TerminatorIndex[channel]++;
						}
						CheckTerminatorComplete(channel);
						ReadPositions[channel]++;
						continue;
					}
					// Mismatch: the matched terminator bytes and the current byte go back into the
					// message, and the current byte is not tested again as a terminator start.
					lock (SyncRoot) {
						for (int i = 0; i <= TerminatorIndex[channel]; i++) {
							LineBuffers[channel].AppendByte(Terminator[i]);
						}
						LineBuffers[channel].AppendByte(current);
						TerminatorMatched[channel] = false;
						TerminatorIndex[channel] = -1;
					}
				} else {
					if (Terminator.Length != 0 && Terminator[0] == current) {
						lock (SyncRoot) {
							TerminatorMatched[channel] = true;
							TerminatorIndex[channel] = 0;
						}
						CheckTerminatorComplete(channel);
						ReadPositions[channel]++;
						continue;
					}
					lock (SyncRoot) {
						LineBuffers[channel].AppendByte(current);
					}
				}
				// Once the message reaches the limit (MaxLineLength, at most 65536) its first
				// limit bytes go out with endOfLine true. Example: with the default 2048, 2048
				// bytes without a terminator make one message.
				byte[] chunk = null;
				lock (SyncRoot) {
					if (LineBuffers[channel].Count() >= limit) {
						chunk = LineBuffers[channel].Slice(0, limit);
					}
				}
				if (chunk != null) {
					DispatchData(channel, chunk, true);
					lock (SyncRoot) {
						LineBuffers[channel].RemoveRange(0, limit);
					}
				}
				ReadPositions[channel]++;
			}
			// End of data: with no terminator set, buffered bytes go out with endOfLine false;
			// during a partial match the message so far goes out with endOfLine false while the
			// match state carries into the next read.
			if (!TerminatorMatched[channel]) {
				if (Terminator.Length == 0) {
					byte[] rest = null;
					lock (SyncRoot) {
						if (LineBuffers[channel].Count() > 0) {
							rest = LineBuffers[channel].ToArray();
						}
					}
					if (rest != null) {
						DispatchData(channel, rest, false);
						lock (SyncRoot) {
							LineBuffers[channel].Clear();
						}
					}
				}
			} else {
				int count = LineBuffers[channel].Count();
				byte[] partial = null;
				lock (SyncRoot) {
					partial = LineBuffers[channel].Slice(0, count);
				}
				DispatchData(channel, partial, false);
				lock (SyncRoot) {
					LineBuffers[channel].RemoveRange(0, count);
				}
			}
			BytesRead[channel] = 0u;
			ReadPositions[channel] = 0;
		}
		/// <summary>
		/// Needs a blocking mode (TimeoutValue != 0). The stream is read in chunks of OutBufferSize,
		/// or 65536 if that is 0, and each chunk is sent blocking.
		/// </summary>
		private void SendInputStream() {
			if (ReadingActive) {
				return;
			}
			try {
				if (GetTimeout() == 0) {
					throw new ServiceException(ErrorNonBlocking, "This operation cannot be performed in a non-blocking manner.");
				}
				lock (SyncRoot) {
					TransferredCount = 0;
					ReadingActive = true;
				}
				byte[] buffer = new byte[(GetOutBufferSize() == 0 ? ReadChunkLimit : GetOutBufferSize())];
				int read = 0;
				lock (SyncRoot) {
					while ((read = InputStream.Read(buffer, 0, buffer.Length)) > 0) {
						try {
							SendBlocking(buffer, read);
						} catch(ServiceException ex) {
							if (ex.GetErrorCode() != ErrorWouldBlock) {
								throw ex;
							}
						}
					}
					if ((InputStream != null) && CloseInputAfter) {
						InputStream.Close();
						InputStream = null;
					}
					ReadingActive = false;
					OnTransferComplete();
				}
				return;
			} catch(IOException) {
				return;
			} finally {
				ReadingActive = false;
				try {
					if (CloseInputAfter && (InputStream != null)) {
						InputStream.Close();
						InputStream = null;
					}
				} catch(IOException) { }
				catch(ObjectDisposedException) { }
			}
		}
		/// <summary>
		/// Clears the two status fields and the offset pair and stores the event handle, because
		/// the structure is reused for each operation.
		/// </summary>
		protected IntPtr InitOverlapped(ref IntPtr overlapped, IntPtr eventHandle) {
			lock (SyncRoot) {
				Marshal.WriteIntPtr(overlapped, IntPtr.Zero);
				Marshal.WriteIntPtr(overlapped, OverlappedOffsetPointer, IntPtr.Zero);
				Marshal.WriteInt64(overlapped, OverlappedOffsetLong, 0); 
				Marshal.WriteIntPtr(overlapped, OverlappedOffsetEvent, eventHandle);
			}
			return overlapped;
		}
		/// <summary>
		/// A custom description wins; otherwise the SDDL template is filled with the current user's
		/// SID, or with IU when no identity is returned.
		/// </summary>
		public string GetSecurityDescriptor() {
			if (CustomSecurityDescription.Length == 0) {
				WindowsIdentity identity = WindowsIdentity.GetCurrent();
				if (identity != null) {
					return string.Format(SecurityDescriptorFormat, identity.User);
				}
				return string.Format(SecurityDescriptorFormat, "IU");
			}
			return CustomSecurityDescription;
		}
		/// <summary>
		/// Runs on a pool thread: recovers the SlotState from the GCHandle, skips timeouts when
		/// IgnoreTimeout is set, applies the configured culture names to the thread, then completes
		/// the read. ObjectDisposedException is swallowed.
		/// </summary>
		static private void OnReadSignaled(IntPtr lpParam, byte isTimeout) {
			SlotState state = null;
			PipeTransport transport = null;
			try {
				state = (SlotState)((GCHandle)lpParam).Target;
			} catch(Exception) {
				state = null;
			}
			if (state != null) {
				try {
					transport = state.Value;
					int channel = state.Index;
					if ((transport != null) && (channel != -1)) {
						if (!(transport.IsIgnoreTimeout() && (isTimeout != 0))) {
							try {
								if (!BufferHelper.IsEmpty(transport.GetThreadUICulture())) {
									Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(transport.GetThreadUICulture());
								}
								if (!BufferHelper.IsEmpty(transport.GetThreadCulture())) {
									Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(transport.GetThreadCulture());
								}
							} catch { }
							lock (transport.SyncRoot) {
								// A channel whose handle is already cleared only has its wait
								// dropped.
								if (transport.ChannelHandles != null && transport.ChannelHandles.Length >= channel && transport.ChannelHandles[channel] == IntPtr.Zero) {
									transport.UnregisterReadWait(channel);
									return;
								}
							}
							transport.CompleteRead(channel);
						}
					}
				} catch(ObjectDisposedException) { }
			}
		}
		/// <summary>
		/// Runs on a pool thread: recovers the transport and pending length from waitState, clears
		/// WouldBlock and drops the wait under SyncRoot, then calls CompleteWrite unless the pipe
		/// handle is gone. Timeouts are skipped when IgnoreTimeout is set.
		/// </summary>
		static private void OnWriteSignaled(IntPtr lpParam, byte isTimeout) {
			SlotRecord record = null;
			PipeTransport transport = null;
			int length = -1;
			try {
				record = (SlotRecord)((GCHandle)lpParam).Target;
				if (record != null) {
					transport = record.Value;
					length = record.Position;
				}
			} catch(Exception) {
				transport = null;
				record = null;
			}
			if (transport != null) {
				if (!(transport.IsIgnoreTimeout() && (isTimeout != 0))) {
					try {
						try {
							if (!BufferHelper.IsEmpty(transport.GetThreadUICulture())) {
								Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(transport.GetThreadUICulture());
							}
							if (!BufferHelper.IsEmpty(transport.GetThreadCulture())) {
								Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(transport.GetThreadCulture());
							}
						} catch { }
						lock (transport.SyncRoot) {
							transport.WouldBlock = false;
							transport.UnregisterWriteWait();
							if (transport.PipeHandle == IntPtr.Zero) {
								return;
							}
						}
						transport.CompleteWrite(length);
					} catch(ObjectDisposedException) { }
				}
			}
		}
		/// <summary>
		/// Mirrors the Win32 STARTUPINFO layout field by field; Size holds the structure's byte
		/// size for CreateProcess.
		/// </summary>
		protected struct StartupInfo {
			public int Size;
			public string Reserved;
			public string Desktop;
			public string Title;
			public uint X;
			public uint Y;
			public uint Width;
			public uint Height;
			public uint CharWidth;
			public uint CharHeight;
			public uint FillAttribute;
			public uint Flags;
			public short ShowWindow;
			public short ReservedSize;
			public IntPtr ReservedData;
			public IntPtr StdInput;
			public IntPtr StdOutput;
			public IntPtr StdError;
		}
		/// <summary>
		/// Mirrors PROCESS_INFORMATION as filled by CreateProcess.
		/// </summary>
		protected struct ProcessInfo {
			public IntPtr ProcessHandle;
			public IntPtr ThreadHandle;
			public int ProcessId;
			public int ThreadId;
		}
		/// <summary>
		/// Win32 access-mask bits; several names share a value as Win32 aliases. Example:
		/// FILE_ALL_ACCESS = 0x000F0000 | 0x00100000 | 0x1FF = 0x001F01FF.
		/// </summary>
		protected enum FileAccessRights: uint {
			AccessSystemSecurity = 0x01000000,
			MaximumAllowed = 0x02000000,
			Delete = 0x00010000,
			ReadControl = 0x00020000,
			WriteDAC = 0x00040000,
			WriteOwner = 0x00080000,
			Synchronize = 0x00100000,
			StandardRightsRequired = 0x000F0000,
			StandardRightsRead = 0x00020000,
			StandardRightsWrite = 0x00020000,
			StandardRightsExecute = 0x00020000,
			StandardRightsAll = 0x001F0000,
			SpecificRightsAll = 0x0000FFFF,
			FILE_READ_DATA = 0x00000001,
			FILE_LIST_DIRECTORY = 0x00000001,
			FILE_WRITE_DATA = 0x00000002,
			FILE_ADD_FILE = 0x00000002,
			FILE_APPEND_DATA = 0x00000004,
			FILE_ADD_SUBDIRECTORY = 0x00000004,
			FILE_CREATE_PIPE_INSTANCE = 0x00000004,
			FILE_READ_EA = 0x00000008,
			FILE_WRITE_EA = 0x00000010,
			FILE_EXECUTE = 0x00000020,
			FILE_TRAVERSE = 0x00000020,
			FILE_DELETE_CHILD = 0x00000040,
			FILE_READ_ATTRIBUTES = 0x00000080,
			FILE_WRITE_ATTRIBUTES = 0x00000100,
			GenericRead = 0x80000000,
			GenericWrite = 0x40000000,
			GenericExecute = 0x20000000,
			GenericAll = 0x10000000,
			SPECIFIC_RIGHTS_ALL = 0x0000FFFF,
			FILE_ALL_ACCESS = StandardRightsRequired | Synchronize | 0x1FF,
			FILE_GENERIC_READ = StandardRightsRead | FILE_READ_DATA | FILE_READ_ATTRIBUTES | FILE_READ_EA | Synchronize,
			FILE_GENERIC_WRITE = StandardRightsWrite | FILE_WRITE_DATA | FILE_WRITE_ATTRIBUTES | FILE_WRITE_EA | FILE_APPEND_DATA | Synchronize,
			FILE_GENERIC_EXECUTE = StandardRightsExecute | FILE_READ_ATTRIBUTES | FILE_EXECUTE | Synchronize
		}
		/// <summary>
		/// Mirrors SECURITY_ATTRIBUTES; a descriptor from
		/// ConvertStringSecurityDescriptorToSecurityDescriptor placed here is released with
		/// LocalFree.
		/// </summary>
		public struct SecurityAttributes {
			public int Length;
			public IntPtr SecurityDescriptor;
			public bool InheritHandle;
		}
		/// <summary>
		/// Win32 share-mode bits for CreateFile.
		/// </summary>
		protected enum FileShareMode: uint {
			None = 0x00000000,
			Read = 0x00000001,
			Write = 0x00000002,
			Delete = 0x00000004
		}
	}
}
