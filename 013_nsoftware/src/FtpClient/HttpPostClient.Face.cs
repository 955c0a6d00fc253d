using System.Collections;

namespace FtpClient {
	// HttpEngine's properties under the names the Webupload and Rest components call them by.
	internal partial class HttpEngine {
		public string GetAccept() { return getAccept(); }
		public void Sp(string value) { setAccept(value); }
		public string iF() { return GetAuthorization(); }
		public void So(string value) { SetAuthorization(value); }
		public int iy() { return GetAuthScheme(); }
		public void SJ(int value) { SetAuthScheme(value); }
		public string te() { return getContentType(); }
		public IList iv() { return GetCookies(); }
		public void Jf(string name, string value) { AddCookie(name, value); }
		public int iD() { return GetFollowRedirects(); }
		public string GetFrom() { return getFrom(); }
		public void SetFrom(string value) { setFrom(value); }
		public bool IsIdle() { return getIdle(); }
		public string nW() { return GetOtherHeaders(); }
		public void ms(string value) { SetOtherHeaders(value); }
		public IList iG() { return GetParsedHeaders(); }
		public string nv() { return GetPassword(); }
		public void mt(string value) { SetPassword(value); }
		public AuthenticationInfo tB() { return GetProxy(); }
		public void lR(AuthenticationInfo value) { SetProxy(value); }
		public string GetReferer() { return getReferer(); }
		public void SetReferer(string value) { setReferer(value); }
		public long GetTransferredDataLimit() { return getTransferredDataLimit(); }
		public void SetTransferredDataLimit(long value) { setTransferredDataLimit(value); }
		public string iX() { return GetTransferredHeaders(); }
		public string nk() { return GetUser(); }
		public void mH(string value) { SetUser(value); }
	}
}
