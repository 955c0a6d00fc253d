using System;

using SBCustomCertStorage;
using Messaging;

namespace EvsaVel
{
	// Minimal declarations (issue 21) of the distributed-cryptography authenticator of EvsaVel/EvsaVel.cs, which stays
	// out with its SBDCDef/SBDCSec units: the members Core.Authenticator2's "dcauth" method names. The settings are
	// held; starting or continuing an authentication raises "unsupported".
	public class TElBasicDCAuthenticator : SBBaseClasses.TSBDisposableBase
	{
		public string KeyID;
		public string KeySecret;
		public TElCustomCertStorage CertStorage;
		public int SigningCertIndex;
		public TElCustomCertStorage ServerCertStorage;
		public event TEvsaVelStartEvent OnAuthStart;

		public TElDCAsyncState StartAuthentication(byte[] Data)
		{
			throw new SBBaseClasses.ESecureBlackboxError("Distributed cryptography authentication is not supported");
		}

		public TSBAuthResult ContinueAuthentication(TElDCAsyncState State, ref TElDCAsyncState NextState, ref TElDCAuthToken AuthToken)
		{
			throw new SBBaseClasses.ESecureBlackboxError("Distributed cryptography authentication is not supported");
		}
	}

	public class TElDCAuthToken : SBBaseClasses.TSBDisposableBase
	{
	}
}
