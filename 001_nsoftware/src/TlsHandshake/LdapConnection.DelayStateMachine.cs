using System;

namespace TlsHandshake {
	internal partial class LdapConnection {
		internal async System.Threading.Tasks.Task SetResultCodeFourAsync()
		{
			// Only reports status code 4; no fields are touched.
			await SetResultCodeAsync(4).ConfigureAwait(false);
		}
	}
}
