/*
 * Holds the lazily created shared PIV card crypto provider and a helper that strips leading zero
 * bytes. The provider is built once under the global lock, then registered as a global object.
 */
using System;
using SBUtils;
using SBStrUtils;

namespace SBCryptoProvCardPIV
{
using SBCryptoProv;
	public static class __Global
	{
		/// <summary>
		/// Double-checked creation: the outer test skips the lock once the instance exists, and the
		/// inner test stops two threads that both saw null from each building a provider.
		/// </summary>
		public static SBCryptoProv.TElCustomCryptoProvider PIVCardCryptoProvider()
		{
			if (ProviderInstance == null) {
				SBUtils.__Global.AcquireGlobalLock();
				
				try
				{
					if (ProviderInstance == null) 
				{
						ProviderInstance = new TElPIVCardCryptoProvider((TElCustomCryptoProviderOptions) null);
						SBUtils.__Global.RegisterGlobalObject(ProviderInstance, 201, null);
					}
				}
				finally { SBUtils.__Global.ReleaseGlobalLock(); }
				
			}
			return ProviderInstance;
		}
		internal static SBCryptoProv.TElCustomCryptoProvider ProviderInstance;
		
		
		/// <summary>
		/// Drops leading 0x00 bytes but always returns at least one byte. For example {0,0,5} gives
		/// {5}, while {0,0}, an empty array or null gives {0}.
		/// </summary>
		internal static byte[] TrimLeadingZeros(byte[] Data)
		{
			int Index = 0;
			while (Index < ((byte[]) Data == null ? 0 : ((byte[]) Data).Length)) 
			{
				if (Data[Index] == 0) Index++; else 
				break;
			}
			byte[] Result = SBStrUtils.__Global.Copy(Data, Index, ((byte[]) Data == null ? 0 : ((byte[]) Data).Length) - Index);
			if (((byte[]) Result == null ? 0 : ((byte[]) Result).Length) == 0) 
			{
				SBUtils.__Global.SetLength(ref Result, 1);
				Result[0] = 0;
			}
			return Result;
		}
	}
}
