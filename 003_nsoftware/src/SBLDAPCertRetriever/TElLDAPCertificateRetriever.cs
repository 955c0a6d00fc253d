/*
 * Fetches X.509 certificates over LDAP. RetrieveCertificate takes a URI or directory name. A value
 * starting with "LDAP" in any case is queried as it stands. Any other value is appended to each
 * ServerList entry through CombineServerPath. Each candidate is passed to SearchURL, which points
 * the owned LDAPS client at the URL's host and port, binds, searches and unbinds. The first
 * non-empty attribute value that loads as a certificate is returned, and servers or values that
 * fail are skipped. The component owns the LDAPS client and the server list, creating them in the
 * constructor and freeing them in Destroy.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBSimpleSSL;
using SBCertRetriever;
using SBLDAPSClient;
using SBDumper;
using SBBaseClasses;
using SBLDAPSCore;
using SBStringList;

namespace SBLDAPCertRetriever
{
	/// <summary>
	/// The TElLDAPCertificateRetriever class wraps the LDAP certificate retrieval algorithms in a simple-to-use component.
	/// </summary>
	public class TElLDAPCertificateRetriever : TElCustomCertificateRetriever
	{
		/// <summary>
		/// LDAPS client owned by this component and reused for every search; each SearchURL call
		/// overwrites its Address and Port.
		/// </summary>
		protected internal SBLDAPSClient.TElLDAPSClient FLDAPSClient;
		/// <summary>
		/// Base server URLs used when a directory name, rather than a full LDAP URL, is passed to
		/// RetrieveCertificate.
		/// </summary>
		protected internal SBStringList.TElStringList FServerList;

		/// <summary>
		/// Generates and sends the search request, returning the server response.
		/// </summary>
		protected internal TElLDAPResponse SearchURL(string URL)
		{
      if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
      {
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "SearchURL", "URL: " + URL);
      } 
      
      TElLDAPURL LDAPURL;
			string[] Attributes = null;
			int i;
			TElLDAPResponse Result = null;

			// Parses the URL into host, port, DN, scope, filter and attribute list; the parsed
			// object is freed in the finally below.
			LDAPURL = new TElLDAPURL(URL);
			try
			{
				FLDAPSClient.Address = LDAPURL.Host;
				FLDAPSClient.Port = LDAPURL.Port;

				// Copies the parsed attribute names into a plain string array, the form the Search
				// call takes.
				SBUtils.__Global.SetLength(ref Attributes, LDAPURL.Attributes.Count);

				for (i = 0; i <= LDAPURL.Attributes.Count - 1; i++)
				{
					Attributes[i] = LDAPURL.Attributes[i];
				}

				// A search runs only if Bind leaves the client Active; otherwise Result stays null
				// and the caller sees no response.
				FLDAPSClient.Bind();
				try
				{
					if (FLDAPSClient.Active)
					{
						Result = FLDAPSClient.Search(LDAPURL.DN, LDAPURL.Scope, LDAPURL.Filter, Attributes, false);
					}
				}

				finally
				{
					// Unbind sits in a finally so the connection is closed even when Search
					// throws.
					FLDAPSClient.Unbind();
				}
			}

			finally
			{
				// Frees the parsed URL and the attribute array whether or not the bind or search
				// failed; the returned response is a separate object and survives.
				object __tempObject0 = LDAPURL;
				SBUtils.__Global.FreeAndNil(ref __tempObject0);
				LDAPURL = (SBLDAPSClient.TElLDAPURL)__tempObject0;
				SBUtils.__Global.ReleaseArray(ref Attributes);
			}

		// Logs the message count only when a response exists, so a skipped search adds no count
		// line.
		if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Result != null)
    {
      SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "SearchURL", "Result Count: " + SBStrUtils.__Global.IntToStr(Result.Count));
    }

			return Result;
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
		public TElLDAPCertificateRetriever(TSBComponentBase AOwner)
		{
			// Creates the owned client and server list; Destroy is responsible for freeing both.
			FLDAPSClient = new SBLDAPSClient.TElLDAPSClient();
			FServerList = new SBStringList.TElStringList();
		}

		public TElLDAPCertificateRetriever() : this(null)
		{
		}

		/// <summary>
		/// Destroys the component.
		/// </summary>
		/// <remarks>
		/// Never call the Destroy method directly in your code. Use the Free method to destroy the component.
		/// </remarks>
		public override void Destroy()
		{
			// Frees the server list and then the client before the base teardown, so the
			// properties no longer reach them afterwards.
			object __tempObject0 = FServerList;
			SBUtils.__Global.FreeAndNil(ref __tempObject0);
			FServerList = (SBStringList.TElStringList)__tempObject0;
			object __tempObject1 = FLDAPSClient;
			SBUtils.__Global.FreeAndNil(ref __tempObject1);
			FLDAPSClient = (SBLDAPSClient.TElLDAPSClient)__tempObject1;
			base.Destroy();
		}

    /// <summary>
    /// Returns true, if the certificate retriever supports certificates retrieval from the specified location.
    /// </summary>
    public override bool SupportsLocation(SBX509Ext.TSBGeneralName NameType, string URI)
    {
      if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
      {
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "SupportsLocation", "NameType: " + SBStrUtils.__Global.IntToStr((int)NameType));
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "SupportsLocation", "URI: " + URI);
      }

      bool Result = ((NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier) && (URI != null) && (URI.ToUpper(System.Globalization.CultureInfo.InvariantCulture).IndexOf("LDAP") == 0))
        || (NameType == SBX509Ext.TSBGeneralName.gnDirectoryName);

      if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
      {
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "SupportsLocation", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
      }

      return Result;
    }

    /// <summary>
    /// Retrieves a certificate from the URL, return TElX509Certificate on success.
    /// </summary>
    public override SBX509.TElX509Certificate RetrieveCertificate(SBX509.TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string URL)
    {
      if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
      {
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "RetrieveCertificate", "NameType: " + SBStrUtils.__Global.IntToStr((int)NameType));
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "RetrieveCertificate", "URL: " + URL);
      }

      SBX509.TElX509Certificate Result = null;

      // Any other name type, or an empty URL, skips the lookup and returns null.
      if (((NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier) || (NameType == SBX509Ext.TSBGeneralName.gnDirectoryName))
        && !SBStrUtils.__Global.StringIsEmpty(URL))
      {
        SBStringList.TElStringList Servers;
        int i;
        int j, k;
        TElLDAPResponse Response;
        TElLDAPSearchEntryMessage SearchEntry;
        TElLDAPPartialAttribute Attribute;
        byte[] Value;

        try
        {
          Servers = new TElStringList();
          try
          {
            if (URL.ToUpper(System.Globalization.CultureInfo.InvariantCulture).IndexOf("LDAP") == 0)
            {
              Servers.Add(URL);
            }
            else
            {
              for (i = 0; i <= FServerList.Count - 1; i++)
              {
                Servers.Add(CombineServerPath(FServerList[i], URL));
              }
            }

            // Servers are tried in order, and the first loadable certificate ends the whole
            // search.
            for (i = 0; i <= Servers.Count - 1; i++)
            {
              try
              {
                Response = SearchURL(Servers[i]);
              }
              catch (Exception E)
              {
                // The shared handler decides whether the error propagates; if it does not, this
                // server is skipped and the next one is tried.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                  throw;
                }

                continue;
              }
              // Only a response holding exactly one message whose first message has code 100 is
              // examined; anything else is freed and the loop moves on.
              if ((Response != null) && (Response.Count == 1) && (Response[0].Code == 100))
              {
                try
                {
                  SearchEntry = Response[0] as TElLDAPSearchEntryMessage;
                  for (j = 0; j <= SearchEntry.Count - 1; j++)
                  {
                    Attribute = SearchEntry[j];
                    // Empty attributes are skipped so a later attribute of the same entry can
                    // still supply the certificate.
                    if ((Attribute == null) || (Attribute.Count == 0))
                    {
                      continue;
                    }
                    else
                    {
                      for (k = 0; k <= Attribute.Count - 1; k++)
                      {
                        Value = Attribute[k].Value;
                        // Empty values are skipped without creating a certificate object.
                        if ((Value == null) || (Value.Length == 0))
                        {
                          continue;
                        }
                        else
                        {
                          Result = new SBX509.TElX509Certificate();
                          try
                          {
                            // Lets the loader detect the encoding of the buffer, with an empty
                            // password.
                            Result.LoadFromBufferAuto(Value, 0, Value == null ? 0 : Value.Length, "");
                            Result.Source = SBX509.TSBCertificateSource.cstRetrieved;
                            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                            {
                              SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP",
                                "SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "RetrieveCertificate", "Result Value:");
                              SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPCertRetriever",
                                "TElLDAPCertificateRetriever", "RetrieveCertificate", Value, 0, Value == null ? 0 : Value.Length);
                            }
                            // Returning here still runs the finally blocks, which free the
                            // response and the candidate list.
                            return Result;
                          }
                          catch (Exception E)
                          {
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                            {
                              throw;
                            }
                            else
                            {
                              // A value that fails to load has its certificate object freed, and
                              // the search continues with the next value.
                              object __tempObject0 = Result;
                              SBUtils.__Global.FreeAndNil(ref __tempObject0);
                              Result = (SBX509.TElX509Certificate)__tempObject0;
                            }
                          }
                        }
                      }
                    }
                  }
                }
                finally
                {
                  // Each examined response is freed once its entries are scanned, whether or not a
                  // certificate was found.
                  object __tempObject1 = Response;
                  SBUtils.__Global.FreeAndNil(ref __tempObject1);
                  Response = (SBLDAPSClient.TElLDAPResponse)__tempObject1;
                }
              }
            }
          }
          finally
          {
            object __tempObject2 = Servers;
            SBUtils.__Global.FreeAndNil(ref __tempObject2);
            Servers = (SBStringList.TElStringList)__tempObject2;
          }
        }
        catch (Exception E)
        {
          // Errors outside the per-server catch are swallowed unless the handler asks to rethrow;
          // Result is then returned as it stands.
          if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
          {
            throw;
          }
        }
      }

      return Result;
    }

    /// <summary>
    /// Access to the associated LDAP client component.
    /// </summary>
    public SBLDAPSClient.TElLDAPSClient LDAPSClient
		{
			// The property is read-only, so callers configure the owned client in place instead of
			// replacing it.
			get
			{
				return FLDAPSClient;
			}
		}

		/// <summary>
		/// Read-only as well; callers add server URLs to this list rather than assigning a new one.
		/// </summary>
		public SBStringList.TElStringList ServerList
		{
			get
			{
				return FServerList;
			}
		}

		internal static string CombineServerPath(string Server, string Directory)
		{
			string Result;

			Result = "";
			// A null or empty server gives an empty string, which is still added as a candidate.
			if ((Server != null) && (Server.Length > 0))
			{
				if (Server[Server.Length - 1] != '/')
				{
					Server += "/";
				}
				Result = Server + Directory;
			}

			return Result;
		}
	}
} // namespace SBLDAPCertRetriever
