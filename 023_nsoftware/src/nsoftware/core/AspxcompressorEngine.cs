/*
 * Adds HTTP response compression to an ASP.NET request. OnInit or InstallFilter passes the current
 * request and response to ApplyCompression. ApplyCompression reads the Accept-Encoding header and
 * records whether deflate and gzip are offered. It then notifies the listener and wraps
 * Response.Filter in a compressing ipz60as stream, adding the matching Content-Encoding header.
 * encodingMode limits which formats may be chosen, and the browser flags reflect only the most
 * recent ApplyCompression call.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;
    using System;
    using System.Runtime.CompilerServices;

    internal class AspxcompressorEngine : ipz60i
    {
        /// <summary>
        /// Null unless the owner implements ipz60o. It is notified after the browser flags are set
        /// and before the format is chosen, so a handler can read the flags, and encodingMode is
        /// read only after it returns.
        /// </summary>
        private ipz60o listener;
        /// <summary>
        /// 0 allows either format and prefers deflate, 1 allows deflate only, 2 allows gzip only,
        /// and 3 matches neither branch, so the response is left uncompressed.
        /// </summary>
        private int encodingMode;
        /// <summary>
        /// Both flags stay false until ApplyCompression runs and are overwritten on each call.
        /// </summary>
        private bool acceptsDeflate;
        private bool acceptsGzip;
        private int compressionLevel;

        /// <summary>
        /// compressionLevel starts at 4, inside the 1..6 range enforced by SetCompressionLevel. The
        /// owner is kept as listener only if it implements ipz60o.
        /// </summary>
        public AspxcompressorEngine(object owner, object container) : base(container)
        {
            this.listener = null;
            this.encodingMode = 0;
            this.acceptsDeflate = false;
            this.acceptsGzip = false;
            this.compressionLevel = 4;
            if (owner is ipz60o)
            {
                this.listener = (ipz60o) owner;
            }
        }

        public int GetCompressionFormat()
        {
            return this.encodingMode;
        }

        public string GetBrowser()
        {
            // Returns an empty string outside a request instead of throwing.
            string str;
            if (System.Web.HttpContext.Current == null)
            {
                str = "";
            }
            else
            {
                str = System.Web.HttpContext.Current.Request.Browser.Browser;
            }
            return str;
        }

        public bool GetBrowserAcceptsDeflate()
        {
            return this.acceptsDeflate;
        }

        public bool GetBrowserAcceptsGzip()
        {
            return this.acceptsGzip;
        }

        private void ApplyCompression(System.Web.HttpRequest request, System.Web.HttpResponse response)
        {
            // Does nothing when the current filter is already an ipz60j.
            if (!(response.Filter is ipz60j))
            {
                string acceptEncoding = request.Headers.Get("Accept-Encoding");
                if (acceptEncoding == null)
                {
                    acceptEncoding = "";
                }
                // Case-insensitive substring match with no q-value parsing, so "gzip, deflate"
                // sets both flags and "deflate;q=0" still counts as accepted.
                this.acceptsDeflate = acceptEncoding.ToLower().IndexOf("deflate") != -1;
                this.acceptsGzip = acceptEncoding.ToLower().IndexOf("gzip") != -1;
                if (this.listener != null)
                {
                    this.listener.FireApplyFilter();
                }
                ipz60as compressor = new ipz60as(new object(), new object());
                compressor.a(true);
                // Example: mode 0 with both flags set takes this branch, so deflate wins. Mode 2
                // with both flags set falls through to gzip.
                if (this.acceptsDeflate && ((this.encodingMode == 0) || (this.encodingMode == 1)))
                {
                    compressor.b(ipz60as.dk);
                    response.AppendHeader("Content-Encoding", "deflate");
                    // The existing filter is passed in and wrapped, so compressed output still
                    // flows through any earlier filter.
                    response.Filter = compressor.a(response.Filter);
                }
                else if (this.acceptsGzip && ((this.encodingMode == 2) || (this.encodingMode == 0)))
                {
                    compressor.b(ipz60as.dm);
                    response.AppendHeader("Content-Encoding", "gzip");
                    response.Filter = compressor.a(response.Filter);
                }
            }
        }

        internal void OnInit(EventArgs args)
        {
            if (System.Web.HttpContext.Current != null)
            {
                this.ApplyCompression(System.Web.HttpContext.Current.Request, System.Web.HttpContext.Current.Response);
            }
        }

        public void InstallFilter()
        {
            // Throws NullReferenceException if called without a current HttpContext, unlike
            // OnInit, which checks for one.
            System.Web.HttpApplication applicationInstance = System.Web.HttpContext.Current.ApplicationInstance;
            if (applicationInstance != null)
            {
                this.ApplyCompression(applicationInstance.Request, applicationInstance.Response);
            }
        }

        public void SetCompressionFormat(int mode)
        {
            // Values outside 0..3 are ignored without error and leave the current mode unchanged.
            if ((mode >= 0) && (mode <= 3))
            {
                this.encodingMode = mode;
            }
        }

        public int GetCompressionLevel()
        {
            return this.compressionLevel;
        }

        public void SetCompressionLevel(int level)
        {
            // Clamps instead of rejecting, so 0 becomes 1 and 9 becomes 6.
            if (level < 1)
            {
                level = 1;
            }
            if (level > 6)
            {
                level = 6;
            }
            this.compressionLevel = level;
        }
    }
}
