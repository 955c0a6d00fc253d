/*
 * Runs a target's teardown at most once: with Disposing true it calls Destroy, otherwise
 * DestroyUnmanaged only when the target implements IElDisposalTargetEx.
 */
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Numerics;

using nsoftware.SecureBlackbox;

namespace SBBaseClasses
{
	public class TElDisposalHelper
	{
		internal bool FDisposed;
		
		public TElDisposalHelper() : base()
		{
			this.FDisposed = false;
		}

		public void DisposeOfMe(IElDisposalTarget Target, bool Disposing)
		{
			// A null target leaves the flag unset, so a later call can still run.
			if (!FDisposed && Target != null)
			{
				try
				{
					if (Disposing)
					{
						Target.Destroy();
					}
					else if (!Disposing && Target is IElDisposalTargetEx)
					{
						((IElDisposalTargetEx)Target).DestroyUnmanaged();
					}
				}
				finally
				{
					// Set even when teardown throws, so a failed teardown is never retried.
					FDisposed = true;
				}
			}
		}
	}
}
