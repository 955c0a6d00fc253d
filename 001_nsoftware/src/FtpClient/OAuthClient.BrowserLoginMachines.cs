/*
 * Runs the asynchronous work of OAuthClient through IAsyncStateMachine structs. Each MoveNext
 * records in State the await it suspended at and resumes from that point when Builder calls it
 * again. State -1 means running and -2 means finished, and each awaiter field is reset to default
 * on resume. Browser login reuses or starts a redirect listener, builds the redirect URI,
 * optionally fetches the authorization URL, opens a browser, then polls the listener until it
 * stops waiting or a deadline passes. The other machines do four things: refresh a service with a
 * fresh assertion, hold a ".lock" companion file, read the tenant through a token request, and
 * post a password-grant form. One more reads a token cache file while holding that lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using FtpLogging;
namespace FtpClient {
    partial class OAuthClient: HttpConnection {
        partial struct BrowserLoginStateMachine: IAsyncStateMachine {
            /// <summary>
            /// Labels for the browser login segments, used only inside one MoveNext call. On
            /// resume, State is turned into a Step: 0 goes to BuildRedirectUri, 1 to Launch, 2 to
            /// WaitServer, 3 to CheckTimeout, 4 to ThrowTimeout, and any other value, such as 5
            /// after Finish stops the server, goes to Done.
            /// </summary>
            enum Step {
                Begin,
                BuildRedirectUri,
                FetchAuthUrl,
                Launch,
                CheckWaiting,
                Yield,
                WaitServer,
                CheckTimeout,
                ThrowTimeout,
                Finish,
                Done
            }
            /// <summary>
            /// Walks the steps in a loop until Done. When an awaited task is not yet complete, it
            /// stores State and the awaiter, registers with Builder and returns, and the next
            /// MoveNext call picks up from the stored State.
            /// </summary>
            void IAsyncStateMachine.MoveNext() {
                OAuthClient client = Client;
                try {
                    TaskAwaiter awaiter = default(TaskAwaiter);
                    Step step = Step.Begin;
                    // State 1 is the only suspension that awaits a string, the authorization URL
                    // fetch. Its result goes into DeviceUserCode before continuing at Launch,
                    // which mirrors the synchronous path in FetchAuthUrl.
                    if(State == 1) {
                        TaskAwaiter<string> codeAwaiter = StringAwaiter;
                        StringAwaiter = default(TaskAwaiter<string>);
                        State = -1;
                        client.DeviceUserCode = codeAwaiter.GetResult();
                        step = Step.Launch;
                    } else if(State >= 0) {
                        int resumed = State;
                        awaiter = Awaiter;
                        Awaiter = default(TaskAwaiter);
                        State = -1;
                        awaiter.GetResult();
                        // Example: State 3 means WaitAsync finished, so the flow continues at
                        // CheckTimeout and checks the deadline again before deciding whether to
                        // keep waiting.
                        if(resumed == 0)
                            step = Step.BuildRedirectUri;
                        else if(resumed == 2)
                            step = Step.WaitServer;
                        else if(resumed == 3)
                            step = Step.CheckTimeout;
                        else if(resumed == 4)
                            step = Step.ThrowTimeout;
                        else
                            step = Step.Done;
                    }
                    // Steps that finish without awaiting just set the next step and break, so a
                    // fully synchronous login runs in a single MoveNext call.
                    while(step != Step.Done) {
                        switch(step) {
                            case Step.Begin: {
                                // A DeviceCode that is already set ends the flow at once. The task
                                // completes successfully without checking the browser permission
                                // or starting a listener.
                                if(!OAuthClient.IsEmpty(client.DeviceCode)) {
                                    step = Step.Done;
                                    break;
                                }
                                // The browser permission is checked before any listener is
                                // started, so a refused launch leaves no server running.
                                if(!client.IsBrowserLaunchAllowed())
                                    throw new OAuthException(LaunchBrowserErrorCode, "AllowLaunchBrowser is false, launch browser failed.");
                                // A RedirectUri the caller supplied is used as is, and no listener
                                // is started. Launch then finds the listener not running and ends
                                // right after opening the browser.
                                if(!OAuthClient.IsEmpty(client.RedirectUri)) {
                                    step = Step.FetchAuthUrl;
                                    break;
                                }
                                // A listener that is already running is reused, and only the
                                // redirect URI is rebuilt from its current port.
                                if(client.redirectListener.IsStarted()) {
                                    step = Step.BuildRedirectUri;
                                    break;
                                }
                                // If starting the listener is still pending, State 0 resumes at
                                // BuildRedirectUri.
                                awaiter = client.StartRedirectServerAsync().GetAwaiter();
                                if(!awaiter.IsCompleted) {
                                    State = 0;
                                    Awaiter = awaiter;
                                    Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                    return;
                                }
                                awaiter.GetResult();
                                step = Step.BuildRedirectUri;
                                break;
                            }
                            case Step.BuildRedirectUri: {
                                string[] parts = new string[5];
                                parts[0] = client.UseSsl() ? "https" : "http";
                                parts[1] = "://";
                                parts[2] = client.redirectHost;
                                parts[3] = ":";
                                int port = client.redirectListener.GetPort();
                                parts[4] = port.ToString();
                                client.RedirectUri = string.Concat(parts);
                                step = Step.FetchAuthUrl;
                                break;
                            }
                            case Step.FetchAuthUrl: {
                                // When fetchAuthUrl is true, the string from GetDeviceCodeAsync
                                // becomes the URL handed to the browser, stored in DeviceUserCode.
                                // When it is false, the existing DeviceUserCode is used unchanged.
                                if(client.fetchAuthUrl) {
                                    TaskAwaiter<string> codeAwaiter = client.GetDeviceCodeAsync().GetAwaiter();
                                    if(!codeAwaiter.IsCompleted) {
                                        State = 1;
                                        StringAwaiter = codeAwaiter;
                                        Builder.AwaitUnsafeOnCompleted(ref codeAwaiter, ref this);
                                        return;
                                    }
                                    client.DeviceUserCode = codeAwaiter.GetResult();
                                }
                                step = Step.Launch;
                                break;
                            }
                            case Step.Launch: {
                                // The flag is set back to true on every launch, so a caller that
                                // cleared it for one run, as EnsureTenant does, gets fetching
                                // again on later runs.
                                client.fetchAuthUrl = true;
                                // One-element arrays let OnLaunchBrowser replace the browser
                                // command and the URL in place. For GrantType 3 the command starts
                                // empty, so no browser opens unless the handler supplies a
                                // command.
                                string[] command = new string[] {
                                    OAuthClient.GetBrowserCommand()
                                };
                                if(client.GrantType == 3)
                                    command[0] = "";
                                string[] url = new string[] {
                                    client.DeviceUserCode
                                };
                                client.OnLaunchBrowser(url, command);
                                // Reads back the URL, which the handler may have rewritten, so
                                // logging and launching use the final value.
                                client.DeviceUserCode = url[0];
                                // An empty command skips the launch but not the wait, so the
                                // listener still waits for the redirect.
                                if(!OAuthClient.IsEmpty(command[0])) {
                                    client.Log(string.Concat("Launching a browser with the authorization URL: ", client.DeviceUserCode));
                                    OAuthClient.LaunchBrowser(command[0], client.DeviceUserCode, false, client.browserOptions);
                                }
                                // With no listener running, because the redirect URI came from the
                                // caller, there is nothing to wait for.
                                if(!client.redirectListener.IsStarted()) {
                                    step = Step.Done;
                                    break;
                                }
                                // The listener is marked as waiting before polling begins. The
                                // deadline is computed once here. Example: timeoutSeconds 60 gives
                                // Now plus 60 times timeUnit, and 0 or less means no deadline at
                                // all.
                                client.redirectListener.SetWaiting(true);
                                if(client.timeoutSeconds > 0)
                                    client.timeoutDeadline = Clock.Now() + client.timeoutSeconds * client.timeUnit;
                                step = Step.CheckWaiting;
                                break;
                            }
                            case Step.CheckWaiting: {
                                // Polling continues while the listener reports waiting. With
                                // IgnoreExpiry true the loop is skipped entirely and Finish runs
                                // at once.
                                if(client.redirectListener.IsWaiting() && !client.IgnoreExpiry)
                                    step = Step.Yield;
                                else
                                    step = Step.Finish;
                                break;
                            }
                            case Step.Yield: {
                                // Yields between polls. If pending, State 2 resumes at WaitServer.
                                awaiter = client.YieldAsync().GetAwaiter();
                                if(!awaiter.IsCompleted) {
                                    State = 2;
                                    Awaiter = awaiter;
                                    Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                    return;
                                }
                                awaiter.GetResult();
                                step = Step.WaitServer;
                                break;
                            }
                            case Step.WaitServer: {
                                // Waits on the listener. If pending, State 3 resumes at
                                // CheckTimeout.
                                awaiter = client.redirectListener.WaitAsync().GetAwaiter();
                                if(!awaiter.IsCompleted) {
                                    State = 3;
                                    Awaiter = awaiter;
                                    Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                    return;
                                }
                                awaiter.GetResult();
                                step = Step.CheckTimeout;
                                break;
                            }
                            case Step.CheckTimeout: {
                                // With IgnoreExpiry, waiting is cleared so the next CheckWaiting
                                // goes to Finish.
                                if(client.IgnoreExpiry)
                                    client.redirectListener.SetWaiting(false);
                                // Either no timeout is set or the deadline has not passed, so the
                                // loop returns to CheckWaiting for another round.
                                if(client.timeoutSeconds <= 0 || Clock.Now() <= client.timeoutDeadline) {
                                    step = Step.CheckWaiting;
                                    break;
                                }
                                // The deadline has passed. Waiting is cleared and the listener
                                // stopped before the timeout is thrown, so no server is left
                                // running. If stopping is pending, State 4 resumes at
                                // ThrowTimeout.
                                client.redirectListener.SetWaiting(false);
                                awaiter = client.StopRedirectServerAsync().GetAwaiter();
                                if(!awaiter.IsCompleted) {
                                    State = 4;
                                    Awaiter = awaiter;
                                    Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                    return;
                                }
                                awaiter.GetResult();
                                step = Step.ThrowTimeout;
                                break;
                            }
                            case Step.ThrowTimeout:
                                throw new OAuthException(201, "Timeout.");
                            case Step.Finish: {
                                // keepListening leaves the listener running for later logins.
                                // Otherwise the listener is stopped, and a pending stop resumes as
                                // State 5, which maps to Done.
                                if(client.keepListening) {
                                    step = Step.Done;
                                    break;
                                }
                                awaiter = client.StopRedirectServerAsync().GetAwaiter();
                                if(!awaiter.IsCompleted) {
                                    State = 5;
                                    Awaiter = awaiter;
                                    Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                    return;
                                }
                                awaiter.GetResult();
                                step = Step.Done;
                                break;
                            }
                        }
                    }
                } catch(Exception error) {
                    // Any exception from a step or from an awaited task's GetResult marks the
                    // machine finished and faults the returned task.
                    State = -2;
                    Builder.SetException(error);
                    return;
                }
                State = -2;
                Builder.SetResult();
            }
            /// <summary>
            /// Passes the boxed copy of the struct to Builder so later continuations resume that
            /// same instance.
            /// </summary>
            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
                Builder.SetStateMachine(stateMachine);
            }
        }
        /// <summary>
        /// Only when DeviceCode is empty, it builds a fresh client assertion and awaits
        /// RefreshServiceAsync(false). With a DeviceCode already set it completes at once. State 0
        /// is its only suspension point.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        struct StartAuthStateMachine: IAsyncStateMachine {
            public int State;
            public AsyncTaskMethodBuilder Builder;
            public OAuthClient Owner;
            /// <summary>
            /// Holds the pending refresh awaiter while suspended in State 0. It is cleared on
            /// resume.
            /// </summary>
            TaskAwaiter taskAwaiter;
            void IAsyncStateMachine.MoveNext() {
                int state = State;
                OAuthClient owner = Owner;
                try {
                    TaskAwaiter awaiter;
                    // Any State other than 0 is treated as the first entry.
                    if(state != 0) {
                        if(OAuthClient.IsEmpty(owner.DeviceCode)) {
                            // The assertion is assigned before the refresh request starts, so that
                            // request runs with the new ClientAssertion.
                            owner.ClientAssertion = owner.CreateAssertion();
                            awaiter = owner.RefreshServiceAsync(false).GetAwaiter();
                            if(!awaiter.IsCompleted) {
                                State = state = 0;
                                taskAwaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }
                            awaiter.GetResult();
                        }
                    } else {
                        // Resuming after the refresh: GetResult rethrows a refresh failure into
                        // the catch below.
                        awaiter = taskAwaiter;
                        taskAwaiter = default(TaskAwaiter);
                        State = state = -1;
                        awaiter.GetResult();
                    }
                } catch(Exception error) {
                    State = -2;
                    Builder.SetException(error);
                    return;
                }
                State = -2;
                Builder.SetResult();
            }
            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
                Builder.SetStateMachine(stateMachine);
            }
        }
        /// <summary>
        /// Takes an advisory lock by creating TargetPath + ".lock". It retries with a yield between
        /// attempts until it creates the file or a deadline 2000 Clock.Now() units after the first
        /// attempt passes. A lock file whose last write is older than 2000 units is deleted so a
        /// later attempt can create it. On timeout it throws the first error it recorded, or a
        /// generic "already locked" message if it recorded none.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        struct FileLockStateMachine: IAsyncStateMachine {
            public int State;
            public AsyncTaskMethodBuilder Builder;
            public string TargetPath;
            public OAuthClient Owner;
            /// <summary>
            /// These fields survive suspension, so the lock path, deadline and first error stay the
            /// same across every retry of one call.
            /// </summary>
            string lockPath;
            long deadline;
            string lastError;
            TaskAwaiter taskAwaiter;
            void IAsyncStateMachine.MoveNext() {
                int state = State;
                OAuthClient owner = Owner;
                try {
                    // State 0 is the only suspension, the yield between attempts.
                    bool resuming = state == 0;
                    if(!resuming) {
                        // Computed on first entry only, so resuming keeps the original deadline
                        // instead of extending it.
                        lockPath = string.Concat(TargetPath, ".lock");
                        deadline = Clock.Now() + 2000L;
                        lastError = null;
                    }
                    while(true) {
                        TaskAwaiter awaiter;
                        if(resuming) {
                            resuming = false;
                            awaiter = taskAwaiter;
                            taskAwaiter = default(TaskAwaiter);
                            State = state = -1;
                        } else {
                            // The deadline is checked before each attempt. Because it starts 2000
                            // units ahead, the first attempt always runs.
                            if(Clock.Now() >= deadline) {
                                if(lastError == null)
                                    lastError = string.Concat("The file '", TargetPath, "' is already locked by another process.");
                                throw new OAuthException(0, lastError);
                            }
                            ByteBufferStream lockFile = new ByteBufferStream(lockPath);
                            if(!lockFile.Exists()) {
                                try {
                                    // TryCreate returning false means the lock file appeared
                                    // between the Exists check and the create. Only the first such
                                    // failure message is kept.
                                    if(lockFile.TryCreate()) {
                                        owner.Log(string.Concat("Locked file '", TargetPath, "' successfully."));
                                        break;
                                    }
                                    if(lastError == null)
                                        lastError = string.Concat("Lock file '", TargetPath, "' failed.");
                                } catch(IOException ioError) {
                                    if(lastError == null)
                                        lastError = OAuthException.GetMessage(ioError);
                                }
                            } else if(lockFile.GetLastWriteTime() < Clock.Now() - 2000L) {
                                try {
                                    lockFile.Delete();
                                } catch(Exception) {
                                }
                            }
                            // Yields before retrying. If pending, State 0 resumes at the top of
                            // the loop.
                            awaiter = owner.YieldAsync().GetAwaiter();
                            if(!awaiter.IsCompleted) {
                                State = state = 0;
                                taskAwaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }
                        }
                        // Both paths, finished synchronously or resumed, end the yield here and go
                        // on to the next attempt.
                        awaiter.GetResult();
                    }
                } catch(Exception error) {
                    // The string fields are cleared on both completion paths so a finished machine
                    // holds no references.
                    State = -2;
                    lockPath = null;
                    lastError = null;
                    Builder.SetException(error);
                    return;
                }
                State = -2;
                lockPath = null;
                lastError = null;
                Builder.SetResult();
            }
            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
                Builder.SetStateMachine(stateMachine);
            }
        }
        /// <summary>
        /// Reads the tenant. It first fetches the device code into DeviceUserCode, then awaits
        /// RequestTokenAsync(false, true) with fetchAuthUrl cleared, and fails if TenantId is still
        /// empty afterward. State 0 suspends on the code fetch and State 1 on the token request.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        struct EnsureTenantStateMachine: IAsyncStateMachine {
            public int State;
            public AsyncTaskMethodBuilder Builder;
            public OAuthClient Owner;
            /// <summary>
            /// The fetchAuthUrl value saved before the token request, restored once the request
            /// ends.
            /// </summary>
            bool wasSaving;
            TaskAwaiter<string> tenantAwaiter;
            TaskAwaiter saveAwaiter;
            void IAsyncStateMachine.MoveNext() {
                int state = State;
                OAuthClient owner = Owner;
                try {
                    // On resume in State 1 the code fetch is skipped and execution goes straight
                    // into the token request block.
                    if(state != 1) {
                        TaskAwaiter<string> codeAwaiter;
                        if(state != 0) {
                            codeAwaiter = owner.GetDeviceCodeAsync().GetAwaiter();
                            if(!codeAwaiter.IsCompleted) {
                                State = state = 0;
                                tenantAwaiter = codeAwaiter;
                                Builder.AwaitUnsafeOnCompleted(ref codeAwaiter, ref this);
                                return;
                            }
                        } else {
                            codeAwaiter = tenantAwaiter;
                            tenantAwaiter = default(TaskAwaiter<string>);
                            State = state = -1;
                        }
                        owner.DeviceUserCode = codeAwaiter.GetResult();
                        // The flag is captured after the code is fetched and before it is cleared
                        // below. A resume in State 1 relies on this field still holding that
                        // value.
                        wasSaving = owner.fetchAuthUrl;
                    }
                    try {
                        TaskAwaiter awaiter;
                        if(state != 1) {
                            // fetchAuthUrl is false for the duration of the token request.
                            owner.fetchAuthUrl = false;
                            awaiter = owner.RequestTokenAsync(false, true).GetAwaiter();
                            if(!awaiter.IsCompleted) {
                                State = state = 1;
                                saveAwaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }
                        } else {
                            awaiter = saveAwaiter;
                            saveAwaiter = default(TaskAwaiter);
                            State = state = -1;
                        }
                        awaiter.GetResult();
                    } finally {
                        // The finally block also runs when MoveNext returns to suspend. Testing
                        // state < 0 restores the flag only once the request has finished or
                        // failed. Example: suspended with state 1, the flag stays false.
                        if(state < 0)
                            owner.fetchAuthUrl = wasSaving;
                    }
                    // An empty TenantId after the token request fails the operation with
                    // TenantErrorCode.
                    if(owner.TenantId.Length == 0)
                        throw new OAuthException(TenantErrorCode, "Failed to get tenant");
                } catch(Exception error) {
                    State = -2;
                    Builder.SetException(error);
                    return;
                }
                State = -2;
                Builder.SetResult();
            }
            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
                Builder.SetStateMachine(stateMachine);
            }
        }
        /// <summary>
        /// Builds a password-grant form, sets the request's client credentials, and posts the form
        /// to TokenUrl. The credentials are reset to empty strings once the post finishes or fails.
        /// State 0 is the only suspension.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        struct PasswordGrantStateMachine: IAsyncStateMachine {
            public int State;
            public AsyncTaskMethodBuilder Builder;
            public OAuthClient Owner;
            TaskAwaiter tokenAwaiter;
            void IAsyncStateMachine.MoveNext() {
                int state = State;
                OAuthClient owner = Owner;
                // The body is built only on first entry. A resumed call does not use it, because
                // Build is called only before the post is started.
                BodyBuilder body = default;
                try {
                    if(state != 0) {
                        body = new BodyBuilder();
                        // Example: with Username "u" and ClientId "c" the body starts
                        // "client_id=c&username=u". With Username empty it starts "username=c". In
                        // both cases ClientSecret is sent as the password.
                        if(owner.Username.Length > 0) {
                            body.Append("client_id=");
                            body.AppendEncoded(owner.ClientId);
                            body.Append("&username=");
                            body.AppendEncoded(owner.Username);
                        } else {
                            body.Append("username=");
                            body.AppendEncoded(owner.ClientId);
                        }
                        body.Append("&password=");
                        body.AppendEncoded(owner.ClientSecret);
                        if(owner.Scope.Length > 0) {
                            body.Append("&scope=");
                            body.AppendEncoded(owner.Scope);
                        }
                        // grant_type=password is added unless HasParameter reports one named
                        // grant_type.
                        if(!owner.HasParameter("grant_type"))
                            body.Append("&grant_type=password");
                        // Extra names and values are paired by index. Names are appended as they
                        // are and only values are URL-encoded.
                        for(int i = 0; i < owner.ExtraParamNames.Count(); i++) {
                            body.Append("&");
                            body.Append(owner.ExtraParamNames.Get(i));
                            body.Append("=");
                            body.AppendEncoded(owner.ExtraParamValues.Get(i));
                        }
                    }
                    try {
                        TaskAwaiter awaiter;
                        if(state != 0) {
                            // The request credential is Username when one is set, otherwise
                            // ClientId, paired with ClientSecret.
                            owner.SetClientId(owner.Username.Length > 0 ? owner.Username : owner.ClientId);
                            owner.SetClientSecret(owner.ClientSecret);
                            awaiter = owner.PostFormAsync(owner.TokenUrl, body.Build(), true).GetAwaiter();
                            if(!awaiter.IsCompleted) {
                                State = state = 0;
                                tokenAwaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }
                        } else {
                            awaiter = tokenAwaiter;
                            tokenAwaiter = default(TaskAwaiter);
                            State = state = -1;
                        }
                        awaiter.GetResult();
                    } finally {
                        // Same pattern as the tenant machine: credentials are cleared only when
                        // the post has completed or thrown, not while it is still pending.
                        if(state < 0) {
                            owner.SetClientId("");
                            owner.SetClientSecret("");
                        }
                    }
                } catch(Exception error) {
                    State = -2;
                    Builder.SetException(error);
                    return;
                }
                State = -2;
                Builder.SetResult();
            }
            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
                Builder.SetStateMachine(stateMachine);
            }
        }
        /// <summary>
        /// Clears the in-memory token lists. If CacheFile is set and exists, it locks the file,
        /// reads its bytes, unlocks it, parses the lines, checks the required keys and stores the
        /// token under a computed cache id. Read and parse failures are reported through
        /// RaiseError(305, ...). An exception escaping RaiseError is held, the lock is released if
        /// still held, and that exception is then rethrown with its original stack.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        struct LoadCacheStateMachine: IAsyncStateMachine {
            public int State;
            public AsyncTaskMethodBuilder Builder;
            public OAuthClient Owner;
            /// <summary>
            /// True only between a successful lock and a successful unlock. It tells cleanup
            /// whether an unlock is still owed.
            /// </summary>
            bool hasFile;
            /// <summary>
            /// Holds an exception from the read block until the unlock in cleanup has run.
            /// </summary>
            object pendingException;
            int skipUpdate;
            byte[] fileBytes;
            TaskAwaiter awaiter;
            void IAsyncStateMachine.MoveNext() {
                int state = State;
                OAuthClient owner = Owner;
                try {
                    TaskAwaiter pending = default(TaskAwaiter);
                    bool run = true;
                    // A first entry is any State outside 0 to 3. Example: -1 cast to uint is
                    // 4294967295, which is greater than 3.
                    if((uint) state > 3U) {
                        ((ICollection<string>) owner.tokenNames).Clear();
                        ((ICollection<string>) owner.tokenValues).Clear();
                        // With no cache file the token lists are still cleared and the task
                        // completes without reading anything.
                        if(owner.CacheFile.Length == 0) {
                            run = false;
                        } else {
                            hasFile = false;
                            owner.Log(string.Concat("Reading OAuth token information from file '", owner.CacheFile, "'."));
                            pendingException = null;
                            skipUpdate = 0;
                        }
                    }
                    if(run) {
                        // State 3 is the cleanup unlock. Resuming there skips the read block and
                        // goes to the rethrow check.
                        if(state == 3) {
                            pending = awaiter;
                            awaiter = default(TaskAwaiter);
                            State = state = -1;
                            pending.GetResult();
                        } else {
                            try {
                                try {
                                    int step = state;
                                    // Outside 0 to 2 this is the first pass through the block.
                                    // States 0 to 2 reuse the stored awaiter, and since step
                                    // equals state, execution resumes at the matching stage.
                                    if((uint) step > 2U) {
                                        ByteBufferStream file = new ByteBufferStream(owner.CacheFile);
                                        // A missing path, or one that is not a regular file, is
                                        // not an error. It is logged and nothing is loaded.
                                        if(!file.Exists() || !file.IsFile()) {
                                            owner.Log(string.Concat("File '", owner.CacheFile, "' doesn't exist."));
                                            skipUpdate = 1;
                                        } else {
                                            // If locking is pending, State 0 resumes at the read
                                            // stage.
                                            pending = owner.LockFileAsync(owner.CacheFile).GetAwaiter();
                                            if(!pending.IsCompleted) {
                                                State = state = 0;
                                                awaiter = pending;
                                                Builder.AwaitUnsafeOnCompleted(ref pending, ref this);
                                                return;
                                            }
                                            step = 0;
                                        }
                                    } else {
                                        pending = awaiter;
                                        awaiter = default(TaskAwaiter);
                                        State = state = -1;
                                    }
                                    if(step == 0) {
                                        // A lock timeout is rethrown here and caught by the inner
                                        // catch, so hasFile is never set and no unlock is
                                        // attempted.
                                        pending.GetResult();
                                        hasFile = true;
                                        // The bytes are read while the lock is held, and unlocking
                                        // starts right after. If unlocking is pending, State 1
                                        // resumes at parsing.
                                        fileBytes = CertificateHelper.ReadAllBytes(owner.CacheFile);
                                        pending = owner.UnlockFileAsync(owner.CacheFile).GetAwaiter();
                                        if(!pending.IsCompleted) {
                                            State = state = 1;
                                            awaiter = pending;
                                            Builder.AwaitUnsafeOnCompleted(ref pending, ref this);
                                            return;
                                        }
                                        step = 1;
                                    }
                                    if(step == 1) {
                                        pending.GetResult();
                                        // Cleared only after the unlock succeeds, so cleanup does
                                        // not unlock a second time.
                                        hasFile = false;
                                        string text = StringUtil.ToText(fileBytes);
                                        string grantType = "";
                                        string clientId = "";
                                        string clientSecret = "";
                                        string authUrl = "";
                                        string tokenUrl = "";
                                        string scope = "";
                                        string token = "";
                                        string refreshToken = "";
                                        string timestamp = "";
                                        string expiresIn = "";
                                        string[] lines = StringUtil.Split(text, "\r\n", true);
                                        for(int i = 0; i < lines.Length; i++) {
                                            string line = lines[i];
                                            // A line ending in "=" gets a trailing space, so a key
                                            // with an empty value still has text after the
                                            // separator when it is split.
                                            if(lines[i].Length > 0 && line.EndsWith("=", StringComparison.Ordinal))
                                                lines[i] = string.Concat(line, " ");
                                            string[] pair = StringUtil.SplitPair(lines[i], "=", true, true);
                                            // Lines that do not split into exactly two parts are
                                            // logged and skipped rather than failing the load.
                                            if(pair.Length != 2) {
                                                owner.Log(string.Concat("Invalid OAuth cache file line '", lines[i], "', ignoring it."));
                                                continue;
                                            }
                                            // Each pair is checked against every key. A key that
                                            // appears more than once keeps the value from its last
                                            // line.
                                            if(pair[0].Equals(GrantTypeKey))
                                                grantType = pair[1];
                                            if(pair[0].Equals(ClientIdKey))
                                                clientId = pair[1];
                                            if(pair[0].Equals(ClientSecretKey))
                                                clientSecret = pair[1];
                                            if(pair[0].Equals(ServerAuthUrlKey))
                                                authUrl = pair[1];
                                            if(pair[0].Equals(TokenUrlKey))
                                                tokenUrl = pair[1];
                                            if(pair[0].Equals(ScopeKey))
                                                scope = pair[1];
                                            if(pair[0].Equals(TokenKey))
                                                token = pair[1];
                                            if(pair[0].Equals(RefreshTokenKey))
                                                refreshToken = pair[1];
                                            if(pair[0].Equals(TimestampKey))
                                                timestamp = pair[1];
                                            if(pair[0].Equals(ExpiresInKey))
                                                expiresIn = pair[1];
                                        }
                                        // Every field except scope is required. Either a token or
                                        // a refresh token is enough, and the load fails only if
                                        // both are empty.
                                        if(grantType.Length == 0)
                                            throw new Exception("'OauthGrantType' is missing.");
                                        if(clientId.Length == 0)
                                            throw new Exception("'OauthClientID' is missing.");
                                        if(clientSecret.Length == 0)
                                            throw new Exception("'OauthClientSecret' is missing.");
                                        if(authUrl.Length == 0)
                                            throw new Exception("'OauthServerAuthURL' is missing.");
                                        if(tokenUrl.Length == 0)
                                            throw new Exception("'OauthServerTokenURL' is missing.");
                                        if(timestamp.Length == 0)
                                            throw new Exception("'OauthTokenTimestamp' is missing.");
                                        if(expiresIn.Length == 0)
                                            throw new Exception("'OauthTokenExpiresIn' is missing.");
                                        if(token.Length == 0 && refreshToken.Length == 0)
                                            throw new Exception("'OauthToken' and'OauthRefreshToken' is missing.");
                                        // int.Parse and long.Parse throw on non-numeric text, and
                                        // the inner catch reports that as a read failure.
                                        string cacheId = owner.GetCacheId(int.Parse(grantType), clientId, clientSecret, authUrl, tokenUrl, scope);
                                        // If storing is pending, State 2 resumes at the final
                                        // stage.
                                        pending = owner.StoreTokenAsync(cacheId, token, refreshToken, long.Parse(timestamp), long.Parse(expiresIn), false).GetAwaiter();
                                        if(!pending.IsCompleted) {
                                            State = state = 2;
                                            awaiter = pending;
                                            Builder.AwaitUnsafeOnCompleted(ref pending, ref this);
                                            return;
                                        }
                                        step = 2;
                                    }
                                    if(step == 2) {
                                        pending.GetResult();
                                        owner.Log(string.Concat("Loaded OAuth cache file '", owner.CacheFile, "' successfully."));
                                        fileBytes = null;
                                    }
                                } catch(Exception readError) {
                                    // Read, parse and store failures are reported through
                                    // RaiseError instead of faulting directly. Anything RaiseError
                                    // throws goes to the outer catch.
                                    owner.RaiseError(305, string.Concat("Failed to read OAuth token information from file '", owner.CacheFile, "'. ", OAuthException.GetMessage(readError)));
                                }
                            } catch(Exception caught) {
                                // Held rather than thrown so the unlock below still runs first.
                                pendingException = caught;
                            }
                            // Still true means a failure came between lock and unlock, so the lock
                            // is released here. If that is pending, State 3 resumes at the rethrow
                            // check.
                            if(hasFile) {
                                pending = owner.UnlockFileAsync(owner.CacheFile).GetAwaiter();
                                if(!pending.IsCompleted) {
                                    State = state = 3;
                                    awaiter = pending;
                                    Builder.AwaitUnsafeOnCompleted(ref pending, ref this);
                                    return;
                                }
                                pending.GetResult();
                            }
                        }
                        // Rethrows the held exception, keeping its original stack trace, after
                        // cleanup has finished.
                        if(pendingException is Exception failure)
                            ExceptionDispatchInfo.Capture(failure).Throw();
                        if(skipUpdate != 1)
                            pendingException = null;
                    }
                } catch(Exception error) {
                    State = -2;
                    Builder.SetException(error);
                    return;
                }
                State = -2;
                Builder.SetResult();
            }
            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
                Builder.SetStateMachine(stateMachine);
            }
        }
        [StructLayout(LayoutKind.Auto)]
        partial struct DeferredCallStateMachine: IAsyncStateMachine {
            public int State;
            public AsyncTaskMethodBuilder Builder;
            public OAuthClient Owner;
            public string FilePath;
            bool isLocked;
            object pendingError;
            int index;
            string lastPath;
            TaskAwaiter awaiter;
        }
    }
}
