using System;
using System.ComponentModel;
using norviNor;

namespace nsoftware.IPWorks {
	[System.ComponentModel.LicenseProviderAttribute(typeof(WebformExtraValues))]
	[System.ComponentModel.DefaultEvent("OnTransfer")]
	public partial class Webform : System.ComponentModel.Component, norviNor.Vac, norviNor.Val {
		private static readonly System.Object licenseManagerLock = new object();

		/// <summary>
		/// Returns null rather than throwing, so the constructor can call this as a plain test for
		/// a hosting context.
		/// </summary>
		private static System.Object GetHttpContext() {
			try {
				// check for HttpContext to see if this is HttpAppDomain.
				// the type may be null. Perform sanity check
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static System.Object httpCtx = null;

		/// <summary>
		/// Fallback used when no cached context is held; here it always yields null.
		/// </summary>
		private static System.Object GetHttpContextBase() {
			return null;
		}
	}
}
