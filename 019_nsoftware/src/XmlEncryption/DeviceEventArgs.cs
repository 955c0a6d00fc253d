/*
 * Carries a device's numeric id and active flag as event data.
 */
using System;

namespace XmlEncryption {
	internal sealed class DeviceEventArgs : EventArgs {
		public int Id;
		public bool IsActive;

		public DeviceEventArgs() {
		}
	}
}
