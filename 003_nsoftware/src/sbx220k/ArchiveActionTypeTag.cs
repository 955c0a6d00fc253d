namespace sbx220k {
	[jL("ArchiveActionType")]
	public class ArchiveActionTypeTag {
		public ArchiveActionTypeTag() {}
	}
}
