using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous CalDAV component creates (new CalDAVEngine(component, syncObj)), written from its calls.
	// No shipped CalDAV engine exists, so each member drives the built CertificateTools.CalendarClient member with the
	// same job, and the client's events are relayed to the component's ICalendarEvents.
	internal class CalDAVEngine : AsyncHttpEngineBase<CertificateTools.CalendarClient, ICalendarEvents>, CertificateTools.ICalendarEvents {
		internal CalDAVEngine(object owner, object context) : base(owner, context, (listener, syncRoot) => new CertificateTools.CalendarClient(listener, syncRoot)) { }

		public object getSyncObject() { return eng.GetSyncRoot(); }
		public void setSyncObject(object value) { eng.SetSyncRoot(value); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public new void SetLastError(MailException error) { PassEventError(error); }

		// HTTP and connection settings under this component's own names (the shared ones are in AsyncHttpEngineBase).
		public string GetAuthorization() { return eng.GetAuthorization(); }
		public bool GetConnected() { return eng.IsOpen(); }
		public CertificateTools.FirewallSettings get_Firewall() { return eng.GetFirewallSettings(); }
		public void set_Firewall(CertificateTools.FirewallSettings value) { Run(() => eng.SetFirewallSettings(value)); }
		public int GetFollowRedirects() { return eng.GetFollowRedirects(); }
		public void SetFollowRedirects(int value) { Run(() => eng.SetFollowRedirects(value)); }
		public bool GetIdle() { return eng.IsIdle(); }
		public string GetOtherHeaders() { return eng.GetOtherHeaders(); }
		public void SetOtherHeaders(string value) { Run(() => eng.SetOtherHeaders(value)); }
		public System.Collections.ArrayList GetParsedHeaders() { return GetHeaders(); }
		public CertificateTools.ProxyConfiguration get_Proxy() { return eng.GetProxySettings(); }
		public void set_Proxy(CertificateTools.ProxyConfiguration value) { Run(() => eng.SetProxySettings(value)); }
		public CertificateTools.Certificate2 get_SSLAcceptServerCert() { return eng.GetSSLAcceptServerCert(); }
		public void set_SSLAcceptServerCert(CertificateTools.Certificate2 value) { Run(() => eng.SetSSLAcceptServerCert(value)); }
		public CertificateTools.Certificate2 get_SSLCert() { return eng.GetSSLCert(); }
		public void set_SSLCert(CertificateTools.Certificate2 value) { Run(() => eng.SetSSLCert(value)); }
		public CertificateTools.Certificate2 get_SSLServerCert() { return eng.GetSSLServerCert(); }
		public string GetUser() { return eng.GetUsername(); }
		public void SetUser(string value) { Run(() => eng.SetUsername(value)); }
		public string GetURL() { return eng.GetUrl(); }

		// The event's iCalendar fields and the calendar records.
		public Asn1Support.ObjectList GetAlarms() { return eng.GetAlarms(); }
		public Asn1Support.ObjectList GetCalendars() { return eng.GetCalendars(); }
		public Asn1Support.ObjectList GetCustomProperties() { return eng.GetCustomProperties(); }
		public Asn1Support.ObjectList GetFreeBusy() { return eng.GetFreeBusy(); }
		public CertificateTools.ComponentBinding get_LockProperties() { return eng.GetHost2(); }
		public void set_LockProperties(CertificateTools.ComponentBinding value) { eng.SetHost(value); }
		public CertificateTools.ContactRecord get_Recurrence() { return eng.GetRecurrence(); }
		public void set_Recurrence(CertificateTools.ContactRecord value) { eng.SetRecurrence(value); }
		public CertificateTools.CalendarEventItem get_ReportFilter() { return eng.GetReportFilter(); }
		public void set_ReportFilter(CertificateTools.CalendarEventItem value) { eng.SetReportFilter(value); }
		public CertificateTools.TimeZoneComponent get_Timezone() { return eng.GetTimeZone(); }
		public void set_Timezone(CertificateTools.TimeZoneComponent value) { eng.SetTimeZone(value); }
		public string GetAttendees() { return eng.GetAttendees(); }
		public void SetAttendees(string value) { Run(() => eng.SetAttendees(value)); }
		public string GetCategories() { return eng.GetCategories(); }
		public void SetCategories(string value) { Run(() => eng.SetCategories(value)); }
		public string GetClassification() { return eng.GetClassification(); }
		public void SetClassification(string value) { Run(() => eng.SetClassification(value)); }
		public string GetCompleted() { return eng.GetCompleted(); }
		public void SetCompleted(string value) { Run(() => eng.SetCompleted(value)); }
		public string GetDescription() { return eng.GetDescription(); }
		public void SetDescription(string value) { Run(() => eng.SetDescription(value)); }
		public string GetDueDate() { return eng.GetDue(); }
		public void SetDueDate(string value) { Run(() => eng.SetDue(value)); }
		public string GetDuration() { return eng.GetDuration(); }
		public void SetDuration(string value) { Run(() => eng.SetDuration(value)); }
		public string GetEndDate() { return eng.GetDtEnd(); }
		public void SetEndDate(string value) { Run(() => eng.SetDtEnd(value)); }
		public string GetETag() { return eng.GetEtagValue(); }
		public void SetETag(string value) { Run(() => eng.SetEtag(value)); }
		public int GetEventType() { return eng.GetEventType(); }
		public void SetEventType(int value) { Run(() => eng.SetEventType(value)); }
		public string GetLastModified() { return eng.GetLastModified(); }
		public void SetLastModified(string value) { Run(() => eng.SetLastModified(value)); }
		public string GetLocation() { return eng.GetLocation(); }
		public void SetLocation(string value) { Run(() => eng.SetLocation(value)); }
		public string GetOrganizer() { return eng.GetOrganizer(); }
		public void SetOrganizer(string value) { Run(() => eng.SetOrganizer(value)); }
		public int GetPriority() { return eng.GetPriority(); }
		public void SetPriority(int value) { Run(() => eng.SetPriority(value)); }
		public string GetRelatedTo() { return eng.GetRelatedTo(); }
		public void SetRelatedTo(string value) { Run(() => eng.SetRelatedTo(value)); }
		public int GetSequence() { return eng.GetSequence(); }
		public void SetSequence(int value) { Run(() => eng.SetSequence(value)); }
		public string GetStartDate() { return eng.GetDtStart(); }
		public void SetStartDate(string value) { Run(() => eng.SetDtStart(value)); }
		public string GetStatus() { return eng.GetStatus(); }
		public void SetStatus(string value) { Run(() => eng.SetStatus(value)); }
		public string GetSummary() { return eng.GetSummary(); }
		public void SetSummary(string value) { Run(() => eng.SetSummary(value)); }
		public string GetTimestamp() { return eng.GetDtStamp(); }
		public void SetTimestamp(string value) { Run(() => eng.SetDtStamp(value)); }
		public string GetTransparency() { return eng.GetTransparency(); }
		public void SetTransparency(string value) { Run(() => eng.SetTransparency(value)); }
		public string GetUID() { return eng.GetUid(); }
		public void SetUID(string value) { Run(() => eng.SetUid(value)); }

		// The methods.
		public async Task AddCookieA(string name, string value) { Run(() => eng.AddCookie(name, value)); }
		public async Task AddCustomPropertyA(string name, string value) { Run(() => eng.AddCustomProperty(name, value)); }
		public async Task<string> ConfigA(string text) { return Run(() => eng.Config(text)); }
		public async Task CopyEventA(string source, string destination) { Run(() => eng.SendRawRequest(source, destination)); }
		public async Task CreateCalendarA(string url, string displayName, string description) { Run(() => eng.CreateCalendar(url, displayName, description)); }
		public async Task CreateEventA(string url) { Run(() => eng.PutEvent(url)); }
		public async Task DeleteCalendarA(string url) { Run(() => eng.GetRaw(url)); }
		public async Task DeleteEventA(string url) { Run(() => eng.GetResource(url)); }
		public async Task DoEventsA() { Run(() => eng.DoEvents()); }
		public async Task<string> ExportICSA() { return Run(() => eng.ExportCalendar()); }
		public async Task GetCalendarOptionsA(string url) { Run(() => eng.RequestOptions(url)); }
		public async Task GetCalendarReportA(string url) { Run(() => eng.ReportCalendar(url)); }
		public async Task GetEventA(string url) { Run(() => eng.FetchEvent(url)); }
		public async Task GetFreeBusyReportA(string url) { Run(() => eng.FreeBusyReport(url)); }
		public async Task ImportICSA(string calendarData) { Run(() => eng.SetCalendarData(calendarData)); }
		public async Task InterruptA() { Run(() => eng.CancelRequest()); }
		public async Task ListCalendarsA(string baseUrl) { Run(() => eng.ListCalendars(baseUrl)); }
		public async Task LockCalendarA(string url) { Run(() => eng.PostXmlRequest(url)); }
		public async Task MoveEventA(string source, string destination) { Run(() => eng.SendRawBody(source, destination)); }
		public async Task ResetA() { Run(() => eng.Reset()); }
		public async Task SendCustomRequestA(string method, string url, string body) { Run(() => eng.SendRequest(url, method, body)); }
		public async Task UnLockCalendarA(string url) { Run(() => eng.PostXml(url)); }
		public async Task UpdateCalendarA(string url, int index) { Run(() => eng.UpdateCalendar(url, index)); }
		public async Task UpdateEventA(string url) { Run(() => eng.SendEvent(url)); }

		public void FireEventDetails(string resourceURI, string responseStatus, string ETag, string calendarData, string summary) { Relay(component?.FireEventDetails(resourceURI, responseStatus, ETag, calendarData, summary, Token)); }
		public void FireFreeBusy(string busyType, string busyRange) { Relay(component?.FireFreeBusy(busyType, busyRange, Token)); }
		public void FireConnected(int statusCode, string description) { Relay(component?.FireConnected(statusCode, description, Token)); }
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Relay(component?.FireConnectionStatus(connectionEvent, statusCode, description, Token)); }
		public void FireDisconnected(int statusCode, string description) { Relay(component?.FireDisconnected(statusCode, description, Token)); }
		public void FireEndTransfer(int direction) { Relay(component?.FireEndTransfer(direction, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireHeader(string field, string value) { Relay(component?.FireHeader(field, value, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component?.FireLog(logLevel, message, logType, Token)); }
		public void FireRedirect(string location, bool[] accept) { Relay(component?.FireRedirect(location, accept, Token)); }
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) { Relay(component?.FireSetCookie(name, value, expires, domain, path, secure, Token)); }
		public void FireStartTransfer(int direction) { Relay(component?.FireStartTransfer(direction, Token)); }
		public void FireStatus(string HTTPVersion, int statusCode, string description) { Relay(component?.FireStatus(HTTPVersion, statusCode, description, Token)); }
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { Relay(component?.FireTransfer(direction, bytesTransferred, percentDone, text, Token)); }
	}
}
