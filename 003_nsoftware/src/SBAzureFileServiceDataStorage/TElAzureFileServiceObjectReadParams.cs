/*
 * Read parameters for an Azure file service object, adding no members beyond the base share, path
 * and signature parameters.
 */
#pragma warning disable CA1416

using System;

namespace SBAzureFileServiceDataStorage 
{
	internal class TElAzureFileServiceObjectReadParams : TElAzureFileServiceBaseParams
	{
		/// <summary>
		/// Forwards all three arguments to the base constructor in the same order.
		/// </summary>
		public TElAzureFileServiceObjectReadParams(String AShareName, String APath, String ASharedAccessSignature)
		: base(AShareName, APath, ASharedAccessSignature)
		{
		}
	} /* TElAzureFileServiceObjectReadParams */
}

#pragma warning restore CA1416
