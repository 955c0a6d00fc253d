/*
 * Runs a child process with its standard input, output and error attached to named pipes, and
 * relays what it prints to the owner as events. StartProcessAsync builds each pipe pair through
 * CreatePipePair and CreateUniquePipeName, stores the parent's ends in PipeHandle and
 * ChannelHandles, launches the process and then calls ConnectInternal. Incoming data reaches
 * NotifyDataReceived by channel index and is forwarded through the IProcessEvents methods.
 * WaitForOutputAsync arms a one-line capture that the same method fills. CloseAsync, RunAsync and
 * Dispose share one teardown order.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Configuration;

namespace NamedPipes
{
	partial class PipeExecutor : NamedPipeChannel, IProcessEvents
	{

		//--locals--
		private int _startupFlags;//int
		/// <summary>
		/// Copied into StartupInfo.ShowWindow; the constructor sets it to 0 and nothing else here
		/// changes it.
		/// </summary>
		private int _showWindow;//int
		/// <summary>
		/// Set only when the owner implements IProcessEvents; while it is null every Fire method
		/// does nothing.
		/// </summary>
		private IProcessEvents _events;

		//--constants--
		private const uint _useStdHandlesFlag = 0x00000100;
		/// <summary>
		/// Used both as the open mode for direction 0 and as the instance limit passed to
		/// CreateNamedPipe, so each generated name allows one server instance.
		/// </summary>
		private const uint _pipeAccessInbound = 1;
		private const int _waitTimeout = 0;
		private const uint _stillActive = 259;

		/// <summary>
		/// These indices must match the ChannelHandles slots filled in StartProcessAsync: 0 holds
		/// the stdout read end, 1 the stderr read end.
		/// </summary>
		private const int _stdoutChannel = 0;
		private const int _stderrChannel = 1;
		/// <summary>
		/// CreateUniquePipeName treats this last-error code as a sign that the name is taken.
		/// </summary>
		private const int _errorSemTimeout = 121;

		//--fields--
		private NamedPipeChannel.ProcessInformation _processInfo;
		/// <summary>
		/// While true, CreatePipePair adds GenericWriteAccess to every server-side open mode.
		/// </summary>
		private bool _addWriteAccess = true;
		private string _arguments = "";
		private string _executable = "";
		private string _workingDirectory = "";
		/// <summary>
		/// Starts as an empty string rather than null, so NotifyDataReceived captures nothing until
		/// WaitForOutputAsync sets it to null.
		/// </summary>
		private string _response = "";
		/// <summary>
		/// Joins the chunks of one line between WaitForOutputAsync arming the capture and the chunk
		/// that ends the line.
		/// </summary>
		private ByteBuilder _outputBuffer = new ByteBuilder();
		/// <summary>
		/// Filled by CreatePipePair in StartProcessAsync; the parent keeps _stdinWrite, _stdoutRead
		/// and _stderrRead, and the other ends go into StartupInfo.
		/// </summary>
		private nint _stdinRead = System.IntPtr.Zero;
		private nint _stdinWrite = System.IntPtr.Zero;
		private nint _stdoutWrite = System.IntPtr.Zero;
		private nint _stdoutRead = System.IntPtr.Zero;
		private nint _stderrWrite = System.IntPtr.Zero;
		private nint _stderrRead = System.IntPtr.Zero;

		#region Constructor

		//------------------------------------------------------------------------------------------
		//CONSTRUCTOR - Used for referencing the delegate Event firing class
		public PipeExecutor(object owner, object context) : base(owner, context)
		{
			// Construction throws unless this check passes, so no instance exists without it.
			if (!FipsState._KEb())
			{
				throw new System.Exception("The PipeExec component is not available on this operating system.");
			}

			if (owner is IProcessEvents) {
				_events = (IProcessEvents)owner;
			}
			_showWindow = 0;
			// 0x100 is the same bit as _useStdHandlesFlag; the value goes unchanged into
			// StartupInfo.Flags and can be replaced through SetStartupFlags before
			// StartProcessAsync.
			_startupFlags = 1 | 0x100;
			// Two read channels, indexed by _stdoutChannel and _stderrChannel.
			SetChannelCount(2);
		}

		public override void Dispose(bool disposing)
		{
			if (disposing && !AlreadyDisposed)
			{
				// CloseAsync is not awaited; the task goes to TaskTracker, so Dispose stays
				// synchronous and base disposal runs while the close may still be in progress.
				TaskTracker.TrackTask(CloseAsync());
			}

			base.Dispose(disposing);
		}

		#endregion Constructor


		#region IComponent Implementation

		//------------------------------------------------------------------------------------------
		public void FireError(int errorCode, string description)
		{
			if (_events != null) {
				_events.FireError(errorCode, description);
			}
		}

		//------------------------------------------------------------------------------------------
		public override void OnTransferComplete()
		{
			if (_events != null) {
				_events.FireReadyToSend();
			}
		}

		/// <summary>
		/// The explicit interface call is routed through OnTransferComplete, so either entry point
		/// reaches the owner's FireReadyToSend.
		/// </summary>
		void IProcessEvents.FireReadyToSend()
		{
			this.OnTransferComplete();
		}

		//------------------------------------------------------------------------------------------
		public void FireStderr(byte[] text, bool EOL)
		{
			if (_events != null) {
				_events.FireStderr(text, EOL);
			}
		}

		//------------------------------------------------------------------------------------------
		public void FireStdout(byte[] text, bool EOL)
		{
			if (_events != null) {
				_events.FireStdout(text, EOL);
			}
		}

		#endregion


		#region Operations/Methods

		//------------------------------------------------------------------------------------------
		//handles the incoming data from the stdout/stderr channels
		public override void NotifyDataReceived(int channel, byte[] data, bool endOfLine)
		{
			//while waiting for a response, collect the incoming line
			if (IsConnected() == true && _response == null)
			{
				// Chunks are appended in arrival order, so a line split across several calls is
				// joined here.
				_outputBuffer.SetOrAppend(data);

				if (endOfLine == true)
				{
					// A non-null _response ends the loop in WaitForOutputAsync and stops further
					// capture; SetEnabled(false) undoes the SetEnabled(true) made there.
					_response = _outputBuffer.ToDefaultString();
					_outputBuffer.ResetBuffer();
					SetEnabled(false);
				}
			}

			// Events fire for every chunk whether or not a capture is armed. Channel indices other
			// than 0 and 1 fire nothing.
			if (channel == _stdoutChannel)
			{
				FireStdout(data, endOfLine);//fires the 'stdout' handler
			}
			else if (channel == _stderrChannel)
			{
				FireStderr(data, endOfLine);//fires the 'stderr' handler
			}
		}

		//------------------------------------------------------------------------------------------
		public byte[] GetOutputBytes2()
		{
			return this.GetOutputBytes();
		}

		//------------------------------------------------------------------------------------------
		//sends outgoing data
		public async Task WriteBytesAsync(byte[] data)
		{
			await this.SendAsync(data);
		}
		
		//------------------------------------------------------------------------------------------
		public int GetStartupFlags()
		{
			return _startupFlags;
		}

		public void SetStartupFlags(int value)
		{
			_startupFlags = value;
		}

		//------------------------------------------------------------------------------------------
		public string GetArguments()
		{
			return _arguments;
		}

		public void SetArguments(string value)
		{
			_arguments = value;
		}

		//------------------------------------------------------------------------------------------
		public string GetExecutable()
		{
			return _executable;
		}

		public void SetExecutable(string value)
		{
			_executable = value;
		}

		//------------------------------------------------------------------------------------------
		public string GetWorkingDirectory()
		{
			return _workingDirectory;
		}

		public void SetWorkingDirectory(string value)
		{
			_workingDirectory = value;
		}

		//------------------------------------------------------------------------------------------
		public async Task SendCommandAsync(string command)
		{
			// The text is encoded with the current charset and sent as-is; no line terminator is
			// added here.
			await this.WriteBytesAsync(StringHelper.EncodeText(command, this.GetTextCharset()));
		}

		//------------------------------------------------------------------------------------------
		public async Task SendBytesAsync(byte[] data)
		{
			await this.WriteBytesAsync(data);
		}
		
		//------------------------------------------------------------------------------------------
		public async Task StartProcessAsync()
		{
			// Its Exited callback reports the child's exit through FireError.
			ProcessExitHandler exitHandler = new ProcessExitHandler();
			exitHandler.owner = this;

			this.RestartTimeout();
			// A size of 0 selects the default, 64 * 1024 = 65536 bytes.
			int inBufferSize = this.GetInBufferSize() == 0 ? 64 * 1024 : this.GetInBufferSize();
			int outBufferSize = this.GetOutBufferSize() == 0 ? 64 * 1024 : this.GetOutBufferSize();
			string securityDescriptor = this.GetSecurityDescriptor();
			NamedPipeChannel.SecurityAttributes securityAttributes = new NamedPipeChannel.SecurityAttributes();
			securityAttributes.Length = Marshal.SizeOf(typeof(NamedPipeChannel.SecurityAttributes));
			// Handles created with these attributes are inheritable; ends the child must not get
			// are cleared afterwards with SetHandleInformation.
			securityAttributes.InheritHandle = true;
			securityAttributes.SecurityDescriptor = System.IntPtr.Zero;
			try {
				// The converted descriptor is stored in securityAttributes and shared by every
				// pipe and by CreateProcess.
				if (!ConvertStringSecurityDescriptorToSecurityDescriptor(securityDescriptor, 1, ref securityAttributes.SecurityDescriptor, System.IntPtr.Zero)) {
					throw (this.CreateError(402, ("Failed to create security descriptor"), GetLastError()));
				}

				uint pipeError = 0;

				// set up stdin pipe
				if (!this.CreatePipePair(out _stdinRead, out _stdinWrite, 0, ref securityAttributes, (uint)inBufferSize, out pipeError)) {
					// A failure during cleanup is swallowed so that the pipe error thrown below is
					// the one reported.
					try { this.OnDisconnected2();} catch (Exception e) {}

					throw (this.CreateError(420, ("Failed to create pipe for Stdin"), pipeError));
				}

				// Mask INHERIT with value 0 removes inheritance from the parent's stdin write end,
				// so the child does not get a copy of it.
				if (!SetHandleInformation(_stdinWrite, HandleFlags.INHERIT, 0)) {
					try { this.OnDisconnected2();} catch (Exception e) { }

					throw (this.CreateError(421, ("Failed to set handle information for Stdin"), GetLastError()));
				}

				// set up stdout pipe
				if (!this.CreatePipePair(out _stdoutWrite, out _stdoutRead, 1, ref securityAttributes, (uint)outBufferSize, out pipeError)) {
					try { this.OnDisconnected2();} catch (Exception e) {}

					throw (this.CreateError(420, ("Failed to create pipe for Stdout"), pipeError));
				}

				// Mask and value both INHERIT mark this write end inheritable.
				if (!SetHandleInformation(_stdoutWrite, HandleFlags.INHERIT, HandleFlags.INHERIT)) {
					try { this.OnDisconnected2();} catch (Exception e) {}

					throw (this.CreateError(421, ("Failed to set handle information for Stdout"), GetLastError()));
				}

				// set up stderr pipe
				if (!this.CreatePipePair(out _stderrWrite, out _stderrRead, 1, ref securityAttributes, (uint)outBufferSize, out pipeError)) {
					try { this.OnDisconnected2();} catch (Exception e) {}

					throw (this.CreateError(420, ("Failed to create pipe for Stderr"), pipeError));
				}

				if (!SetHandleInformation(_stderrWrite, HandleFlags.INHERIT, HandleFlags.INHERIT)) {
					try { this.OnDisconnected2();} catch (Exception e) {}

					throw (this.CreateError(421, ("Failed to set handle information for Stderr"), GetLastError()));
				}

				// The base channel writes through PipeHandle and reads channels 0 and 1 from these
				// slots.
				PipeHandle = _stdinWrite;
				ChannelHandles[0] = _stdoutRead;
				ChannelHandles[1] = _stderrRead;

				// now, setup and create the process
				_processInfo = new NamedPipeChannel.ProcessInformation();
				NamedPipeChannel.StartupInfo startupInfo = new NamedPipeChannel.StartupInfo();
				startupInfo.Size = Marshal.SizeOf(typeof(NamedPipeChannel.StartupInfo));
				startupInfo.ShowWindow = (short)_showWindow;
				startupInfo.StdOutput = _stdinRead;
				startupInfo.StdError = _stdoutWrite;
				startupInfo.Reserved2Pointer = _stderrWrite;
				startupInfo.Flags = (uint)(_startupFlags);

				// Example: executable "C:\tools\app.exe" with arguments "-v" gives
				// "C:\tools\app.exe -v"; with no arguments the executable stands alone.
				string commandLine = _executable;

				if ((this.LengthOf(_arguments)) > 0)
				{
					commandLine += " " + _arguments;
				}

				// Empty strings become null so that CreateProcess takes its default for that
				// parameter.
				string applicationName = (this.LengthOf(_executable)) == 0 ? null : _executable;
				string currentDirectory = (this.LengthOf(_workingDirectory)) == 0 ? null : _workingDirectory;

				// Handle inheritance is on so that the inheritable pipe ends reach the child.
				if (!CreateProcess(applicationName, commandLine, ref securityAttributes, System.IntPtr.Zero, true, 0, System.IntPtr.Zero, currentDirectory, ref startupInfo, out _processInfo)) {
					throw (this.CreateError(422, ("Failed to create process"), GetLastError()));
				}

				try {
					//Get the process exit event
					exitHandler.process = Process.GetProcessById(_processInfo.ProcessId);
					exitHandler.process.EnableRaisingEvents = true;

					//trim the extra path
					int separatorIndex = applicationName.LastIndexOfAny(new char[] { '/', '\\' });
					// Example: "C:\tools\app.exe" gives index 8 and the name "app.exe"; a
					// separator at index 0 leaves the name unchanged.
					if (separatorIndex > 0) {
						applicationName = applicationName.Substring(separatorIndex+1);
					}

					exitHandler.formatter = new ExitMessageFormatter();
					// The message is built once here; the exit handler only reads it back.
					exitHandler.formatter.FormatArgs("Process '%s' with Id '%d' has exited.", applicationName, _processInfo.ProcessId);

					exitHandler.process.Exited += new EventHandler(exitHandler.OnProcessExited);
				} catch (Exception e) { }

				// thread handles get closed immediately
				CloseHandle(_processInfo.ThreadHandle);
				_processInfo.ThreadHandle = System.IntPtr.Zero;
				// Connection starts only after every handle above is in place.
				this.ConnectInternal();
			}
			catch (Exception e) {
				throw (e);
			}
		}

		/// <summary>
		/// Holds the owner, process and message for one launch so the Exited callback can report
		/// without touching other state.
		/// </summary>
		private sealed class ProcessExitHandler
		{
			public PipeExecutor owner;

			public Process process;
			public ExitMessageFormatter formatter;

			internal void OnProcessExited(object sender, EventArgs e)
			{
				// The exit code is passed as the error code, so even an exit with code 0 arrives
				// through FireError.
				owner.FireError(process.ExitCode, formatter.GetText());
			}
		}

		/// <summary>
		/// Creates a named pipe and opens its other end in this process. Direction 0 makes the
		/// server end inbound with a client opened for writing; any other value makes it outbound
		/// with a client opened for reading. On failure error holds the last error, and a server
		/// end already created is closed.
		/// </summary>
		private bool CreatePipePair(out nint serverHandle, out nint clientHandle, int direction, ref NamedPipeChannel.SecurityAttributes securityAttributes, uint bufferSize, out uint error)
		{
			serverHandle = System.IntPtr.Zero;
			clientHandle = System.IntPtr.Zero;
			error = 0;
			string pipeName = CreateUniquePipeName();
			uint openMode = (uint)(direction == 0 ? _pipeAccessInbound : 2);
			if (_addWriteAccess) {
				openMode |= GenericWriteAccess;
			}
			// For direction 0 the client gets GenericWrite; otherwise int.MinValue is
			// reinterpreted as 0x80000000, the generic read right.
			NativeFileAccess clientAccess = (NativeFileAccess)(uint)(direction == 0 ? GenericWrite : int.MinValue);

			// create named pipe

			nint serverPipe = NamedPipeChannel.CreateNamedPipe(pipeName, // name
				openMode, // access
				0, // file attribute
				_pipeAccessInbound, // maximum pipe instances
				bufferSize, // size of read buffer
				bufferSize, // size of write buffer
				0, // default timeout
				ref securityAttributes); // security attributes

			// Both zero and -1 count as failure.
			if (serverPipe == System.IntPtr.Zero || ((IntPtr)serverPipe).ToInt64() == -1) {
				error = NamedPipeChannel.GetLastError();
				return false; // failed to create pipe
			}

			// open named pipe

			nint clientPipe = NamedPipeChannel.CreateFile(pipeName, // name
				clientAccess, // access
				NamedPipeChannel.PipeAccess.None, // share mode
				System.IntPtr.Zero, // security attributes
				NamedPipeChannel.CreationDisposition.OpenExisting, // creation disposition
				NamedPipeChannel.FileAttributes.Overlapped, // flags and attribs
				System.IntPtr.Zero); // handle to template file

			if (clientPipe == System.IntPtr.Zero || ((IntPtr)clientPipe).ToInt64() == -1) {
				error = NamedPipeChannel.GetLastError();
				NamedPipeChannel.CloseHandle(serverPipe);
				return false; // failed to open pipe
			}

			serverHandle = serverPipe;
			clientHandle = clientPipe;

			return true;
		}

		private string CreateUniquePipeName()
		{
			// create a unique pipe name
			string pipeName = (@"\\.\Pipe\NsoftwarePipeExec" + System.Guid.NewGuid().ToString());
			while (true) {
				// A name is accepted only when WaitNamedPipe fails with an error other than 121.
				// Success or 121 means a pipe with this name exists, so a new GUID is tried.
				if (NamedPipeChannel.WaitNamedPipe(pipeName, _waitTimeout) == false && NamedPipeChannel.GetLastError() != _errorSemTimeout) {
					break;
				}

				pipeName = (@"\\.\Pipe\NsoftwarePipeExec" + System.Guid.NewGuid().ToString());
			}

			return pipeName;
		}

		//------------------------------------------------------------------------------------------
		public async Task<string> WaitForOutputAsync()
		{
			if (!this.IsConnected())
			{
				throw new MailException(417, "Action impossible while not connected.");
			}

			// Arms the capture: a null _response lets NotifyDataReceived collect, and a leftover
			// partial line is dropped.
			this._response = null;
			_outputBuffer.ResetBuffer();
			this.SetEnabled(true);
			while(_response == null)
			{
				if (!this.IsConnected()) {
					// The connection is checked before each wait, and a pending error from the
					// channel is preferred over the generic 405.
					throw (PendingError == null ? new MailException(405, "Connection closed.") : PendingError);
				}

				// Each pass lets the base channel process pending I/O until NotifyDataReceived
				// stores a complete line.
				await this.WaitRemainingAsync();
			}
			
			return _response;
		}

		//------------------------------------------------------------------------------------------
		public async Task CloseAsync()
		{
			// Teardown order: stop the channels, wait out remaining work, close the handles given
			// to the child, then mark the channel disconnected.
			this.ResetChannels();
			await this.WaitRemainingAsync();
			this.CloseChildHandles();
			this.OnDisconnected2();
		}

		//------------------------------------------------------------------------------------------
		public async override Task RunAsync()
		{
			// Same teardown as CloseAsync before the base run starts.
			this.ResetChannels();
			await this.WaitRemainingAsync();
			this.CloseChildHandles();
			this.OnDisconnected2();
			await this.BaseRunAsync();
		}

		/// <summary>
		/// Lets the async override call base.RunAsync.
		/// </summary>
		[DebuggerHidden]
		private Task BaseRunAsync()
		{
			return base.RunAsync();
		}

		//------------------------------------------------------------------------------------------
		protected internal async override Task<string> GetConfigAsync(PipeCommand request)
		{
			return await this.BaseGetConfigAsync(request);
		}

		[DebuggerHidden]
		private Task<string> BaseGetConfigAsync(PipeCommand request)
		{
			return base.GetConfigAsync(request);
		}

		#endregion Operations/Methods
	}
}
