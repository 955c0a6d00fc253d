namespace nsoftware.@async.IPWorks {
	// Absent item of IPWORKS.cs's GroupInfoList, written from its callers: the public wrapper over a native group record.
	public class GroupInfo : System.ICloneable {
		private TlsHandshake.NativeGroupInfo obj;
		internal GroupInfo(TlsHandshake.NativeGroupInfo obj) { this.obj = obj; }
		internal TlsHandshake.NativeGroupInfo Unwrap() { return obj; }
		public object Clone() { return new GroupInfo((TlsHandshake.NativeGroupInfo)obj.Clone()); }
	}
}
