/*
 * Wraps one DNS client together with its address and a count of current users. Acquire hands out
 * the client and adds one user. Release removes one user and frees the client once no users
 * remain, unless the caller asks to keep it. Destroy frees the client whatever the count.
 */
using SBDNSCommon;
using SBUtils;
using SBBaseClasses;
using SBRR;

#pragma warning disable CS0219, CS0162


namespace SBDNSSEC
{
	internal class TElDNSClientPoolEntry : TSBDisposableBase
	{
		protected internal string FAddress;
		protected internal TElCustomDNSClient FClient;
		protected internal int FRefs;

		public TElDNSClientPoolEntry(TElCustomDNSClient AClient)
		{
			FAddress = AClient.Address;
			FClient = AClient;
			FRefs = 0;
		}

		public override void Destroy()
		{
			object client = FClient;
			SBUtils.__Global.FreeAndNil(ref client);
			FClient = (TElCustomDNSClient)client;
			SBUtils.__Global.ReleaseString(ref FAddress);
			base.Destroy();
		}

		public TElCustomDNSClient Acquire()
		{
			TElCustomDNSClient result;
			result = FClient;
			if (FClient != null)
			{
				FRefs ++;
			}
			return result;
		}

		public bool Release(bool KeepClient)
		{
			bool result;
			result = false;
			if (FClient == null)
			{
				return result;
			}
			// This guard keeps an extra Release from pushing the count below zero.
			if (FRefs > 0)
			{
				FRefs --;
			}
			// Returns true only when the client is freed here. For example, one Acquire followed
			// by Release(false) frees it and returns true.
			result = FRefs == 0 && !KeepClient;
			if (result)
			{
				object client = FClient;
				SBUtils.__Global.FreeAndNil(ref client);
				FClient = (TElCustomDNSClient)client;
			}
			return result;
		}
		public string Address { get => FAddress; }
		public TElCustomDNSClient Client { get => FClient; }
		public int Refs { get => FRefs; }
	}

}
