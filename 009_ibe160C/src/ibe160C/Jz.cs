namespace ibe160C {
    // SMTP session state read back through the client's base view: the authentication mechanism
    // and the server's last reply.
    internal interface Jz {
        int d();
        string H();
    }
}
