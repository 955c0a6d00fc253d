/*
 * Holds part of an FTP connection class: parsing of directory-listing lines, routing of transfer
 * and status events, and small async wrappers. Each public or internal async method builds a
 * hand-written IAsyncStateMachine, seeds it with this connection and its arguments, starts it and
 * returns the builder's Task. ParseListingLine turns one listing line into name, directory flag,
 * size and modified text, then passes them to AddListingEntry. AddListingEntry and the transfer
 * callbacks either queue their data on dataChannel and block until it is idle, or fire
 * sessionContext events directly, depending on allowRestart, apd and ThreadWaiter.T().
 * listingCache, the restart fields and dataChannel are shared by these paths.
 */
namespace FtpClient {
	using System;
	using System.Runtime.InteropServices;

	using System.Runtime;

	using System.Threading.Tasks;
	using System.Runtime.CompilerServices;


	internal sealed partial class FtpConnection : FileAttachable
	{
		#region Methods
		/// <summary>
		/// Builds a ParseLongReplyStateMachine by hand: a fresh builder, the owning connection, and
		/// state -1 so its first MoveNext takes the starting branch.
		/// </summary>
		public Task<long> ParseLongReplyAsync()
		{
			ParseLongReplyStateMachine stateMachine = new ParseLongReplyStateMachine();
			stateMachine.builder = AsyncTaskMethodBuilder<long>.Create();
			stateMachine.connection = this;
			stateMachine.state = -1;
			// Start runs MoveNext at once on the calling thread, up to the first await that has
			// not completed, so part of the work can finish before the Task is returned.
			stateMachine.builder.Start(ref stateMachine);

			// The Task finishes when the state machine calls SetResult or SetException on this
			// builder.
			return stateMachine.builder.Task;
		}

		public void SetMustReconnect(bool value)
		{
			mustReconnect = value;
		}

		public bool GetMustReconnect()
		{
			return mustReconnect;
		}

		/// <summary>
		/// Follows the same pattern as ParseLongReplyAsync, with mode copied into the state machine
		/// before Start so the first MoveNext can read it.
		/// </summary>
		public Task SetModeAsync(int mode)
		{
			SetModeStateMachine stateMachine = new SetModeStateMachine();
			stateMachine.builder = AsyncTaskMethodBuilder.Create();
			stateMachine.connection = this;
			stateMachine.mode = mode;
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);

			return stateMachine.builder.Task;
		}
		
		public int GetLastReplyCode()
		{
			return lastReplyCode;
		}

		/// <summary>
		/// Same pattern, with enable copied into the state machine before it starts.
		/// </summary>
		public Task SetFlagAsync(bool enable)
		{
			SetFlagStateMachine stateMachine = new SetFlagStateMachine();
			stateMachine.builder = AsyncTaskMethodBuilder.Create();
			stateMachine.connection = this;
			stateMachine.enable = enable;
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);

