namespace ibe160C {
    // Marks the profile store engine.
    internal interface YJ {
    }
}
