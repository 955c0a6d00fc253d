namespace sbx220k {
	[jL("FileDataSource")]
	public class FileDataSourceTag {
		public FileDataSourceTag() {}
	}
}
