namespace sbx220k {
	[jL("ArchiveTypeEnum")]
	public class bLm {
		public bLm() {}
	}
}
