/*
 * Runs the asynchronous steps of OAuth authorization as explicit state machines over
 * AsyncTaskMethodBuilder. These steps cover starting and stopping the local web server that
 * receives the redirect, launching the browser and waiting for the callback under a timeout,
 * checking that a code exists before a refresh, and saving cached tokens to a file under a lock.
 * Each struct keeps a state number: a non-negative value names the resume point while an awaiter
 * is pending, each resume resets it to -1, and -2 marks that the builder has its result or
 * exception. Where an Advance helper is used, it returns true when it has suspended, so MoveNext
 * leaves the task incomplete.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using FtpLogging;

namespace FtpClient {
	//OAuthClient
	//This class allows you to connect to an OAuth authorization server.
	internal partial class OAuthClient: HttpConnection 	{
		private partial struct DeferredCallStateMachine : IAsyncStateMachine
		{
			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					if (this.Advance(this.State, this.Owner))
					{
						return;
					}
				}
				catch (Exception ex)
				{
					// Any exception from Advance, including the rethrown pendingError, faults the
					// task, and -2 marks the machine finished.
					this.State = -2;
					this.Builder.SetException(ex);
					return;
				}
				this.State = -2;
				this.Builder.SetResult();
			}

			/// <summary>
			/// Step -1 starts the save, steps 0 to 2 are resumes inside WriteEntry, and step 3 is
			/// the resume after the cleanup unlock that follows a failed write. With an empty
			/// TokenCacheFile the method completes without writing.
			/// </summary>
			private bool Advance(int step, OAuthClient oauthClientInternal)
			{
				if (step == 3)
				{
					this.TakeAwaiter().GetResult();
				}
				else
				{
					if (step == -1)
					{
						if (oauthClientInternal.TokenCacheFile.Length == 0)
						{
							return false;
						}
						// isLocked records whether the lock is held, so the cleanup unlock runs
						// only when the failure came after locking.
						this.isLocked = false;
						oauthClientInternal.Log("Writing OAuth token information to file \'" + oauthClientInternal.TokenCacheFile + "\'.");
						this.pendingError = null;
						this.index = 0;
					}
					try
					{
						if (this.WriteEntry(step, oauthClientInternal))
						{
							return true;
						}
					}
					catch (Exception obj)
					{
						// The failure is held rather than thrown at once so the lock can be
						// released first; it is rethrown after that unlock completes.
						this.pendingError = obj;
					}
					if (this.isLocked)
					{
						TaskAwaiter pending = oauthClientInternal.UnlockFileAsync(oauthClientInternal.TokenCacheFile).GetAwaiter();
						if (this.Suspend(3, ref pending))
						{
							return true;
						}
						pending.GetResult();
					}
				}
				// ExceptionDispatchInfo rethrows the stored exception with its original stack
				// trace; after a resume at step 3 this is where the saved error surfaces.
				Exception error = this.pendingError as Exception;
				if (error != null)
				{
					ExceptionDispatchInfo.Capture(error).Throw();
				}
				this.pendingError = null;
				return false;
			}

			/// <summary>
			/// Locks the cache file, writes the entry, then unlocks it, returning true whenever an
			/// await suspends. The step checks let a resume at 0, 1 or 2 skip the stages already
			/// done. Any failure, in lock, write or unlock, is rethrown as OAuthException 304
			/// naming the file.
			/// </summary>
			private bool WriteEntry(int step, OAuthClient oauthClientInternal)
			{
				try
				{
					TaskAwaiter pending = default(TaskAwaiter);
					if (step == -1)
					{
						// cacheValues holds four values per key in cacheKeys, in the order token,
						// refresh token, timestamp, expires-in; for a key at index 2 they sit at
						// positions 8, 9, 10 and 11.
						int num = oauthClientInternal.cacheKeys.IndexOf(this.FilePath);
						// The text starts with FilePath itself, directly followed by four
						// name=value pairs separated by CRLF, with no line break after the last
						// pair.
						this.lastPath = this.FilePath + "OauthToken=" + oauthClientInternal.cacheValues[num * 4] + "\r\nOauthRefreshToken=" + oauthClientInternal.cacheValues[num * 4 + 1] + "\r\nOauthTokenTimestamp=" + oauthClientInternal.cacheValues[num * 4 + 2] + "\r\nOauthTokenExpiresIn=" + oauthClientInternal.cacheValues[num * 4 + 3];
						pending = oauthClientInternal.LockFileAsync(oauthClientInternal.TokenCacheFile).GetAwaiter();
						if (this.Suspend(0, ref pending))
						{
							return true;
						}
					}
					if (step == 0)
					{
						pending = this.TakeAwaiter();
					}
					if (step <= 0)
					{
						pending.GetResult();
						// Set only after LockFileAsync completes, so a failed lock does not
						// trigger the cleanup unlock.
						this.isLocked = true;
						pending = OAuthClient.WriteFileAsync(StringUtil.GetBytes(this.lastPath), oauthClientInternal.TokenCacheFile).GetAwaiter();
						if (this.Suspend(1, ref pending))
						{
							return true;
						}
					}
					if (step == 1)
					{
						pending = this.TakeAwaiter();
					}
					if (step <= 1)
					{
						pending.GetResult();
						pending = oauthClientInternal.UnlockFileAsync(oauthClientInternal.TokenCacheFile).GetAwaiter();
						if (this.Suspend(2, ref pending))
						{
							return true;
						}
					}
					if (step == 2)
					{
						pending = this.TakeAwaiter();
					}
					pending.GetResult();
					// Clearing isLocked after a successful unlock stops Advance from unlocking a
					// second time.
					this.isLocked = false;
					this.lastPath = null;
					return false;
				}
				catch (Exception ex)
				{
					throw new OAuthException(304, "Failed to write OAuth token information to file \'" + oauthClientInternal.TokenCacheFile + "\'. " + OAuthException.GetMessage(ex));
				}
			}

			/// <summary>
			/// If the awaiter has already completed, returns false so the caller reads its result
			/// synchronously; otherwise it stores the resume state and awaiter and registers this
			/// machine as the continuation.
			/// </summary>
			private bool Suspend(int next, ref TaskAwaiter pending)
			{
				if (pending.IsCompleted)
				{
					return false;
				}
				this.State = next;
				this.awaiter = pending;
				this.Builder.AwaitUnsafeOnCompleted(ref pending, ref this);
				return true;
			}

			/// <summary>
			/// Used on resume: returns the stored awaiter, clears the field and resets the state to
			/// -1 before GetResult is called.
			/// </summary>
			private TaskAwaiter TakeAwaiter()
			{
				TaskAwaiter pending = this.awaiter;
				this.awaiter = default(TaskAwaiter);
				this.State = -1;
				return pending;
			}
			
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine); 
			}
		}
		private struct AuthorizeStateMachine : IAsyncStateMachine
		{
			public int state;
			
			public AsyncTaskMethodBuilder builder;
			
			public OAuthClient owner;
			
			/// <summary>
			/// When true, the local web server is started even if RedirectUri is already set.
			/// </summary>
			public bool forceLaunch;
			
			/// <summary>
			/// Checked only when no web server is listening after the browser step; if false that
			/// path throws ErrorNoAuthCode.
			/// </summary>
			public bool codeSet;
			
			private TaskAwaiter awaiter;
			
			private TaskAwaiter<string> stringAwaiter;
			
			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					if (this.Advance(this.state, this.owner))
					{
						return;
					}
				}
				catch (Exception ex)
				{
					this.state = -2;
					this.builder.SetException(ex);
					return;
				}
				this.state = -2;
				this.builder.SetResult();
			}

			/// <summary>
			/// Resume points are 0 (web server start), 1 (fetch of the URL text into
			/// DeviceUserCode), 2 (one DoEventsAsync pass of the wait loop), 3 (server stop after a
			/// timeout) and 4 (final server stop).
			/// </summary>
			private bool Advance(int step, OAuthClient oauthClientInternal)
			{
				TaskAwaiter pending;
				if (step <= 0)
				{
					// A resume at state 0 only follows the server start, which is taken only when
					// prepare was true, so prepare can be restored as true.
					bool prepare = step == 0;
					if (step == 0)
					{
						this.TakeAwaiter().GetResult();
					}
					else
					{
						// Clearing the error fields first keeps an error from an earlier attempt
						// from being reported again.
						oauthClientInternal.authError = "";
						oauthClientInternal.authErrorDescription = "";
						if (!oauthClientInternal.CanLaunchBrowser())
						{
							throw new OAuthException(ErrorLaunchBrowser, "AllowLaunchBrowser is false, launch browser failed.");
						}
						// The server is needed when no redirect target is set or a launch is
						// forced.
						prepare = OAuthClient.IsEmpty(oauthClientInternal.RedirectUri) | this.forceLaunch;
						if (prepare && !oauthClientInternal.webServer.IsListening())
						{
							pending = oauthClientInternal.StartWebServerAsync().GetAwaiter();
							if (this.Suspend(0, ref pending))
							{
								return true;
							}
							pending.GetResult();
						}
					}
					if (prepare && OAuthClient.IsEmpty(oauthClientInternal.RedirectUri))
					{
						string[] array = new string[5];
						array[0] = (oauthClientInternal.UseSsl() ? "https" : "http");
						array[1] = "://";
						array[2] = oauthClientInternal.LocalHost;
						array[3] = ":";
						array[4] = oauthClientInternal.webServer.LocalPort().ToString();
						oauthClientInternal.RedirectUri = string.Concat(array);
					}
				}
				if (step <= 1)
				{
					// When authUrlBuilt is already true from an earlier call, GetDeviceCodeAsync
					// is awaited and its result replaces DeviceUserCode, which is then logged and
					// passed to LaunchBrowser as the URL.
					if (step == 1 || oauthClientInternal.authUrlBuilt)
					{
						TaskAwaiter<string> pendingCode;
						if (step == 1)
						{
							pendingCode = this.TakeCodeAwaiter();
						}
						else
						{
							pendingCode = oauthClientInternal.GetDeviceCodeAsync().GetAwaiter();
							if (this.SuspendCode(1, ref pendingCode))
							{
								return true;
							}
						}
						string value = pendingCode.GetResult();
						oauthClientInternal.DeviceUserCode = value;
					}
					oauthClientInternal.authUrlBuilt = true;
					// Single-element arrays let FireLaunchBrowser's handlers replace the URL and
					// the browser command; the possibly changed URL is copied back into
					// DeviceUserCode.
					string[] array2 = new string[]
					{
						OAuthClient.GetBrowserCommand()
					};
					// GrantType 3 blanks the command, so no browser is launched unless a handler
					// supplies one.
					if (oauthClientInternal.GrantType == 3)
					{
						array2[0] = "";
					}
					string[] array3 = new string[]
					{
						oauthClientInternal.DeviceUserCode
					};
					oauthClientInternal.FireLaunchBrowser(array3, array2);
					oauthClientInternal.DeviceUserCode = array3[0];
					if (!OAuthClient.IsEmpty(array2[0]))
					{
						oauthClientInternal.Log("Launching a browser with the authorization URL: " + oauthClientInternal.DeviceUserCode);
						OAuthClient.LaunchBrowser(array2[0], oauthClientInternal.DeviceUserCode, true, oauthClientInternal.launchOptions);
					}
					// Without a listener there is no callback to wait for; the call succeeds only
					// if codeSet is true.
					if (!oauthClientInternal.webServer.IsListening())
					{
						if (!this.codeSet)
						{
							throw new OAuthException(ErrorNoAuthCode, "The AuthorizationCode property must be set before calling this method.");
						}
						return false;
					}
					oauthClientInternal.webServer.SetWaiting(true);
					// timeout is scaled by timeoutScale into Clock.TickCount units; timeout 30
					// with a scale of 1000 puts the deadline 30000 ticks ahead. A timeout of 0 or
					// less sets no deadline and is never checked.
					if (oauthClientInternal.timeout > 0)
					{
						oauthClientInternal.timeoutDeadline = Clock.TickCount() + oauthClientInternal.timeout * oauthClientInternal.timeoutScale;
					}
				}
				if (step <= 3)
				{
					// Resume after the server was stopped on timeout: the stop has finished, so
					// the timeout error is raised now.
					if (step == 3)
					{
						this.TakeAwaiter().GetResult();
						throw new OAuthException(201, "Timeout.");
					}
					// resumed forces one pass of the loop body after a suspend at state 2, so the
					// pending DoEventsAsync result is read before the wait condition is checked
					// again.
					bool resumed = step == 2;
					// Loops while the server is still waiting and IgnoreExpiry is false;
					// IgnoreExpiry turning true during a pass also clears the waiting flag.
					while (resumed || (oauthClientInternal.webServer.IsWaiting() && !oauthClientInternal.IgnoreExpiry))
					{
						if (resumed)
						{
							pending = this.TakeAwaiter();
							resumed = false;
						}
						else
						{
							pending = oauthClientInternal.webServer.DoEventsAsync().GetAwaiter();
							if (this.Suspend(2, ref pending))
							{
								return true;
							}
						}
						pending.GetResult();
						if (oauthClientInternal.IgnoreExpiry)
						{
							oauthClientInternal.webServer.SetWaiting(false);
						}
						// On timeout the server stop is awaited, with resume state 3, before
						// OAuthException 201 is thrown.
						if (oauthClientInternal.timeout > 0 && Clock.TickCount() > oauthClientInternal.timeoutDeadline)
						{
							oauthClientInternal.webServer.SetWaiting(false);
							pending = oauthClientInternal.StopWebServerAsync().GetAwaiter();
							if (this.Suspend(3, ref pending))
							{
								return true;
							}
							pending.GetResult();
							throw new OAuthException(201, "Timeout.");
						}
					}
					// An error recorded in authError during the wait is raised here, with
					// authErrorDescription appended on a new line when present.
					if (!OAuthClient.IsEmpty(oauthClientInternal.authError))
					{
						string text = "Error obtaining authorization code: " + oauthClientInternal.authError + ".";
						if (!OAuthClient.IsEmpty(oauthClientInternal.authErrorDescription))
						{
							text = text + "\nDescription: " + oauthClientInternal.authErrorDescription;
						}
						throw new OAuthException(ErrorAuthorization, text);
					}
					// keepWebServerRunning leaves the server listening after success; otherwise it
					// is stopped and awaited with resume state 4.
					if (oauthClientInternal.keepWebServerRunning)
					{
						return false;
					}
					pending = oauthClientInternal.StopWebServerAsync().GetAwaiter();
					if (this.Suspend(4, ref pending))
					{
						return true;
					}
				}
				else
				{
					// Only state 4 reaches here: the final stop is resumed and its result read.
					pending = this.TakeAwaiter();
				}
				pending.GetResult();
				return false;
			}

			private bool Suspend(int next, ref TaskAwaiter pending)
			{
				if (pending.IsCompleted)
				{
					return false;
				}
				this.state = next;
				this.awaiter = pending;
				this.builder.AwaitUnsafeOnCompleted(ref pending, ref this);
				return true;
			}

			private bool SuspendCode(int next, ref TaskAwaiter<string> pending)
			{
				if (pending.IsCompleted)
				{
					return false;
				}
				this.state = next;
				this.stringAwaiter = pending;
				this.builder.AwaitUnsafeOnCompleted(ref pending, ref this);
				return true;
			}

			private TaskAwaiter TakeAwaiter()
			{
				TaskAwaiter pending = this.awaiter;
				this.awaiter = default(TaskAwaiter);
				this.state = -1;
				return pending;
			}

			private TaskAwaiter<string> TakeCodeAwaiter()
			{
				TaskAwaiter<string> pending = this.stringAwaiter;
				this.stringAwaiter = default(TaskAwaiter<string>);
				this.state = -1;
				return pending;
			}
			
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.builder.SetStateMachine(stateMachine); 
			}
		}
		private struct RenewStateMachine : IAsyncStateMachine
		{
			public int state;
			
			public AsyncTaskMethodBuilder builder;
			
			public OAuthClient owner;
			
			private TaskAwaiter awaiter;
			
			void IAsyncStateMachine.MoveNext()
			{
				// Starts the web server on LocalHost and ConfiguredPort; 0 is the only resume
				// point, so any other state begins the call.
				int step = this.state;
				OAuthClient oauthClientInternal = this.owner;
				try
				{
					TaskAwaiter pending;
					if (step != 0)
					{
						pending = oauthClientInternal.webServer.StartAsync(oauthClientInternal.LocalHost, oauthClientInternal.ConfiguredPort()).GetAwaiter();
						if (!pending.IsCompleted)
						{
							this.state = 0;
							this.awaiter = pending;
							this.builder.AwaitUnsafeOnCompleted(ref pending, ref this);
							return;
						}
					}
					else
					{
						pending = this.awaiter;
						this.awaiter = default(TaskAwaiter);
						this.state = -1;
					}
					pending.GetResult();
				}
				catch (Exception ex)
				{
					this.state = -2;
					this.builder.SetException(ex);
					return;
				}
				this.state = -2;
				this.builder.SetResult();
			}
			
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.builder.SetStateMachine(stateMachine); 
			}
		}
		private struct UnlockFileStateMachine : IAsyncStateMachine
		{
			public int state;
			
			public AsyncTaskMethodBuilder builder;
			
			public string filePath;
			
			public OAuthClient owner;
			
			private string lockPath;
			
			/// <summary>
			/// Keeps only the first deletion error message, so later failures do not overwrite it.
			/// </summary>
			private string lastError;
			
			/// <summary>
			/// Clock.TickCount value after which retries stop, fixed on the first call.
			/// </summary>
			private long deadline;
			
			private TaskAwaiter awaiter;
			
			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					if (this.Advance(this.state, this.owner))
					{
						return;
					}
				}
				catch (Exception ex)
				{
					this.state = -2;
					// Both completion paths clear the string fields so the finished machine no
					// longer holds them.
					this.lockPath = null;
					this.lastError = null;
					this.builder.SetException(ex);
					return;
				}
				this.state = -2;
				this.lockPath = null;
				this.lastError = null;
				this.builder.SetResult();
			}

			private bool Advance(int step, OAuthClient oauthClientInternal)
			{
				if (step == 0)
				{
					TaskAwaiter resumed = this.awaiter;
					this.awaiter = default(TaskAwaiter);
					this.state = -1;
					resumed.GetResult();
				}
				else
				{
					// The lock is a sibling file with .lock appended; tokens.txt is locked by
					// tokens.txt.lock.
					this.lockPath = this.filePath + ".lock";
					this.lastError = null;
					this.deadline = Clock.TickCount() + 2000L;
				}
				// A missing lock file counts as unlocked, a successful delete logs and finishes,
				// and a failed or refused delete yields through DoEventsAsync before the next try,
				// for up to 2000 ticks.
				while (Clock.TickCount() < this.deadline)
				{
					ByteBufferStream lockFile = new ByteBufferStream(this.lockPath);
					if (!lockFile.Exists())
					{
						return false;
					}
					try
					{
						if (lockFile.Delete())
						{
							oauthClientInternal.Log("Unlocked file \'" + this.filePath + "\' successfully.");
							return false;
						}
					}
					catch (Exception ex)
					{
						if (this.lastError == null)
						{
							this.lastError = OAuthException.GetMessage(ex);
						}
					}
					TaskAwaiter pending = oauthClientInternal.DoEventsAsync().GetAwaiter();
					if (!pending.IsCompleted)
					{
						this.state = 0;
						this.awaiter = pending;
						this.builder.AwaitUnsafeOnCompleted(ref pending, ref this);
						return true;
					}
					pending.GetResult();
				}
				// After the deadline the first captured error is reported, or a generic message
				// when Delete only returned false; the error code is 0.
				if (this.lastError == null)
				{
					this.lastError = "Unlocking file \'" + this.filePath + "\' failed.";
				}
				throw new OAuthException(0, this.lastError);
			}
			
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.builder.SetStateMachine(stateMachine); 
			}
		}
		private struct WaitForTokenStateMachine : IAsyncStateMachine
		{
			public int state;
			
			public AsyncTaskMethodBuilder builder;
			
			/// <summary>
			/// Length of the wait, passed to DateHelper.AddTime to set the end time.
			/// </summary>
			public int lockTimeout;
			
			public OAuthClient owner;
			
			private DateHelper tokenWait;
			
			private TaskAwaiter awaiter;
			
			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					if (this.Advance(this.state, this.owner))
					{
						return;
					}
				}
				catch (Exception ex)
				{
					this.state = -2;
					this.tokenWait = null;
					this.builder.SetException(ex);
					return;
				}
				this.state = -2;
				this.tokenWait = null;
				this.builder.SetResult();
			}

			private bool Advance(int step, OAuthClient oauthClientInternal)
			{
				if (step == 0)
				{
					TaskAwaiter resumed = this.awaiter;
					this.awaiter = default(TaskAwaiter);
					this.state = -1;
					resumed.GetResult();
				}
				else
				{
					// The end time is fixed on the first call so every resume keeps the same
					// deadline.
					this.tokenWait = new DateHelper().AddTime(this.lockTimeout);
				}
				// Yields through DoEventsAsync until the end time passes or IgnoreExpiry becomes
				// true; reaching the end time completes the task without an error.
				while (!oauthClientInternal.IgnoreExpiry && this.tokenWait.CompareTo(DateHelper.Now()) > 0)
				{
					TaskAwaiter pending = oauthClientInternal.DoEventsAsync().GetAwaiter();
					if (!pending.IsCompleted)
					{
						this.state = 0;
						this.awaiter = pending;
						this.builder.AwaitUnsafeOnCompleted(ref pending, ref this);
						return true;
					}
					pending.GetResult();
				}
				return false;
			}
			
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.builder.SetStateMachine(stateMachine); 
			}
		}
		private struct EnsureCodeStateMachine : IAsyncStateMachine
		{
			public int state;
			
			public AsyncTaskMethodBuilder builder;
			
			public OAuthClient owner;
			
			private TaskAwaiter<string> stringAwaiter;
			
			private TaskAwaiter awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					if (this.Advance(this.state, this.owner))
					{
						return;
					}
				}
				catch (Exception ex)
				{
					this.state = -2;
					this.builder.SetException(ex);
					return;
				}
				this.state = -2;
				this.builder.SetResult();
			}

			/// <summary>
			/// A non-empty DeviceCode returns at once, and an empty AuthorizationCode always ends
			/// in ErrorNoAuthCode. Otherwise RefreshServiceAsync(false) is awaited with resume
			/// state 1.
			/// </summary>
			private bool Advance(int step, OAuthClient oauthClientInternal)
			{
				TaskAwaiter pending;
				if (step == 1)
				{
					pending = this.awaiter;
					this.awaiter = default(TaskAwaiter);
					this.state = -1;
				}
				else
				{
					// The DeviceCode check applies only at the start, not on a resume.
					if (step == -1 && !OAuthClient.IsEmpty(oauthClientInternal.DeviceCode))
					{
						return false;
					}
					// step == 0 keeps a resume from GetDeviceCodeAsync inside this branch whatever
					// AuthorizationCode now holds.
					if (step == 0 || OAuthClient.IsEmpty(oauthClientInternal.AuthorizationCode))
					{
						if (step == 0 || oauthClientInternal.authUrlBuilt)
						{
							TaskAwaiter<string> pendingCode;
							if (step == 0)
							{
								pendingCode = this.stringAwaiter;
								this.stringAwaiter = default(TaskAwaiter<string>);
								this.state = -1;
							}
							else
							{
								pendingCode = oauthClientInternal.GetDeviceCodeAsync().GetAwaiter();
								if (!pendingCode.IsCompleted)
								{
									this.state = 0;
									this.stringAwaiter = pendingCode;
									this.builder.AwaitUnsafeOnCompleted(ref pendingCode, ref this);
									return true;
								}
							}
							string text = pendingCode.GetResult();
							oauthClientInternal.DeviceUserCode = text;
						}
						// authUrlBuilt is set even when the fetch was skipped, so the next call
						// fetches the text into DeviceUserCode before throwing again.
						oauthClientInternal.authUrlBuilt = true;
						throw new OAuthException(ErrorNoAuthCode, "The AuthorizationCode property must be set before calling this method.");
					}
					pending = oauthClientInternal.RefreshServiceAsync(false).GetAwaiter();
					if (!pending.IsCompleted)
					{
						this.state = 1;
						this.awaiter = pending;
						this.builder.AwaitUnsafeOnCompleted(ref pending, ref this);
						return true;
					}
				}
				pending.GetResult();
				return false;
			}
			
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.builder.SetStateMachine(stateMachine); 
			}
		}
		private struct WriteFileStateMachine : IAsyncStateMachine
		{
			public int state;
			
			public AsyncTaskMethodBuilder builder;
			
			public string path;
			
			public byte[] data;
			
			/// <summary>
			/// Held in the struct so the open stream survives a suspension and can be closed on
			/// resume.
			/// </summary>
			private FileReader stream;
			
			private TaskAwaiter awaiter;
			
			void IAsyncStateMachine.MoveNext()
			{
				int step = this.state;
				try
				{
					// On the first call an existing file is deleted, the path is opened for
					// writing, and the whole array is written from offset 0.
					if (step != 0)
					{
						this.stream = null;
					}
					try
					{
						TaskAwaiter pending;
						if (step != 0)
						{
							ByteBufferStream existing = new ByteBufferStream(this.path);
							if (existing.Exists())
							{
								existing.Delete();
							}
							this.stream = new FileReader(this.path, "w");
							pending = this.stream.WriteAsync(this.data, 0, this.data.Length).GetAwaiter();
							if (!pending.IsCompleted)
							{
								this.state = 0;
								// step becomes 0 before returning so the finally block below
								// leaves the stream open while the write is pending.
								step = 0;
								this.awaiter = pending;
								this.builder.AwaitUnsafeOnCompleted(ref pending, ref this);
								return;
							}
						}
						else
						{
							pending = this.awaiter;
							this.awaiter = default(TaskAwaiter);
							this.state = -1;
							step = -1;
						}
						pending.GetResult();
					}
					catch (Exception ex)
					{
						// Every failure, from delete, open or write, is wrapped in OAuthException.
						throw new OAuthException(ex);
					}
					finally
					{
						// The stream is closed only once the write has finished or failed (step
						// -1), and an IOException from Close is ignored so it cannot replace the
						// outcome.
						if (step < 0 && this.stream != null)
						{
							try
							{
								this.stream.Close();
							}
							catch (IOException)
							{
							}
						}
					}
				}
				catch (Exception ex2)
				{
					this.state = -2;
					this.stream = null;
					this.builder.SetException(ex2);
					return;
				}
				this.state = -2;
				this.stream = null;
				this.builder.SetResult();
			}
			
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.builder.SetStateMachine(stateMachine); 
			}
		}

	}
}
