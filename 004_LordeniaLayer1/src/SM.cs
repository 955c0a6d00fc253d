using System;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Collections.Generic;
using System.Reflection;

namespace Lordenia.Layer1
{
	public static class SM
	{
		public static List<string> GetApplicationPools()
		{
			List<string> pools = new List<string>();

			try
			{
				// Loading from the Windows directory's inetsrv folder throws when the management
				// library is absent, and the catch below turns that into an empty list.
				Assembly assembly = Assembly.LoadFile(Environment.GetEnvironmentVariable("windir") + @"\system32\inetsrv\Microsoft.Web.Administration.dll");
				
				if (assembly != null) 
				{
					Microsoft.Web.Administration.ServerManager mgr = new Microsoft.Web.Administration.ServerManager();

					foreach (Microsoft.Web.Administration.ApplicationPool pool in mgr.ApplicationPools)
					{
						pools.Add(pool.Name); 
					}

					mgr.Dispose();

				}
			}
			catch (Exception)
			{
			}

			// Pools read before a failure stay in the list, so a partial list can be returned.
			return pools;
		}
    }
}
