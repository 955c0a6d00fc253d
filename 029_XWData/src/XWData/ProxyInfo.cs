/*
 * Holds proxy settings as immutable values and checks them by making one HTTP request through the
 * configured proxy.
 */
namespace XWData
{
    public class ProxyInfo
    {
        public ProxyInfo(string server, int port, string username, string password)
        {
            Server = server;
            Port = port;
            Username = username;
            Password = password;
        }

        public string Server { get; }
        public string Username { get; }
        public string Password { get; }
        public int Port { get; }

        /// <summary>
        /// Returns true once Get finishes; if Get throws, the exception propagates out, so callers
        /// see failure as an exception rather than false.
        /// </summary>
        public bool Test()
        {
            new nsoftware.GardeLia.Http()
            {
                Proxy =
                {
                    AutoDetect = true,
                    User = Username,
                    Password = Password,
                    Port = Port,
                    Server = Server,
                    SSL = nsoftware.GardeLia.ProxySSLTypes.psAutomatic
                }
            }.Get("https://www.google.com");

            return true;
        }
    }
}
