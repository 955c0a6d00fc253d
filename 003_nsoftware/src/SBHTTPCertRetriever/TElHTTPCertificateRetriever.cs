using System;
using System.IO;
using SBUtils;
using SBCertRetriever;
using SBStrUtils;
using SBDumper;
using SBBaseClasses;

namespace SBHTTPCertRetriever
{
	/// <summary>
	/// The TElHTTPCertificateRetriever class wraps the HTTP certificate retrieval algorithms in a simple-to-use component.
	/// </summary>
	public class TElHTTPCertificateRetriever : TElCustomCertificateRetriever
	{
		/// <summary>
		/// Supplied by the caller and never created here. Destroy only drops the reference, so
		/// freeing the client stays with whoever supplied it.
		/// </summary>
		protected internal SBHTTPSClient.TElHTTPSClient FHTTPClient;

		protected internal void SetHTTPClient(SBHTTPSClient.TElHTTPSClient Value)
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
    /// Returns True, if the certificate retriever supports certificates stored at the specified location.
    /// </summary>
    public override bool SupportsLocation(SBX509Ext.TSBGeneralName NameType, string URI)
    {
      // NameType is ignored, so any name type is accepted as long as the location begins with an
      // http or https scheme.
      return (SBStrUtils.__Global.StringStartsWith(URI, "http://", true) || SBStrUtils.__Global.StringStartsWith(URI, "https://", true));
    }

    /// <summary>
    /// Retrieves a certificate from the specified location.
    /// </summary>
    public override SBX509.TElX509Certificate RetrieveCertificate(SBX509.TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string URL)
    {
      MemoryStream MS;
      int Code;

      // A missing URL or an unset client yields null without any network call.
      if (((URL == null) || (URL.Length == 0)) || (FHTTPClient == null))
      {
        return null;
      }

      MS = new MemoryStream();
      try
      {
        // The response body is collected in memory and is parsed only after a 200 status.
        FHTTPClient.OutputStream = MS;
        try
        {
          Code = FHTTPClient.Get(URL);
        }
        catch (SBHTTPSClient.EElHTTPSConnectionShutdownError E)
        {
          if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
          {
            SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient",
              "SBHTTPCertRetriever", "TElHTTPCertificateRetriever", "RetrieveCertificate", E);
          }

          // A shut-down connection counts as "not retrieved" and yields null. Other exceptions
          // from Get propagate to the caller.
          return null;
        }
        if (Code != 200)
        {
          return null;
        }
        else
        {
          // The incoming Certificate argument is never read. It is replaced by a freshly loaded
          // instance.
          Certificate = new SBX509.TElX509Certificate(null);
          try
          {
            // Writing the body left the position at its end. Without rewinding, the loader would
            // see no data.
            MS.Position = 0;
            Certificate.LoadFromStreamAuto(MS, "", 0);
            Certificate.Source = SBX509.TSBCertificateSource.cstRetrieved;
          }
          catch (Exception E)
          {
            // When the handler does not rethrow, the partly loaded certificate is freed,
            // Certificate becomes null, and null is returned.
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
            {
              throw;
            }
            else
            {
              object __tempObject0 = Certificate;
              SBUtils.__Global.FreeAndNil(ref __tempObject0);
              Certificate = (SBX509.TElX509Certificate)__tempObject0;
            }
          }
        }
      }
      finally
      {
        object __tempObject1 = MS;
        SBUtils.__Global.FreeAndNil(ref __tempObject1);
        MS = (System.IO.MemoryStream)__tempObject1;
      }

      return Certificate;
    }

    /// <summary>
    /// Access to the associated HTTP client component.
    /// </summary>
    public SBHTTPSClient.TElHTTPSClient HTTPClient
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
		public TElHTTPCertificateRetriever(TSBComponentBase AOwner) : base(AOwner)
		{
		}

		public TElHTTPCertificateRetriever()
		{
		}
	}
} // namespace SBHTTPCertRetriever
