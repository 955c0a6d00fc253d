/*
 * Returns the DNS server addresses of the device's currently active network as text, or an empty
 * list when they cannot be read.
 */
using Secure.Auth.Suite.Mobile.Services;
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Net;
using Java.Net;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class DNSService : IDNSService
    {
        public List<string> GetDnsList()
        {
            List<string> dns = new List<string>();

            try
            {
                ConnectivityManager connectivityManager =
                    (ConnectivityManager)global::Android.App.Application.Context.GetSystemService(Context.ConnectivityService);

                LinkProperties linkProperties = connectivityManager.GetLinkProperties(connectivityManager.ActiveNetwork);

                // Null entries are skipped. If any call throws, the catch below swallows the error
                // and the addresses collected so far are returned.
                foreach (InetAddress a in linkProperties.DnsServers)
                {
                    if (a != null)
                    {
                        dns.Add(a.HostAddress);
                    }
                }
            }
            catch (Exception)
            {
                //not supported for connection, return empty list
            }
            return dns;
        }
    }
}
