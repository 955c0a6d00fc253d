/*
 * Holds the fixed download location for one product and credentials that callers fill in later, in
 * the same shape as the other IWebData classes.
 */
namespace XWData
{
    public class Imager : IWebData
    {
        public Imager()
        {
            this.Program = "X-Ways Imager";
            this.BaseURL = "https://www.x-ways.net/img/";
            this.CurrentVersionFilename = "xw_imager.zip";
            // The slash ending BaseURL separates it from the filename.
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
