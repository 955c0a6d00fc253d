namespace sbx220k {
	[jL("FileDataSource")]
	public class bLZ {
		public bLZ() {}
	}
}
