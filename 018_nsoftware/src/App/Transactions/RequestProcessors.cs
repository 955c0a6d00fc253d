// Written from their callers (absent from the part): the request-processor objects RequestSession
// drives (JhY for qbXML before 3.0, JhB from 3.0 on, JhP for point of sale). Each hands its calls to
// the QuickBooks request processor (here the stand-in in stubs/QuickBooks) and keeps the error of
// the last call as a code and a text, as the session reads them.
using System;
using System.Runtime.InteropServices;

namespace App.Transactions {
	internal class RequestProcessorBase : IConfigStore {
		private QuickBooks.RequestProcessor processor = new QuickBooks.RequestProcessor();
		private int errorCode;
		private string errorText = "";
		private int authFlags, userMessageMode, personalDataMode, retries;
		private bool forceClose, running, loaded;
		private string host = "", path = "";

		private T Call<T>(Func<T> call) {
			errorCode = 0;
			errorText = "";
			try {
				return call();
			}
			catch (COMException ex) {
				errorCode = ex.ErrorCode;
				errorText = ex.Message;
			}
			catch (Exception ex) {
				errorCode = -1;
				errorText = ex.Message;
			}
			return default(T);
		}

		/// <summary>Opens the connection (application id, application name).</summary>
		public void SetValue(string appId, string appName) { Call(() => { processor.OpenConnection(appId, appName); return 0; }); }
		/// <summary>Begins a session on the company file in the given mode and gives the ticket.</summary>
		public string GetStringAt(string companyFile, int mode) { return Call(() => processor.BeginSession(companyFile, mode)) ?? ""; }
		/// <summary>Sends a request on the ticket and gives the response.</summary>
		public string GetValueOr(string ticket, string request) { return Call(() => processor.ProcessRequest(ticket, request)) ?? ""; }
		/// <summary>Ends the session of the ticket.</summary>
		public void SetKey(string ticket) { Call(() => { processor.EndSession(ticket); return 0; }); }
		/// <summary>Closes the connection.</summary>
		public void ClearConfig() { Call(() => { processor.CloseConnection(); return 0; }); }
		/// <summary>Releases the processor.</summary>
		public void ResetConfig() { processor = new QuickBooks.RequestProcessor(); }
		public string GetKeyName(string ticket) { return Call(() => processor.GetCurrentCompanyFileName(ticket)) ?? ""; }
		public string GetLabel(string ticket) { return Call(() => processor.MajorVersion + "." + processor.MinorVersion); }
		public short GetShortA() { return processor.MajorVersion; }
		public short GetShortB() { return processor.MinorVersion; }
		public int GetCount() { return errorCode; }
		public string GetText() { return errorText; }

		public int GetMax() { return authFlags; }
		public void SetMax(int value) { authFlags = value; }
		public bool IsFlagEnabled() { return forceClose; }
		public void SetFlagEnabled(bool value) { forceClose = value; }
		public int GetTimeout() { return userMessageMode; }
		public void SetTimeout(int value) { userMessageMode = value; }
		public int GetRetries() { return personalDataMode; }
		public void SetRetries(int value) { personalDataMode = value; }
		public void SetHost(string value) { host = value; }
		public string GetHost() { return host; }
		public void SetPath(string value) { path = value; }
		public string GetPath() { return path; }
		public bool IsLoaded() { return loaded; }
		public void SetLoaded(bool value) { loaded = value; }
		public bool IsRunning() { return running; }
		public void SetRunning(bool value) { running = value; }
	}

	internal sealed class JhY : RequestProcessorBase { }
	internal sealed class JhB : RequestProcessorBase { }
	internal sealed class JhP : RequestProcessorBase { }
}
