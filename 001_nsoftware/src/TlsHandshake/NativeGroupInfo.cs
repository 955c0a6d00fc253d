namespace TlsHandshake {
	// Absent native group record behind nsoftware.async.IPWorks.GroupInfo, written from its callers (Clone only).
	internal class NativeGroupInfo : CancellableBase {
	}
}
