/*
 * Finds the proxy for a URL through WinHTTP. ResolveProxyForUrl reads the current user's IE proxy
 * settings and opens an asynchronous session using the auto-config script they name; without one,
 * it opens a session set for automatic discovery. It prefers the proxy-resolver API: it registers
 * a static callback, starts WinHttpGetProxyForUrlEx, and polls for up to 5 seconds until the
 * callback stores a "PROXY host:port" or "SOCKS host:port" string in shared static fields. When no
 * resolver handle is created, it falls back to WinHttpGetProxyForUrl. Messages go to the log
 * buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.Threading;

namespace XmlEncryption
{
    internal sealed class WinHttpProxyResolver
    {
        [DllImport("winhttp", SetLastError = true)]
        static extern bool WinHttpGetIEProxyConfigForCurrentUser(ref IEProxyConfig config);
        [DllImport("Winhttp", SetLastError = true)]
        static extern IntPtr WinHttpOpen(
            string pszAgentW,
            uint dwAccessType,
            [MarshalAs(UnmanagedType.LPWStr)] string pszProxyW,
            [MarshalAs(UnmanagedType.LPWStr)] string pszProxyBypassW,
            uint dwFlags);
        [DllImport("winhttp", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool WinHttpGetProxyForUrl(
            IntPtr hSession,
            [MarshalAs(UnmanagedType.LPWStr)] string lpcwscUrl,
            ref AutoProxyOptions pAutoProxyOptions,
            out ProxyInfo pProxyInfo);
        [DllImport("winhttp.dll", SetLastError = true)]
        static extern bool WinHttpCloseHandle(IntPtr hInternet);


        [DllImport("winhttp", SetLastError = true)]
        static extern uint WinHttpCreateProxyResolver(IntPtr hSession, ref IntPtr phResolver);

        [DllImport("winhttp", SetLastError = true)]
        static extern bool WinHttpGetProxyForUrlEx(IntPtr hResolver,
                                                   [MarshalAs(UnmanagedType.LPWStr)] string pcwszUrl,
                                                   ref AutoProxyOptions pAutoProxyOptions,
                                                   IntPtr pContext);
        /// <summary>
        /// Shared by every call and by Callback, which runs on another thread.
        /// </summary>
        private static bool s_callbackDone = false;
        private static string s_proxyResult = "";
        private delegate void ProxyStatusCallback(IntPtr requestHandle, IntPtr context, uint status, IntPtr blob, uint blobLength);
        private static readonly ProxyStatusCallback s_statusCallback = new ProxyStatusCallback(Callback);

        [DllImport("winhttp", SetLastError = true)]
        static extern uint WinHttpGetProxyResult(IntPtr hResolver, out ProxyResult result);

        [DllImport("winhttp", SetLastError = true)]
        static extern IntPtr WinHttpSetStatusCallback(IntPtr hResolver,
                                              ProxyStatusCallback callback,
                                              uint notificationFlags,
                                              uint dwReserved);
    
        /// <summary>
        /// Runs when resolution completes or fails. It reads only the first proxy entry, stores its
        /// text in s_proxyResult, closes the resolver handle, then sets s_callbackDone for the
        /// polling loop.
        /// </summary>
        private static void Callback(IntPtr requestHandle, IntPtr context, uint status, IntPtr blob, uint blobLength)
        {
            ProxyResult result = new ProxyResult();
            try
            {
                WinHttpGetProxyResult(requestHandle, out result);
                if (result.EntryCount != 0)
                {
                    ProxyResultEntry resultValues;
                    resultValues = (ProxyResultEntry)System.Runtime.InteropServices.Marshal.PtrToStructure(result.Entries, typeof(ProxyResultEntry));
                    int iProxyType = (int)resultValues.Scheme;

                    // Schemes 1 to 3 become "PROXY host:port", 4 and any other nonzero value
                    // become "SOCKS host:port", and 0 leaves the result empty.
                    switch (iProxyType)
                    {
                        case 0:
                            break;

                        case 1:
                        case 2:
                        case 3:
                            s_proxyResult = "PROXY " + resultValues.HostName + ":" + ((short)resultValues.Port).ToString();
                            break;

                        case 4:
                        default:
                            s_proxyResult = "SOCKS " + resultValues.HostName + ":" + ((short)resultValues.Port).ToString();
                            break;
                    }
                }
            }
            finally
            {

                // The handle passed in is the resolver from ResolveProxyForUrl, so it is closed
                // here and not by the caller.
                if (requestHandle != IntPtr.Zero)
                {
                    WinHttpCloseHandle(requestHandle);
                    requestHandle = IntPtr.Zero;
                }
            }
            // Set after the handle is closed, so the waiting caller sees completion only once
            // cleanup is done.
            s_callbackDone = true;
        }
    	public static string ResolveProxyForUrl(string url, ByteBuffer log)
    	{
    		IEProxyConfig ieConfig = new IEProxyConfig();
    		string autoConfigUrl = "";
    		try
    		{
    			// A failed call leaves AutoConfigUrl null, which the check below treats like an
    			// empty string; an exception, such as winhttp failing to load, gives the same
    			// result.
    			WinHttpGetIEProxyConfigForCurrentUser(ref ieConfig);
    			autoConfigUrl = ieConfig.AutoConfigUrl;
    		}
    		catch (Exception)
    		{
    			autoConfigUrl = "";
    		}
    		AutoProxyOptions options = default(AutoProxyOptions);
    		ProxyInfo proxyInfo = default(ProxyInfo);
    		IntPtr session = IntPtr.Zero;
    		try
    		{
    			if (autoConfigUrl != null && autoConfigUrl.Length > 0)
    			{
    				log.l("System AutoConfigURL: " + autoConfigUrl);
    				// With a script URL: access type 0 (default proxy) and flag 0x10000000
    				// (WINHTTP_FLAG_ASYNC), which the resolver API needs; Flags 2 selects the
    				// configured script URL.
    				session = WinHttpOpen("", 0u, null, null, 268435456u);
    				options.Flags = 2u;
    				options.AutoConfigUrl = autoConfigUrl;
    				options.AutoDetectFlags = 0u;
    				options.AutoLogonIfChallenge = false;
    				options.Reserved = IntPtr.Zero;
    				options.ReservedFlags = 0u;
    			}
    			else
    			{
    				// Without one: access type 1 (no proxy) in a synchronous session, Flags 1 for
    				// automatic discovery, and AutoDetectFlags 3 asking both DHCP and DNS.
    				// WinHttpCreateProxyResolver needs an asynchronous session, so this branch
    				// normally ends in the WinHttpGetProxyForUrl fallback.
    				session = WinHttpOpen("", 1u, null, null, 0u);
    				options.Flags = 1u;
    				options.AutoConfigUrl = "";
    				options.AutoDetectFlags = 3u;
    				options.AutoLogonIfChallenge = true;
    				options.Reserved = IntPtr.Zero;
    				options.ReservedFlags = 0u;
    			}
    			if (session != IntPtr.Zero)
    			{

                    IntPtr intResolverHandle = IntPtr.Zero;
                    // Success is judged by whether a handle came back.
                    WinHttpCreateProxyResolver(session, ref intResolverHandle);
                    if (intResolverHandle != IntPtr.Zero)
                    {
                        // The delegate is held in a static field so it stays reachable until the
                        // callback fires, and the collector cannot free it under native code.
                        ProxyStatusCallback statusCallback = s_statusCallback;

                        // 0x01200000 asks for both the proxy-complete and the request-error
                        // notifications, so Callback runs on either outcome.
                        WinHttpSetStatusCallback(intResolverHandle, statusCallback, 0x01200000, 0);
                        // Reset after the callback is registered and just before the request, so a
                        // result left from an earlier call cannot be returned.
                        s_callbackDone = false;
                        s_proxyResult = "";
                        if (WinHttpGetProxyForUrlEx(intResolverHandle, url, ref options, IntPtr.Zero) == true)
                        {
                            // Polls every 10 ms for up to 5 seconds; on timeout the loop ends and
                            // the log notes it.
                            DateTime timeout = System.DateTime.Now.AddSeconds(5);
                            while (s_callbackDone == false && System.DateTime.Now < timeout)
                            {
                                System.Threading.Thread.Sleep(10);
                            }
                            if (s_callbackDone == false)
                            {
                                log.S("\r\nError: PACURL timeout");
                            }
                            // Returns what Callback stored, or an empty string when it found
                            // nothing or has not yet run.
                            return s_proxyResult;
                        }
                    }
                    else
                    {
                        // Used when no resolver handle exists; only a named proxy (access type 3)
                        // with a non-empty string counts.
                        if (WinHttpGetProxyForUrl(session, url, ref options, out proxyInfo) && proxyInfo.AccessType == 3u && proxyInfo.Proxy.Length > 0)
                        {
                            log.S("\r\nFound proxy for \"" + url + "\". Proxy server: " + proxyInfo.Proxy);
                            return proxyInfo.Proxy;
                        }
                    }
    				// Reached when the asynchronous request fails to start or the fallback finds
    				// no named proxy.
    				log.S("\r\nDid not find proxy for \"" + url + "\".");
    				return "";
    			}
    		}
    		finally
    		{
    			// The finally also closes the session on the early returns above.
    			if (session != IntPtr.Zero)
    			{
    				WinHttpCloseHandle(session);
    				session = IntPtr.Zero;
    			}
    		}
    		// Reached only when WinHttpOpen returns no session.
    		return "";
   	
    	}
    	/// <summary>
    	/// The layouts below mirror the WinHTTP structures they are passed to, so field order and
    	/// marshaling must match them.
    	/// </summary>
    	private struct IEProxyConfig
    	{
    		[MarshalAs(UnmanagedType.Bool)]
    		public bool AutoDetect;
    		[MarshalAs(UnmanagedType.LPWStr)]
    		public string AutoConfigUrl;
    		[MarshalAs(UnmanagedType.LPWStr)]
    		public string Proxy;
    		[MarshalAs(UnmanagedType.LPWStr)]
    		public string ProxyBypass;
    	}
    	private struct AutoProxyOptions
    	{
    		public uint Flags;
    		public uint AutoDetectFlags;
    		[MarshalAs(UnmanagedType.LPWStr)]
    		public string AutoConfigUrl;
    		public IntPtr Reserved;
    		public uint ReservedFlags;
    		public bool AutoLogonIfChallenge;
    	}
    	private struct ProxyInfo
    	{
    		public uint AccessType;
    		[MarshalAs(UnmanagedType.LPWStr)]
    		public string Proxy;
    		[MarshalAs(UnmanagedType.LPWStr)]
    		public string ProxyBypass;
    	}
        private struct ProxyResult
        {
            public uint EntryCount;
            public IntPtr Entries;
        }
        private struct ProxyResultEntry
        {
            public bool IsProxy;
            public bool IsBypass;
            public uint Scheme;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string HostName;
            public uint Port;
        }
    }
}
