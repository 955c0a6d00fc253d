/*
 * Holds one deferred call to the owning ProxyTunnel: a Set method stores an operation code and its
 * arguments in fields, and ExecuteAsync later replays that call on the owner. Each Set overwrites
 * the code and any fields it shares with other kinds, so only the latest one runs. IsIdle reports
 * whether a call is still waiting.
 */
using System;
using System.Threading.Tasks;
namespace TlsHandshake
{
internal class ConnectionOperation
{
private ProxyTunnel _owner;
private object _context;
/// <summary>
/// These are the operation codes. Each Set method writes its matching number directly, and 0 means
/// nothing is pending.
/// </summary>
private const int OpSendCommand = 2;
private const int OpValidateCertificate = 3;
private const int OpReportException = 4;
private const int OpNotifyFailure = 5;
private const int OpNotifyError = 6;
private const int OpReportStatus = 7;
private const int OpSslCompletion = 8;
private int _kind;
private MailException _error;
private string _message;
private object _sender;
private object _args;
private byte[] _data;
private string _from;
private string _to;
private string _cc;
private bool[] _flags;
internal ConnectionOperation(ProxyTunnel parent)
{
_owner = parent;
_context = parent._pMe;
}
internal void SetError(MailException exc)
{
_kind = 4;
_error = exc;
}
internal void SetNamedError(string message, MailException exc)
{
_kind = 7;
_message = message;
_error = exc;
}
internal void SetCancelled(MailException exc)
{
_kind = 5;
_error = exc;
}
internal void SetWriteData(byte[] txt, string fromemail, string toemail, string cc, bool[] flags)
{
_kind = 3;
_data = txt;
_from = fromemail;
_to = toemail;
_cc = cc;
_flags = flags;
}
/// <summary>
/// The single string is kept in _cc, the same field SetWriteData uses for its cc argument.
/// </summary>
internal void SetReadPath(string cc)
{
_kind = 2;
_cc = cc;
}
internal void SetResult(MailException exc, object sender, object e)
{
_kind = 6;
_error = exc;
_sender = sender;
_args = e;
}
internal void SetCompleted(MailException exc)
{
_kind = 8;
_error = exc;
_sender = null;
_args = null;
}
internal async System.Threading.Tasks.Task ExecuteAsync()
{
// The code is cleared before the awaited call, so IsIdle is already true while that call runs, and
// a Set made meanwhile stays pending for the next ExecuteAsync. A code of 0 or any unlisted value
// does nothing.
int kind = _kind;
_kind = 0;
switch (kind)
{
case OpSendCommand:
await _owner.SendCommandAsync(_cc).ConfigureAwait(false);
break;
case OpValidateCertificate:
await _owner.ValidateCertificateAsync(_data,_from,_to, _cc, _flags).ConfigureAwait(false);
break;
case OpNotifyError:
await _owner.NotifyErrorAsync(_error, _sender, _args).ConfigureAwait(false);
break;
case OpSslCompletion:
_owner.HandleSslCompletion(_error);
break;
case OpReportException:
await _owner.ReportExceptionAsync(_error).ConfigureAwait(false);
break;
case OpReportStatus:
await _owner.ReportStatusAsync(_message, _error).ConfigureAwait(false);
break;
case OpNotifyFailure:
await _owner.NotifyFailureAsync(_error).ConfigureAwait(false);
break;
}
return;
}
internal bool IsIdle()
{
return (_kind == 0);
}
}
}
