/*
 * Holds one parsed key bag together with its local key id and friendly name.
 */
using System;

namespace KerberosClient
{
	class KeyEntry
	{
		internal PlainKeyBag Pkcs8Key;
		internal String LocalKeyId = "";
		internal String FriendlyName = "";
		internal KeyInfoBag KeyInfo;
		
		public KeyEntry()
		{
		}
	}
}
