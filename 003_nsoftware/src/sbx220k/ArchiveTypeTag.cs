namespace sbx220k {
	[jL("ArchiveTypeEnum")]
	public class ArchiveTypeTag {
		public ArchiveTypeTag() {}
	}
}
