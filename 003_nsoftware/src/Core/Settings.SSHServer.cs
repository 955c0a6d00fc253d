/*
 * Pushes socket and host key settings onto a simple SSH server object, and hands full server
 * configuration to a settings object's own Apply method.
 */
using SBUtils;
using SBSSHServer;
using SBSSHKeyStorage;

namespace Core
{
	public class SettingsApplier
	{
		public static void ApplySettings(SBSimpleSSHServer.TElSimpleSSHServer Server, SocketSettingsStore SocketSettings, SSHKeyList2 Keys)
		{
			Server.SocketTimeout = SocketSettings.Timeout;
			Server.UseIPv6 = SocketSettings.UseIPv6;
			Server.IncomingSpeedLimit = SocketSettings.IncomingSpeedLimit;
			Server.OutgoingSpeedLimit = SocketSettings.OutgoingSpeedLimit;
			// If Keys is null the storage keeps its old keys. An empty list clears the storage and
			// adds nothing, because the loop bound is then -1. Otherwise the keys are added in
			// list order.
			if (Keys != null && Server.KeyStorage != null)
			{
				Server.KeyStorage.Clear();
				int num2;
				int num = Keys.Count - 1;
				for (num2 = 0; num2 <= num; num2++)
				{
					Server.KeyStorage.Add(Keys[num2].NativeKey);
				}
			}
		}
		public static void ApplySSHServerSettings(TElSSHServer Server, SshSettings Settings)
		{
			// A null server or null settings makes the call a no-op rather than an error.
			if (Server == null || Settings == null)
				return;
			Settings.Apply(Server);
		}
	}
}
