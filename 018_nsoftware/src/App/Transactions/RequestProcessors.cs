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
		private bool forceClose, keepRunning, posPractice;
		private string posPracticeId = "", posVersion = "";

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
		public void OpenConnection(string appId, string appName) { Call(() => { processor.OpenConnection(appId, appName); return 0; }); }
		/// <summary>Begins a session on the company file in the given mode and gives the ticket.</summary>
		public string BeginSession(string companyFile, int mode) { return Call(() => processor.BeginSession(companyFile, mode)) ?? ""; }
		/// <summary>Sends a request on the ticket and gives the response.</summary>
		public string ProcessRequest(string ticket, string request) { return Call(() => processor.ProcessRequest(ticket, request)) ?? ""; }
		/// <summary>Ends the session of the ticket.</summary>
		public void EndSession(string ticket) { Call(() => { processor.EndSession(ticket); return 0; }); }
		/// <summary>Closes the connection.</summary>
		public void CloseConnection() { Call(() => { processor.CloseConnection(); return 0; }); }
		/// <summary>Releases the processor.</summary>
		public void ReleaseProcessor() { processor = new QuickBooks.RequestProcessor(); }
		public string GetCurrentCompanyFileName(string ticket) { return Call(() => processor.GetCurrentCompanyFileName(ticket)) ?? ""; }
		public string GetSupportedVersions(string ticket) { return Call(() => processor.MajorVersion + "." + processor.MinorVersion); }
		public short GetMajorVersion() { return processor.MajorVersion; }
		public short GetMinorVersion() { return processor.MinorVersion; }
		public int GetErrorCode() { return errorCode; }
		public string GetErrorText() { return errorText; }

		public int GetAuthFlags() { return authFlags; }
		public void SetAuthFlags(int value) { authFlags = value; }
		public bool GetForceClose() { return forceClose; }
		public void SetForceClose(bool value) { forceClose = value; }
		public int GetUserMessageMode() { return userMessageMode; }
		public void SetUserMessageMode(int value) { userMessageMode = value; }
		public int GetPersonalDataMode() { return personalDataMode; }
		public void SetPersonalDataMode(int value) { personalDataMode = value; }
		public void SetPosPracticeId(string value) { posPracticeId = value; }
		public string GetPosPracticeId() { return posPracticeId; }
		public void SetPosVersion(string value) { posVersion = value; }
		public string GetPosVersion() { return posVersion; }
		public bool GetPosPractice() { return posPractice; }
		public void SetPosPractice(bool value) { posPractice = value; }
		public bool GetKeepRunning() { return keepRunning; }
		public void SetKeepRunning(bool value) { keepRunning = value; }
	}

	internal sealed class JhY : RequestProcessorBase { }
	internal sealed class JhB : RequestProcessorBase { }
	internal sealed class JhP : RequestProcessorBase { }
}
