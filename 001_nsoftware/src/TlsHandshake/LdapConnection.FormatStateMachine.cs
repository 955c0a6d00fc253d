/*
 * Normalises filter text into Formatted, then awaits result code 3.
 */
using System;

namespace TlsHandshake {
	internal partial class LdapConnection {
		internal async System.Threading.Tasks.Task FormatFilterAsync( string text)
		{
			// For example, null gives "", "cn=x" becomes "(cn=x)", and "(cn=x)" stays unchanged.
			if (text == null) Formatted = "";
			else if (!(text.StartsWith("(", StringComparison.Ordinal) && text.EndsWith(")", StringComparison.Ordinal))) Formatted = "("+text+")";
			else Formatted = text;
			await SetResultCodeAsync(3).ConfigureAwait(false);
		}
	}
}
