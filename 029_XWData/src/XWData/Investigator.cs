/*
 * Gives IWebData callers a product name, download URL and credential slots; only Username and
 * Password can change after construction, and both begin as null.
 */
namespace XWData
{
    public class Investigator : IWebData
    {
        public Investigator()
        {
            this.Program = "X-Ways Investigator";
            this.BaseURL = "https://www.x-ways.net/xwi/";
            this.CurrentVersionFilename = "xw_investigator.zip";
            // The full URL is BaseURL plus xw_investigator.zip.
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
