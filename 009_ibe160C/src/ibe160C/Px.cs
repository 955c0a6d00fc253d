namespace ibe160C {
    // Events of the SMTP client (SmtpEngine) that only the Smtp component and the AS1 engine receive.
    internal interface Px : PJ {
        void FireExpand(string address);
    }
}
