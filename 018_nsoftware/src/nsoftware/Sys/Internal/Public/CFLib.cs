using App.Transactions;

namespace nsoftware.Sys.Internal.Public {
/// <summary>
/// Hidden from editor completion lists as well as being internal.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class CFLib 
{
	/// <summary>
	/// Returns true if CF functions can be called
	/// </summary>
	public static bool IsCFAvailable() 
	{
		return OP.T();
	}

	/// <summary>
	///  Verifies that a client certificate chain is valid.
	/// </summary>
	public static int ClientTrustEvaluate(params byte[][] certs) 
	{
		// Same as TrustEvaluate(false, null, certs): a client chain is checked with no hostname.
		return OP.P(false, null, certs);
	}

	/// <summary>
	///  Verifies a certificate chain, either server or client.
	/// </summary>
	public static int TrustEvaluate(bool server, string hostname, params byte[][] certs) 
	{
        return OP.P(server, hostname, certs);
	}

	/// <summary>
	///  Returns the current proxy host and port to use for connecting to the given URL.
	/// </summary>
	public static void GetMacProxy(string url, ref string proxyHost, ref int proxyPort) 
	{
        // proxyHost and proxyPort are ref parameters, so the caller must assign both before the
        // call.
        OP.s(url, ref proxyHost, ref proxyPort);
	}
}
} // end of namespace
