/*
 * Maps tunnel and TLS steps of the ProxyTunnel session onto helpers elsewhere in the class, mostly
 * through one-line async forwarders. It also sizes the next read of a SOCKS5 reply from its
 * address type, checks the TLS provider, the protocol flags and the cipher-suite list, and
 * finishes a TLS handshake. ValidateProtocols calls ValidateProvider before its own checks.
 * HandleSslCompletion updates the shared credential fields and the handshake state, and always
 * releases the waiter. Three struct state machines each await a single TransferAsync call.
 */
#pragma warning disable 1591
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Diagnostics;
using Common;

namespace TlsHandshake {
internal partial class ProxyTunnel:ExpectSession,ISslEvents {
private System.Threading.Tasks.Task RunHandshakeAsync(){return SendSocks5BindAsync();}
/// <summary>
/// The byte after the SOCKS5 address type decides how much of the reply remains. For type 1 (IPv4)
/// it is the first address byte, so 3 address bytes plus a 2-byte port give 5, and the prefix is
/// that byte in decimal plus a dot. Type 4 (IPv6) likewise gives 15+2=17 with a hex prefix. Type 3
/// is a name length, so 11 gives 13. The sum is cast to byte, so 254 gives 0. Any other type throws
/// with the pending data made printable.
/// </summary>
private void SendRecordHeader(byte addressType,byte length){int headerLength; string prefix; switch(addressType){case 1: prefix=(length&0xFF).ToString()+"."; headerLength=5; break;case 3: prefix=""; headerLength=(byte)(length+2); break;case 4: prefix=StringUtil.FormatHex(length)+":"; headerLength=17; break;default: throw(new MailException(FirewallErrorCode,"Firewall error. "+StringUtil.ToPrintable(pendingData)+"."));}if(isLocked){pendingLogMessage=prefix;}pendingState=4;Transport2.SetBufferSize(headerLength);}
private System.Threading.Tasks.Task WriteRecordAsync(byte[] address){return ParseBoundAddressAsync(address);}
private System.Threading.Tasks.Task SendDataAsync(byte[] payload,bool flush){return HandleFirewallReplyAsync(payload);}
/// <summary>
/// Pushes the delimiter, the buffer size and the auto-adjust flag to Transport2 in one step, so the
/// transport matches the current field values.
/// </summary>
private void ApplyEngineSettings(){Transport2.SetDelimiter(outboundData); Transport2.SetBufferSize(maxFragmentSize); Transport2.SetAutoAdjust(internalSecurity);}
protected internal virtual void OnStateChanged(object value){}
internal System.Threading.Tasks.Task HandleErrorAsync(MailException error){return DisconnectSequenceAsync(error);}
/// <summary>
/// An error is dropped only when Transport2 reports its current serial as stale. A null error, or a
/// missing transport, still reaches the base handler.
/// </summary>
public override void OnError(Exception error){if(error!=null&&Transport2!=null&&Transport2.IsCurrentSerialStale()){return;}base.OnError(error);}
internal System.Threading.Tasks.Task ReceiveDataAsync(byte[] buffer,bool urgent){return SendAsync(buffer,urgent);}
protected internal virtual System.Threading.Tasks.Task ProcessRecordAsync(byte[] record){return System.Threading.Tasks.Task.CompletedTask;}
internal void ClearRenegotiation(){RenegotiationPending=false;}
private System.Threading.Tasks.Task ResetConnectionAsync(){return WaitForPendingOperationsAsync();}
/// <summary>
/// Two separate checks. Provider 1 is rejected when platform security is off. With provider 1, both
/// 0x3000 option bits and bit 2 of optionFlags set, a TLS 1.3 error is thrown unless tls13Enabled
/// is true.
/// </summary>
public void ValidateProvider(){if(!CertificateTools.ByteConstants.UsePlatformSecurity&&SslProvider==1){throw new MailException(202,"The value set for SSLProvider is not compatible with the value set for UseInternalSecurityAPI");}if(SslProvider==1&&(GetSslOptions()&0x3000)==0x3000&&(optionFlags&2)==2){string message="TLS1.3 is not supported on the current version of Windows.";if(!tls13Enabled){throw new MailException(202,message);}}}
/// <summary>
/// The result is cached in CertificateTools.ByteConstants.Tls13Support and shared by every instance. A
/// negative value means not yet computed, 1 means supported and 0 means not supported. The OS is
/// queried once per process unless the value is reset.
/// </summary>
private bool IsInternalApiSupported(){if(CertificateTools.ByteConstants.Tls13Support<0){CertificateTools.ByteConstants.Tls13Support=IsWindowsVersionSupported()?1:0;}return CertificateTools.ByteConstants.Tls13Support>0;}
/// <summary>
/// Returns false off Windows. Otherwise it needs a major version of at least 10, plus a build
/// (element 2) of at least 20348 on a server or 22000 on a client. For example, a client at build
/// 19045 gets false and one at 22621 gets true.
/// </summary>
public bool IsWindowsVersionSupported(){if(!LicenseChecker.IsWindows()){return false;}bool isServer=NativeMethods.IsServerOs();int[] version=NativeMethods.GetWin32NtVersion();return(version[0]>=10&&((isServer&&version[2]>=20348)||(!isServer&&!(version[2]<22000))));}
/// <summary>
/// The protocol checks run only when SecurityMode is 1 and the platform provider is in use. The
/// combined test comes first, so EnabledProtocols 0x3C reports both SSL versions in one message
/// instead of only the first one found.
/// </summary>
protected internal void ValidateProtocols(){ValidateProvider();if(SecurityMode==1&&IsPlatformProvider()){if((EnabledProtocols&0x30)!=0&&(EnabledProtocols&0xc)!=0){throw new MailException(278,"Unsupported SSL protocols enabled: SSL 3.0, SSL 2.0");}if((EnabledProtocols&0x30)!=0){throw new MailException(278,"Unsupported SSL protocol enabled: SSL 3.0");}if((EnabledProtocols&0xc)!=0){throw new MailException(278,"Unsupported SSL protocol enabled: SSL 2.0");}}}
/// <summary>
/// A lone "*", after trimming, accepts every suite. Otherwise each entry separated by ";" is
/// checked in turn, and the first invalid one throws error 202 naming it. With the internal
/// provider a name must map to an id above 0. Otherwise the call works only on Windows, and the
/// upper-cased entry must parse through TryGetUintValue.
/// </summary>
public static void ValidateCipherSuites(bool internalProvider,string cipherSuites){if(StringUtil.AreEqual(cipherSuites.Trim(),"*")){return;}string[] suites=StringUtil.Split(cipherSuites,";",true);for(int i=0;i<suites.Length;i++){bool valid=true;if(internalProvider){valid=CertificateTools.CipherSuiteNames.GetId(suites[i],CertificateTools.ByteConstants.ExtendedCipherNames)>0;}else{if(!LicenseChecker.IsWindows()){throw new MailException(LicenseChecker.ErrorNotSupported,"Functionality not available on "+EnvironmentInfo.GetPlatformName()+".");}uint value=0; valid=TryGetUintValue(suites[i].ToUpper(),ref value);}if(!valid){throw new MailException(202,"Invalid SSLEnabledCipherSuites Value: "+suites[i]+".");}}}
private System.Threading.Tasks.Task NegotiateAsync(){return ConnectSequenceAsync();}
private System.Threading.Tasks.Task WriteBufferAsync(byte[] chunk,int offset,int count,bool flush){return SendBufferedAsync(chunk,offset,count,flush);}
public override System.Threading.Tasks.Task InterruptAsync(){return CloseAsync();}
internal System.Threading.Tasks.Task SendCommandAsync(string message){return RaiseSSLStatusAsync(message);}
public virtual void OnConnected(){}
internal System.Threading.Tasks.Task ValidateCertificateAsync(byte[] certificateData,string targetHost,string subject,string thumbprint,bool[] policyErrors){return RaiseSSLServerAuthenticationAsync(certificateData,targetHost,subject,thumbprint,policyErrors);}
/// <summary>
/// When called on a thread other than WorkerThread, it passes the error to the watchdog, blocks on
/// RenegotiateAsync and returns. On the worker thread, activeCallbacks counts the call. On success,
/// a reader credential that differs from sessionObject replaces serverCredential, and the old one
/// is disposed if it is disposable. On failure, a reconnect is attempted and any MailException it
/// throws is ignored. The finally block always decrements the counter and releases the waiter, even
/// if a step throws.
/// </summary>
public virtual void HandleSslCompletion(MailException error){if(WorkerThread!=null&&NetworkHelpers.GetCurrentThread()!=WorkerThread){Watchdog.SetCompleted(error);SyncExtensions.WaitSync(RenegotiateAsync());return;}System.Threading.Interlocked.Increment(ref activeCallbacks);try{if(error==null){SyncExtensions.WaitSync(ReportStatusAsync("SSL handshake complete.",LastError));if(Transport2.GetActiveReader()!=null){object credential=Transport2.GetActiveReader().GetSessionCredential();if(credential!=null&&!credential.Equals(sessionObject)){if(serverCredential is IDisposable){((IDisposable)serverCredential).Dispose();}serverCredential=credential;}sessionObject=credential;}}else{OnError(error);SyncExtensions.WaitSync(ReportStatusAsync("SSL connection broken.",LastError));try{SyncExtensions.WaitSync(ConnectInternalAsync(false,false));}catch(MailException){}}if(state==2||error!=null){SyncExtensions.WaitSync(ReportExceptionAsync(error));}HandshakeState=3;}finally{System.Threading.Interlocked.Decrement(ref activeCallbacks);ReleaseWaiter();}}
internal void ResetHandshakeState(){HandshakeState=0;}
internal System.Threading.Tasks.Task SetErrorStateAsync(MailException error,object subject,object detail){return SetErrorAsync(error,subject,detail);}
internal System.Threading.Tasks.Task NotifyErrorAsync(MailException error,object principal,object detail){return NotifyHandshakeAsync(error,principal,detail);}
internal System.Threading.Tasks.Task ReportCompletionAsync(MailException failure,object subject,object detail,bool notify){return ShutdownAsync(failure);}
private System.Threading.Tasks.Task CleanupAsync(){return ReadyToSendAsync();}
public virtual System.Threading.Tasks.Task OpenSessionAsync(string user,string password,string[] options){return System.Threading.Tasks.Task.CompletedTask;}
public Task NotifyFailureAsync(MailException error){return HandleRemoteDisconnectAsync(error);}
public virtual System.Threading.Tasks.Task SendPayloadAsync(byte[] data,bool complete){return RaiseDataInAsync(data,complete);}
public virtual System.Threading.Tasks.Task ReceiveReplyAsync(int code,byte[] data){return System.Threading.Tasks.Task.CompletedTask;}
public override System.Threading.Tasks.Task OpenTunnelAsync(int connectionId,string message,System.Threading.CancellationToken token){return FireError(connectionId,message,token);}
/// <summary>
/// Reports the error synchronously through EventSink, using the session's cancellation token. With
/// no sink set, nothing is raised.
/// </summary>
public override void OnProxyError(int code,string description){if(EventSink!=null){SyncExtensions.WaitSync(EventSink.FireError(code,description,GetCancellationToken()));}}
public virtual System.Threading.Tasks.Task ReadGreetingAsync(){return WaitUntilReadyAsync();}
public virtual System.Threading.Tasks.Task SendAuthenticationAsync(int code,string message){return FireDisconnected(code,message);}
public virtual System.Threading.Tasks.Task SendRequestAsync2(int code,string host,string path,System.Threading.CancellationToken token){return System.Threading.Tasks.Task.CompletedTask;}
public virtual void OnProxyResponse(int code,string status,string detail){}
/// <summary>
/// Failure texts in SOCKS5 reply-code order, codes 1 to 8. Entry 0 is empty because code 0 means
/// success.
/// </summary>
private static string[] socksReplyMessages=new string[]{"","General SOCKS server failure.","Connection not allowed by ruleset.","Network unreachable.","Host unreachable.","Connection refused.","TTL expired.","Command not supported.","Address type not supported."};
/// <summary>
/// Three identd-related rejection texts in entries 1 to 3. Entry 0 is empty.
/// </summary>
private static string[] identdErrorMessages=new string[]{"","Request rejected or failed.","Request rejected because SOCKS server cannot connect to identd on the client.","Request rejected because the client program and identd report different user-ids."};
/// <summary>
/// DebuggerHidden makes the debugger step over this wrapper into base.DelayAsync.
/// </summary>
[DebuggerHidden()]
private Task DelayAsync3(int milliseconds){return(base.DelayAsync(milliseconds));}
[DebuggerHidden()]
private Task<string> ReadStringAsync(ConfigEntry entry){return(base.ProcessOptionAsync(entry));}
/// <summary>
/// Drives one TransferAsync over the whole Buffer with Flags and 65536. State 0 means it is
/// resuming after a suspension. -2 means it has finished.
/// </summary>
[StructLayout(LayoutKind.Auto)]
private struct ReceiveBufferStateMachine:System.Runtime.CompilerServices.IAsyncStateMachine{
/// <summary>
/// Builder completes the returned task. Owner supplies TransferAsync. Buffer and Flags are copied
/// in before the first MoveNext.
/// </summary>
public int State; public AsyncTaskMethodBuilder Builder; public ProxyTunnel Owner; public byte[] Buffer; public int Flags;
private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiterCache;
/// <summary>
/// On first entry it starts the transfer. If that is not done, it stores the awaiter, sets state 0
/// and registers itself as the continuation. On resume it takes back the cached awaiter and sets
/// state -1. GetResult rethrows any transfer failure, which goes to the builder with state -2.
/// </summary>
void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext(){int stateF=State;ProxyTunnel thisF=Owner; try{ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiterF;if(stateF!=0){awaiterF=thisF.TransferAsync(Buffer,0,Buffer.Length,Flags,65536).ConfigureAwait(false).GetAwaiter();if(!awaiterF.IsCompleted){int num=0;{stateF=num;State=num;}awaiterCache=awaiterF;Builder.AwaitUnsafeOnCompleted(ref awaiterF,ref this);return;}}else{awaiterF=awaiterCache;awaiterCache=default;int num=-1;{stateF=num;State=num;}}awaiterF.GetResult();awaiterF=default;}catch(Exception exception){State=-2;Builder.SetException(exception);return;}State=-2;Builder.SetResult();}
/// <summary>
/// Forwards to the builder so the boxed copy of the struct is the one resumed.
/// </summary>
[DebuggerHidden()]void IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine){Builder.SetStateMachine(stateMachine);}}
/// <summary>
/// Same flow as ReceiveBufferStateMachine, but transfers only the span from Offset for Length
/// bytes.
/// </summary>
[StructLayout(LayoutKind.Auto)]
private struct SendSegmentStateMachine:System.Runtime.CompilerServices.IAsyncStateMachine{
public int State; public AsyncTaskMethodBuilder Builder; public ProxyTunnel Owner; public byte[] Buffer; public int Offset; public int Length; public int Flags;
private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiterCache;
/// <summary>
/// Passes Offset and Length through to TransferAsync with Flags and the 65536 value. Failures reach
/// the task through Builder.SetException.
/// </summary>
void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext(){int stateF=State;ProxyTunnel thisF=Owner; try{ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiterF;if(stateF!=0){awaiterF=thisF.TransferAsync(Buffer,Offset,Length,Flags,65536).ConfigureAwait(false).GetAwaiter();if(!awaiterF.IsCompleted){int num=0;{stateF=num;State=num;}awaiterCache=awaiterF;Builder.AwaitUnsafeOnCompleted(ref awaiterF,ref this);return;}}else{awaiterF=awaiterCache;awaiterCache=default;int num=-1;{stateF=num;State=num;}}awaiterF.GetResult();awaiterF=default;}catch(Exception exception){State=-2;Builder.SetException(exception);return;}State=-2;Builder.SetResult();}
[DebuggerHidden()]void IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine){Builder.SetStateMachine(stateMachine);}}
/// <summary>
/// Transfers the whole Buffer from index 0. Its last two TransferAsync arguments are Offset and
/// Flags, where the other two machines pass Flags and 65536.
/// </summary>
[StructLayout(LayoutKind.Auto)]
private struct ReceiveStateMachine:System.Runtime.CompilerServices.IAsyncStateMachine{
public int State; public AsyncTaskMethodBuilder Builder; public ProxyTunnel Owner; public byte[] Buffer; public int Offset; public int Flags;
private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiterCache;
/// <summary>
/// Same suspend and resume steps as the other machines: state 0 while awaiting, -1 after resuming,
/// -2 once the result or exception is set.
/// </summary>
void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext(){int stateF=State;ProxyTunnel thisF=Owner; try{ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiterF;if(stateF!=0){awaiterF=thisF.TransferAsync(Buffer,0,Buffer.Length,Offset,Flags).ConfigureAwait(false).GetAwaiter();if(!awaiterF.IsCompleted){int num=0;{stateF=num;State=num;}awaiterCache=awaiterF;Builder.AwaitUnsafeOnCompleted(ref awaiterF,ref this);return;}}else{awaiterF=awaiterCache;awaiterCache=default;int num=-1;{stateF=num;State=num;}}awaiterF.GetResult();awaiterF=default;}catch(Exception exception){State=-2;Builder.SetException(exception);return;}State=-2;Builder.SetResult();}
[DebuggerHidden()]void IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine){Builder.SetStateMachine(stateMachine);}}
}
}
