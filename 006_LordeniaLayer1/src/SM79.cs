/*
 * Collects the names of IIS application pools through Microsoft.Web.Administration, returning an
 * empty list if that assembly is unavailable or any step throws.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Collections.Generic;

namespace Lordenia.Layer1
{
	public static class SM79
	{
		//#######################################################################
		//
		//	GetApplicationPools
		//
		public static List<string> GetApplicationPools()
		{
			List<string> poolNames = new List<string>();

			try
			{
				// LoadWithPartialName returns null when no match is found, so the check below
				// skips the query instead of throwing.
				Assembly MicrosoftWebAdministration = Assembly.LoadWithPartialName("Microsoft.Web.Administration");

				if(MicrosoftWebAdministration != null)
				{
					Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager();

					foreach(Microsoft.Web.Administration.ApplicationPool pool in serverManager.ApplicationPools)
					{
						poolNames.Add(pool.Name);
					}

					serverManager.Dispose();
				}
			}
			catch(Exception)
			{
			}

			// Names added before an exception are kept, so the list may be partial.
			return poolNames;
		} //GetApplicationPools
		//#######################################################################

	} //SM79
}
