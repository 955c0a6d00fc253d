/*
 * Sets userName and a filter taken from baseDn, awaits code 5, then clears userName even if that
 * throws.
 */
using System;

namespace TlsHandshake {
	internal partial class LdapConnection {
		internal async System.Threading.Tasks.Task AssignUserNameAsync( string value)
		{
			userName = value;
			filter = ExtractAttributeValue(baseDn);
			connected = true;
			try {
				await SetResultCodeAsync(5).ConfigureAwait(false);
			}
			finally {
				userName = "";
			}
		}
	}
}
