namespace ibe160C {
    // Marks the AS2 engines (sender and receiver).
    internal interface rb {
    }
}
