/*
 * Fetches certificate revocation lists from LDAP directories. GetCRL builds a list of candidate
 * URLs: the location itself if it starts with "LDAP" in any case, otherwise the location appended
 * to each entry of ServerList. It then tries each candidate in order with SearchURL. SearchURL
 * points the single shared LDAP client at the URL's host and port, binds, searches and unbinds.
 * The first single-entry response that carries a revocation attribute ends the loop with its
 * parsed CRL. Errors from one URL move the loop on to the next URL unless the default exception
 * handler rethrows them.
 */
using System;
using System.IO;
using System.Linq;

using SBCRL;
using SBCRLStorage;
using SBCertRetriever;
using SBLDAPSClient;
using SBLDAPSCore;
using SBUtils;
using SBX509;
using SBX509Ext;

using SBStringList;


namespace SBLDAPCRL {
public class TElLDAPCRLRetriever : TElCustomCRLRetriever
    {
        /// <summary>
        /// Reused for every search; SearchURL overwrites its Address and Port on each call.
        /// </summary>
        protected internal SBLDAPSClient.TElLDAPSClient FLDAPSClient; // TElLDAPSClient
        /// <summary>
        /// Base URLs used only when the location is not itself an LDAP URL.
        /// </summary>
        protected internal TElStringList FServerList; // TElStringList
        /// <summary>
        /// Tried after the four standard attribute names; an empty or null value skips it.
        /// </summary>
        protected internal String FCustomAttributeName; // string
        

        /// <summary>
        /// Parses the URL into host, port, DN, scope, filter and attribute list. Returns the search
        /// response, or null when the client is not active after Bind. Exceptions propagate to the
        /// caller.
        /// </summary>
        protected internal TElLDAPResponse SearchURL(String URL)
        {
	        if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
	        {
		        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "SearchURL", "URL: " + URL);
	        }

	        TElLDAPResponse Result = null;
	        string[] A = null;
	        TElLDAPURL U = new TElLDAPURL(URL);

