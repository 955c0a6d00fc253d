/*
 * Starts a child process whose standard input, output and error are each attached to a newly
 * created named pipe, then writes to stdin over the control handle and reads stdout and stderr as
 * two data channels. Execute builds security attributes from the SDDL string given by
 * GetSecurityDescriptor and creates the three pipe pairs through CreatePipePair. It sets which
 * handle ends the child inherits, starts the process with CreateProcess and marks the transport
 * connected. DeliverChunk sends channel 0 to FireStdout and channel 1 to FireStderr, and also
 * fills the line that the blocking ReadOutput waits for. A nested ProcessExitState listens for the
 * process Exited event and reports the exit code through FireError.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace AeadCipher {
internal partial class PipeExec2 : PipeTransport, IProcessOutputEvents {

  /// <summary>
  /// Execute ORs these bits into StartupInfo.Flags; CreateProcess itself always receives 0 as its
  /// creation flags.
  /// </summary>
  private int iProcessCreationFlags;
  private int mShowWindow;
  private IProcessOutputEvents mEvent;

  /// <summary>
  /// StartupInfo flag bits: 256 makes the child use the handles in StdInput, StdOutput and
  /// StdError, and 1 makes it apply ShowWindow.
  /// </summary>
  private const uint StartfUseStdHandles = 256u;
  private const uint StartfUseShowWindow = 1u;
  private const int SwHide = 0;
  private const uint StillActive = 259u;
  /// <summary>
  /// Channel indexes as DeliverChunk receives them; they match the ChannelHandles slots that
  /// Execute fills.
  /// </summary>
  private const int Stdout = 0;
  private const int Stderr = 1;
  /// <summary>
  /// Win32 semaphore-timeout error; CreateUniqueName treats it like a name that is already in use.
  /// </summary>
  private const int ErrorSemTimeout = 121;

  private PipeTransport.ProcessInfo mProcessInfo;
  /// <summary>
  /// Starts true, so CreatePipePair adds GenericWriteFlag to the open mode of every pipe it
  /// creates.
  /// </summary>
  private bool mCaptureOutput = true;
  private string mCommandLine = "";
  private string mExecutablePath = "";
  private string mWorkingDirectory = "";
  private string mResponse = "";
  private LineBuffer mResponseBuffer = new LineBuffer();
  /// <summary>
  /// Each stream has a "Child" handle, which is passed to the process in StartupInfo, and a second
  /// handle that this object keeps as its control or data channel.
  /// </summary>
  private IntPtr mStdinChild = IntPtr.Zero;
  private IntPtr mStdinWrite = IntPtr.Zero;
  private IntPtr mStdoutChild = IntPtr.Zero;
  private IntPtr mStdoutRead = IntPtr.Zero;
  private IntPtr mStderrChild = IntPtr.Zero;
  private IntPtr mStderrRead = IntPtr.Zero;

  /*******************
   * Public methods *
   ******************/

  //Constructor
  public PipeExec2(object container, object tObject) : base(container, tObject) {
    if (!PlatformSupport.IsSupported()) {
      throw new Exception("The PipeExec component is not available on this operating system.");
    }
    if (container is IProcessOutputEvents) {
      mEvent = (IProcessOutputEvents)container;
    }

    // initialize properties
    mShowWindow = SwHide;
    // Default value 257 sets both bits: the child uses the piped handles, and its window is shown
    // with SwHide (0), so it stays hidden.
    iProcessCreationFlags = (int)(StartfUseStdHandles | StartfUseShowWindow);
    // Two data channels, one for stdout and one for stderr.
    SetChannelCount(2);
  }

  public override void OnInterruptRequest(bool disposing) {
    if (disposing && !IsDisposed) {
      // Disposing calls Terminate, which flushes, closes the process handles and resets the
      // channels.
      Terminate();
    }
    base.OnInterruptRequest(disposing);
  }

  /***************************
   * PipeExec event handlers *
   ***************************/

  public void FireError(int errorCode, string description) {
    if (mEvent != null) {
      mEvent.FireError(errorCode, description);
    }
  }

  public override void OnTransferComplete() {
    if (mEvent != null) {
      mEvent.FireReadyToSend();
    }
  }

  void IProcessOutputEvents.FireReadyToSend() {
    OnTransferComplete();
  }

  public void FireStderr(byte[] text, bool EOL) {
    if (mEvent != null) {
      mEvent.FireStderr(text, EOL);
    }
  }

  public void FireStdout(byte[] text, bool EOL) {
    if (mEvent != null) {
      mEvent.FireStdout(text, EOL);
    }
  }

  // data overloads
  public override void DeliverChunk(int channel, byte[] text, bool EOL) {
    // Lines from stdout and stderr go into the same response buffer while ReadOutput is waiting,
    // so either stream can complete the response.
    if (IsConnected() && mResponse == null) {
      mResponseBuffer.Append(text);
      if (EOL) {
        mResponse = mResponseBuffer.GetText();
        mResponseBuffer.Clear();
        SetReadingEnabled(false);
      }
    }

    // A chunk on any other channel index is raised as neither stdout nor stderr.
    if (channel == Stdout) {
      FireStdout(text, EOL);
      return;
    }
    if (channel == Stderr) {
      FireStderr(text, EOL);
    }
  }

  /********************************
   * PipeExecutable Method Calls *
   ********************************/
  public byte[] ReadBytes() {
    return GetInputBytes();
  }

  // write to Stdin
  public void SendBytes3(byte[] dataBytes) {
    SendBytes(dataBytes);
  }

  /****************************
   * PipeExec Getter/Setters *
   ***************************/

  // CreationFlags
  public int GetCreateFlags() {
    return iProcessCreationFlags;
  }

  public void SetCreateFlags(int flags) {
    iProcessCreationFlags = flags;
  }

  // CommandLine
  public string GetArguments() {
    return mCommandLine;
  }

  public void SetArguments(string commandLine) {
    mCommandLine = commandLine;
  }

  // ExecutablePath
  public string GetFileName() {
    return mExecutablePath;
  }

  public void SetFileName(string executablePath) {
    mExecutablePath = executablePath;
  }

  // WorkingDirectory
  public string GetWorkingDirectory() {
    return mWorkingDirectory;
  }

  public void SetWorkingDirectory(string workingDirectory) {
    mWorkingDirectory = workingDirectory;
  }

  /***********************************
   * Method Implementation *
   **********************************/

  public void SendText(string text) {
    SendBytes3(BufferHelper.ToBytes(text, GetEncoding()));
  }

  public void SendBuffer(byte[] dataBytes) {
    SendBytes3(dataBytes);
  }

  // execute
  public void Execute() {
    // The exit-state object holds the owner, process and message so that the Exited handler can
    // still report after Execute has returned.
    ProcessExitState exitState = new ProcessExitState();
    exitState.owner = this;
    Restart();
    // A buffer size of 0 means 65536 bytes; the stdin pipe uses the in size, and stdout and stderr
    // use the out size.
    int inBufferSize = (GetInBufferSize() == 0) ? 65536 : GetInBufferSize();
    int outBufferSize = (GetOutBufferSize() == 0) ? 65536 : GetOutBufferSize();
    string sddl = GetSecurityDescriptor();
    PipeTransport.SecurityAttributes security = default(PipeTransport.SecurityAttributes);
    security.Length = Marshal.SizeOf(typeof(PipeTransport.SecurityAttributes));
    // The same attributes are used for the server pipe ends and as the process attributes in
    // CreateProcess, which is also told to inherit handles.
    security.InheritHandle = true;
    security.SecurityDescriptor = IntPtr.Zero;

    try {
      // The SDDL string is converted with revision 1; the resulting descriptor pointer is stored
      // in the attributes used for every pipe.
      if (!PipeTransport.ConvertStringSecurityDescriptorToSecurityDescriptor(sddl, 1u, ref security.SecurityDescriptor, IntPtr.Zero)) {
        throw CreateError(ErrorSecurityDescriptor, "Failed to create security descriptor", PipeTransport.GetLastError());
      }
      uint err = 0u;
      if (!CreatePipePair(out mStdinChild, out mStdinWrite, 0, ref security, (uint)inBufferSize, out err)) {
        // After any setup failure, OnReset is tried and its own exceptions are discarded, so the
        // caller sees the pipe error itself.
        try {
          OnReset();
        } catch (Exception) {}

        throw CreateError(ErrorCreatePipe, "Failed to create pipe for Stdin", err);
      }
      // Clearing the inherit flag on the parent's write end of stdin (mask INHERIT, value 0) keeps
      // the child from getting a copy of it.
      if (!PipeTransport.SetHandleInformation(mStdinWrite, PipeTransport.HandleFlagOptions.INHERIT, 0)) {
        // system error may not have been set
        try {
          OnReset();
        } catch (Exception) {}

        throw CreateError(ErrorSetHandleInformation, "Failed to set handle information for Stdin", PipeTransport.GetLastError());
      }
      if (!CreatePipePair(out mStdoutChild, out mStdoutRead, 1, ref security, (uint)outBufferSize, out err)) {
        try {
          OnReset();
        } catch (Exception) {}

        throw CreateError(ErrorCreatePipe, "Failed to create pipe for Stdout", err);
      }
      // The child-side stdout end is marked inheritable so that CreateProcess can pass it to the
      // child.
      if (!PipeTransport.SetHandleInformation(mStdoutChild, PipeTransport.HandleFlagOptions.INHERIT, PipeTransport.HandleFlagOptions.INHERIT)) {
        // system error may not have been set
        try {
          OnReset();
        } catch (Exception) {}

        throw CreateError(ErrorSetHandleInformation, "Failed to set handle information for Stdout", PipeTransport.GetLastError());
      }
      if (!CreatePipePair(out mStderrChild, out mStderrRead, 1, ref security, (uint)outBufferSize, out err)) {
        try {
          OnReset();
        } catch (Exception) {}

        throw CreateError(ErrorCreatePipe, "Failed to create pipe for Stderr", err);
      }
      if (!PipeTransport.SetHandleInformation(mStderrChild, PipeTransport.HandleFlagOptions.INHERIT, PipeTransport.HandleFlagOptions.INHERIT)) {
        // system error may not have been set
        try {
          OnReset();
        } catch (Exception) {}

        throw CreateError(ErrorSetHandleInformation, "Failed to set handle information for Stderr", PipeTransport.GetLastError());
      }

      PipeHandle = mStdinWrite; //Control channel is this channel to Stdin
      ChannelHandles[0] = mStdoutRead; //Data channel is the Stdout
      ChannelHandles[1] = mStderrRead; //Data2 channel is the Stderr

      mProcessInfo = default(PipeTransport.ProcessInfo);
      PipeTransport.StartupInfo si = default(PipeTransport.StartupInfo);
      si.Size = Marshal.SizeOf(typeof(PipeTransport.StartupInfo));
      si.ShowWindow = (short)mShowWindow;
      si.StdInput = mStdinChild;
      si.StdOutput = mStdoutChild;
      si.StdError = mStderrChild;
      si.Flags |= (uint)iProcessCreationFlags;

      // Example: path "tool.exe" with arguments "-v" gives "tool.exe -v"; with no arguments the
      // command line is just the path.
      string commandLine = mExecutablePath;
      if (GetLength(mCommandLine) > 0) {
        commandLine = commandLine + " " + mCommandLine;
      }

      // adjusting strings for marshaling
      string execPath = (GetLength(mExecutablePath) == 0) ? null : mExecutablePath;
      string workingDir = (GetLength(mWorkingDirectory) == 0) ? null : mWorkingDirectory;

      if (!PipeTransport.CreateProcess(execPath, commandLine, ref security, IntPtr.Zero, true, 0u, IntPtr.Zero, workingDir, ref si, out mProcessInfo)) {
        throw CreateError(ErrorCreateProcess, "Failed to create process", PipeTransport.GetLastError());
      }
      // Any failure while setting up exit monitoring is swallowed; the process still runs and
      // Execute still succeeds, only without an exit report.
      try {
        exitState.process = Process.GetProcessById(mProcessInfo.ProcessId);
        exitState.process.EnableRaisingEvents = true;

        //Check executable path for slashes
        int pDex = execPath.LastIndexOfAny(new char[] { '/', '\\' });
        if (pDex > 0) {
          execPath = execPath.Substring(pDex + 1);
        }

        exitState.log = new MessageLog();
        exitState.log.Format("Process '%s' with Id '%d' has exited.", new object[] { execPath, mProcessInfo.ProcessId });
        exitState.process.Exited += new EventHandler(exitState.OnProcessExited);
      } catch (Exception) {
      }

      // The thread handle is closed right away; the process handle stays in mProcessInfo for
      // CloseProcessHandles.
      PipeTransport.CloseHandle(mProcessInfo.ThreadHandle);
      mProcessInfo.ThreadHandle = IntPtr.Zero;
      MarkConnected();
    } catch (Exception ex) {
      throw ex;
    }
  }

  public override void Interrupt() {
    // Unlike Terminate, Interrupt also calls the base Interrupt after the reset.
    FlushAllChannels();
    WaitRemaining();
    CloseProcessHandles();
    OnReset();
    base.Interrupt();
  }

  // wait for completion
  public string ReadOutput() {
    // Works like PipeClient2.ReadResponse but returns the first complete line from either stdout
    // or stderr, with no timeout.
    if (!IsConnected()) {
      throw new ServiceException(ErrorNotConnected, "Action impossible while not connected.");
    }

    // clear response and start async wait
    mResponse = null;
    mResponseBuffer.Clear();
    SetReadingEnabled(true);

    // wait indefinitely for the response
    while (mResponse == null) {
      // if the connection somehow closes while we are waiting
      // raise an exception
      if (!IsConnected()) {
        throw PendingException == null ? new ServiceException(ErrorConnectionClosed, "Connection closed.") : PendingException;
      }
      WaitRemaining();
    }

    return mResponse;
  }

  public void Terminate() {
    FlushAllChannels();
    WaitRemaining();
    CloseProcessHandles();
    OnReset();
  }

  /*****************************
   * Protected members & hooks *
   *****************************/

  // create a named pipe and open its other end, using security struct
  private bool CreatePipePair(out IntPtr pipeHandle, out IntPtr fileHandle, int direction, ref PipeTransport.SecurityAttributes security, uint size, out uint err) {
    // The outputs are set to zero first, so every failure return leaves both handles zero.
    pipeHandle = IntPtr.Zero;
    fileHandle = IntPtr.Zero;
    err = 0u;
    string pipeName = CreateUniqueName();
    // Direction 0 (stdin) creates an inbound server end (1) whose client end writes; any other
    // direction creates an outbound server end (2) whose client end reads.
    uint openMode = (uint)(direction == 0 ? 1 : 2);
    if (mCaptureOutput) {
      openMode |= GenericWriteFlag;
    }
    PipeTransport.FileAccessRights access = (direction == 0) ? (PipeTransport.FileAccessRights)(uint)GenericWriteAccess : PipeTransport.FileAccessRights.GenericRead;

    // Allows one instance, pipe mode 0, the given size for both buffers, and a default timeout of
    // 0.
    IntPtr server_handle = PipeTransport.CreateNamedPipe(pipeName, openMode, 0u, 1u, size, size, 0u, ref security);
    if (server_handle == IntPtr.Zero || server_handle.ToInt64() == -1L) {
      err = PipeTransport.GetLastError();
      return false;
    }

    IntPtr client_handle = PipeTransport.CreateFile(pipeName, access, PipeTransport.FileShareMode.None, IntPtr.Zero, PipeTransport.CreationDisposition.OpenExisting, PipeTransport.FileAttributeFlags.Overlapped, IntPtr.Zero);
    if (client_handle == IntPtr.Zero || client_handle.ToInt64() == -1L) {
      err = PipeTransport.GetLastError();
      // If opening the client end fails, the server end is closed so that no handle is left open.
      PipeTransport.CloseHandle(server_handle);
      return false;
    }
    pipeHandle = server_handle;
    fileHandle = client_handle;
    return true;
  }

  // create a new unique named Pipe name
  private string CreateUniqueName() {
    string randomGUID = "\\\\.\\Pipe\\NsoftwarePipeExec" + Guid.NewGuid().ToString();
    // A new GUID is drawn while the name appears to be in use, that is, while WaitNamedPipe finds
    // an instance or reports error 121.
    while (PipeTransport.WaitNamedPipe(randomGUID, 0u) || PipeTransport.GetLastError() == ErrorSemTimeout) {
      randomGUID = "\\\\.\\Pipe\\NsoftwarePipeExec" + Guid.NewGuid().ToString();
    }
    return randomGUID;
  }

  private sealed class ProcessExitState {
    public PipeExec2 owner;
    public Process process;
    public MessageLog log;

    internal void OnProcessExited(object sender, EventArgs e) {
      // Every exit is reported as an error event with the exit code as the error code, including
      // exit code 0.
      owner.FireError(process.ExitCode, log.GetMessage());
    }
  }

}

}
