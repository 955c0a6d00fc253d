using System;
using SBBaseClasses;
using SBHTTPSClient;
using SBMD;
using System.IO;
using SBOCSPClient;
using SBUtils;
using SBStreams;
using SBStrUtils;
using SBDumper;
using Array = System.Array;

namespace SBHTTPOCSPClient
{
	/// <summary>
	/// The TElHTTPOCSPClient class implements the OCSP client which can retrieve OCSP responses via HTTP.
	/// </summary>
	public class TElHTTPOCSPClient : TElOCSPClient
	{
		/// <summary>
		/// Supplied by the caller. Destroy only clears the reference and never frees the client.
		/// </summary>
		protected internal TElHTTPSClient FHTTPClient;

		protected internal void SetHTTPClient(TElHTTPSClient Value)
		{
			if (FHTTPClient != Value)
			{
				FHTTPClient = Value;
			}
		}

		/// <summary>
		/// Destroys the component.
		/// </summary>
		/// <remarks>
		/// Never call the Destroy method directly in your code. Use the Free method to destroy the component.
		/// </remarks>
		public override void Destroy()
		{
			FHTTPClient = null;
			base.Destroy();
		}

		/// <summary>
		/// Checks if this client supports the specified URI.
		/// </summary>
		public override bool SupportsLocation(string URI)
		{
			string S;

			S = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(URI));

			return (SBStrUtils.__Global.StringStartsWith(S, "http://", true) || SBStrUtils.__Global.StringStartsWith(S, "https://", true));
		}

		/// <summary>
		/// Performs the actual OCSP request, filling reply buffer.
		/// </summary>
		public override int PerformRequest(ref short ServerResult, ref byte[] Reply)
		{
      byte[] Buffer = null;

        // Failures are reported as nonzero return codes rather than exceptions.
        if ((URL == null || URL.Length == 0) || FHTTPClient == null)
        {
          return 79877;
        }

        try
        {
          int result = CreateRequest(ref Buffer);
          // A nonzero result from CreateRequest is passed straight back, and no HTTP call is made.
          if (result != 0)
          {
            return result;
          }

          MemoryStream ms = new MemoryStream();
          try
          {
            FHTTPClient.RequestParameters.ContentType = "application/ocsp-request";
            FHTTPClient.OutputStream = ms;

            int code;
            try
            {
              code = FHTTPClient.Post(FURL, Buffer);
            }
            catch(SBHTTPSClient.EElHTTPSConnectionShutdownError E)
            {
              // A shut-down connection becomes a return code. Other exceptions from Post
              // propagate.
              if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
              {
                SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient",
                  "SBHTTPOCSPClient", "TElHTTPOCSPClient", "PerformRequest", E);
              }

              return 79878;
            }
            
            if (code != 200)
            {
              return 79882;
            }

            // A missing Content-Type header is accepted. When present, it must equal one of the
            // two media types, ignoring case.
            string contType = FHTTPClient.GetHeaderByName(FHTTPClient.ResponseHeaders, "Content-Type");
            if (((contType != null) && !contType.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("APPLICATION/OCSP-REPLY"))
                && !contType.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("APPLICATION/OCSP-RESPONSE"))
            {
              return 79875;
            }

            // Reply is sized to the whole body. An empty body counts as an invalid reply.
            SBUtils.__Global.SetLength(ref Reply, (int)SBStreams.__Global.StreamSize(ms));
            if (Reply == null || Reply.Length == 0)
            {
              return 79875;
            }

            // Writing left the position at the end, so the stream is rewound before copying into
            // Reply.
            ms.Position = 0;
            ms.Read(Reply, 0, Reply == null ? 0 : Reply.Length);

            // process response
            return ProcessReply(Reply, ref ServerResult);
          }
          finally
          {
            object __tempObject0 = ms;
            SBUtils.__Global.FreeAndNil(ref __tempObject0);
            ms = (System.IO.MemoryStream)__tempObject0;
            // Detaches the stream being freed so the shared client keeps no reference to it.
            FHTTPClient.OutputStream = null;
          }
        }
        finally
        {
          // The encoded request buffer is released on every exit path, including early returns.
          SBUtils.__Global.ReleaseArray(ref Buffer);
        }
    }

    /// <summary>
    /// Access to the associated HTTP client component.
    /// </summary>
    public TElHTTPSClient HTTPClient
		{
			get
			{
				return FHTTPClient;
			}

			set
			{
				SetHTTPClient(value);
			}
		}

		/// <summary>
		/// Initializes the component.
		/// </summary>
		/// <param name="AOwner">
		/// The owner of this component (the entity which will destroy this component when needs be).
		/// </param>
		/// <remarks>
		/// Never call the Create method directly in your code. Use the constructor instead.
		/// </remarks>
		public TElHTTPOCSPClient(TSBComponentBase AOwner) : base(AOwner)
		{
		}

		public TElHTTPOCSPClient()
		{
		}
	}
} // namespace SBHTTPOCSPClient
