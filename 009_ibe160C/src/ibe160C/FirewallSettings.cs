namespace ibe160C {
    // Firewall settings object behind the public Firewall; the built code only passes it around.
    internal class FirewallSettings {
    }
}
