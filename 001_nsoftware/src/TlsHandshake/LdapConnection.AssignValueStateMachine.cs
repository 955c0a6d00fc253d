/*
 * Stores value as filter, clears userName, sets connected, then awaits SetResultCodeAsync with
 * code 5.
 */
using System;

namespace TlsHandshake {
	internal partial class LdapConnection {
		internal async System.Threading.Tasks.Task AssignFilterAsync( string value)
		{
			filter = value;
			userName = "";
			connected = true;
			await SetResultCodeAsync(5).ConfigureAwait(false);
		}
	}
}
