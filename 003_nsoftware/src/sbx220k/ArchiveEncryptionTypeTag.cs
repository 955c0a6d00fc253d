namespace sbx220k {
	[jL("ArchiveEncryptionType")]
	public class ArchiveEncryptionTypeTag {
		public ArchiveEncryptionTypeTag() {}
	}
}
