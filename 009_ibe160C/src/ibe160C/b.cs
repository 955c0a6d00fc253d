namespace ibe160C {
    // Licence data a provider may hand to a Y licence; none is ever issued here.
    internal sealed class b {
    }
}
