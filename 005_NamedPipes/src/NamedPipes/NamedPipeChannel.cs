/*
 * Runs Win32 named pipe I/O through P/Invoke and turns the bytes received into line, delimited or
 * fixed-size chunk events. A send copies its data into unmanaged memory and issues an overlapped
 * WriteFile tied to a manual-reset event. If the write is still pending,
 * RegisterWaitForSingleObject later calls OnWaitComplete on a thread-pool thread, which finishes
 * the write through CompleteWrite. Reads are kept per channel: OnReadComplete finds its channel
 * through a GCHandle to an EntryReference and calls CompleteRead, which feeds ProcessLines or
 * ProcessDelimited and then DeliverData. SetChannelCount must run before ConnectInternal or
 * StartReading, because every per-channel array is allocated there. SyncRoot guards the shared
 * buffers and flags, and IsBlocking marks a write that has not yet finished.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection.Emit;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Globalization;
using System.Runtime.InteropServices;

namespace NamedPipes {
internal partial class NamedPipeChannel : ChannelBase {
	/// <summary>
	/// Default sizes in bytes, applied through the setters in the constructor. DefaultInBufferSize
	/// also caps the length of a delimited record, and it sizes the stream copy buffer when
	/// OutBufferSize is zero.
	/// </summary>
	protected internal const int DefaultInBufferSize = 65536;
	protected internal const int DefaultOutBufferSize = 65536;
	/// <summary>
	/// Starting value of MaxLineLength: the length at which delimited data is cut into a record
	/// even though no terminator has arrived.
	/// </summary>
	protected internal const int DefaultLineLength = 2048;
	protected internal const int DefaultPipeBufferSize = 65536;

	/// <summary>
	/// Codes carried by MailException for this channel's failures; CreateError adds a text for the
	/// native error code to the message.
	/// </summary>
	protected internal const int ErrorEventCreate = 401;
	protected internal const int ErrorPipeOpen = 402;
	protected internal const int ErrorPipeConnect = 403;
	protected internal const int ErrorPipeWait = 404;
	protected internal const int ErrorPipeDisconnect = 405;
	protected internal const int ErrorPipePeek = 406;
	protected internal const int ErrorFileCreate = 407;
	protected internal const int ErrorSendFailed = 408;
	protected internal const int ErrorSecurityDescriptor = 409;
	protected internal const int ErrorInvalidLineLength = 410;
	protected internal const int ErrorReadFailed = 411;
	protected internal const int ErrorRegisterWait = 412;
	protected internal const int ErrorWouldBlock = 413;
	protected internal const int ErrorProcessStart = 414;
	protected internal const int ErrorProcessWait = 415;
	protected internal const int ErrorHandleFlags = 416;
	protected internal const int ErrorNotConnected = 417;
	protected internal const int ErrorEventSet = 418;
	protected internal const int ErrorNonBlocking = 419;
	protected internal const int ErrorWaitUnregister = 420;
	protected internal const int ErrorOverlapped = 421;
	protected internal const int ErrorEventWait = 422;
	protected internal const int ErrorTimeoutSetup = 423;
	protected internal const int ErrorHandleClose = 424;

	/// <summary>
	/// StartReading compares ReadMode with OneValue (1), so a ReadMode of 1 means no reads are
	/// started; ReadMode defaults to 3.
	/// </summary>
	protected internal const int ModeOff = 1;
	protected internal const int ModeSingle = 2;
	protected internal const int ModeAll = 3;

	protected internal const string DefaultPipeName = "NsoftwareRalsaZaPipeName";

	#region Private Constants

	/// <summary>
	/// Win32 error codes checked against GetLastError. Broken pipe and no-data make CompleteRead
	/// start a disconnect instead of throwing. IoPending from WriteFile turns the send into a
	/// waited one. IoIncomplete leaves a read pending.
	/// </summary>
	protected const uint ErrorBrokenPipe		= 109;
	protected const uint ErrorNoData		= 233;
	protected const uint ErrorPipeState		= 536;
	protected const uint ErrorIoIncomplete		= 996;
	protected const uint ErrorIoPending		= 997;
	protected const uint ErrorPipeBusy		= 231;
	protected const uint ErrorInvalidParameter		= 87;
	/// <summary>
	/// InfiniteTimeout is the timeout passed to RegisterWaitForSingleObject for sends, so that wait
	/// only ends when the event is signalled.
	/// </summary>
	protected const uint InfiniteTimeout		= 0xFFFFFFFF;
	protected const uint WaitFlagsDefault		= 8;

	protected const uint NoFlags							= 0;
	protected const uint OpenExistingDisposition						= 3;
	protected const uint FlagValueOne							= 1;
	protected const uint FlagValueTwo					= 2;
	protected const uint GenericWriteAccess					= 0x40000000;
	protected const uint ErrorPipeConnected					= 535;

	#endregion // Private Constants

	#region Imports
	/// <summary>
	/// Native kernel32 and Advapi32 entry points; after a call fails, the code reads the error with
	/// the imported GetLastError before making any other native call.
	/// </summary>
	[ DllImport("kernel32.dll", EntryPoint = "CreateEvent", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name);

	[ DllImport("kernel32.dll", EntryPoint = "SetEvent", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern bool SetEvent(IntPtr eventHandle);

	[ DllImport("kernel32.dll", EntryPoint = "ConnectNamedPipe", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern int ConnectNamedPipe(IntPtr pipe, IntPtr overlapped);

	/// <summary>
	/// The two CreateNamedPipe overloads differ only in how security attributes are passed: a
	/// SecurityAttributes struct by ref, or a raw pointer such as IntPtr.Zero.
	/// </summary>
	[ DllImport("kernel32.dll", EntryPoint = "CreateNamedPipe", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern IntPtr CreateNamedPipe(string name, uint openMode, uint pipeMode, uint maxInstances, uint outBufferSize, uint inBufferSize, uint defaultTimeout, ref SecurityAttributes securityAttributes);

	[ DllImport("kernel32.dll", EntryPoint = "CreateNamedPipe", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern IntPtr CreateNamedPipe(string name, uint openMode, uint pipeMode, uint maxInstances, uint outBufferSize, uint inBufferSize, uint defaultTimeout, IntPtr securityAttributes);

	[ DllImport("kernel32.dll", EntryPoint = "WaitNamedPipe", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern bool WaitNamedPipe(string name, uint timeout);

	[ DllImport("kernel32.dll", EntryPoint = "GetLastError", SetLastError = false, CallingConvention = CallingConvention.Winapi) ]
	protected static extern uint GetLastError();

	[ DllImport("kernel32.dll", EntryPoint = "DisconnectNamedPipe", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern bool DisconnectNamedPipe(IntPtr pipe);

	[ DllImport("kernel32.dll", EntryPoint = "PeekNamedPipe", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern bool PeekNamedPipe(IntPtr pipe, byte[] buffer, uint bufferSize, ref uint bytesRead, ref uint totalBytesAvailable, ref uint bytesLeftThisMessage);

	[ DllImport("kernel32.dll", EntryPoint = "CreateFile", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern IntPtr CreateFile(string fileName, NativeFileAccess desiredAccess, PipeAccess shareMode, IntPtr securityAttributes, CreationDisposition creationDisposition, FileAttributes flagsAndAttributes, IntPtr templateFile);

	[ DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern bool CloseHandle(IntPtr handle);

	[DllImport("Advapi32.dll", EntryPoint = "ConvertStringSecurityDescriptorToSecurityDescriptor", SetLastError=true)]
	protected static extern bool ConvertStringSecurityDescriptorToSecurityDescriptor(string stringSecurityDescriptor, uint revision, ref IntPtr securityDescriptor, IntPtr securityDescriptorSize);

	[ DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern IntPtr LocalFree(IntPtr memory);

	/// <summary>
	/// ReadFile and WriteFile take unmanaged buffers and an OVERLAPPED pointer, so both must stay
	/// allocated until the operation completes. For that reason write data is copied to
	/// BufferPointer and reads arrive through ReadPointers.
	/// </summary>
	[ DllImport("kernel32.dll", EntryPoint = "ReadFile", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern bool ReadFile(IntPtr file, IntPtr buffer, uint bytesToRead, out uint bytesRead, IntPtr overlapped);

	[ DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern bool WriteFile(IntPtr file, IntPtr buffer, uint bytesToWrite, out uint bytesWritten, IntPtr overlapped);

	[ DllImport("kernel32.dll", EntryPoint = "WaitForSingleObjectEx", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern uint WaitForSingleObjectEx(IntPtr handle, uint milliseconds, bool alertable);

	[ DllImport("kernel32.dll", EntryPoint = "GetOverlappedResult", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern bool GetOverlappedResult(IntPtr file, IntPtr overlapped, out uint bytesTransferred, bool wait);

	/// <summary>
	/// The callback runs on a thread-pool thread when the event is signalled or the wait times out.
	/// The context passed here is a GCHandle cast to IntPtr, which is how the static callbacks find
	/// their channel.
	/// </summary>
	[ DllImport("kernel32.dll", EntryPoint = "RegisterWaitForSingleObject", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern bool RegisterWaitForSingleObject(out IntPtr newWaitObject, IntPtr waitObject, [MarshalAs(UnmanagedType.FunctionPtr)] WaitCompletionCallback callback, IntPtr context, uint milliseconds, uint flags);

	/// <summary>
	/// Managed shape of the native wait callback; isTimeout is nonzero when the wait timed out.
	/// Instances are kept in static fields, which keeps them reachable while native code may still
	/// call them.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	protected delegate void WaitCompletionCallback(IntPtr lpParam, byte isTimeout);

	[ DllImport("kernel32.dll", EntryPoint = "UnregisterWait", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern bool UnregisterWait(IntPtr waitHandle);

	[ DllImport("kernel32.dll", EntryPoint = "SetHandleInformation", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern bool SetHandleInformation(IntPtr handle, HandleFlags mask, HandleFlags flags);

	[ DllImport("kernel32.dll", EntryPoint = "CreateProcess", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern bool CreateProcess(string applicationName, string commandLine, ref SecurityAttributes processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory, ref StartupInfo startupInfo, out ProcessInformation processInformation);

	[ DllImport("kernel32.dll", EntryPoint = "TerminateProcess", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern bool TerminateProcess(IntPtr process, uint exitCode);

	[ DllImport("kernel32.dll", EntryPoint = "GetExitCodeProcess", SetLastError = true, CallingConvention = CallingConvention.Winapi) ]
	protected static extern bool GetExitCodeProcess(IntPtr process, out uint exitCode);

	/// <summary>
	/// Share mode bits passed as CreateFile's shareMode argument.
	/// </summary>
	protected enum PipeAccess : uint {
		None =		0,
		Read =		0x00000001,
		Write =	0x00000002,
		Delete =	4
	}

	protected enum CreationDisposition : uint {
		New =				0x00000001,
		CreateAlways =		0x00000002,
		OpenExisting =		0x00000003,
		OpenAlways =		0x00000004,
		TruncateExisting =	0x00000005
	}

	/// <summary>
	/// Access mask for CreateFile. The composite members OR standard rights with specific ones; for
	/// example FILE_GENERIC_READ is 0x20000 | 0x1 | 0x80 | 0x8 | 0x100000 = 0x120089.
	/// </summary>
	protected enum NativeFileAccess : uint {
		AccessSystemSecurity = 0x01000000,
			MaximumAllowed = 0x02000000,
			Delete = 0x00010000,
			ReadControl = 0x00020000,
			WriteDAC = 0x00040000,
			WriteOwner = 0x00080000,
			Synchronize = 0x00100000,

			StandardRightsRequired = 0x000F0000,

			StandardRightsRead = ReadControl,
			StandardRightsWrite = ReadControl,
			StandardRightsExecute = ReadControl,
			StandardRightsAll = 0x001F0000,
			SpecificRightsAll = 0x0000FFFF,
			FILE_READ_DATA = 0x0001,        // file & pipe
			FILE_LIST_DIRECTORY = 0x0001,       // directory
			FILE_WRITE_DATA = 0x0002,       // file & pipe
			FILE_ADD_FILE = 0x0002,         // directory
			FILE_APPEND_DATA = 0x0004,      // file
			FILE_ADD_SUBDIRECTORY = 0x0004, // directory
			FILE_CREATE_PIPE_INSTANCE = 0x0004, // named pipe
			FILE_READ_EA = 0x0008,          // file & directory
			FILE_WRITE_EA = 0x0010,         // file & directory
			FILE_EXECUTE = 0x0020,          // file
			FILE_TRAVERSE = 0x0020,         // directory
			FILE_DELETE_CHILD = 0x0040,     // directory
			FILE_READ_ATTRIBUTES = 0x0080,      // all
			FILE_WRITE_ATTRIBUTES = 0x0100,     // all

			GenericRead = 0x80000000,
			GenericWrite = 0x40000000,
			GenericExecute = 0x20000000,
			GenericAll = 0x10000000,

			SPECIFIC_RIGHTS_ALL =            0x0000FFFF,
			FILE_ALL_ACCESS =
				StandardRightsRequired |
				Synchronize |
				0x1FF,

			FILE_GENERIC_READ =
				StandardRightsRead |
				FILE_READ_DATA |
				FILE_READ_ATTRIBUTES |
				FILE_READ_EA |
				Synchronize,

			FILE_GENERIC_WRITE =
				StandardRightsWrite |
				FILE_WRITE_DATA |
				FILE_WRITE_ATTRIBUTES |
				FILE_WRITE_EA |
				FILE_APPEND_DATA |
				Synchronize,

			FILE_GENERIC_EXECUTE =
				StandardRightsExecute |
				  FILE_READ_ATTRIBUTES |
				  FILE_EXECUTE |
				  Synchronize
	}

	/// <summary>
	/// Flags for CreateFile's flagsAndAttributes; a handle must be opened with Overlapped before it
	/// can take OVERLAPPED reads and writes.
	/// </summary>
	protected enum FileAttributes : uint {
		Readonly				= 0x00000001,
		Hidden					= 0x00000002,
		System					= 0x00000004,
		Directory				= 0x00000010,
		Archive					= 0x00000020,
		Device					= 0x00000040,
		Normal					= 0x00000080,
		Temporary				= 0x00000100,
		SparseFile				= 0x00000200,
		ReparsePoint			= 0x00000400,
		Compressed				= 0x00000800,
		Offline					= 0x00001000,
		NotContentIndexed		= 0x00002000,
		Encrypted				= 0x00004000,
		WriteThrough			= 0x80000000,
		Overlapped				= 0x40000000,
		NoBuffering				= 0x20000000,
		RandomAccess			= 0x10000000,
		SequentialScan			= 0x08000000,
		DeleteOnClose			= 0x04000000,
		BackupSemantics			= 0x02000000,
		PosixSemantics			= 0x01000000,
		OpenReparsePoint		= 0x00200000,
		OpenNoRecall			= 0x00100000,
		FirstPipeInstance		= 0x00080000
	}

	/// <summary>
	/// Masks for SetHandleInformation; INHERIT controls whether child processes inherit the handle.
	/// </summary>
	protected enum HandleFlags : uint {
		NONE					= 0,
		INHERIT					= 1,
		PROTECT_FROM_CLOSE		= 2
	}

	#region Private Structures
	/// <summary>
	/// SDDL template; GetSecurityDescriptor fills {0} with the current user's SID, or with "IU"
	/// when there is no identity.
	/// </summary>
	private const string SecurityDescriptorFormat = "D:(A;OICI;GA;;;{0})";

	#endregion // Private Structures
	// CreateProcess and related
	public struct SecurityAttributes {
		public int Length;
		public IntPtr SecurityDescriptor;
		public bool InheritHandle;
	}

	/// <summary>
	/// Same field order as native STARTUPINFO, which CreateProcess reads by position; Size must be
	/// set to the marshalled size.
	/// </summary>
	protected struct StartupInfo {
		public int Size;
		public string Reserved;
		public string Desktop;
		public string Title;
		public uint X;
		public uint Y;
		public uint XSize;
		public uint YSize;
		public uint XCountChars;
		public uint YCountChars;
		public uint FillAttribute;
		public uint Flags;
		public short ShowWindow;
		public short Reserved2;
		public IntPtr StdInput;
		public IntPtr StdOutput;
		public IntPtr StdError;
		public IntPtr Reserved2Pointer;
	} //StartupInfo

	/// <summary>
	/// Receives the process and thread handles and IDs that CreateProcess returns.
	/// </summary>
	protected struct ProcessInformation {
		public IntPtr ProcessHandle;
		public IntPtr ThreadHandle;
		public int ProcessId;
		public int ThreadId;
	} //ProcessInformation
	#endregion // Imports
	#region Fields

	#region Static Fields

	/// <summary>
	/// Size and field offsets of the native OVERLAPPED block. They are worked out once, in the
	/// static constructor, because pointer-sized fields change with process bitness.
	/// </summary>
	protected static int OverlappedSize;
	protected static int OverlappedInternalHighOffset;
	protected static int OverlappedOffsetPosition;
	protected static int OverlappedEventOffset;
	/// <summary>
	/// Delegates handed to RegisterWaitForSingleObject; ReadCallback serves channel reads and
	/// WaitCallback serves pending sends.
	/// </summary>
	protected static WaitCompletionCallback CompletionCallback;
	protected static WaitCompletionCallback ReadCallback;
	protected static WaitCompletionCallback WaitCallback;

	#endregion

	#region Constants

	protected const uint ZeroFlags		= 0;
	protected const uint ZeroValue		= 0;

	protected const uint OneValue		= 1;

	#endregion
	
	/// <summary>
	/// Configured buffer sizes; OutBufferSize also sets how many bytes ReadLoopAsync reads from an
	/// attached stream on each pass.
	/// </summary>
	protected internal int InBufferSize;
	protected internal int OutBufferSize;
	/// <summary>
	/// Set only by ConnectInternal under SyncRoot. WriteInternalAsync refuses to send without it,
	/// and CompleteRead only starts a disconnect while it is set.
	/// </summary>
	protected internal bool Connected;
	/// <summary>
	/// Reset to 0 at the start of each send and each stream transfer, then increased by
	/// CompleteWrite as writes finish.
	/// </summary>
	protected internal int BytesWritten;

	/// <summary>
	/// Byte sequence that ends a record in delimited mode. When it is empty, ProcessDelimited
	/// passes each read on as it arrives.
	/// </summary>
	protected internal byte[] Terminator;
	protected internal string PipeName;
	protected internal bool LineMode;
	protected internal int MaxLineLength;
	/// <summary>
	/// Source that ReadLoopAsync sends over the pipe; DisposeStream decides whether the stream is
	/// closed when the transfer ends.
	/// </summary>
	protected internal Configuration.Packet Stream;
	protected internal bool DisposeStream;
	/// <summary>
	/// When set, CompleteRead copies every completed read into this sink before parsing it.
	/// </summary>
	protected internal Configuration.Packet ReceiveSink;
	protected internal bool Enabled = true;
	/// <summary>
	/// When greater than zero, DeliverData cuts delivered data into pieces of exactly this many
	/// bytes, using ChunkBuffers.
	/// </summary>
	protected internal int ChunkSize;
	private ByteBuilder[] ChunkBuffers;
	protected internal bool IgnoreTimeoutParam;
	protected internal bool CloseStreamAfterTransfer = true;
	protected internal string CustomSecurityDescription = "";
	/// <summary>
	/// Handle used for writes; OnWaitComplete treats IntPtr.Zero as a closed connection.
	/// </summary>
	protected IntPtr PipeHandle = IntPtr.Zero;
	/// <summary>
	/// GCHandle to Context, passed as the state of the send wait and freed in Dispose.
	/// </summary>
	protected GCHandle StateHandle;
	/// <summary>
	/// Per-channel arrays, sized by SetChannelCount and indexed by channel number.
	/// </summary>
	protected IntPtr[] ChannelHandles;
	protected byte[][] ReadBuffers;
	protected uint[] BytesRead;
	protected int[] ReadOffsets;
	protected internal ByteBuilder OutputBuffer = new ByteBuilder();
	/// <summary>
	/// Unmanaged OVERLAPPED block for writes, allocated in the constructor and freed in Dispose.
	/// </summary>
	protected IntPtr OverlappedPointer = IntPtr.Zero;
	protected IntPtr[] OverlappedPtrs;
	protected IntPtr EventHandle = IntPtr.Zero;
	protected ByteBuilder[] LineBuffers;
	/// <summary>
	/// Terminator match state for each channel: whether a match is under way, and the index of the
	/// last matched terminator byte, which is -1 when there is none.
	/// </summary>
	protected bool[] TerminatorMatched;
	protected int[] TerminatorProgress;
	protected IntPtr[] ReadEvents;
	protected IntPtr[] WaitHandles;
	protected IntPtr[] ReadPointers;
	protected GCHandle[] StateHandles;
	protected IntPtr WaitHandle = IntPtr.Zero;
	protected IntPtr BufferPointer = IntPtr.Zero;
	protected internal int ChannelCount;
	protected internal int ReadMode = 3;
	/// <summary>
	/// True while ReadLoopAsync is sending Stream. While it is set, CompleteWrite neither trims
	/// OutputBuffer nor raises OnTransferComplete for each chunk.
	/// </summary>
	protected internal bool IsReceiving;
	/// <summary>
	/// True from a pending WriteFile until OnWaitComplete runs; any new write throws
	/// ErrorWouldBlock while it is set.
	/// </summary>
	protected internal bool IsBlocking;
	/// <summary>
	/// Read by OnWaitComplete through StateHandle: Source is this channel and Position is the
	/// length of the pending write.
	/// </summary>
	protected EntryLocator Context = new EntryLocator();

	#endregion

	/* Methods */

	static NamedPipeChannel() {
		// Layout is Internal, InternalHigh, an 8-byte Offset/OffsetHigh pair, then hEvent. On
		// 64-bit that gives a 32-byte size with offsets 8, 16 and 24; on 32-bit, a 20-byte size
		// with offsets 4, 8 and 16.
		OverlappedSize = IntPtr.Size * 3 + 8;
		OverlappedInternalHighOffset = IntPtr.Size;
		OverlappedOffsetPosition = IntPtr.Size * 2;
		OverlappedEventOffset = IntPtr.Size * 2 + 8;
		ReadCallback = OnReadComplete;
		WaitCallback = OnWaitComplete;
	}

	/// <summary>
	/// Sets the defaults through the setters, points Context back at this channel and wraps it in a
	/// GCHandle for send waits, and allocates the write OVERLAPPED block; Dispose releases both.
	/// </summary>
	public NamedPipeChannel(object parent, object context) : base(context) {
		SetInBufferSize(DefaultInBufferSize);
		SetOutBufferSize(DefaultOutBufferSize);
		SetPipeName(DefaultPipeName);
		SetMaxLineLength(DefaultLineLength);
		Context.Source = this;
		StateHandle = GCHandle.Alloc((object) Context);
		OverlappedPointer = Marshal.AllocHGlobal(OverlappedSize);
	}

	#region Dispose Method

	/// <summary>
	/// Wait registrations are removed before the handles and unmanaged blocks they use are closed
	/// or freed, and the GCHandles are freed last under SyncRoot. The Disposed check makes a
	/// repeated call reach only base.Dispose.
	/// </summary>
	public override void Dispose(bool disposing) {
		if (disposing && !Disposed) {
			UnregisterSendWait();
			ClosePipeHandle();
			FreeSendBuffer();
			Marshal.FreeHGlobal(OverlappedPointer);
			OverlappedPointer = IntPtr.Zero;
			// Needs OverlappedPtrs as allocated by SetChannelCount; when ChannelCount is 0 nothing
			// happens here.
			for(int i  = 0; i < ChannelCount; i++) {
				UnregisterReadWait(i);
				CloseChannel(i);
				FreeReadBuffer(i);
				Marshal.FreeHGlobal(OverlappedPtrs[i]);
				OverlappedPtrs[i] = IntPtr.Zero;
			}
			lock(SyncRoot) {
				StateHandle.Free();
				if (StateHandles != null) {
					// Free each handle individually.
					for (int i = 0; i < StateHandles.Length; i++) {
						GCHandle gch = StateHandles[i];
						gch.Free();
					}
				}
			}
		}
		base.Dispose(disposing);
	}

	#endregion
	#region Methods

	/// <summary>
	/// Empty hooks that subclasses override to react to connection, data and transfer events.
	/// </summary>
	public void OnError(int code, string description) {
	}

	public virtual void OnConnected() {
	}

	/// <summary>
	/// Every parsed piece of received data passes through here: with ChunkSize above zero it is
	/// re-cut by DeliverLines, otherwise it goes straight to the event.
	/// </summary>
	public void DeliverData(int channel, byte[] data, bool complete) {
		if (ChunkSize > 0) {
			DeliverLines(channel, data, complete);
		} else {
			NotifyDataReceived(channel, data, complete);
		}
	}

	/// <summary>
	/// Drops the channel index when raising OnDataReceived; an override can use it.
	/// </summary>
	public virtual void NotifyDataReceived(int channel, byte[] data, bool complete) {
		OnDataReceived(data, complete);
	}

	public virtual void OnDataReceived(byte[] data, bool complete) {
	}

	public virtual void OnDisconnected() {
	}

	public virtual void OnTransferComplete() {
	}

	#endregion
	#region Properties

	public void SetInBufferSize(int value) {
		InBufferSize = value;
	}

	public int GetInBufferSize() {
		return InBufferSize;
	}

	public void SetOutBufferSize(int value) {
		OutBufferSize = value;
	}

	public int GetOutBufferSize() {
		return OutBufferSize;
	}

	public bool IsEnabled() {
		return Enabled;
	}

	/// <summary>
	/// Calling with true while already enabled does nothing. Otherwise, on a connected channel, it
	/// parses buffered reads and restarts reading. When disabling, the parse loops return at once
	/// because they check IsEnabled, which leaves unread bytes in ReadBuffers for a later enable.
	/// </summary>
	public void SetEnabled(bool value) {
		if (Enabled && value) {
			return;
		}
		Enabled = value;
		if (IsConnected()) {
			ProcessPendingData();
			StartReading();
		}
	}

	public int GetBytesWritten() {
		return BytesWritten;
	}

	public bool IsConnected() {
		return Connected;
	}

	public int GetChunkSize() {
		return ChunkSize;
	}

	public void SetChunkSize(int value) {
		ChunkSize = value;
	}

	#endregion // Properties
	#region Async
	/// <summary>
	/// Runs only the OnDisconnectingAsync hook, and only when connected and not immediate; it
	/// closes no handles itself.
	/// </summary>
	public async Task ShutdownAsync(bool immediate) {
		if (!IsConnected() || immediate) {
			return;
		}
		await OnDisconnectingAsync();
	}

	public byte[] GetOutputBytes() {
		return OutputBuffer.ToArray();
	}
	/// <summary>
	/// Copies the requested range with SubArray, then sends the copy.
	/// </summary>
	public async Task SendBufferAsync(byte[] buffer, int offset, int count) {
		await SendAsync(StringHelper.SubArray(buffer, offset, count));
	}
	/// <summary>
	/// A nonzero TimeoutValue selects the awaited write with a deadline. Zero selects a single
	/// write attempt, which may throw ErrorWouldBlock to the caller.
	/// </summary>
	public async Task SendAsync(byte[] data) {
		await WriteInternalAsync(data, TimeoutValue != 0);
	}
	public byte[] GetTerminator() {
		return Terminator;
	}

	public void SetTerminator(byte[] buffer, int offset, int count) {
		SetTerminator(StringHelper.SubArray(buffer, offset, count));
	}

	public void SetTerminator(byte[] value) {
		Terminator = value;
	}
	public string GetPipeName() {
		return PipeName;
	}

	public void SetPipeName(string value) {
		PipeName = value;
	}
	public bool IsLineMode() {
		return LineMode;
	}

	public void SetLineMode(bool value) {
		LineMode = value;
	}
	public int GetMaxLineLength() {
		return MaxLineLength;
	}

	/// <summary>
	/// Rejects zero and negative values. Larger values are accepted, but ProcessDelimited caps the
	/// length at DefaultInBufferSize.
	/// </summary>
	public void SetMaxLineLength(int value) {
		if (value <= 0) {
			throw new MailException(ErrorInvalidLineLength, "Invalid max line length.");
		}
		MaxLineLength = value;
	}

	public void SetIgnoreTimeoutParam(bool value) {
		IgnoreTimeoutParam = value;
	}

	public bool IsIgnoreTimeoutParam() {
		return IgnoreTimeoutParam;
	}

	/// <summary>
	/// After the base wait, sends any stream that is attached and still holds data.
	/// </summary>
	internal override async Task WaitAsync(int timeout) {
		await base.WaitAsync(timeout);
		await WaitForStreamAsync();
	}

	public async Task SendAllAsync(byte[] data) {
		await SendAsync(data);
	}

	public async Task SendRangeAsync(byte[] data, int offset, int length) {
		await SendBufferAsync(data, offset, length);
	}

	/// <summary>
	/// Opens the file as a Packet and attaches it with disposeStream set to true, so the transfer
	/// closes the file. An IOException raised anywhere in the call becomes MailException code 303.
	/// </summary>
	public async Task SendFileAsync(string path) {
		try {
			await AttachStreamAsync(Configuration.Packet.FromStream(new Configuration.StreamAdapter(Configuration.Packet.OpenFile(new Configuration.FileSource(path)))), true);
		} catch (IOException e) {
			string m = "Could not open file: " + MailException.GetFullMessage(e);
			throw new MailException(303, m);
		}
	}

	/// <summary>
	/// Adds CR LF to the text, then encodes it with TextEncoder.
	/// </summary>
	public async Task SendLineAsync(string text) {
		await SendAsync(TextEncoder.GetBytes(text + "\r\n"));
	}

	public async virtual Task EnableAsync() {
		SetEnabled(true);
	}

	public virtual async Task OnDisconnectingAsync() {
	}

	/// <summary>
	/// Each known name is a get when IsQuery is true and a set otherwise; a set returns an empty
	/// string. Booleans come back as "True" or "False", and unknown names go to the base class.
	/// </summary>
	protected internal override async Task<string> GetConfigAsync(PipeCommand request) {
		if (request.IsName("InBufferSize")) {
			if (request.IsQuery()) {
				return GetInBufferSize().ToString();
			}
			SetInBufferSize(request.GetInt());
			return "";
		}
		if (request.IsName("OutBufferSize")) {
			if (request.IsQuery()) {
				return GetOutBufferSize().ToString();
			}
			SetOutBufferSize(request.GetInt());
			return "";
		}
		if (request.IsName("CloseStreamAfterTransfer")) {
			if (request.IsQuery()) {
				return CloseStreamAfterTransfer.ToString();
			}
			CloseStreamAfterTransfer = request.GetBool();
			return "";
		}
		if (request.IsName("CustomSecurityDescription")) {
			if (request.IsQuery()) {
				return CustomSecurityDescription;
			}
			CustomSecurityDescription = request.GetValue();
			return "";
		}
		if (request.IsName("IgnoreTimeoutParam")) {
			if (request.IsQuery()) {
				return IsIgnoreTimeoutParam() ? "True" : "False";
			}
			SetIgnoreTimeoutParam(request.GetBool());
			return "";
		}
		return await base.GetConfigAsync(request);
	}

	/// <summary>
	/// Records the stream and whether to close it, then runs DoEventsAsync, which may start the
	/// transfer.
	/// </summary>
	protected internal async Task AttachStreamAsync(Configuration.Packet stream, bool disposeStream) {
		Stream = stream;
		DisposeStream = disposeStream;
		await DoEventsAsync();
	}

	/// <summary>
	/// Example with ChunkSize 4: "ab" is held, "cdefg" arrives, "abcd" is emitted and "efg" is
	/// kept. Every chunk is flagged incomplete. The caller's complete flag goes out only if a
	/// handler sets ChunkSize to 0 or less, and then it comes with the rest of the buffer.
	/// </summary>
	protected internal void DeliverLines(int channel, byte[] data, bool complete) {
		ChunkBuffers[channel].Append(data);
		while (ChunkBuffers[channel].GetLength() >= ChunkSize) {
			byte[] chunk = ChunkBuffers[channel].GetRange(0, ChunkSize);
			// RemoveRange returns the shortened builder, so its result is stored back.
			ChunkBuffers[channel] = ChunkBuffers[channel].RemoveRange(0, ChunkSize);
			NotifyDataReceived(channel, chunk, false);
			if (ChunkSize <= 0) {
				// The chunk size may have been changed from within the event.
				data = ChunkBuffers[channel].ToArray();
				ChunkBuffers[channel].ResetBuffer();
				NotifyDataReceived(channel, data, complete);
				break;
			}
		}
	}

	/// <summary>
	/// Rebuilds all per-channel state only when the count changes; calling again with the same
	/// count keeps buffers and handles.
	/// </summary>
	protected internal void SetChannelCount(int count) {
		if (ChannelCount != count) {
			ChannelCount = count;
			ChannelHandles = new IntPtr[ChannelCount];
			ReadBuffers = new byte[ChannelCount][];
			BytesRead = new uint[ChannelCount];
			ReadOffsets = new int[ChannelCount];
			OverlappedPtrs = new IntPtr[ChannelCount];
			LineBuffers = new ByteBuilder[ChannelCount];
			ChunkBuffers = new ByteBuilder[ChannelCount];
			for (int i = 0; i < ChannelCount; i++) {
				LineBuffers[i] = new ByteBuilder();
				ChunkBuffers[i] = new ByteBuilder();
				OverlappedPtrs[i] = Marshal.AllocHGlobal(OverlappedSize);
			}

			TerminatorMatched = new bool[ChannelCount];
			TerminatorProgress = new int[ChannelCount];
			ReadEvents = new IntPtr[ChannelCount];
			WaitHandles = new IntPtr[ChannelCount];
			ReadPointers = new IntPtr[ChannelCount];
			// GCHandles from an earlier count are freed before the new ones are allocated.
			if (StateHandles != null) {
				// Free each handle individually.
				for (int i = 0; i < StateHandles.Length; i++) {
					GCHandle gch = StateHandles[i];
					gch.Free();
				}
			}
			StateHandles = new GCHandle[ChannelCount];
			for (int i = 0; i < StateHandles.Length; i++) {
				// Each channel gets an EntryReference holding this channel and its index;
				// OnReadComplete gets that GCHandle back as its state.
				EntryReference reference = new EntryReference();
				reference.Reference = this;
				reference.Index = i;
				StateHandles[i] = GCHandle.Alloc(reference);
			}
		}
	}

	protected internal void StartReading() {
		if (ReadMode == OneValue) {
			return;
		}
		for (int i = 0; i < ChannelCount; i++) {
			BeginRead(i);
		}
	}

	protected internal void WriteBytes(byte[] data) {
		WriteOverlapped(data, data.Length);
	}

	/// <summary>
	/// A write that finishes at once is completed right here. A pending write sets IsBlocking,
	/// registers a wait on EventHandle and throws ErrorWouldBlock; callers such as WriteChunkAsync
	/// catch that code and poll. Any other failure frees the buffer and throws ErrorSendFailed.
	/// </summary>
	protected internal void WriteOverlapped(byte[] data, int length) {
		if (IsBlocking) {
			throw new MailException(ErrorWouldBlock, "Operation would block.");
		}
		uint written;
		uint error;
		lock (SyncRoot) {
			if (EventHandle == IntPtr.Zero) {
				// Created once as a manual-reset event that starts signalled; InitOverlapped
				// attaches it to the OVERLAPPED for each write.
				EventHandle = CreateEvent(IntPtr.Zero, true, true, null);
				if (EventHandle == IntPtr.Zero) {
					throw CreateError(ErrorEventCreate, "Failed to create event", GetLastError());
				}
			}
			InitOverlapped(ref OverlappedPointer, EventHandle);
			// Only one unmanaged send buffer exists at a time; the previous one is freed before
			// the new data is copied in.
			FreeSendBuffer();
			BufferPointer = Marshal.AllocHGlobal(length);
			Marshal.Copy(data, 0, BufferPointer, length);
		}
		written = 0;
		var nonBlockingSend = WriteFile(PipeHandle, BufferPointer, (uint) length, out written, OverlappedPointer);
		// Read at once, before any other native call can overwrite it; it is used only when
		// WriteFile returned false.
		error = GetLastError();
		if (nonBlockingSend) {
			// If this finishes synchronously, we don't need to set anything up.
			CompleteWrite(length);
			return;
		}
		// Error Handler.
		if (error == ErrorIoPending) {
			// Operation would block. Delay accordingly by using an event handle.
			lock (SyncRoot) {
				IsBlocking = true;
				UnregisterSendWait();
				((EntryLocator) StateHandle.Target).Position = length;
				if (!RegisterWaitForSingleObject(out WaitHandle, EventHandle, WaitCallback, (IntPtr) StateHandle, InfiniteTimeout, WaitFlagsDefault)) {
					FreeSendBuffer();
					throw CreateError(ErrorRegisterWait, "Error invoking function RegisterWaitForSingleObject", GetLastError());
				}
			}
			throw new MailException(ErrorWouldBlock, "Operation would block.");
		}
		FreeSendBuffer();
		throw CreateError(ErrorSendFailed, "Error sending data", error);
	}

	/// <summary>
	/// "abc" becomes \\.\pipe\abc, a path that starts with two backslashes is returned as it is,
	/// and a null or empty name falls back to DefaultPipeName.
	/// </summary>
	protected internal string BuildPipePath() {
		string pname = PipeName == null || PipeName.Length == 0 ?
			DefaultPipeName : PipeName;
		if (pname.StartsWith("\\\\", StringComparison.Ordinal)) {
			return pname;
		}
		return string.Format(@"\\.\pipe\{0}", pname);
	}

	/// <summary>
	/// Asks GetOverlappedResult without waiting and adds length to BytesWritten on success. Outside
	/// a stream transfer it trims the written bytes from OutputBuffer and raises
	/// OnTransferComplete; during a transfer ReadLoopAsync raises that event once at the end.
	/// Failure throws ErrorSendFailed.
	/// </summary>
	protected internal void CompleteWrite(int length) {
		uint transferred = 0;
		FreeSendBuffer();
		if (GetOverlappedResult(PipeHandle, OverlappedPointer, out transferred, false)) {
			lock (SyncRoot) {
				BytesWritten += length;
			}
			if (!IsReceiving && OutputBuffer.GetLength() > 0) {
				lock (SyncRoot) {
					OutputBuffer.RemoveRange(0, BytesWritten);
				}
			}
			if (!IsReceiving) {
				OnTransferComplete();
				return;
			}
		} else {
			throw CreateError(ErrorSendFailed, "Error sending data", GetLastError());
		}
	}

	/// <summary>
	/// The Connected check and set under SyncRoot let only the first caller go on. That caller
	/// creates any missing read events, manual-reset and initially signalled, raises OnConnected
	/// and OnTransferComplete, then starts reading.
	/// </summary>
	protected internal void ConnectInternal() {
		lock (SyncRoot) {
			if (Connected) {
				return;
			}
			Connected = true;
		}
		for (int i = 0; i < ChannelCount; i++) {
			if (ReadEvents[i] == IntPtr.Zero) {
				ReadEvents[i] = CreateEvent(IntPtr.Zero, true, true, null);
				if (ReadEvents[i] == IntPtr.Zero) {
					throw CreateError(ErrorEventCreate, "Failed to create event", GetLastError());
				}
			}
		}
		OnConnected();
		OnTransferComplete();
		StartReading();
	}

	/// <summary>
	/// Closes each channel, drops its read wait, and delivers any partly built line as incomplete
	/// data.
	/// </summary>
	protected internal void ResetChannels() {
		for (int i = 0; i < ChannelCount; i++) {
			CloseChannel(i);
			UnregisterReadWait(i);
			FlushLineBuffer(i);
		}
	}

	/// <summary>
	/// Copies the buffer under SyncRoot but delivers outside it, so handlers run without the lock;
	/// the buffer is cleared afterwards.
	/// </summary>
	protected internal void FlushLineBuffer(int channel) {
		byte[] data = null;
		lock (SyncRoot) {
			if (LineBuffers[channel].GetLength() > 0) {
				data = LineBuffers[channel].ToArray();
			}
		}
		if (data != null) {
			DeliverData(channel, data, false);
			lock (SyncRoot) {
				LineBuffers[channel].ResetBuffer();
			}
		}
	}

	#endregion // Async
	#region Private Methods
	/// <summary>
	/// Resets channels, lets queued events run, then raises OnDisconnected2.
	/// </summary>
	protected internal async Task DisconnectInternalAsync() {
		ResetChannels();
		await DoEventsAsync();
		OnDisconnected2();
	}

	protected internal virtual void OnDisconnected2() {
	}
	/// <summary>
	/// Skipped while a write is pending. An IOException or ObjectDisposedException during the
	/// transfer is swallowed.
	/// </summary>
	public async Task WaitForStreamAsync() {
		if (!IsBlocking) {
			try {
				if (Stream != null && Stream.GetLength() > 0) {
					await ReadLoopAsync();
				}
			} catch (IOException) {
			} catch (ObjectDisposedException) {
			}
		}
	}

	/// <summary>
	/// Only busy-pipe and invalid-parameter codes get their own text; any other code gives, for
	/// example, "Error code: 5.".
	/// </summary>
	private string DescribeError(uint code) {
		if (code == ErrorPipeBusy) {
			// Pipe instance is busy.
			return "Pipe instance is busy.";
		} else if (code == ErrorInvalidParameter) {
			// The parameter is incorrect.
			return "The parameter is incorrect.";
		} else {
			return "Error code: " + code.ToString() + ".";
		}
	}

	/// <summary>
	/// CreateError(ErrorSendFailed, "Error sending data", 231) gives the message "Error sending
	/// data, Pipe instance is busy.".
	/// </summary>
	protected MailException CreateError(int code, string message, uint error) {
		return new MailException(code, message + ", " + DescribeError(error));
	}

	/// <summary>
	/// Needs a connection and no pending write. It replaces OutputBuffer's contents and resets
	/// BytesWritten. Without awaitWrite it makes one locked write attempt, which can throw
	/// ErrorWouldBlock; with it, WriteChunkAsync waits for the write to finish.
	/// </summary>
	private async Task WriteInternalAsync(byte[] data, bool awaitWrite) {
		if (!Connected) {
			throw new MailException(ErrorNotConnected, "Named pipe not connected.");
		}
		if (IsBlocking) {
			throw new MailException(ErrorWouldBlock, "Operation would block.");
		}
		lock (SyncRoot) {
			BytesWritten = 0;
			OutputBuffer.SetContentBytes(data);
		}
		if (!awaitWrite) {
			WriteSynchronized(OutputBuffer.ToArray());
			return;
		}
		await WriteChunkAsync(OutputBuffer.ToArray(), OutputBuffer.GetLength());
	}

	/// <summary>
	/// The deadline is TimeoutValue times TimeoutMultiplier milliseconds, or 10000 ms when
	/// TimeoutValue is not positive. IsBlocking is polled through DoEventsAsync until
	/// OnWaitComplete clears it. If the deadline has passed, during the wait or once the write is
	/// done, the call throws code 201.
	/// </summary>
	private async Task WriteChunkAsync(byte[] data, int length) {
		int i = TimeoutValue > 0 ? TimeoutValue * TimeoutMultiplier : 10000;
		FlexibleDateTime t = new FlexibleDateTime().AddMilliseconds(i);
		try {
			WriteOverlapped(data, length);
		} catch (MailException e) {
			if (e.GetCode() != ErrorWouldBlock) {
				throw e;
			}
		}
		while (IsBlocking) {
			// Still wait so that a timeout is detected, even in non-blocking mode.
			await DoEventsAsync();
			if (t.CompareTo2(FlexibleDateTime.Create()) < 0) {
				throw new MailException(201, "Timeout.");
			}
		}
		if (t.CompareTo2(FlexibleDateTime.Create()) < 0) {
			throw new MailException(201, "Timeout.");
		}
	}

	private void WriteSynchronized(byte[] data) {
		lock (SyncRoot) {
			WriteBytes(data);
		}
	}

	/// <summary>
	/// Asks GetOverlappedResult without waiting, then copies the bytes from unmanaged ReadPointers
	/// into ReadBuffers and into ReceiveSink when one is set. While enabled it parses them and
	/// starts the next read; while disabled they stay in ReadBuffers until SetEnabled(true).
	/// </summary>
	private void CompleteRead(int channel) {
		BytesRead[channel] = 0;
		if (GetOverlappedResult(ChannelHandles[channel], OverlappedPtrs[channel], out BytesRead[channel], false)) {
			UnregisterReadWait(channel);
			Marshal.Copy(ReadPointers[channel], ReadBuffers[channel], 0, (int) BytesRead[channel]);
			if (ReceiveSink != null) {
				lock (SyncRoot) {
					ReceiveSink.Write(ReadBuffers[channel], 0, (int) BytesRead[channel]);
				}
			}
			if (IsEnabled()) {
				ProcessData(channel);
				BeginRead(channel);
			}
		} else {
			uint error = GetLastError();
			// IoIncomplete keeps the wait registered, so a later signal retries the read.
			if (error == ErrorIoIncomplete) {
				// Still pending.
				return;
			}
			UnregisterReadWait(channel);
			// Broken-pipe and no-data errors start a tracked disconnect only while Connected; any
			// other error throws ErrorReadFailed.
			if (error == ErrorBrokenPipe || error == ErrorNoData) {
				if (Connected) {
					Configuration.TaskTracker.Track(DisconnectInternalAsync());
				}
			} else {
				throw CreateError(ErrorReadFailed, "Error reading data", error);
			}
		}
	}


	/// <summary>
	/// Parses what is already in every channel's read buffer, for example bytes that were kept
	/// while disabled.
	/// </summary>
	private void ProcessPendingData() {
		for (int i = 0; i < ChannelCount; i++) {
			ProcessData(i);
		}
	}

	private void ProcessData(int channel) {
		if (IsLineMode()) {
			ProcessLines(channel);
		} else {
			ProcessDelimited(channel);
		}
	}

	/// <summary>
	/// CR and LF each end a line and empty lines are skipped, so "ab\r\ncd" delivers "ab" at the
	/// CR, nothing at the LF, and keeps "cd" for the next read. When disabled it returns without
	/// resetting the offset, so parsing resumes where it stopped.
	/// </summary>
	private void ProcessLines(int channel) {
		while (ReadOffsets[channel] < BytesRead[channel]) {
			if (!IsEnabled()) {
				return;
			}
			byte current = ReadBuffers[channel][ReadOffsets[channel]];
			if ((current == 13) || (current == 10)) {
				byte[] line = null;
				lock (SyncRoot) {
					if (LineBuffers[channel].GetLength() > 0) {
						line = LineBuffers[channel].ToArray();
					}
				}
				if (line != null) {
					DeliverData(channel, line, true);
					lock (SyncRoot) {
						LineBuffers[channel].ResetBuffer();
					}
				}
			} else {
				lock (SyncRoot) {
					LineBuffers[channel].AppendByte(current);
				}
			}
			ReadOffsets[channel]++;
		}
		BytesRead[channel] = 0;
		ReadOffsets[channel] = 0;
	}

	/// <summary>
	/// Fires when the progress index reaches the terminator's last byte. It delivers the record
	/// without its terminator and resets the match state to -1.
	/// </summary>
	private void CheckTerminator(int channel) {
		if (Terminator.Length == (TerminatorProgress[channel] + 1)) {
			byte[] line = null;
			lock (SyncRoot) {
				line = LineBuffers[channel].ToArray();
			}
			DeliverData(channel, line, true);
			lock (SyncRoot) {
				LineBuffers[channel].ResetBuffer();
				TerminatorMatched[channel] = false;
				TerminatorProgress[channel] = -1;
			}
		}
	}

	/// <summary>
	/// With terminator "\r\n" and input "ab\r\ncd": a and b are buffered, the CR starts a match at
	/// progress 0, the LF brings progress to 1 so CheckTerminator delivers "ab", and "cd" is
	/// buffered. On a mismatch such as "\rx", the matched terminator bytes and the current byte all
	/// go into the record.
	/// </summary>
	private void ProcessDelimited(int channel) {
		int maxLength;
		// Records are cut at the smaller of MaxLineLength and DefaultInBufferSize, 2048 by
		// default.
		maxLength = MaxLineLength > DefaultInBufferSize ? DefaultInBufferSize : MaxLineLength;
		while (ReadOffsets[channel] < BytesRead[channel]) {
			if (!IsEnabled()) {
				return;
			}
			byte current = ReadBuffers[channel][ReadOffsets[channel]];
			if (TerminatorMatched[channel]) {
				if (current == Terminator[TerminatorProgress[channel] + 1]) {
					lock (SyncRoot) {
						TerminatorProgress[channel]++;
					}
					CheckTerminator(channel);
					ReadOffsets[channel]++;
					continue;
				} else {
					lock (SyncRoot) {
						for (int i = 0; i <= TerminatorProgress[channel]; i++) {
							LineBuffers[channel].AppendByte(Terminator[i]);
						}
						LineBuffers[channel].AppendByte(current);
						TerminatorMatched[channel] = false;
						TerminatorProgress[channel] = -1;
					}
				}
			} else {
				if ((Terminator.Length != 0) && (Terminator[0] == current)) {
					lock (SyncRoot) {
						TerminatorMatched[channel] = true;
						TerminatorProgress[channel] = 0;
					}
					CheckTerminator(channel);
					ReadOffsets[channel]++;
					continue;
				} else {
					lock (SyncRoot) {
						LineBuffers[channel].AppendByte(current);
					}
				}
			}
			// When a record reaches maxLength with no terminator, that many bytes are delivered as
			// complete and removed from the buffer.
			byte[] line = null;
			lock (SyncRoot) {
				if (LineBuffers[channel].GetLength() >= maxLength) {
					line = LineBuffers[channel].GetRange(0, maxLength);
				}
			}
			if (line != null) {
				DeliverData(channel, line, true);
				lock (SyncRoot) {
					LineBuffers[channel].RemoveRange(0, maxLength);
				}
			}
			ReadOffsets[channel]++;
		}
		// With an empty terminator, whatever has built up is delivered as incomplete at the end of
		// each read. In the middle of a match, the record bytes before the terminator are
		// delivered as incomplete, and TerminatorProgress carries the partial match into the next
		// read.
		if (TerminatorMatched[channel] == false) {
			if (Terminator.Length == 0) {
				byte[] remaining = null;
				lock (SyncRoot) {
					if (LineBuffers[channel].GetLength() > 0) {
						remaining = LineBuffers[channel].ToArray();
					}
				}
				if (remaining != null) {
					DeliverData(channel, remaining, false);
					lock (SyncRoot) {
						LineBuffers[channel].ResetBuffer();
					}
				}
			}
		} else {
			int count = LineBuffers[channel].GetLength();
			byte[] partial = null;
			lock (SyncRoot) {
				partial = LineBuffers[channel].GetRange(0, count);
			}
			DeliverData(channel, partial, false);
			lock (SyncRoot) {
				LineBuffers[channel].RemoveRange(0, count);
			}
		}
		// Resets the counters so the next read fills the buffer from offset 0.
		BytesRead[channel] = 0;
		ReadOffsets[channel] = 0;
	}

	/// <summary>
	/// IsReceiving stops a second transfer while one is running, and a zero timeout is rejected
	/// with ErrorNonBlocking. The stream is read in OutBufferSize pieces, or 65536 when that is 0,
	/// and each piece waits in WriteChunkAsync. OnTransferComplete is raised once, and an owned
	/// stream is closed on every exit.
	/// </summary>
	private async Task ReadLoopAsync() {
		if (IsReceiving) {
			// Already transferring from the stream.
			return;
		}
		try {
			if (GetTimeout() == 0) {
				throw new MailException(ErrorNonBlocking, "This operation cannot be performed in a non-blocking manner.");
			}
			lock (SyncRoot) {
				BytesWritten = 0;
				IsReceiving = true;
			}
			// The buffer is allocated once and reused for every read, since each piece is written
			// before the next read fills it.
			int bufsize = GetOutBufferSize() == 0 ? DefaultInBufferSize : GetOutBufferSize();
			byte[] data = new byte[bufsize];
			int nBytes = 0;
			while ((nBytes = await Stream.ReadAsync(data, 0, data.Length)) > 0) {
				try {
					await WriteChunkAsync(data, nBytes);
				} catch (MailException e) {
					if (e.GetCode() != ErrorWouldBlock) {
						throw e;
					}
				}
			}
			if (Stream != null && DisposeStream) {
				Stream.Close();
				Stream = null;
			}
			IsReceiving = false;
			OnTransferComplete();
			data = null;
		} catch (IOException) {
			// Exit loop
		} finally {
			IsReceiving = false;
			try {
				if (DisposeStream) {
					if (Stream != null) {
						Stream.Close();
						Stream = null;
					}
				}
			} catch (IOException) {
			} catch (ObjectDisposedException) {
			}
		}
	}
	/// <summary>
	/// Zeroes Internal, InternalHigh and the 8-byte offset pair, then stores the event handle; this
	/// runs before each write that reuses the block.
	/// </summary>
	protected IntPtr InitOverlapped(ref IntPtr overlapped, IntPtr eventHandle) {
		lock (SyncRoot) {
			Marshal.WriteIntPtr(overlapped, IntPtr.Zero);
			Marshal.WriteIntPtr(overlapped, OverlappedInternalHighOffset, IntPtr.Zero);
			Marshal.WriteInt64(overlapped, OverlappedOffsetPosition, 0);
			Marshal.WriteIntPtr(overlapped, OverlappedEventOffset, eventHandle);
		}
		return overlapped;
	}


	#endregion // Private Methods
	#region Methods
	/// <summary>
	/// A nonempty CustomSecurityDescription is used as given. Otherwise the template is filled with
	/// the current user's SID in its string form, or with "IU" when no identity is returned.
	/// </summary>
	public string GetSecurityDescriptor() {
		if (CustomSecurityDescription.Length == 0) {
			WindowsIdentity identity = WindowsIdentity.GetCurrent();
			if (identity != null) {
				return string.Format(SecurityDescriptorFormat, identity.User);
			} else {
				// Interactive users
				return string.Format(SecurityDescriptorFormat, "IU");
			}
		} else {
			return CustomSecurityDescription;
		}
	}

	#endregion // Methods
	#region Callbacks

	// Callback for named pipes used when an overlapped read completes.
	private static void OnReadComplete(IntPtr state, byte timedOut) {
		EntryReference reference = null;
		NamedPipeChannel channel = null;
		try {
			reference = (EntryReference) ((GCHandle) state).Target;
		} catch (Exception) {
			reference = null;
		}
		if (reference != null) {
			try {
				channel = reference.Reference;
				int i = reference.Index;
				if (channel != null && i != -1 && (channel.IsIgnoreTimeoutParam() || timedOut == 0)) {
					try {
						if (!StringHelper.IsNullOrEmpty(channel.GetUICulture())) {
							Thread.CurrentThread.CurrentUICulture = new CultureInfo(channel.GetUICulture());
						}
						if (!StringHelper.IsNullOrEmpty(channel.GetCulture())) {
							Thread.CurrentThread.CurrentCulture = new CultureInfo(channel.GetCulture());
						}
					} catch {
					}
					lock (channel.SyncRoot) {
						// A channel whose handle was reset to IntPtr.Zero counts as cancelled; its
						// wait is removed and nothing is read.
						if (channel.ChannelHandles != null && channel.ChannelHandles.Length >= i && channel.ChannelHandles[i] == IntPtr.Zero) {
							channel.UnregisterReadWait(i);
							return; // Async operation cancelled. Return.
						}
					}
					channel.CompleteRead(i);
				}
			} catch (ObjectDisposedException) {
			}
		}
	}

	// Callback for named pipes used during an async send operation.
	private static void OnWaitComplete(IntPtr state, byte timedOut) {
		EntryLocator locator = null;
		NamedPipeChannel channel = null;
		int length = -1;
		try {
			locator = (EntryLocator) ((GCHandle) state).Target;
			if (locator != null) {
				channel = locator.Source;
				length = locator.Position;
			}
		} catch (Exception) {
			channel = null;
			locator = null;
		}
		if (channel != null && (channel.IsIgnoreTimeoutParam() || timedOut == 0)) {
			try {
				try {
					if (!StringHelper.IsNullOrEmpty(channel.GetUICulture())) {
						Thread.CurrentThread.CurrentUICulture = new CultureInfo(channel.GetUICulture());
					}
					if (!StringHelper.IsNullOrEmpty(channel.GetCulture())) {
						Thread.CurrentThread.CurrentCulture = new CultureInfo(channel.GetCulture());
					}
				} catch {
				}
				lock (channel.SyncRoot) {
					channel.IsBlocking = false;
					channel.UnregisterSendWait();
					if (channel.PipeHandle == IntPtr.Zero) {
						return; // Connection closed. Return.
					}
				}
				channel.CompleteWrite(length);
			} catch (ObjectDisposedException) {
			}
		}
	}
	#endregion
}
}
