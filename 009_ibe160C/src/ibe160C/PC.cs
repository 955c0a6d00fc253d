namespace ibe160C {
    // Marks the engines that receive AS2 messages.
    internal interface PC {
    }
}