			return stateMachine.builder.Task;
		}

		public bool GetDebugTrace()
		{
			return debugTrace;
		}

		/// <summary>
		/// Same pattern, with option stored on the state machine before Start.
		/// </summary>
		public Task SetOptionAsync(int option)
		{
			SetOptionStateMachine stateMachine = new SetOptionStateMachine();
			stateMachine.builder = AsyncTaskMethodBuilder.Create();
			stateMachine.connection = this;
			stateMachine.option = option;
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);

			return stateMachine.builder.Task;
		}
		
		public int GetTransferOption()
		{
			return cmd;
		}

		public string GetRestartOffset()
		{
			return restartOffset;
		}

		/// <summary>
		/// Null or empty input is stored as "0", so GetRestartOffset never returns null or empty
		/// after this call.
		/// </summary>
		public void SetRestartOffset(string value)
		{
			restartOffset = (value == null || value.Length == 0) ? "0" : value;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Builds a file name from the value of g(), the port, and Clock.q(), and passes it to
		/// connectionHandler.T. Nothing happens when g() is empty. Parsing stops early, with no
		/// call to T, when the reply has too few fields or a port field is not a number.
		/// </summary>
		private void AppendPortToFileName(int port, string message, bool bThroughpORT)
		{
			if (((ITimeoutProvider)this).g().Length > 0) {
				if(!ByteSlicer.qm(message)) {
					if(bThroughpORT) {
						// Here the port is the fourth field (index 3) of the reply split on '|';
						// the incoming port argument is replaced.
						string [] paramList = ByteSlicer.X(message,"|",true,true);
						if(paramList.Length < 4) {
							// not enough params
							return;
						}
						try {
							port = int.Parse(paramList[3]);
						}
						catch(FormatException) {
							// could not parse port
							return;
						}
					}
					else {					
						// Here the reply is split on ',' and needs at least six fields; the last
						// two are the high and low bytes of the port.
						string [] paramList = ByteSlicer.j(message,",",true);
						if(paramList.Length < 6) {
							// not enough params
							return;
						}
						try {
							// The loop computes port*65536 + high*256 + low. With port 0 and
							// fields "19" and "136": 0*256+19 = 19, then 19*256+136 = 5000.
							for (int i = 0;i < 2; i++){
								port *= 256;
								port += int.Parse(paramList[4+i]);									
							}
						}
						catch(FormatException) {
							// could not parse port
							return;
						}
					}
				}
				// The last '.' marks where the suffix is inserted; dotIndex 0 (a name such as
				// ".log") is treated like no dot and takes the else branch.
				int dotIndex = ((ITimeoutProvider)this).g().LastIndexOf(".", System.StringComparison.Ordinal);
				if (dotIndex > 0) {
					// For "trace.log" and port 5000 this gives "trace_5000_" plus the Clock.q()
					// value, then ".log".
					connectionHandler.T(ByteSlicer.g(((ITimeoutProvider)this).g(), 0, dotIndex) + "_" + port.ToString() + "_" + Clock.q().ToString() + ByteSlicer.cO(((ITimeoutProvider)this).g(), dotIndex));
				} else {
					// With no usable dot the port and clock value are appended at the end.
					connectionHandler.T(((ITimeoutProvider)this).g() + "_" + port.ToString() + "_" + Clock.q().ToString());
				}
			}
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Starts a DataChannelOpener with this connection as Owner and state -1, and returns its
		/// Task.
		/// </summary>
		private System.Threading.Tasks.Task OpenDataChannelAsync() {
			DataChannelOpener stateMachine = new DataChannelOpener();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);

			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Starts a ConnectionReleaser carrying the argument and returns its Task.
		/// </summary>
		internal override Task R(int argument)
		{
			ConnectionReleaser stateMachine = new ConnectionReleaser();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.client = this;
			stateMachine.argument = argument;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);

			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Blocks the calling thread until dataChannel.IsIdle() returns true, calling
		/// ThreadWaiter.F on alr before and after the wait. The queueing callbacks below call this
		/// right after handing their data to dataChannel.
		/// </summary>
		private void WaitForPendingCommand()
		{
			ThreadWaiter.F(this.alr);
			// The loop has no other way out: it keeps polling while the channel is busy, calling
			// ThreadWaiter.a with alr and 20 on each pass.
			while (!dataChannel.IsIdle())
			{
				CommandSender.g(ThreadWaiter.a(alr, 20));
			}
			ThreadWaiter.F(this.alr);
		}

		/// <summary>
		/// Returns sOne when both strings are equal or when sTwo begins with an RFC 1918 private
		/// range (10.x, 172.16-172.31, 192.168); otherwise returns sTwo.
		/// </summary>
		private string ChooseAddress(string sOne, string sTwo)
		{
			if (sOne.Equals(sTwo)) {
				return sOne;
			}
			// sTwo must split into at least two tokens on '.', because tok[0] and tok[1] are read
			// without a length check.
			string[] tok = ByteSlicer.j(sTwo, ".", true);
			int octetOne = ByteSlicer.cm(tok[0]);
			int octetTwo = ByteSlicer.cm(tok[1]);
			if ((octetOne == 10)
				|| ((octetOne == 172) && (octetTwo > 15) && (octetTwo < 32))
				|| ((octetOne == 192) && (octetTwo == 168))) {
				// if server's IP was intra-net, prefer it
				return sOne;
			}
			return sTwo;
		}

		internal override void xU() {
			azb = 3;
		}

		/// <summary>
		/// Starts a SecureSessionNegotiator bound to this connection and returns its Task.
		/// </summary>
		private Task NegotiateSecureSessionAsync()
		{	
			SecureSessionNegotiator stateMachine = new SecureSessionNegotiator();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.client = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);

			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Starts a LoginSequence with this connection as Session.
		/// </summary>
		private Task RunLoginSequenceAsync() {
			LoginSequence stateMachine = new LoginSequence();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Session = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);

			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Starts a ConnectSequence carrying the secure flag and returns its Task.
		/// </summary>
		public override Task xk(bool secure)
		{
			ConnectSequence stateMachine = new ConnectSequence();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Session = this;
			stateMachine.secure = secure;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);

			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Starts a SetStatusSequence that carries message.
		/// </summary>
		public Task SetStatusAsync(string message)
		{
			SetStatusSequence stateMachine = new SetStatusSequence();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Session = this;
			stateMachine.message = message;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);

			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Starts a WaitSequence; DisconnectStateMachine2 awaits this Task.
		/// </summary>
		internal override Task W() {
			WaitSequence stateMachine = new WaitSequence();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Session = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);

			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// True only while pendingCount is zero.
		/// </summary>
		public bool HasNoPendingCommands()
		{
			return pendingCount == 0;
		}

		/// <summary>
		/// Starts a DelayedSequence with the given delay.
		/// </summary>
		public Task RunDelayedAsync(int delay)
		{
			DelayedSequence stateMachine = new DelayedSequence();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Session = this;
			stateMachine.delay = delay;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);

			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Starts a NoopStateMachine with the command number in Index. The wrapper state machines
		/// below call it with 1, 4, 6, 12 and 24.
		/// </summary>
		private Task RunCommandAsync(int command)
		{
			NoopStateMachine stateMachine = new NoopStateMachine();
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Session = this;
			stateMachine.Index = command;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);

			return stateMachine.Builder.Task;
		}

		public ObjectList GetListingCache()
		{
			return listingCache;
		}

		/// <summary>
		/// Fields are filled by the first matching form: replyCode 4, replyCode 6,
		/// customListingMatcher, listingParser, then the unix, dos and mainframe patterns. When no
		/// form matches, the line is still added with an empty name, size 0 and no directory flag.
		/// </summary>
		public void ParseListingLine(string line, int replyCode)
		{
			// A line that starts with any supportedFeatures entry, ignoring case, is dropped and
			// never reaches AddListingEntry.
			for (int i = 0; i < supportedFeatures.Length; i++) {
				if (line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(supportedFeatures[i].ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal)) {
					return;
				}
			}
			try {
				// "total" lines are skipped only while useCompression is set; otherwise they go on
				// to be parsed.
				if (line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("total", System.StringComparison.Ordinal) && useCompression) {
					return;
				}
				string fileName = "";
				string modified = "";
				long size = 0;
				bool isDir = false;
				HbA line2 = null;
				// With replyCode 4 the whole line is the file name and the other fields keep their
				// defaults.
				if (replyCode == 4) {
					fileName = line;
				} else if (replyCode == 6) {
					string sLine = line;
					int iPos = -1;
					do {
					   iPos = sLine.IndexOf(";", System.StringComparison.Ordinal);
						// The loop ends when no ';' is left or when the rest starts with a space,
						// so a name that contains ';' after the space-led part is not split.
						if (iPos < 0 || sLine[0] == ' ') {
							fileName = ByteSlicer.cO(sLine, 1);
							break;
						}
						string key = ByteSlicer.g(sLine, 0, iPos);
						sLine = ByteSlicer.cO(sLine, iPos + 1);
						int iPos2 = key.IndexOf("=", System.StringComparison.Ordinal);
						// A fact with no '=' or with '=' first is skipped; unknown keys are
						// ignored.
						if (iPos2 > 0) {
							string k = ByteSlicer.g(key, 0, iPos2);
							string v = ByteSlicer.cO(key, iPos2 + 1);
							k = k.ToLower(System.Globalization.CultureInfo.InvariantCulture);
							// Values are lowercased before use, so the stored modified text is
							// lowercase too.
							v = v.ToLower(System.Globalization.CultureInfo.InvariantCulture);
							if (k.Equals("type")) {
								isDir = v.Equals("dir");
							} else if (k.Equals("modify")) {
								modified = v;
							} else if (k.Equals("size")) {
								// A size that is not a number throws here and sends the line to
								// the catch block.
								size = Int64.Parse(v);
							}
						}
				} while (iPos >= 0);
				} else if (customListingMatcher != null && (line2 = customListingMatcher.i(line)).o()) {
					if (typeIndex != -1) {
						isDir = line2.r(typeIndex).Equals(typeLabel);
					}
					if (sizeIndex != -1) {
						string sTemp = line2.r(sizeIndex);
						if (sTemp != null && sTemp.Length > 0) {
							size = Int64.Parse(PatternMatcher.i(sTemp, ",", ""));
						}
					}
					if (dateIndex != -1) {
						   modified = line2.r(dateIndex);
					}
					if (nameIndex != -1) {
						fileName = line2.r(nameIndex);
					}
				} else if (listingParser != null) {
					listingParser.ParseFileInfo(line);
					isDir = listingParser.HasFlag();
					size = listingParser.GetFileSize();
					modified = listingParser.GetFileTime();
					fileName = listingParser.GetFileName();
				} else if ((line2 = unixListingPattern.i(line)).o()) {
					isDir = ByteSlicer.cP(line2.r(1), "d");
					size = Int64.Parse(line2.r(2));
					modified = line2.r(3);
					fileName = line2.r(4);
				} else if ((line2 = dosListingPattern.i(line)).o()) {
					modified = line2.r(1);
					isDir = ByteSlicer.cP(line2.r(2), "<DIR>");
					if (!isDir) {
						size = Int64.Parse(PatternMatcher.i(line2.r(2), ",", ""));
					}
					fileName = line2.r(3);
				} else if ((line2 = mainframeListingPattern.i(line)).o()) {
					fileName = line2.r(3);
					string sTemp = line2.r(1);
					if (sTemp != null && sTemp.Length > 0) {
						size = Int64.Parse(PatternMatcher.i(sTemp, ",", ""));
					}
					modified = line2.r(2);
					isDir = false;
				}
				// While restarting, only lines whose name passes HbK.S against this.fileName are
				// kept; all others are dropped.
				if (this.restarting && !HbK.S(fileName, this.fileName, true)) {
					return;
				}
				AddListingEntry(line,fileName, isDir, size, modified);
			} catch (System.Exception) {
				// Any exception while parsing, such as a bad number, still adds the line, using
				// the raw line as the name with size 0, no directory flag and empty modified text.
				AddListingEntry(line,line, false, 0, "");
			}
		}

		/// <summary>
		/// Forwards the event, code and description to sessionContext when one is set; Detail is
		/// not passed on.
		/// </summary>
		public override void J(string ConnectionEvent, int StatusCode, string Description, string Detail) {
			if (sessionContext != null) {
				sessionContext.FireConnectionStatus(ConnectionEvent, StatusCode, Description);
			}
		}

		/// <summary>
		/// When allowRestart is set, apd is set and ThreadWaiter.T() differs from apd, the start is
		/// queued on dataChannel and the caller blocks until the channel is idle. Otherwise the
		/// event fires directly.
		/// </summary>
		public override void JU(int TransferType) {
			if (allowRestart && this.apd != null && ThreadWaiter.T() != this.apd) {
				dataChannel.QueueArgument(TransferType);
				this.WaitForPendingCommand();
			} else if (sessionContext != null) {
				sessionContext.FireStartTransfer(TransferType);
			}
		}

 		/// <summary>
 		/// Uses the same queue-or-fire rule as JU, but the byte count and data are queued with the
 		/// transfer type.
 		/// </summary>
 		public override void W(int TransferType, long ByteCountL, byte[] data) {
			if (allowRestart && this.apd != null && ThreadWaiter.T() != this.apd) {
				dataChannel.QueueWrite(TransferType, ByteCountL, data);
				this.WaitForPendingCommand();
			}
			else if (this.sessionContext != null) {
				// The third argument is dsq[TransferType].P(ByteCountL) only when autoDetectType
				// is set; otherwise it is 0.
				this.sessionContext.FireTransfer(TransferType, ByteCountL, this.autoDetectType ? this.dsq[TransferType].P(ByteCountL) : 0, data);
			}
		}

		/// <summary>
		/// Uses the same queue-or-fire rule as JU for the end of a transfer.
		/// </summary>
		public override void JO(int TransferType) {
			if (allowRestart && this.apd != null && ThreadWaiter.T() != this.apd) {
				dataChannel.QueueFinish(TransferType);
				this.WaitForPendingCommand();
			} else if (this.sessionContext != null) {
				this.sessionContext.FireEndTransfer(TransferType);
			}
		}

		/// <summary>
		/// Passes the error to sessionContext.FireError; with no sessionContext it is dropped.
		/// </summary>
		public override void x(int code, string description) {
			if (sessionContext != null) {
				sessionContext.FireError(code, description);
			}
		}

		/// <summary>
		/// Passes code and text to sessionContext.FirePITrail when a context exists.
		/// </summary>
		public override void O(int code, string text) {
			if (this.sessionContext != null) {
				this.sessionContext.FirePITrail(code, text);
			}
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// Uses the same queue-or-fire rule as the transfer callbacks. On the direct path it may
		/// cache the entry and always fires FireDirList when a context exists.
		/// </summary>
		public void AddListingEntry(string message,string fileName, bool isDir, long size, string modified) {
			if (allowRestart && this.apd != null && ThreadWaiter.T() != this.apd) {
				dataChannel.QueueUpload(message, fileName, isDir, size, modified);
				this.WaitForPendingCommand();
			} else {
				// remoteFileIndex -1 caches every entry; a positive value caps the cache. For
				// example, 3 keeps the first three entries and skips the rest, while 0 or other
				// negatives cache nothing. FireDirList still fires for every entry.
				if (remoteFileIndex == -1 || (remoteFileIndex > 0 && listingCache.Count < remoteFileIndex)) {
					lx entry = new lx(message, fileName, isDir, false, size, modified);
					listingCache.Add(entry);
				}
				if (sessionContext != null) {
					sessionContext.FireDirList(message, fileName, isDir, size, modified);
				}
			}
		}
		#endregion
		
		#region Other
		/// <summary>
		/// Awaits connection.ReadListingAsync and completes its builder with that string. state -1
		/// means running or not yet started, 0 means suspended on the stored awaiter, and -2 means
		/// finished.
		/// </summary>
		private sealed class DownloadTextStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			#region Variables	
			public int state;
			public AsyncTaskMethodBuilder<string> builder;
			public FtpConnection connection;

			private TaskAwaiter<string> awaiter;
			#endregion

			#region Methods	
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {

				int currentState = state;
				string result;
				try {
					TaskAwaiter<string> pending;
					// Any state other than 0 starts the call; state 0 means this is a resume after
					// the awaited Task has completed.
					if (currentState != 0) {
						pending = connection.ReadListingAsync().GetAwaiter();
						if (!pending.IsCompleted) {
							// state and awaiter are saved before registering the continuation,
							// because the continuation can run MoveNext on another thread as soon
							// as it is registered.
							state = 0;
							awaiter = pending;
							DownloadTextStateMachine machine = this;
							builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
							return;
						}
					} else {
						// The saved awaiter is taken back and the field is cleared, so the
						// completed Task is not kept alive by this object.
						pending = awaiter;
						awaiter = default(TaskAwaiter<string>);
						state = -1;
					}
					// GetResult rethrows any fault from the awaited Task, which the catch turns
					// into a faulted builder Task.
					result = pending.GetResult();
				}
				catch(Exception exception) {
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult(result);
			}

			/// <summary>
			/// Left empty: this is a class, so the builder works on this same instance and needs no
			/// boxed copy.
			/// </summary>
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
			#endregion
		}

		/// <summary>
		/// Uses the same state layout as DownloadTextStateMachine, but awaits
		/// connection.ReadLineAsync and returns its string.
		/// </summary>
		private sealed class ReadResponseStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			#region Variables	
			public int state;
			public AsyncTaskMethodBuilder<string> builder;
			public FtpConnection connection;

			private TaskAwaiter<string> awaiter;
			#endregion

			#region Methods	
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {

				int currentState = state;
				string result;
				try {
					TaskAwaiter<string> pending;
					if (currentState != 0) {
						pending = connection.ReadLineAsync().GetAwaiter();
						if (!pending.IsCompleted) {
							state = 0;
							awaiter = pending;
							ReadResponseStateMachine machine = this;
							builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
							return;
						}
					} else {
						pending = awaiter;
						awaiter = default(TaskAwaiter<string>);
						state = -1;
					}
					result = pending.GetResult();
				}
				catch(Exception exception) {
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult(result);
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
			#endregion
		}

		/// <summary>
		/// Awaits connection.IsAliveAsync and completes with its bool result, or with its
		/// exception.
		/// </summary>
		private sealed class CheckConnectionStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			#region Variables
			public int state;
			public AsyncTaskMethodBuilder<bool> builder;
			public FtpConnection connection;
			
			private TaskAwaiter<bool> awaiter;
			#endregion

			#region Methods
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {

				int currentState = state;
				bool result;
				try {
					TaskAwaiter<bool> pending;
					if (currentState != 0) {
						pending = connection.IsAliveAsync().GetAwaiter();
						if (!pending.IsCompleted) {
							state = 0;
							awaiter = pending;
							CheckConnectionStateMachine machine = this;
							builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
							return;
						}
					} else {
						pending = awaiter;
						awaiter = default(TaskAwaiter<bool>);
						state = -1;
					}
					result = pending.GetResult();
				}
				catch(Exception exception) {
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult(result);
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
			#endregion
		}

		/// <summary>
		/// Sets connection.authenticated to enable before anything else, even when enable is false.
		/// </summary>
		private sealed class ConnectStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			#region Variables	
			public int state;
			public AsyncTaskMethodBuilder builder;
			public bool enable;
			public FtpConnection connection;

			private TaskAwaiter<string> awaiter;
			#endregion

			#region Methods	
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {

				int currentState = state;
				try 
				{
					TaskAwaiter<string> pending;
					if (currentState != 0) {
						this.connection.authenticated = this.enable;
						// When enable is false the Task finishes at once without sending anything.
						if (!enable) {
							state = -2;
							builder.SetResult();
							return;
						}
						// With enable true, k is awaited with "GracefullyShutDownSSL=true"; its
						// string result is read only to surface errors and is then discarded.
						pending = this.connection.k("GracefullyShutDownSSL=true").GetAwaiter();
						if (!pending.IsCompleted) {
							state = 0;
							awaiter = pending;
							ConnectStateMachine machine = this;
							builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
							return;
						}
					} else {
						pending = awaiter;
						awaiter = default(TaskAwaiter<string>);
						state = -1;
					}
					pending.GetResult();
				}
				catch(Exception exception) {
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
			#endregion
		}

		/// <summary>
		/// Awaits connection.W() (the WaitSequence) and passes on its completion or fault.
		/// </summary>
		private sealed class DisconnectStateMachine2 : System.Runtime.CompilerServices.IAsyncStateMachine {
			#region Variables	
			public int state;
			public AsyncTaskMethodBuilder builder;
			public FtpConnection connection;

			private TaskAwaiter awaiter;
			#endregion

			#region Methods	
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {

				int currentState = state;
				try 
				{
					TaskAwaiter pending;
					if (currentState != 0) {
						pending = this.connection.W().GetAwaiter();
						if (!pending.IsCompleted) {
							state = 0;
							awaiter = pending;
							DisconnectStateMachine2 machine = this;
							builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
							return;
						}
					} else {
						pending = awaiter;
						awaiter = default(TaskAwaiter);
						state = -1;
					}
					pending.GetResult();
				}
				catch(Exception exception) {
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
			#endregion
		}

		/// <summary>
		/// Stores directory through SetFileName, then awaits RunCommandAsync(6).
		/// </summary>
		private sealed class MakeDirectoryStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			#region Variables	
			public int state;
			public AsyncTaskMethodBuilder builder;
			public string directory;
			public FtpConnection connection;

			private TaskAwaiter awaiter;
			#endregion

			#region Methods	
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {

				int currentState = state;
				try {
					TaskAwaiter pending;
					if (currentState != 0) {
						// The file name is set before the command starts, so it is already in
						// place when the command runs.
						connection.SetFileName(this.directory);

						pending = connection.RunCommandAsync(6).GetAwaiter();
						if (!pending.IsCompleted) {
							state = 0;
							awaiter = pending;
							MakeDirectoryStateMachine machine = this;
							builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
							return;
						}
					} else {
						pending = awaiter;
						awaiter = default(TaskAwaiter);
						state = -1;
					}
					pending.GetResult();
				}
				catch(Exception exception) {
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
			#endregion
		}

		/// <summary>
		/// Awaits RunCommandAsync(4) and finishes when it does.
		/// </summary>
		private sealed class ListFilesStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			#region Variables	
			public int state;
			public AsyncTaskMethodBuilder builder;
			public FtpConnection connection;

			private TaskAwaiter awaiter;
			#endregion

			#region Methods	
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {

				int currentState = this.state;
				try {
					TaskAwaiter pending;
					if (currentState != 0) {
						pending = this.connection.RunCommandAsync(4).GetAwaiter();
						if (!pending.IsCompleted) {
							this.state = 0;
							awaiter = pending;
							ListFilesStateMachine machine = this;
							builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
							return;
						}
					} else {
						pending = awaiter;
						awaiter = default(TaskAwaiter);
						this.state = -1;
					}
					pending.GetResult();
				}
				catch(Exception exception) {
					this.state = -2;
					builder.SetException(exception);
					return;
				}
				this.state = -2;
				builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
			#endregion
		}

		/// <summary>
		/// Despite its name, this awaits connection.SetModeAsync(mode) and does nothing else.
		/// </summary>
		private sealed class WaitForReplyStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			#region Variables	
			public int state;
			public AsyncTaskMethodBuilder builder;
			public int mode;
			public FtpConnection connection;

			private TaskAwaiter awaiter;
			#endregion

			#region Methods	
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {

				int currentState = this.state;
				try {
					TaskAwaiter pending;
					if (currentState != 0) {
						pending = connection.SetModeAsync(this.mode).GetAwaiter();
						if (!pending.IsCompleted) {
							this.state = 0;
							awaiter = pending;
							WaitForReplyStateMachine machine = this;
							builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
							return;
						}
					} else {
						pending = awaiter;
						awaiter = default(TaskAwaiter);
						this.state = -1;
					}
					pending.GetResult();
				}
				catch(Exception exception) {
					this.state = -2;
					builder.SetException(exception);
					return;
				}
				this.state = -2;
				builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
			#endregion
		}

		/// <summary>
		/// Awaits RunCommandAsync(1) and passes on its result or fault.
		/// </summary>
		private sealed class LoginStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			#region Variables	
			public int state;
			public AsyncTaskMethodBuilder builder;
			public FtpConnection connection;

			private TaskAwaiter awaiter;
			#endregion

			#region Methods	
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {

				int currentState = state;
				try {
					TaskAwaiter pending;
					if (currentState != 0) {
						pending = this.connection.RunCommandAsync(1).GetAwaiter();
						if (!pending.IsCompleted) {
							state = 0;
							awaiter = pending;
							LoginStateMachine machine = this;
							builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
							return;
						}
					} else {
						pending = awaiter;
						awaiter = default(TaskAwaiter);
						state = -1;
					}
					pending.GetResult();
				}
				catch(Exception exception) {
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
			#endregion
		}

		/// <summary>
		/// Awaits RunCommandAsync(24).
		/// </summary>
		private sealed class OnConnectedStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			#region Variables
			public int state;
			public AsyncTaskMethodBuilder builder;
			public FtpConnection connection;

			private TaskAwaiter awaiter;
			#endregion

			#region Methods
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {

				int currentState = state;
				try {
					TaskAwaiter pending;
					if (currentState != 0) {
						pending = connection.RunCommandAsync(24).GetAwaiter();
						if (!pending.IsCompleted) {
							state = 0;
							awaiter = pending;
							OnConnectedStateMachine machine = this;
							builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
							return;
						}
					} else {
						pending = awaiter;
						awaiter = default(TaskAwaiter);
						state = -1;
					}
					pending.GetResult();
				}
				catch(Exception exception) {
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
			#endregion
		}

		/// <summary>
		/// Awaits connection.MoveToDirectoryAsync(path) and passes on its completion.
		/// </summary>
		private sealed class ChangeDirectoryStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			#region Variables	
			public int state;
			public AsyncTaskMethodBuilder builder;
			public string path;
			public FtpConnection connection;

			private TaskAwaiter awaiter;
			#endregion

			#region Methods	
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {

				int currentState = state;
				try {
					TaskAwaiter pending;
					if (currentState != 0) {
						pending = connection.MoveToDirectoryAsync(this.path).GetAwaiter();
						if (!pending.IsCompleted) {
							state = 0;
							awaiter = pending;
							ChangeDirectoryStateMachine machine = this;
							builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
							return;
						}
					} else {
						pending = awaiter;
						awaiter = default(TaskAwaiter);
						state = -1;
					}
					pending.GetResult();
				}
				catch(Exception exception) {
					state = -2;
					builder.SetException(exception);
					return;
				}
				this.state = -2;
				builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
			#endregion
		}

		/// <summary>
		/// Awaits connection.GetRemoteSizeAsync and returns the long it produces.
		/// </summary>
		private sealed class GetFileSizeStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			#region Variables	
			public int state;
			public AsyncTaskMethodBuilder<long> builder;
			public FtpConnection connection;

			private TaskAwaiter<long> awaiter;
			#endregion

			#region Methods	
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {

				int currentState = this.state;
				long result;
				try {
					TaskAwaiter<long> pending;
					if (currentState != 0) {
						pending = this.connection.GetRemoteSizeAsync().GetAwaiter();
						if (!pending.IsCompleted) {
							this.state = 0;
							awaiter = pending;
							GetFileSizeStateMachine machine = this;
							this.builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
							return;
						}
					} else {
						pending = awaiter;
						awaiter = default(TaskAwaiter<long>);
						this.state = -1;
					}
					result = pending.GetResult();
				}
				catch(Exception exception) {
					this.state = -2;
					this.builder.SetException(exception);
					return;
				}
				this.state = -2;
				this.builder.SetResult(result);
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
			#endregion
		}

		/// <summary>
		/// Awaits RunCommandAsync(12) and passes on its completion or fault.
		/// </summary>
		private sealed class QuitStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			#region Variables	
			public int state;
			public AsyncTaskMethodBuilder builder;
			public FtpConnection connection;

			private TaskAwaiter awaiter;
			#endregion

			#region Methods	
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {

				int currentState = state;
				try {
					TaskAwaiter pending;
					if (currentState != 0) {
						pending = this.connection.RunCommandAsync(12).GetAwaiter();
						if (!pending.IsCompleted) {
							state = 0;
							awaiter = pending;
							QuitStateMachine machine = this;
							builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
							return;
						}
					} else {
						pending = awaiter;
						awaiter = default(TaskAwaiter);
						state = -1;
					}
					pending.GetResult();
				}
				catch(Exception exception) {
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
			#endregion
		}
		#endregion
    }
}