	        try
	        {
		        FLDAPSClient.Address = U.Host;
		        FLDAPSClient.Port = U.Port;
		        // Copies the attribute names into the array Search takes; with no attributes the
		        // array is empty.
		        A = new String[U.Attributes.Count];

		        int i = 0;
		        int stop = U.Attributes.Count - 1;
		        if (i <= stop)
		        {
			        do
			        {
				        A[i] = U.Attributes[i];
				        i++;
			        } while (i != stop + 1);
		        }

		        // The Unbind in the finally block runs even if Search throws.
		        FLDAPSClient.Bind();
		        try
		        {
			        if (FLDAPSClient.Active)
			        {
                        Result = FLDAPSClient.Search(U.DN, U.Scope, U.Filter, A, false);
			        }
		        }
		        finally
		        {
			        FLDAPSClient.Unbind();
		        }
	        }
	        finally
	        {
		        {
			        // The parsed URL and the attribute array are released on every path.
			        object v2 = U;
			        SBUtils.__Global.FreeAndNil(ref v2);
			        U = (TElLDAPURL)v2;
		        }
		        SBUtils.__Global.ReleaseArray(ref A);
	        }

            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Result != null))
	        {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "SearchURL", "Result Count: " + SBStrUtils.__Global.IntToStr(Result.Count));
	        }

	        return Result;
        }

        public TElLDAPCRLRetriever()
        {
            FLDAPSClient = new SBLDAPSClient.TElLDAPSClient();
            FServerList = new TElStringList();
            FCustomAttributeName = "";
        }

        public override void Destroy()
        {
            {
                object v1 = FServerList;
                SBUtils.__Global.FreeAndNil(ref v1);
                FServerList = (TElStringList)v1;
            }
            {
                object v2 = FLDAPSClient;
                SBUtils.__Global.FreeAndNil(ref v2);
                FLDAPSClient = (SBLDAPSClient.TElLDAPSClient)v2;
            }
            SBUtils.__Global.ReleaseString(ref FCustomAttributeName);
            base.Destroy();
        }

        public override Boolean Supports(TSBGeneralName NameType, String Location) 
        {
	        if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
	        {
		        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "Supports", "NameType: " + SBStrUtils.__Global.IntToStr((Int32)NameType));
		        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "Supports", "Location: " + Location);
	        }
	        // True for a URI starting with "LDAP" in any case, so "ldaps:" also matches, and for
	        // any directory name whatever its location. For example, "ldap:" becomes "LDAP:",
	        // IndexOf returns 0 and the result is true, while "http:" gives false.
	        bool RetVal = ((NameType == TSBGeneralName.gnUniformResourceIdentifier) && (Location != null) && (Location.ToUpper(System.Globalization.CultureInfo.InvariantCulture).IndexOf("LDAP") == 0)) || (NameType == TSBGeneralName.gnDirectoryName);

	        if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
	        {
		        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "Supports", "Result: " + SBUtils.__Global.SBBoolToStr(RetVal));
	        }

	        return RetVal;
        }

        public override SBCRL.TElAbstractCRL GetCRL(TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBGeneralName NameType, String Location)
        {
	        if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
	        {
		        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "GetCRL", "NameType: " + SBStrUtils.__Global.IntToStr((Int32)NameType));
		        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "GetCRL", "Location: " + Location);
	        }
	        MemoryStream MS = null;
	        object Resp = null;
	        TElLDAPPartialAttribute Attr = null;
	        byte[] B = null;
	        TElStringList L_ = null;
	        int ret = 0;
	        SBCRL.TElAbstractCRL RetVal = null;

	        if (((NameType == TSBGeneralName.gnUniformResourceIdentifier) || (NameType == TSBGeneralName.gnDirectoryName))
		        && !SBStrUtils.__Global.StringIsEmpty(Location))
	        {
		        try
		        {
			        L_ = new TElStringList();
			        {
				        try
				        {
					        // For a location that is not an LDAP URL, such as a directory name,
					        // one URL is built per server. An empty ServerList leaves the list
					        // empty and the method returns null.
					        if (Location.ToUpper(System.Globalization.CultureInfo.InvariantCulture).IndexOf("LDAP") == 0)
					        {
						        L_.Add(Location);
					        }
					        else
					        {
						        int i1 = 0;
						        int stop = FServerList.Count - 1;
						        if (i1 <= stop)
						        {
							        do
							        {
								        L_.Add(CombineServerUrl(FServerList[i1], Location));
								        i1++;
							        } while (i1 != stop + 1);
						        }
					        }
					        int stop2 = L_.Count - 1;
					        for (int i2 = 0; i2 <= stop2; i2++)
					        {
							        // A failure on one URL skips to the next one unless the
							        // handler rethrows it.
							        try
							        {
								        Resp = SearchURL(L_[i2]);
							        }
							        catch (Exception E)
							        {
								        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
								        {
									        throw;
								        }
								        continue;
							        }
							        // Only a response with exactly one message whose Code is 100
							        // is examined; anything else moves on to the next URL.
							        if ((Resp != null) && (((TElLDAPResponse)(Resp)).Count == 1) && (((TElLDAPResponse)(Resp))[0].Code == 100))
							        {
								        try
								        {
									        // Attribute order: certificateRevocationList;binary,
									        // authorityRevocationList;binary,
									        // authorityRevocationList, certificateRevocationList,
									        // then CustomAttributeName.
									        Attr = ((TElLDAPSearchEntryMessage)(((TElLDAPResponse)(Resp))[0])).get_ByType("certificateRevocationList;binary");
									        if (Attr == null)
									        {
										        Attr = ((TElLDAPSearchEntryMessage)(((TElLDAPResponse)(Resp))[0])).get_ByType("authorityRevocationList;binary");
									        }
									        if (Attr == null)
									        {
										        Attr = ((TElLDAPSearchEntryMessage)(((TElLDAPResponse)(Resp))[0])).get_ByType("authorityRevocationList");
									        }
									        if (Attr == null)
									        {
										        Attr = ((TElLDAPSearchEntryMessage)(((TElLDAPResponse)(Resp))[0])).get_ByType("certificateRevocationList");
									        }
									        if ((FCustomAttributeName != null ? FCustomAttributeName.Length : 0) > 0 && (Attr == null))
									        {
										        Attr = ((TElLDAPSearchEntryMessage)(((TElLDAPResponse)(Resp))[0])).get_ByType(FCustomAttributeName);
									        }
									        // With no attribute or no values the loop continues;
									        // the finally block still frees the response.
									        if ((Attr == null) || (Attr.Count == 0))
									        {
										        continue;
									        }
									        // Only the first attribute value is parsed.
									        B = Attr[0].Value;

									        if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
									        {
										        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "GetCRL", "Value:");
										        SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "GetCRL", B, 0, (B != null) ? B.Length : 0);
									        }

									        MS = new MemoryStream(B);
									        {
										        try
										        {
											        RetVal = new TElCertificateRevocationList();
											        {
												        try
												        {
													        ret = RetVal.LoadFromStream(MS, 0);
													        if (ret != 0)
													        {
														        // Rewinds because the failed binary load may have
														        // moved the stream position.
														        MS.Position = 0;
														        ret = RetVal.LoadFromStreamPEM(MS, "");
														        if (ret != 0)
														        {
															        {
																        object v4 = RetVal;
																        SBUtils.__Global.FreeAndNil(ref v4);
																        RetVal = (SBCRL.TElAbstractCRL)v4;
															        }
														        }
													        }
													        if (RetVal != null)
													        {
														        RetVal.Source = TElCRLSource.csManual;
													        }
													        // Returns as soon as one attribute value was read,
													        // even when both formats failed and RetVal is null,
													        // so later URLs are not tried.
													        return RetVal;
												        }
												        catch (Exception E)
												        {
													        // If not rethrown, the CRL is freed and the loop
													        // goes on to the next URL.
													        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
													        {
														        throw;
													        }
													        {
														        object v6 = RetVal;
														        SBUtils.__Global.FreeAndNil(ref v6);
														        RetVal = (SBCRL.TElAbstractCRL)v6;
													        }
												        }
											        }
										        }
										        finally
										        {
											        {
												        object v7 = MS;
												        SBUtils.__Global.FreeAndNil(ref v7);
												        MS = (MemoryStream)v7;
											        }
										        }
									        }
								        }
								        finally
								        {
									        {
										        // Each response is freed before the next URL is
										        // searched.
										        var v8 = Resp;
										        SBUtils.__Global.FreeAndNil(ref v8);
										        Resp = v8;
									        }
								        }
							        }
					        }
				        }
				        finally
				        {
					        {
						        object v9 = L_;
						        SBUtils.__Global.FreeAndNil(ref v9);
						        L_ = (TElStringList)v9;
					        }
				        }
			        }
		        }
		        catch (Exception E)
		        {
			        // Errors outside the per-URL handling end here; when not rethrown, null is
			        // returned.
			        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
			        {
				        throw;
			        }
		        }
	        }
	        return RetVal;
        }

        public TElLDAPSClient LDAPSClient
        {
            get { return FLDAPSClient; }
        }

        public TElStringList ServerList
        {
            get { return FServerList; }
            // Destroy frees whatever list is held here at that time.
            set { FServerList = value; }
        }

        public String CustomAttributeName
        {
            get { return FCustomAttributeName; }
            set { FCustomAttributeName = value; }
        }

        
    /// <summary>
    /// Adds a '/' between the server and the directory if the server lacks one, so both "S" and
    /// "S/" combined with "D" give "S/D". A null or empty server gives an empty string.
    /// </summary>
    internal static String CombineServerUrl(String Server, String Directory)
    {
	    String RetVal = "";
	    if ((Server != null ? Server.Length : 0) > 0)
	    {
		    if (Server[Server.Length - 1] != '/')
		    {
			    Server = Server + "/";
		    }
		    RetVal = Server + Directory;
	    }
	    return RetVal;
    }
}
}
