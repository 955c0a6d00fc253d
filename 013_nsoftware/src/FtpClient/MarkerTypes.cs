namespace FtpClient {
	// Types that FtpClient/apk.cs names in the signatures of its interfaces. Nothing in the build
	// calls a member on them, so they are declared without members.
	internal interface y { }
	internal interface iH { }
	internal interface ib { }
	internal interface HZ { }
	internal interface WF { }
	internal interface UT { }
	internal interface ip { }
	internal interface @is { }
	internal sealed class TraceLogger { }
	internal sealed class CertificateHandle2 { }
}
