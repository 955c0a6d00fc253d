namespace ibe160C {
    // Events the mail clients (SmtpEngine, HtmlMailerEngine) raise on their owner (Smtp, Htmlmailer, the AS1 engine).
    internal interface PJ {
        void FireError(int code, string description);
        void FirePITrail(int direction, string text);
        void FireTransfer(int direction, long bytesTransferred, int percentDone);
    }
}
