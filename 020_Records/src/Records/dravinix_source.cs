/*
 * Caches two lazily built certificate data objects, and runs code under another Windows account by
 * logging on and impersonating the token. ImpersonationScope keeps one token and one impersonation
 * context, which Revert releases.
 */
using System;
namespace Records {
internal sealed class ResultProvider {
    int type;
    public ResultProvider(int type, byte[] data, string name, byte[] raw) {
        this.type = type;
        this.data = data;
        this.name = name;
        this.raw = raw;
        primary = null;
        fallback = null;
    }
    byte[] data, raw;
    string name;
    CertificateData primary;
    CertificateData fallback;
    public CertificateData GetPrimary() {
        // Built on the first call only, and later calls return the same instance.
        if (primary == null) { primary = new CertificateData(type, data, name, raw); }
        return primary;
    }
    public CertificateData GetFallback() {
        // Ignores the constructor's type, data and name and uses only raw.
        if (fallback == null) { fallback = new CertificateData(9, raw, "", "*"); }
        return fallback;
    }
    public string GetText() { return GetFallback().iu(); }
    public string GetTextCopy() { return GetFallback().iu(); }
    public string GetHash() { return GetFallback().iH(); }
    public string GetSummary() { return GetFallback().pQ(); }
}

}
namespace Records { internal sealed class ImpersonationScope {
[System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError=true)]
public static extern bool LogonUser(string user, string domain, string password, int logonType, int logonProvider, out nint  token);
[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
internal static extern bool CloseHandle(nint  handle);
nint  token = System.IntPtr.Zero;
~ImpersonationScope() {
    Revert();
} 
internal void Impersonate(string user, string password) {
    // Releases any earlier context and token first, so repeated calls don't leak handles.
    Revert();
    string domain = "";
    // Splits at the first backslash, so "CORP\bob" gives domain "CORP" and user "bob".
    int index = user.IndexOf("\\");
    if (index > -1) {
        domain = user.Substring(0, index);
        user = user.Substring(index+1);
    }
    LogonUser(user,domain,password,3,0, out token);
    // LogonUser's return value is ignored, and a zero token signals failure.
    if (token.Equals(System.IntPtr.Zero)) {
        throw new nsoftware.Sys.Internal.Public.CSystemException();
    }
    context = System.Security.Principal.WindowsIdentity.Impersonate(token);
}

internal void Revert() {
    // Undoes the impersonation before closing the token it uses.
    if (context != null) { context.Undo(); }
    context = null;
    if (!token.Equals(System.IntPtr.Zero)) { CloseHandle(token); }
    token = System.IntPtr.Zero;
}
System.Security.Principal.WindowsImpersonationContext context;
}

}
