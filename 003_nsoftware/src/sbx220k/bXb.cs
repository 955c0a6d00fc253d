namespace sbx220k {
	[jL("ArchiveEncryptionType")]
	public class bXb {
		public bXb() {}
	}
}
