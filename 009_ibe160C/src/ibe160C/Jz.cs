namespace ibe160C {
    // SMTP authentication settings, as the AS1 engine reads them back.
    internal interface Jz {
        int d();
    }
}
