namespace CertificateTools {
// The names ExpectSession's subclasses call its timeout members by (Timeout = RetryCount seconds, 0 = no wait).
internal partial class ExpectSession {
public void _A1D(int seconds) { SetRetryCount(seconds); }
public int _ugA() { return GetRetryCount(); }
protected internal int _zLE { get { return RetryCount; } set { RetryCount = value; } }
public void _aEi() { WaitRemaining(); }
}
}
