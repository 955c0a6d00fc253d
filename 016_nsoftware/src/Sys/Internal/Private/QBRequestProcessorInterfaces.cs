// Absent classes, written from their callers in core/ibq42fz.cs: the request processor interface
// (ibq42j) and the two processors it creates (ibq42b without, ibq42a with authentication flags).
// The shipped wrappers of the COM processor (BasicRequestProcessor, AuthRequestProcessor in
// IPWorks.QBIntegrationManager.cs) are out of the build; with no COM server here, these hand every
// call on to the QuickBooks stand-in (stubs/QuickBooks). A failure is kept as an error code (s()).
namespace nsoftware.core.qbrputil {
	internal interface ibq42j {
		void g();
		void h(j2cs.ibq42d applicationId, j2cs.ibq42d applicationName);
		j2cs.ibq42d i(j2cs.ibq42d companyFile, int mode);
		j2cs.ibq42d j(j2cs.ibq42d ticket, j2cs.ibq42d request);
		void k(j2cs.ibq42d ticket);
		void l();
		j2cs.ibq42d m(j2cs.ibq42d ticket);
		short n();
		short o();
		void p(int authFlags);
		int q();
		j2cs.ibq42d r();
		int s();
	}

	internal class ibq42b : ibq42j {
		private readonly QuickBooks.RequestProcessor processor = new QuickBooks.RequestProcessor();
		private int errorCode;
		private j2cs.ibq42d errorText = j2cs.ibq42d.a("");

		private T Call<T>(System.Func<T> call, T failed) {
			try {
				return call();
			}
			catch (System.Runtime.InteropServices.COMException ex) {
				errorCode = ex.ErrorCode;
				errorText = j2cs.ibq42d.a(ex.Message);
				return failed;
			}
		}

		public void g() { errorCode = 0; }
		public void h(j2cs.ibq42d applicationId, j2cs.ibq42d applicationName) {
			Call(() => { processor.OpenConnection(j2cs.ibq42d.a(applicationId), j2cs.ibq42d.a(applicationName)); return 0; }, 0);
		}
		public j2cs.ibq42d i(j2cs.ibq42d companyFile, int mode) {
			return Call(() => j2cs.ibq42d.a(processor.BeginSession(j2cs.ibq42d.a(companyFile), mode)), j2cs.ibq42d.a(""));
		}
		public j2cs.ibq42d j(j2cs.ibq42d ticket, j2cs.ibq42d request) {
			return Call(() => j2cs.ibq42d.a(processor.ProcessRequest(j2cs.ibq42d.a(ticket), j2cs.ibq42d.a(request))), j2cs.ibq42d.a(""));
		}
		public void k(j2cs.ibq42d ticket) { Call(() => { processor.EndSession(j2cs.ibq42d.a(ticket)); return 0; }, 0); }
		public void l() { Call(() => { processor.CloseConnection(); return 0; }, 0); }
		public j2cs.ibq42d m(j2cs.ibq42d ticket) {
			return Call(() => j2cs.ibq42d.a(processor.GetCurrentCompanyFileName(j2cs.ibq42d.a(ticket))), j2cs.ibq42d.a(""));
		}
		public short n() { return Call(() => processor.MajorVersion, (short) -1); }
		public short o() { return Call(() => processor.MinorVersion, (short) -1); }
		public virtual void p(int authFlags) { }
		public virtual int q() { return 0; }
		public j2cs.ibq42d r() { return errorText; }
		public int s() { return errorCode; }
	}

	internal class ibq42a : ibq42b {
		private int authFlags;

		public override void p(int authFlags) { this.authFlags = authFlags; }
		public override int q() { return authFlags; }
	}
}
