/*
 * Holds an active-process counter, starting at 0, plus an empty object list and an empty binary
 * string.
 */
namespace nsoftware.IPWorksEncrypt {
	internal sealed class KeyringCompoundData : DataEntity {
		public int ActiveProcessesCount;
		public ObjectList ProcessListResult = new ObjectList();
		public BinaryStringData ProcessResult = new BinaryStringData();
		public KeyringCompoundData() {
			ActiveProcessesCount = 0;
		}
	}
}
