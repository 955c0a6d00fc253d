// Written from its callers: the key storage the SSH server takes its host keys from (TElSSHServer.FKexKeyStorage);
// the first-commit storage unit is absent. A list of keys.
namespace SBSSHKeyStorage
{
	public class TElSSHCustomKeyStorage : SBBaseClasses.TSBDisposableBase
	{
		readonly System.Collections.Generic.List<TElSSHKey> FKeys = new System.Collections.Generic.List<TElSSHKey>();

		public int Add(TElSSHKey Key) { FKeys.Add(Key); return FKeys.Count - 1; }
		public void Clear() { FKeys.Clear(); }
		public int Count { get { return FKeys.Count; } }
		public TElSSHKey this[int Index] { get { return FKeys[Index]; } }
	}
}
