/*
 * A license context that always reports design-time usage, whatever the real host.
 */
using System.ComponentModel;

namespace App.Transactions {
internal class RuntimeLicenseContext : LicenseContext {
public override LicenseUsageMode UsageMode { get { return LicenseUsageMode.Designtime; } }
}
}
