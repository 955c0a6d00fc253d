/*
 * Supplies IWebData values for one product; every property except the settable Username and
 * Password is fixed when the constructor runs.
 */
namespace XWData
{
    public class Forensics : IWebData
    {
        public Forensics()
        {
            this.Program = "X-Ways Forensics";
            this.BaseURL = "https://www.x-ways.net/xwf/";
            this.CurrentVersionFilename = "xw_forensics.zip";
            // Plain concatenation yields BaseURL directly followed by xw_forensics.zip.
            this.ProductionFullURL = BaseURL + CurrentVersionFilename;
        }

        public string Program { get; }

        public string BaseURL { get; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string CurrentVersionFilename { get; }

        public string ProductionFullURL { get; }
    }
}
