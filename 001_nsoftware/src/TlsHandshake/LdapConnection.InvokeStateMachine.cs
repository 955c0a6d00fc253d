/*
 * Calls _JEA synchronously, and any exception it throws surfaces through the returned task.
 */
namespace TlsHandshake {
	internal partial class LdapConnection {
		internal async System.Threading.Tasks.Task InvokeAsync()
		{
			 _JEA();
		}
	}
}
