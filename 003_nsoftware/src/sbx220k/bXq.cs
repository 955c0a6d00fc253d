namespace sbx220k {
	[jL("ArchiveActionType")]
	public class bXq {
		public bXq() {}
	}
}
