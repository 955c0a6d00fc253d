/*
 * Private structs implementing IAsyncStateMachine each drive one asynchronous operation on the
 * owning ImapClient, resuming through MoveNext each time an awaited task finishes. Every machine
 * keeps its resume point in State and parks the one pending ConfiguredTaskAwaiter in its awaiter
 * field while suspended, and its AsyncTaskMethodBuilder completes or faults the resulting Task.
 * Most machines copy an argument onto a client field and then await FetchMessageAsync with a fixed
 * code. SaveFileStateMachine and TransferStateMachine add an overwrite check, an optional
 * output-file open whose MailException is reported, further awaits, and a finally that calls
 * CloseOutputs only when not suspending.
 */
using TlsHandshake;
using Common;


namespace TlsHandshake {
    internal partial class ImapClient:TransferSession,IMailSession
    {
        /// <summary>
        /// Stores Value into the client's bodyPrefix, then awaits FetchMessageAsync(8); the task
        /// completes when that fetch does and faults with any exception it raises.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct ValueUpdateStateMachine: System.Runtime.CompilerServices.IAsyncStateMachine {
            /// <summary>
            /// Resume point: 0 means suspended on the fetch, -1 means running, -2 means finished;
            /// any other value reaching MoveNext is handled as a first entry.
            /// </summary>
            public int State;
            /// <summary>
            /// Creates the Task handed to the caller, schedules the continuation on suspension, and
            /// completes or faults that Task when MoveNext ends.
            /// </summary>
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            /// <summary>
            /// Client instance whose fields are written and whose FetchMessageAsync is awaited;
            /// read into a local at the top of each MoveNext call.
            /// </summary>
            public TlsHandshake.ImapClient Owner;
            /// <summary>
            /// Argument carried across suspension; it is copied into bodyPrefix only on the first
            /// entry, never on resume.
            /// </summary>
            public string Value;
            /// <summary>
            /// The awaiter field keeps the pending fetch alive across a suspension because the
            /// local copy is lost when MoveNext returns; MoveNext runs once at start and once more
            /// after the fetch completes if it was not already done.
            /// </summary>
            private System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter; void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
                // Working copy of State; branch decisions below read this local so that the field
                // can be updated for the next entry independently.
                int state=this.State;
                TlsHandshake.ImapClient owner=this.Owner;
                try {
                    System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter current=default;
                    // Any state other than 0 is a first entry, so side effects on the owner happen
                    // exactly once even when MoveNext runs twice.
                    if(state!=0) {
                        // Assigned before the fetch is started, so the new bodyPrefix is already
                        // in place when FetchMessageAsync(8) runs.
                        owner.bodyPrefix=this.Value;
                        // ConfigureAwait(false) means the continuation does not post back to the
                        // caller's synchronization context.
                        current=owner.FetchMessageAsync(8).ConfigureAwait(false).GetAwaiter();
                        // A fetch that already finished skips suspension and falls straight
                        // through to GetResult in the same call.
                        if((current.IsCompleted==false)) {
                            int next=0;
                            state=next;
                            // State must be 0 before registering the continuation, otherwise the
                            // resumed MoveNext would re-enter the first-entry branch and start a
                            // second fetch.
                            this.State=next;
                            // Saved so the resumed call can retrieve the same awaiter and read its
                            // result.
                            this.awaiter=current;
                            // Passing this by ref lets the builder move the struct to the heap on
                            // the first suspension and invoke MoveNext on that copy later;
                            // returning here leaves the Task incomplete.
                            this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                            return; 
                        }
                    }
                    else {
                        // Takes back the awaiter saved at suspension and clears the field so the
                        // finished task is not held by the machine.
                        current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                        int done=-1;
                        state=done;
                        // -1 marks the machine as running again until it finishes below.
                        this.State=done;
                    }
                    // Rethrows any exception from the fetch so the catch below can route it into
                    // the Task instead of to the thread that resumed the machine.
                    current.GetResult();
                }
                catch(System.Exception ex) {
                    // -2 prevents any later MoveNext from treating the machine as resumable;
                    // SetException leaves the returned Task faulted.
                    this.State=-2;
                    this.Builder.SetException(ex);
                    return; 
                }
                // Reached only after the fetch completed successfully, on either the first or the
                // resumed call.
                this.State=-2;
                this.Builder.SetResult();
            }
            /// <summary>
            /// The builder calls this when it moves the machine to the heap; the same forwarding
            /// appears in every machine below.
            /// </summary>
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.
                IAsyncStateMachine stateMachine) {
                // Hands the heap copy to the builder so later continuations target it rather than
                // a stale stack copy.
                this.Builder.SetStateMachine(stateMachine);
            }
        }
        /// <summary>
        /// Runs InvokeCore synchronously with no await, so the returned Task is already complete or
        /// faulted when MoveNext returns; exceptions from InvokeCore fault the Task rather than
        /// propagate directly.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct InvokeStateMachine: System.Runtime.CompilerServices.IAsyncStateMachine {
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            /// <summary>
            /// With no await there is no awaiter field and no resume state; State only ever moves
            /// to -2.
            /// </summary>
            public TlsHandshake.ImapClient Owner; void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() { TlsHandshake.ImapClient owner = this.Owner; try { owner.InvokeCore(); }
                catch(System.Exception ex) {
                    // Any exception from InvokeCore ends the machine here and becomes the Task's
                    // exception.
                    this.State=-2;
                    this.Builder.SetException(ex);
                    return; 
                }
                // Success path: the Task completes as soon as InvokeCore returns.
                this.State=-2;
                this.Builder.SetResult();
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.
                IAsyncStateMachine stateMachine)
            { this.Builder.SetStateMachine(stateMachine); } }

        /// <summary>
        /// Awaits FetchMessageAsync(StageAppend) with no setup on the owner; the shape is the same
        /// single-await pattern as ValueUpdateStateMachine.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct WaitStateMachine: System.Runtime.CompilerServices.IAsyncStateMachine {
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public TlsHandshake.ImapClient Owner; private System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() { int state=this.State; TlsHandshake.ImapClient owner=this.Owner; try { System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter current=default;
                    if(state!=0) {
                        // The only owner call in this machine; its outcome, including exceptions,
                        // becomes the Task's outcome through GetResult below.
                        current=owner.FetchMessageAsync(StageAppend).ConfigureAwait(false).GetAwaiter();
                        if((current.IsCompleted==false)) {
                            int next=0;
                            state=next;
                            this.State=next;
                            this.awaiter=current;
                            this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                            return; 
                        }
                    }
                    else {
                        current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                        int done=-1;
                        state=done;
                        this.State=done;
                    }
                    current.GetResult();
                }
                catch(System.Exception ex) {
                    this.State=-2;
                    this.Builder.SetException(ex);
                    return; 
                }
                this.State=-2;
                this.Builder.SetResult();
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.
                IAsyncStateMachine stateMachine) {
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Awaits FetchMessageAsync(StageSubscribe) alone, using the same single-await resume logic
        /// with state 0 as the only suspension point.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct AwaitStateMachine: System.Runtime.CompilerServices.IAsyncStateMachine {
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public TlsHandshake.ImapClient Owner; private System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() { int state=this.State; TlsHandshake.ImapClient owner=this.Owner; try { System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter current=default;
                    if(state!=0) {
                        // No owner fields are changed before this fetch, unlike the machines that
                        // store an argument first.
                        current=owner.FetchMessageAsync(StageSubscribe).ConfigureAwait(false).GetAwaiter();
                        if((current.IsCompleted==false)) {
                            int next=0;
                            state=next;
                            this.State=next;
                            this.awaiter=current;
                            this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                            return; 
                        }
                    }
                    else {
                        current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                        int done=-1;
                        state=done;
                        this.State=done;
                    }
                    current.GetResult();
                }
                catch(System.Exception ex) {
                    this.State=-2;
                    this.Builder.SetException(ex);
                    return; 
                }
                this.State=-2;
                this.Builder.SetResult();
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.
                IAsyncStateMachine stateMachine) {
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Clears two string fields on the client to empty, then awaits
        /// FetchMessageAsync(StageRename).
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct ResetStateMachine: System.Runtime.CompilerServices.IAsyncStateMachine {
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public TlsHandshake.ImapClient Owner; private System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() { int state=this.State; TlsHandshake.ImapClient owner=this.Owner; try { System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter current=default;
                    if(state!=0) {
                        // Both fields are reset on the first entry only, before the fetch starts,
                        // so they are empty whether or not the fetch later fails.
                        owner.lastSubject="";
                        owner.charset2="";
                        // Same single-suspension handling as the other one-await machines: state 0
                        // on suspension, -1 on resume, -2 at the end.
                        current=owner.FetchMessageAsync(StageRename).ConfigureAwait(false).GetAwaiter();
                        if((current.IsCompleted==false)) {
                            int next=0;
                            state=next;
                            this.State=next;
                            this.awaiter=current;
                            this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                            return; 
                        }
                    }
                    else {
                        current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                        int done=-1;
                        state=done;
                        this.State=done;
                    }
                    current.GetResult();
                }
                catch(System.Exception ex) {
                    this.State=-2;
                    this.Builder.SetException(ex);
                    return; 
                }
                this.State=-2;
                this.Builder.SetResult();
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.
                IAsyncStateMachine stateMachine) {
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Writes FilePath through SetSignature, optionally refreshes with PhaseSync, then, when
        /// data is pending and the client is idle, opens the output file and reports a failed open,
        /// sends SendFlagCommandAsync(PhaseRead, FilePath), and always finishes with
        /// FetchMessageAsync(StageCheck). Resume states: 0 after PhaseSync, 1 after the file open,
        /// 2 after FireErrorAsync, 3 after the flag command, 4 after StageCheck.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct SaveFileStateMachine: System.Runtime.CompilerServices.IAsyncStateMachine {
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public TlsHandshake.ImapClient Owner;
            /// <summary>
            /// Passed both to SetSignature and to SendFlagCommandAsync.
            /// </summary>
            public string FilePath;
            private System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
            /// <summary>
            /// Holds a MailException from the file open between the catch and the reporting step,
            /// which may lie on the other side of a suspension.
            /// </summary>
            private object caughtException;
            /// <summary>
            /// 1 when the file open threw a MailException, 0 once a transfer is chosen; checked
            /// only on a fresh pass through the transfer block.
            /// </summary>
            private int caughtFlag; void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() { int state=this.State; TlsHandshake.ImapClient owner=this.Owner; try { System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter current=default;
                    // States 1 to 4 resume inside the inner try, so the first-entry setup and the
                    // PhaseSync await are skipped for them.
                    if((state<1)||(state>4)) {
                        // First entry: run the overwrite check, SetSignature and the optional
                        // PhaseSync fetch before anything else.
                        if(state!=0) {
                            // Throws when isSubscribed is false, RemotePath is non-empty and that
                            // local file exists; an empty RemotePath skips the existence test. The
                            // throw happens before the inner try, so CloseOutputs is not called on
                            // this path.
                            if((owner.isSubscribed==false)&&(owner.RemotePath.Length>0)&&new LocalFile(owner.RemotePath).Exists()) {
                                throw new MailException(CopyReply,"LocalFile already exists and Overwrite is False.");
                            }
                            // Runs only on the first entry and before any fetch, so FilePath is
                            // applied even if isTrashed is false.
                            owner.SetSignature(this.FilePath);
                            // Only when isTrashed is true are the two string fields cleared and
                            // PhaseSync awaited; otherwise control goes straight to the transfer
                            // decision.
                            if(owner.isTrashed==true) {
                                owner.contentTransferEncoding="";
                                owner.charset2="";
                                // Suspending here stores state 0, which the outer else branch
                                // handles on resume.
                                current=owner.FetchMessageAsync(PhaseSync).ConfigureAwait(false).GetAwaiter();
                                if((current.IsCompleted==false)) {
                                    int next=0;
                                    state=next;
                                    this.State=next;
                                    this.awaiter=current;
                                    this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                                    return; 
                                }
                                // Completed synchronously: surface any exception now and continue
                                // into the transfer block with state still negative.
                                current.GetResult();
                            }
                        }
                        else {
                            // Resume after PhaseSync; state becomes -1, so the inner block below
                            // runs as a fresh pass.
                            current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                            int done=-1;
                            state=done;
                            this.State=done;
                            current.GetResult();
                        }
                    }
                    // Everything from here is inside a try whose finally decides whether to close
                    // the outputs.
                    try {
                        // Resuming at 1, 2 or 3 means the transfer block was already entered, so
                        // it must be re-entered without re-evaluating its condition.
                        bool transfer=(state>=1)&&(state<=3);
                        if(state<0) {
                            // On a fresh pass the transfer runs only when HasPendingData2() is
                            // true and isIdle is true; otherwise only the StageCheck fetch below
                            // runs.
                            transfer=owner.HasPendingData2()&&(owner.isIdle==true);
                            if(transfer) {
                                // Reset before the file open so a flag left from earlier use of
                                // the struct cannot trigger error reporting.
                                this.caughtFlag=0;
                            }
                        }
                        if(transfer) {
                            // The open step runs on a fresh pass or on resuming from state 1;
                            // states 2 and 3 skip past it.
                            if((state<0)||(state==1)) {
                                try {
                                    if(state!=1) {
                                        // With an empty RemotePath nothing is opened and no error
                                        // can be recorded, so the flow moves to the flag command.
                                        if(owner.RemotePath.Length!=0) {
                                            // OpenOutputFileAsync is called with 0L; suspending
                                            // here records state 1.
                                            current=owner.OpenOutputFileAsync(0L).ConfigureAwait(false).GetAwaiter();
                                            if((current.IsCompleted==false)) {
                                                int next=1;
                                                state=next;
                                                this.State=next;
                                                this.awaiter=current;
                                                this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                                                return; 
                                            }
                                            current.GetResult();
                                        }
                                    }
                                    else {
                                        // Resume from state 1; GetResult below may throw the
                                        // MailException caught just after.
                                        current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                                        int done=-1;
                                        state=done;
                                        this.State=done;
                                        current.GetResult();
                                    }
                                }
                                catch(MailException caught) {
                                    // Only MailException is captured; the exception is kept in
                                    // fields because the reporting step may run after a later
                                    // suspension. Other exception types escape to the outer catch
                                    // and fault the Task.
                                    this.caughtException=caught;
                                    this.caughtFlag=1;
                                }
                            }
                            // Reporting runs on a fresh pass with the flag set or when resuming
                            // from FireErrorAsync at state 2.
                            if(((state<0)&&(this.caughtFlag==1))||(state==2)) {
                                if(state!=2) {
                                    // Cast back from object; only a MailException is ever stored
                                    // in this field.
                                    MailException error=(MailException)this.caughtException;
                                    // OnError is called synchronously before FireErrorAsync is
                                    // awaited, so both receive the same exception.
                                    owner.OnError(error);
                                    // Suspending here records state 2; after reporting, the flow
                                    // continues to the flag command rather than ending the
                                    // operation.
                                    current=owner.FireErrorAsync(error).ConfigureAwait(false).GetAwaiter();
                                    if((current.IsCompleted==false)) {
                                        int next=2;
                                        state=next;
                                        this.State=next;
                                        this.awaiter=current;
                                        this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                                        return; 
                                    }
                                }
                                else {
                                    current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                                    int done=-1;
                                    state=done;
                                    this.State=done;
                                }
                                current.GetResult();
                            }
                            // States other than 3 start the flag command; state 3 resumes it in
                            // the else branch.
                            if(state!=3) {
                                // Cleared before the send so the stored exception is not kept
                                // alive for the rest of the operation.
                                this.caughtException=null;
                                // Example: a first call with pending data, isIdle true and an open
                                // that throws MailException runs OnError, FireErrorAsync, this
                                // command, then StageCheck, then CloseOutputs.
                                current=owner.SendFlagCommandAsync(PhaseRead,this.FilePath).ConfigureAwait(false).GetAwaiter();
                                if((current.IsCompleted==false)) {
                                    int next=3;
                                    state=next;
                                    this.State=next;
                                    this.awaiter=current;
                                    this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                                    return; 
                                }
                            }
                            else {
                                current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                                int done=-1;
                                state=done;
                                this.State=done;
                            }
                            current.GetResult();
                        }
                        // Runs whether or not the transfer block ran; state 4 resumes it.
                        if(state!=4) {
                            // Suspending here records state 4; this is the last await of the
                            // operation.
                            current=owner.FetchMessageAsync(StageCheck).ConfigureAwait(false).GetAwaiter();
                            if((current.IsCompleted==false)) {
                                int next=4;
                                state=next;
                                this.State=next;
                                this.awaiter=current;
                                this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                                return; 
                            }
                        }
                        else {
                            current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                            int done=-1;
                            state=done;
                            this.State=done;
                        }
                        // Any exception from StageCheck passes through the finally, where state is
                        // -1, before reaching the outer catch.
                        current.GetResult();
                    }
                    finally {
                        // Every suspension sets state to 0 or more before returning, so the
                        // outputs stay open across awaits and close only when the machine finishes
                        // or throws from within the inner try.
                        if(state<0) {
                            owner.CloseOutputs();
                        }
                    }
                }
                catch(System.Exception ex) {
                    this.State=-2;
                    this.Builder.SetException(ex);
                    return; 
                }
                this.State=-2;
                this.Builder.SetResult();
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.
                IAsyncStateMachine stateMachine) {
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Awaits SendFlagCommandAsync(PhaseRead, TargetName) and completes with its outcome; no
        /// owner fields are changed first.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct StartStateMachine: System.Runtime.CompilerServices.IAsyncStateMachine {
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public TlsHandshake.ImapClient Owner;
            public string TargetName;
            private System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() { int state=this.State; TlsHandshake.ImapClient owner=this.Owner; try { System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter current=default;
                    if(state!=0) {
                        // TargetName is passed as given, with no null substitution.
                        current=owner.SendFlagCommandAsync(PhaseRead,this.TargetName).ConfigureAwait(false).GetAwaiter();
                        if((current.IsCompleted==false)) {
                            int next=0;
                            state=next;
                            this.State=next;
                            this.awaiter=current;
                            this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                            return; 
                        }
                    }
                    else {
                        current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                        int done=-1;
                        state=done;
                        this.State=done;
                    }
                    current.GetResult();
                }
                catch(System.Exception ex) {
                    this.State=-2;
                    this.Builder.SetException(ex);
                    return; 
                }
                this.State=-2;
                this.Builder.SetResult();
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Checks the overwrite rule, then, when data is pending and the client is idle, opens the
        /// output file, reports a failed open, and awaits StageSubscribe only when isEnabled is
        /// false; it always finishes with FetchMessageAsync(StageUnsubscribe). Resume states: 0
        /// after the file open, 1 after FireErrorAsync, 2 after StageSubscribe, 3 after
        /// StageUnsubscribe.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct TransferStateMachine: System.Runtime.CompilerServices.IAsyncStateMachine {
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public TlsHandshake.ImapClient Owner;
            /// <summary>
            /// Holds the MailException from the file open until it is reported, possibly across a
            /// suspension at state 1.
            /// </summary>
            private object caughtException;
            private int caughtFlag;
            private System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
            /// <summary>
            /// States 0 to 3 are resume points inside the inner try; any other value is a first
            /// entry and runs the overwrite check once.
            /// </summary>
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() { int state=this.State; TlsHandshake.ImapClient owner=this.Owner; try { if((state<0)||(state>3)) {
                        // Same rule as in SaveFileStateMachine; this throw happens before the
                        // inner try, so CloseOutputs does not run for it.
                        if((owner.isSubscribed==false)&&(owner.RemotePath.Length>0)&&new LocalFile(owner.RemotePath).Exists()) {
                            throw new MailException(CopyReply,"LocalFile already exists and Overwrite is False.");
                        }
                    }
                    // The finally of this try closes outputs only when the machine is not
                    // suspending.
                    try {
                        System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter current=default;
                        // Resuming at 0, 1 or 2 re-enters the transfer block directly; resuming at
                        // 3 skips it.
                        bool transfer=(state>=0)&&(state<=2);
                        if(state<0) {
                            // Fresh pass: the transfer runs only when HasPendingData2() is true
                            // and isIdle is true; otherwise only StageUnsubscribe is awaited.
                            transfer=owner.HasPendingData2()&&(owner.isIdle==true);
                            if(transfer) {
                                this.caughtFlag=0;
                            }
                        }
                        if(transfer) {
                            // A fresh pass (-1) or a resume from the file open (0) reaches the
                            // open step; states 1 and 2 skip it.
                            if(state<=0) {
                                try {
                                    if(state!=0) {
                                        // An empty RemotePath skips the open, so no error can be
                                        // recorded.
                                        if(owner.RemotePath.Length!=0) {
                                            current=owner.OpenOutputFileAsync(0L).ConfigureAwait(false).GetAwaiter();
                                            if((current.IsCompleted==false)) {
                                                int next=0;
                                                state=next;
                                                this.State=next;
                                                this.awaiter=current;
                                                this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                                                return; 
                                            }
                                            current.GetResult();
                                        }
                                    }
                                    else {
                                        current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                                        int done=-1;
                                        state=done;
                                        this.State=done;
                                        current.GetResult();
                                    }
                                }
                                catch(MailException caught) {
                                    // Only MailException is kept for reporting; other failures
                                    // fault the Task through the outer catch.
                                    this.caughtException=caught;
                                    this.caughtFlag=1;
                                }
                            }
                            // Entered on a fresh pass after a failed open, or when resuming from
                            // FireErrorAsync at state 1.
                            if(((state<0)&&(this.caughtFlag==1))||(state==1)) {
                                if(state!=1) {
                                    MailException error=(MailException)this.caughtException;
                                    owner.OnError(error);
                                    // Reporting does not stop the operation: after FireErrorAsync
                                    // the flow continues to the optional StageSubscribe and then
                                    // StageUnsubscribe.
                                    current=owner.FireErrorAsync(error).ConfigureAwait(false).GetAwaiter();
                                    if((current.IsCompleted==false)) {
                                        int next=1;
                                        state=next;
                                        this.State=next;
                                        this.awaiter=current;
                                        this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                                        return; 
                                    }
                                }
                                else {
                                    current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                                    int done=-1;
                                    state=done;
                                    this.State=done;
                                }
                                current.GetResult();
                            }
                            // Any state other than 2 runs the optional StageSubscribe step; state
                            // 2 resumes it.
                            if(state!=2) {
                                this.caughtException=null;
                                // StageSubscribe is awaited only when isEnabled is false; when it
                                // is true this step does nothing.
                                if(owner.isEnabled==false) {
                                    current=owner.FetchMessageAsync(StageSubscribe).ConfigureAwait(false).GetAwaiter();
                                    if((current.IsCompleted==false)) {
                                        int next=2;
                                        state=next;
                                        this.State=next;
                                        this.awaiter=current;
                                        this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                                        return; 
                                    }
                                    current.GetResult();
                                }
                            }
                            else {
                                current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                                int done=-1;
                                state=done;
                                this.State=done;
                                current.GetResult();
                            }
                        }
                        // Always reached, whether or not the transfer block ran.
                        if(state!=3) {
                            current=owner.FetchMessageAsync(StageUnsubscribe).ConfigureAwait(false).GetAwaiter();
                            if((current.IsCompleted==false)) {
                                int next=3;
                                state=next;
                                this.State=next;
                                this.awaiter=current;
                                this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                                return; 
                            }
                        }
                        else {
                            current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                            int done=-1;
                            state=done;
                            this.State=done;
                        }
                        current.GetResult();
                    }
                    finally {
                        // Non-negative state means a suspension is in progress, so the outputs
                        // stay open until the machine finishes or fails.
                        if(state<0) {
                            owner.CloseOutputs();
                        }
                    }
                }
                catch(System.Exception ex) {
                    this.State=-2;
                    this.Builder.SetException(ex);
                    return; 
                }
                this.State=-2;
                this.Builder.SetResult();
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.
                IAsyncStateMachine stateMachine) {
                this.Builder.SetStateMachine(stateMachine);
            }
        }
        /// <summary>
        /// Stores Status into subjectPrefix, with null turned into an empty string, then awaits
        /// FetchMessageAsync(9).
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct SetStatusStateMachine: System.Runtime.CompilerServices.IAsyncStateMachine {
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public TlsHandshake.ImapClient Owner;
            public string Status;
            private System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() { int state=this.State; TlsHandshake.ImapClient owner=this.Owner; try { System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter current=default;
                    if(state!=0) {
                        // Example: a null Status leaves subjectPrefix as empty; "Re" stores "Re".
                        // The store happens only on the first entry.
                        owner.subjectPrefix=this.Status!=null ? this.Status : "";
                        // Suspending here records state 0; the resumed call reads the result
                        // through the awaiter field.
                        current=owner.FetchMessageAsync(9).ConfigureAwait(false).GetAwaiter();
                        if((current.IsCompleted==false)) {
                            int next=0;
                            state=next;
                            this.State=next;
                            this.awaiter=current;
                            this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                            return; 
                        }
                    }
                    else {
                        current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                        int done=-1;
                        state=done;
                        this.State=done;
                    }
                    current.GetResult();
                }
                catch(System.Exception ex) {
                    this.State=-2;
                    this.Builder.SetException(ex);
                    return; 
                }
                this.State=-2;
                this.Builder.SetResult();
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Awaits FetchMessageAsync(4) and completes with its outcome, with no setup on the owner.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct DelayStateMachine: System.Runtime.CompilerServices.IAsyncStateMachine {
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public TlsHandshake.ImapClient Owner; private System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() { int state=this.State; TlsHandshake.ImapClient owner=this.Owner; try { System.Runtime.CompilerServices.
                        ConfiguredTaskAwaitable.ConfiguredTaskAwaiter current=default;
                    if(state!=0) {
                        // Single suspension point at state 0, handled in the else branch below.
                        current=owner.FetchMessageAsync(4).ConfigureAwait(false).GetAwaiter();
                        if((current.IsCompleted==false)) {
                            int next=0;
                            state=next;
                            this.State=next;
                            this.awaiter=current;
                            this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                            return; 
                        }
                    }
                    else {
                        current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.
                            ConfiguredTaskAwaiter);
                        int done=-1;
                        state=done;
                        this.State=done;
                    }
                    current.GetResult();
                }
                catch(System.Exception ex) {
                    this.State=-2;
                    this.Builder.SetException(ex);
                    return; 
                }
                this.State=-2;
                this.Builder.SetResult();
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) { this.Builder.SetStateMachine(stateMachine); }
        }
        /// <summary>
        /// Stores Mode into rootFolder, then awaits one of two fetches depending on isSelected and
        /// whether Mode matches "IDLE".
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct IdleStateMachine3: System.Runtime.CompilerServices.IAsyncStateMachine {
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public TlsHandshake.ImapClient Owner;
            public string Mode; private System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() { int state=this.State; TlsHandshake.ImapClient owner=this.Owner; try { System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter current=default;
                    if((state!=0)&&(state!=1)) {
                        // Null is stored as an empty string, but the original Mode, not this
                        // substituted value, is what is passed to StringUtil.Matches below.
                        owner.rootFolder=this.Mode!=null ? this.Mode : "";
                        int next;
                        // StageAcl is chosen when isSelected is false, whatever Mode holds;
                        // PhaseWrite is chosen only when isSelected is true and Mode matches
                        // "IDLE".
                        if((owner.isSelected==false)||(StringUtil.Matches(this.Mode, "IDLE")==false)) {
                            // Resume code 1 records that the StageAcl fetch is pending.
                            current=owner.FetchMessageAsync(StageAcl).ConfigureAwait(false).GetAwaiter();
                            next=1;
                        }
                        else {
                            // Resume code 0 records that the PhaseWrite fetch is pending.
                            current=owner.FetchMessageAsync(PhaseWrite).ConfigureAwait(false).GetAwaiter();
                            next=0;
                        }
                        // Either code is stored only when the chosen fetch is still running; both
                        // codes resume in the same else branch, since only one awaiter is ever
                        // pending.
                        if((current.IsCompleted==false)) {
                            state=next;
                            this.State=next;
                            this.awaiter=current;
                            this.Builder.AwaitUnsafeOnCompleted(ref current,ref this);
                            return; 
                        }
                    }
                    else {
                        // Entered for state 0 or 1; the stored awaiter already belongs to
                        // whichever fetch was chosen.
                        current=this.awaiter; this.awaiter=default(System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                        int done=-1;
                        state=done;
                        this.State=done;
                    }
                    current.GetResult();
                }
                catch(System.Exception ex) {
                    this.State=-2;
                    this.Builder.SetException(ex);
                    return; 
                }
                this.State=-2;
                this.Builder.SetResult();
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
                this.Builder.SetStateMachine(stateMachine);
            }
        }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private partial struct LoginStateMachine: System.Runtime.CompilerServices.IAsyncStateMachine {
            /// <summary>
            /// Same resume-point convention field as the other machines: State, with Builder
            /// completing the Task.
            /// </summary>
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            /// <summary>
            /// Named Client here where the other machines use Owner; it holds the ImapClient being
            /// driven.
            /// </summary>
            public TlsHandshake.ImapClient Client;
            public string Label;
            /// <summary>
            /// Label and Description carry string arguments; Awaiter is the parked
            /// ConfiguredTaskAwaiter, capitalised unlike the other machines' awaiter field.
            /// </summary>
            public string Description; private System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter Awaiter;
        }
    }
}
