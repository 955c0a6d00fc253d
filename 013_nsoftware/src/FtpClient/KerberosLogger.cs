/*
 * Sends Kerberos log calls to an HttpEngine through its o method, adding a "[Kerberos]" prefix and
 * the source "Kerberos". The source argument of LogError is not used. Direction entries go out at
 * level 3. Once DetachLogger clears the engine, both log methods do nothing.
 */
namespace FtpClient
{
    internal sealed class KerberosLogger : KerberosLoggerBase
    {
        public KerberosLogger(object listener, object syncRoot, HttpEngine engine) : base(listener, syncRoot)
        {
            this.engine = engine;
        }

        private HttpEngine engine = null;

        public override void LogError(int level, string message, string source)
        {
            if (this.engine != null)
            {
                this.engine.o(level, "[Kerberos] " + message, "Kerberos");
            }
        }

        public override void LogDirection(int direction, string description)
        {
            if (this.engine != null)
            {
                this.engine.o(3, "[Kerberos] Direction: " + direction.ToString() + ", Description: " + description, "Kerberos");
            }
        }

        public void DetachLogger()
        {
            this.engine = null;
        }
    }
}
