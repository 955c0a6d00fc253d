// Absent member of the licence utilities ibq42dc (core/ibq42dc.cs, left out of the build: its other
// halves are absent), written from its caller, the About dialog: the node id of this machine.
namespace nsoftware.core {
	internal partial class ibq42dc {
		internal static string a() {
			return System.Environment.MachineName;
		}
	}
}
