/*
 * Handles three WebDAV methods on the server: PUT stores a request body, PROPFIND builds a
 * multistatus listing of properties, and PROPPATCH sets or removes properties. Each method reads
 * the request through FCurrentRequest and the body stream FData, and puts error XML in FRespXML or
 * writes the XML response to FResponse. Each path ends with DoStatusCode carrying the final code
 * in n, and most paths reach it from a finally block. Optional event handlers run before and after
 * the work, and they can change or veto the result. Lock bookkeeping goes through FGlobalLockList,
 * which is entered before locks are touched and released with Done in a finally.
 */
using System;

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
	{
		/// <summary>
		/// Finishes a PUT whose target is already set up in FPutURL, FPutAction and FCurrentFile.
		/// vCard and iCalendar bodies are checked before WriteRequestBody stores them, and a stored
		/// body gets an ETag taken from FCurrentHash. Every check that fails sets a CardDAV or
		/// CalDAV error body in FRespXML, sets n to 423 and returns, and the finally block still
		/// closes the file and sends that status.
		/// </summary>
		protected internal void ProcessPutReq()
		{
			var mc = this;
            SBVCard.TElVCard card;
            SBVCard.TElVCalendar cal;
            SBVCard.TElDirInfoPropertiesList l;
            bool b;
            int n;
            int p;
            TElWebDAVProperty prop;
            byte[] hv;
            string sv;
            string ms = null;
			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
			    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, mc.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPutReq", "FCurrentRequest URL: " + FCurrentRequest.URL);

            // FPutAction is captured here because the finally block resets it to 1. The later lock
            // test must see the value the request started with; reading the field after the reset
            // would pass for every request that had an open file.
            int ProcessPutReqL = FPutAction;

            // 201 is the status when nothing changes it. The ETag step below runs only if the code
            // is still 201 after the body is written.
            n = 201;
		    
		    try
		    {
                // With FSkipData set, no body is checked, stored or hashed. The status stays 201
                // unless the after-upload handler changes it.
                if (!FSkipData)
                {
                    if (FPutVCard)
                    {
                        // A MaxResourceSize of 0 or less turns the limit off. Otherwise a body
                        // that is even one byte over the limit is refused before it is hashed or
                        // parsed.
                        if (mc.CardDAVOptions.MaxResourceSize > 0 && SBStreams.__Global.StreamSize(FData) > mc.CardDAVOptions.MaxResourceSize)
                        {
                            FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:carddav\"><C:max-resource-size/></D:error>";
                            n = 423;
                            return;
                        }

                        // The stream is rewound before hashing and again before parsing, so that
                        // each reader starts at the first byte of the body rather than where the
                        // one before it stopped.
                        FData.Position = 0;
                        FCurrentHash.UpdateStream(FData, 0);
                        FData.Position = 0;

                        card = new SBVCard.TElVCard();
                        try
                        {
                            try
                            {
                                card.LoadFromStream(FData);
                            }
                            catch (SBVCard.EElVCardCalError e)
                            {
                                if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
                                    SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, mc.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPutReq", e);

                                // ErrorCode 1 from the parser gives the supported-address-data
                                // precondition, and any other parser error gives
                                // valid-address-data.
                                if (e.ErrorCode == 1)
                                    FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:carddav\"><C:supported-address-data/></D:error>";
                                else
                                    FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:carddav\"><C:valid-address-data/></D:error>";
                                n = 423;
                                return;
                            }

                            l = card["UID"];
                            // The uniqueness check runs only when the card has a UID and a handler
                            // is set. The handler receives b as false and must set it to true to
                            // accept the UID, so a handler that leaves b alone refuses the upload.
                            if (l != null && mc.CardDAVOptions.FOnCheckUIDUniqueness != null)
                            {
                                b = false;
                                mc.CardDAVOptions.FOnCheckUIDUniqueness(this, FPutURL, FPrincipal, l, ref b);
                                if (!b)
                                {
                                    FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:carddav\"><C:no-uid-conflict/></D:error>";
                                    n = 423;
                                    return;
                                }
                            }

                            FData.Position = 0;
                            // WriteRequestBody is given the current status and returns the new
                            // one. Any value other than 201 skips the ETag step below.
                            n = WriteRequestBody(FData, n);
                        }
                        finally
                        {
                            // FreeAndNil takes an object reference, so the variable is copied into
                            // an object local, freed, and the nulled value is copied back. The
                            // same pattern appears in every cleanup block of this file.
                            object o1 = card;
                            SBUtils.__Global.FreeAndNil(ref o1);
                            card = (SBVCard.TElVCard)o1;
                        }
                    }
                    else if (FPutCal)
                    {
                        // The calendar path repeats the size, parse and UID checks of the vCard
                        // path against CalDAVOptions and the caldav namespace, and then adds
                        // date-range and attendee limits.
                        if (mc.CalDAVOptions.MaxResourceSize > 0 && SBStreams.__Global.StreamSize(FData) > mc.CalDAVOptions.MaxResourceSize)
                        {
                            FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><C:max-resource-size/></D:error>";
                            n = 423;
                            return;
                        }

                        FData.Position = 0;
                        FCurrentHash.UpdateStream(FData, 0);
                        FData.Position = 0;

                        cal = new SBVCard.TElVCalendar();
                        try
                        {
                            try
                            {
                                cal.LoadFromStream(FData);
                            }
                            catch (SBVCard.EElVCardCalError e)
                            {
                                if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
                                    SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, mc.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPutReq", e);

                                if (e.ErrorCode == 1)
                                    FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><C:supported-address-data/></D:error>";
                                else
                                    FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><C:valid-address-data/></D:error>";
                                n = 423;
                                return;
                            }

                            l = cal["UID"];
                            if (l != null && mc.CalDAVOptions.FOnCheckUIDUniqueness != null)
                            {
                                b = false;
                                mc.CalDAVOptions.FOnCheckUIDUniqueness(this, FPutURL, FPrincipal, l, ref b);
                                if (!b)
                                {
                                    FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><C:no-uid-conflict/></D:error>";
                                    n = 423;
                                    return;
                                }
                            }
                            // CheckDateTimeLimits returns a negative value when the calendar falls
                            // below the allowed range and a positive value when it goes above it.
                            // The sign picks the element name used in the error body; for example,
                            // -1 gives min-date-time.
                            p = mc.CheckDateTimeLimits(cal);
                            if (p < 0)
                                ms = "min-date-time";
                            else if (p > 0)
                                ms = "max-date-time";
                            if (p != 0)
                            {
                                FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><C:" + ms + "/></D:error>";
                                n = 423;
                                return;
                            }

                            p = 0;
                            // p is reset to 0 because GetAttendeeCount adds to it by reference.
                            // With MaxAttendeesPerInstance at 10, a calendar with 11 attendees is
                            // refused and one with 10 is accepted.
                            mc.GetAttendeeCount(cal, ref p);
                            if (p > mc.CalDAVOptions.MaxAttendeesPerInstance)
                            {
                                FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><C:max-attendees-per-instance/></D:error>";
                                n = 423;
                                return;
                            }

                            FData.Position = 0;
                            n = WriteRequestBody(FData, n);
                        }
                        finally
                        {
                            object o2 = cal;
                            SBUtils.__Global.FreeAndNil(ref o2);
                            cal = (SBVCard.TElVCalendar)o2;
                        }
                    }
                     

                    // The hash digest is turned into a string once and used twice: it is stored as
                    // the DAV:getetag property of FPutURL and sent as a quoted ETag header. Both
                    // buffers are then released.
                    if (n == 201) {
                        hv = FCurrentHash.Finish();

                        prop = mc.GetProperty("DAV:", "getetag");
                        sv = SBBufferUtils.__Global.BinaryToString(hv);
                        prop.Write(FPutURL, FPutAction, sv);
                        FCurrentResponse.CustomHeaders.Add("ETag: \"" + sv + "\"");
                        SBUtils.__Global.ReleaseString(ref sv);
                        SBUtils.__Global.ReleaseArray(ref hv);
                    }
                }

		    }
			finally
			{
                // When FPutAction is 2, the upload-completed handler is called in place of
                // FileClose. In both cases FCurrentFile is cleared and FPutAction goes back to 1,
                // so the next request starts from a clean state.
                if (FCurrentFile != null) {
                    if (FPutAction == 2)
                    {
                        if (FOnUploadResourceCompleted != null)
                        {
                            p = 0;
                            FOnUploadResourceCompleted(this, FPutURL, ref p);
                        }
                    }
                    else
                        FFSAdapter.FileClose(FCurrentFile);
                    FCurrentFile = null;
                    FPutAction = 1;
				}
			    // The after-upload handler sees the final code by reference and may replace it
			    // before DoStatusCode sends it.
			    if (FOnAfterUploadResource != null)
			        FOnAfterUploadResource(this, FCurrentRequest.URL, ref n);
				mc.DoStatusCode(n);

            // The lock released here was taken for this PUT. EndUse runs inside the global lock
            // list's critical section, and Done is in a finally so the list is left even if EndUse
            // throws.
            if (ProcessPutReqL == 1 && FGlobalLockList != null && FCurrentLock != null)
            {
                FGlobalLockList.Enter(false);
                try
                {
                    FCurrentLock.EndUse();
                }
                finally
                {
                    FGlobalLockList.Done();
                }
            }
			}
		}

		/// <summary>
		/// Runs a plain PROPFIND on the request URL: it parses the body itself, takes Depth 1 as
		/// the value when the Depth header cannot be parsed, and uses Action 0 so the before and
		/// after read-property events fire.
		/// </summary>
		protected internal void ProcessPropfindReq()
		{
			var mc = this;
			mc.ProcessPropfindReq(null, false, 0);
		}

		/// <summary>
		/// Builds the multistatus document for a PROPFIND, or for a CardDAV or CalDAV query or
		/// multiget report when Root is given. It picks the properties to return, gathers the hrefs
		/// to describe, calls WritePropfindResponse for each one, and saves the document only if
		/// every step ended with a success code. pmt decides where the resource information comes
		/// from. With 1, existence, type and child entries come from ResourceExists, ResourceType
		/// and FFSAdapter. With 2, children come from FOnListSubresources. With 3, the before-read
		/// event refuses the request with 503.
		/// </summary>
		protected internal void ProcessPropfindReq(SBXMLCore.TElXMLDOMElement Root, bool DefaultZeroDepth, int Action)
		{
			var mc = this;
		    SBXMLCore.TElXMLDOMDocument dom_doc, doc2;
			SBXMLCharsets.TElXMLCodec xml_encoding;
            SBXMLCore.TElXMLDOMNode node;
            SBXMLCore.TElXMLDOMNode prop_el;
            SBXMLCore.TElXMLDOMNode resp;
            TSBWebDAVPropfindMode propfind_mode;
            SBCustomFSAdapter.TElVFSEntryInformationList sr;
            SBStringList.TElStringList hrefs;
            SBLists.ArrayList props;
            SBLists.TSBDisposableObjectList not_found_props;
            TElWebDAVProperty prop, pr;
            SBWebDAVCommon.TElWebDAVPropertyInfo pi;
            SBWebDAVCommon.TSBWebDAVDepth depth;
            SBCustomFSAdapter.TSBFileType mt;
		    bool IsRootDir = false;
		    int n, n0, list_res;
            int cp = 0;
            bool b, has_adb, has_cal;
            TElWebDAVExtendedRequest wres;
            string pfxns = null;
            int pmt = Action;

			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
      {
        if (Root != null)
          SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, mc.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPropfindReq", "Root: " + Root.InnerXML);
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, mc.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPropfindReq", "DefaultZeroDepth: " + SBUtils.__Global.SBBoolToStr(DefaultZeroDepth));
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, mc.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPropfindReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
      }

      b = false;
      has_adb = false;
			has_cal = false;
			wres = null;
			dom_doc = null;
			doc2 = null;
			xml_encoding = null;
			sr = null;
			hrefs = null;
			props = null;
			not_found_props = null;
			mt = SBCustomFSAdapter.TSBFileType.sftUnknown;

			// When Action is 0, pmt starts at 1 and the before-read handler may change it. When
			// Action is any other value, it is used as pmt directly and no read-property events
			// fire for any href.
			if (Action == 0)
			{
				pmt = 1;
				if (FOnBeforeReadProperties != null)
				{
					FOnBeforeReadProperties(this, FCurrentRequest.URL, ref pmt);
					if (pmt == 3)
					{
						mc.DoStatusCode(503);
    				return;
					}
				}
			}

			n = 400;
			propfind_mode = TSBWebDAVPropfindMode.pfmAllprop;
			doc2 = new SBXMLCore.TElXMLDOMDocument();
			hrefs = new SBStringList.TElStringList();
			props = new SBLists.ArrayList();
			not_found_props = new SBLists.TSBDisposableObjectList();
			try
			{
				try
				{
					// A Depth header that cannot be parsed falls back to zero or infinity
					// according to DefaultZeroDepth. DefaultExceptionHandler may ask for the
					// exception to be thrown again instead.
					depth = SBWebDAVCommon.__Global.StrToDepth(SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Depth"));
				}
				catch (Exception e)
				{
					if(SBBaseClasses.__Global.DefaultExceptionHandler(e, mc.InternalObjectID))
						throw;
					if (DefaultZeroDepth)
						depth = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
					else
						depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
				}

				try
				{
					// Only with pmt 1 are existence, read privilege and depth checked here; with
					// pmt 2 these checks are skipped.
					if (pmt == 1)
					{
						if (!mc.ResourceExists(FCurrentRequest.URL, ref IsRootDir))
						{
							n = 404;
							return;
						}

                        cp = -1;
                        // cp starts at -1, so every privilege bit is set. If DoGetUserPrivileges
                        // reports no privilege information, the read check is skipped and -1 goes
                        // on to WritePropfindResponse.
                        if (mc.DoGetUserPrivileges(FCurrentRequest.URL, ref cp) && ((cp & __Global.wdpRead) != __Global.wdpRead))
                        {
                            mc.ReportNeedPrivileges(FCurrentRequest.URL, __Global.wdpRead);
                            return;
                        }

					    // Depth infinity on the root is refused with 403 even when FAllowInfinity
					    // is set. Other directories are refused only when FAllowInfinity is off.
					    if (IsRootDir && depth == SBWebDAVCommon.TSBWebDAVDepth.wddInfinity)
					    {
							FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\"><D:propfind-finite-depth><D:href>" + System.Security.SecurityElement.Escape(FCurrentRequest.URL) + "</D:href></D:propfind-finite-depth></D:error>";
							n = 403;
        			return;
					    }

						mt = mc.ResourceType(FCurrentRequest.URL);

						if (!FAllowInfinity && mt == SBCustomFSAdapter.TSBFileType.sftDirectory && depth == SBWebDAVCommon.TSBWebDAVDepth.wddInfinity)
						{
							FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\"><D:propfind-finite-depth><D:href>" + System.Security.SecurityElement.Escape(FCurrentRequest.URL) + "</D:href></D:propfind-finite-depth></D:error>";
							n = 403;
        			return;
						}
					}

					// A caller-supplied Root is used inside the caller's document, which this
					// method must not free. In that case FData is not parsed again, but it must
					// still be non-empty for Root to be read at all.
					if (Root != null)
						dom_doc = Root.OwnerDocument;
					else
						dom_doc = new SBXMLCore.TElXMLDOMDocument();
					try
					{
						if (SBStreams.__Global.StreamSize(FData) > 0)
						{
							if (Root == null)
							{
								try
								{
									FData.Position = 0;
									dom_doc.LoadFromStream(FData);
								}
								catch (Exception e)
								{
									if(SBBaseClasses.__Global.DefaultExceptionHandler(e, mc.InternalObjectID))
										throw;
									n = 400;
									return;
								}
							}

							node = dom_doc.DocumentElement;
							if (node == null)
							{
								n = 400;
    						return;
							}
							// The body's root element picks the request kind. addressbook-query or
							// addressbook-multiget in the CardDAV namespace sets has_adb, the
							// calendar pair in the CalDAV namespace sets has_cal, and only
							// DAV:propfind is accepted otherwise; any other root gives 400.
							if ((node.LocalName == "addressbook-query" || node.LocalName == "addressbook-multiget") && node.NamespaceURI == "urn:ietf:params:xml:ns:carddav")
								has_adb = true;
							else if ((node.LocalName == "calendar-query" || node.LocalName == "calendar-multiget") && node.NamespaceURI == "urn:ietf:params:xml:ns:caldav")
								has_cal = true;
							else if (node.LocalName != "propfind" || node.NamespaceURI != "DAV:")
							{
								n = 400;
								return;
							}
                            // b marks a report request. In that case wres parses the filter and
                            // hrefs from the same element, and a parse failure or false result
                            // gives 400.
                            b = (has_adb || has_cal);
							if (has_adb)
								wres = new TElWebDAVAddressBookRequest();
							else if (has_cal)
								wres = new TElWebDAVCalendarRequest();
							else
								wres = null;
							if (b)
							{
								try
								{
									if (!wres.LoadFromXML(node as SBXMLCore.TElXMLDOMElement))
									{
										n = 400;
										return;
									}
								}
								catch (Exception e)
								{
									if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
										SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, mc.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPropfindReq", e);
									n = 400;
									return;
								}
							}

							// The checks run in the order allprop, propname, prop. A root with no
							// children means allprop, while a root whose children include none of
							// the three gives 400.
							if (node.FirstChild == null)
								propfind_mode = TSBWebDAVPropfindMode.pfmAllprop;
							else if (SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "allprop") != null)
								propfind_mode = TSBWebDAVPropfindMode.pfmAllprop;
							else if (SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "propname") != null)
								propfind_mode = TSBWebDAVPropfindMode.pfmPropname;
							else if (SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "prop") != null)
								propfind_mode = TSBWebDAVPropfindMode.pfmProp;
							else
							{
								n = 400;
								return;
							}
						}
						else
						{
							// An empty body means allprop. mt is reset to unknown, so the
							// address-book and directory-listing checks below treat the target as
							// a non-directory.
							node = null;
							propfind_mode = TSBWebDAVPropfindMode.pfmAllprop;
							mt = SBCustomFSAdapter.TSBFileType.sftUnknown;
						}

						// With pmt 1, an address-book report is refused with 400 unless the target
						// is a directory and Depth is not zero. For example, a directory with
						// Depth 1 passes, while a file with any depth fails.
						if (pmt == 1 && has_adb && (mt == SBCustomFSAdapter.TSBFileType.sftDirectory ? depth == SBWebDAVCommon.TSBWebDAVDepth.wddZero : true))
						{
							n = 400;
    					return;
						}

						// allprop first requires the first ten standard DAV properties; if any one
						// of them is not registered, the request fails with 500. After them come
						// all non-live properties, then for reports every property in the report's
						// namespace, then any properties named under include that are not already
						// in the list.
						if (pmt == 1 && propfind_mode == TSBWebDAVPropfindMode.pfmAllprop)
						{
							for (int iPropsCount = 0; iPropsCount < 10; iPropsCount++)
							{
								prop = mc.GetProperty("DAV:", SBWebDAVCommon.__Global.WebDAVStandardProperties[iPropsCount]);
								if (prop == null)
								{
									n = 500;
    							return;
								}
								props.Add(prop);
							}

							for (int i = 0; i < mc.PropertiesCount; i++) {
								pr = mc.GetPropertyByIndex(i);
								if (!pr.Live)
    						props.Add(pr);
							}

							if (has_adb)
								pfxns = "urn:ietf:params:xml:ns:carddav";
							else if (has_cal)
								pfxns = "urn:ietf:params:xml:ns:caldav";

							if (b) {
								for (int i = 0; i < mc.PropertiesCount; i++) {
									pr = mc.GetPropertyByIndex(i);
									if (SBStrUtils.__Global.StringEquals(pr.NS, pfxns))
    							props.Add(pr);
								}
							}

                            if (node != null && node.FirstChild != null) {
                                prop_el = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "include");
                                if (prop_el != null) {
                                    prop_el = prop_el.FirstChild;
                                    while (prop_el != null) {
                                        if (prop_el.NodeType == SBXMLDefs.__Global.ELEMENT_NODE) {
                                            prop = mc.GetProperty(prop_el.NamespaceURI, prop_el.LocalName);
                                            if((prop != null) && ((int)props.IndexOf(prop) < 0))
                                                props.Add(prop);
                                        }
                                        prop_el = prop_el.NextSibling;
                                    }
                                }
                            }
                        }

						// In prop mode each requested element is looked up by namespace and local
						// name. Unknown ones are recorded with an empty value in not_found_props,
						// so that WritePropfindResponse can report them separately.
						if (propfind_mode == TSBWebDAVPropfindMode.pfmProp) {
							prop_el = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "prop");
							prop_el = prop_el.FirstChild;
							while (prop_el != null) {
								if (prop_el.NodeType == SBXMLDefs.__Global.ELEMENT_NODE) {
									prop = mc.GetProperty(prop_el.NamespaceURI, prop_el.LocalName);
									if (prop != null)
    							props.Add(prop);
									else
									{
    							pi = new SBWebDAVCommon.TElWebDAVPropertyInfo(prop_el.NamespaceURI, prop_el.LocalName, "");
    							not_found_props.Add(pi);
									}
								}
								prop_el = prop_el.NextSibling;
							}
						}
					}
					finally
					{
						// The request document is freed only when it was created here. wres has
						// already copied what it needs from it, and node is rebuilt on the
						// response document just below.
						if (Root == null){
							object o1 = dom_doc;
							SBUtils.__Global.FreeAndNil(ref o1);
							dom_doc = (SBXMLCore.TElXMLDOMDocument)o1;
						}
					}

					// node now becomes the multistatus element of the response document, and every
					// response for an href is appended to it.
					node = doc2.CreateElementNS("DAV:", mc.AppendPrefix("DAV:", "multistatus"));
					doc2.AppendChild(node);

					// A plain PROPFIND writes the request URL itself first, and its result becomes
					// n. Reports start at 207 and describe only the hrefs gathered below.
					if (!has_cal && !has_adb)
					{
						n = WritePropfindResponse(FCurrentRequest.URL, pmt, propfind_mode, props, not_found_props, doc2, node, wres, cp);
					}
					else
						n = 207;


                    // Plain PROPFIND and -query reports walk the children of the target. Multiget
                    // reports use the hrefs listed in the request instead.
                    if (!b || SBStrUtils.__Global.StringEndsWith(wres.ReportName, "-query"))
                    {
                        if (pmt == 2 && depth != SBWebDAVCommon.TSBWebDAVDepth.wddZero)
                        {
                            list_res = 0;
                            if (FOnListSubresources != null)
                                FOnListSubresources(this, FCurrentRequest.URL, depth == SBWebDAVCommon.TSBWebDAVDepth.wddInfinity, hrefs, ref list_res);
                            else
                                list_res = 103474;

                            if (list_res != 0)
                            {
                                n = 500;
                                return;
                            }
                        } else if (pmt == 1 && !IsRootDir && mt == SBCustomFSAdapter.TSBFileType.sftDirectory && depth != SBWebDAVCommon.TSBWebDAVDepth.wddZero) {
						    try {
						        // The mask "*" takes all entries, with recursion when Depth is
						        // infinity. A non-zero result from the adapter gives 500.
						        list_res = mc.FFSAdapter.EnumDirectoryEntries(FCurrentRequest.URL, new string('*', 1), depth == SBWebDAVCommon.TSBWebDAVDepth.wddInfinity, out sr);
						        if (list_res != 0) {
						        	n = 500;
							    	return;
								}

                                if (sr != null)
                                    for (int i = 0; i < sr.Count; i++) {
                                        String s;
                                        // With Depth infinity, FullName is treated as a path from
                                        // the root and given a leading slash. Otherwise it is
                                        // appended to the request URL. For example, URL /docs with
                                        // entry a.txt gives /docs/a.txt, and a directory entry sub
                                        // gives /docs/sub/.
                                        if (depth == SBWebDAVCommon.TSBWebDAVDepth.wddInfinity) {
                                        	s = SBWebDAVCommon.__Global.URLAddPrefixSlash(SBWebDAVCommon.__Global.URLFixSlashes(sr[i].FullName));
                                        } else {
                                        	s = SBWebDAVCommon.__Global.URLAddPostfixSlash(FCurrentRequest.URL) + SBWebDAVCommon.__Global.URLFixSlashes(sr[i].FullName);
                                        }
                                        if (sr[i].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory)
                                            s = s + "/";
                                        hrefs.Add(s);
                                        SBUtils.__Global.ReleaseString(ref s);
                                    }
						    } finally {
						    	object o1 = sr;
                                SBUtils.__Global.FreeAndNil(ref o1);
                                sr = (SBCustomFSAdapter.TElVFSEntryInformationList)o1;
                            }
                        }
					} else {
						for (int i = 0; i < wres.Hrefs.Count; i++) {
					    	hrefs.Add(wres.Hrefs[i]);
					    }
					}
				}
				finally
				{
					// With Action 0, the after-read handler sees the code for the request URL
					// itself and may change it before the per-href loop tests it.
					if (Action == 0 && FOnAfterReadProperties != null)
						FOnAfterReadProperties(this, FCurrentRequest.URL, ref n);
				}

				// The loop stops at the first href whose result is not a success code per
				// WebDAVStatusCodeToBool, and the document is then never saved.
				n0 = hrefs.Count - 1;
				for (int iFile = 0; iFile <= n0; iFile++)
				{
                    if(! __Global.WebDAVStatusCodeToBool(n)){
                        return;
                    }

					// For addressbook-query with a positive Limit, the href at index Limit is
					// replaced by a match-limit response and the loop ends. With Limit 5, hrefs 0
					// to 4 are written and a sixth entry gives the limit response.
					if (b && SBStrUtils.__Global.StringEquals(wres.ReportName, "addressbook-query") && ((TElWebDAVAddressBookRequest)(wres as TElWebDAVAddressBookRequest)).Limit > 0 && iFile == ((TElWebDAVAddressBookRequest)(wres as TElWebDAVAddressBookRequest)).Limit)
					{
						resp = BuildMatchLimitResponse(doc2, FCurrentRequest.URL);
						node.AppendChild(resp);
						break;
					}
   
					// With Action 0, each href gets its own before and after read events. A
					// handler returning 3 for any href ends the whole request with 503.
					if (Action == 0)
					{
						pmt = 1;
						if (FOnBeforeReadProperties != null)
						{
							FOnBeforeReadProperties(this, hrefs[iFile], ref pmt);
							if (pmt == 3)
							{
								n = 503;
    						return;
							}
						}
					}
					
					try
					{
						n = WritePropfindResponse(hrefs[iFile], pmt, propfind_mode, props, not_found_props, doc2, node, wres, cp);
					}
					finally
					{
						if (Action == 0 && FOnAfterReadProperties != null)
							FOnAfterReadProperties(this, hrefs[iFile], ref n);
					}
      }

				// The response is written as UTF-8 without a byte order mark, and only when the
				// last result was a success code.
				if (__Global.WebDAVStatusCodeToBool(n))
				{
					xml_encoding = new SBXMLCharsets.TElXMLUTF8Codec();
					xml_encoding.WriteBOM = false;
					try
					{
						doc2.SaveToStream(FResponse, 0, xml_encoding);
					}
					finally
					{
						object o1 = xml_encoding;
						SBUtils.__Global.FreeAndNil(ref o1);
						xml_encoding = (SBXMLCharsets.TElXMLCodec)o1;
					}
				}
			}
			finally
			{
				// The status is sent first, then the request object and the lists are freed.
				// ClearPropertyList receives the mode and the collected properties before the list
				// holding them is freed.
				mc.DoStatusCode(n);
				if (wres != null)
				{
					object o1 = (wres);
					SBUtils.__Global.FreeAndNil(ref o1);
					wres = (TElWebDAVExtendedRequest)o1;
				}
				ClearPropertyList(pmt, propfind_mode, props);
				object o2 = props;
				SBUtils.__Global.FreeAndNil(ref o2);
				props = (SBLists.ArrayList)o2;
  				object o3 = not_found_props;
  				SBUtils.__Global.FreeAndNil(ref o3);
  				not_found_props = (SBLists.TSBDisposableObjectList)o3;
  				object o4 = hrefs;
  				SBUtils.__Global.FreeAndNil(ref o4);
  				hrefs = (SBStringList.TElStringList)o4;
				object o5 = doc2;
				SBUtils.__Global.FreeAndNil(ref o5);
				doc2 = (SBXMLCore.TElXMLDOMDocument)o5;
			}
        }

		/// <summary>
		/// Handles PROPPATCH. It runs the before-write event, checks existence, the privilege bit 1
		/// and locks, then parses a DAV:propertyupdate body into the properties to set and to
		/// remove. The multistatus it builds comes from BuildPropertyMultiStatus. The after-write
		/// handler may change the final code before DoStatusCode sends it.
		/// </summary>
		protected internal void ProcessProppatchReq()
		{
			var mc = this;
			
			SBXMLCore.TElXMLDOMDocument dom_doc, doc2;
			SBXMLCharsets.TElXMLCodec xml_encoding;
			SBXMLCore.TElXMLDOMNode node;
			SBXMLCore.TElXMLDOMNode root;
			SBXMLCore.TElXMLDOMNode propel;
			SBXMLCore.TElXMLDOMNode setprops, remprops, resp;
			SBWebDAVCommon.TElWebDAVLock lock_obj = null;
			SBLists.ArrayList props, failed_props;
			SBLists.TSBDisposableObjectList not_found_props;
			SBStringList.TElStringList xmls;
			TElWebDAVProperty prop;
			string if_str;
            bool IsCol = false;
            int n, n0, rp = 0;

			n = 0;

			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, mc.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessProppatchReq", "FCurrentRequest URL: " + FCurrentRequest.URL);

			failed_props = null;
            // n0 starts at 1 and the before-write handler may change it. A value of 3 refuses the
            // request with 503, and any value other than 1 skips the existence, privilege and lock
            // checks.
            n0 = 1;
			if (FOnBeforeWriteProperties != null)
			{
				FOnBeforeWriteProperties(this, FCurrentRequest.URL, ref n0);
				if (n0 == 3)
				{
					mc.DoStatusCode(503);
    			return;
				}
			}

			try
			{
	            if (n0 == 1) {
	                if (!mc.ResourceExists(FCurrentRequest.URL, ref IsCol)) 
					{
				    	n = 404;
    					return;
					}
					// rp starts at 0. If DoGetUserPrivileges reports privileges without bit 1, the
					// missing privilege is reported and the method returns.
					if (mc.DoGetUserPrivileges(FCurrentRequest.URL, ref rp) && ((rp & 1) != 1)) 
					{
						mc.ReportNeedPrivileges(FCurrentRequest.URL, 1);
  					return;
					}
					if (FGlobalLockList != null) 
					{
      						// The If header is read before the global lock list is entered.
      						// UnlockURL returns false to stop the request, and in that case it has
      						// already set n and possibly FRespXML.
      						if_str = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "If");
						FGlobalLockList.Enter(false);
						try 
						{
							if(! mc.UnlockURL(FCurrentRequest.URL, if_str, ref failed_props, ref lock_obj, ref n, ref FRespXML)){
							    return;
							}
							// A lock that cannot be put into use gives 423. The failed-property
							// list filled by UnlockURL is freed in the finally whatever the
							// outcome.
							if ((lock_obj != null) && !lock_obj.BeginUse()) 
							{
								n = 423;
								return;
							}
						}
						finally 
						{
	  						FGlobalLockList.Done();
							object o1 = failed_props;
							SBUtils.__Global.FreeAndNil(ref o1);
							failed_props = (SBLists.ArrayList)o1;
						}
					}
				}


            
	            dom_doc = new SBXMLCore.TElXMLDOMDocument();
				doc2 = new SBXMLCore.TElXMLDOMDocument();
				props = new SBLists.ArrayList();
				xmls = new SBStringList.TElStringList();
				not_found_props = new SBLists.TSBDisposableObjectList();
				try
				{
					try
					{
						FData.Position = 0;
						dom_doc.LoadFromStream(FData);
					}
					catch (Exception e)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(e, mc.InternalObjectID))
							throw;
						n = 400;
						return;
					}

					node=dom_doc.DocumentElement;
			      // Only a DAV:propertyupdate root is accepted, and a body that is missing or
			      // cannot be parsed also gives 400.
			      if (node == null || node.LocalName != "propertyupdate" || node.NamespaceURI != "DAV:")
					{
						n = 400;
						return;
					}

					root = doc2.CreateElementNS("DAV:", mc.AppendPrefix("DAV:", "multistatus"));
					doc2.AppendChild(root);

					// At least one of set and remove must be present, and each one that is present
					// must contain a prop element, or the request fails with 400.
					setprops = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "set");
					remprops = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "remove");
					if (setprops == null && remprops == null)
					{
						n = 400;
						return;
					}

	    if (setprops != null) 
	    {
		    setprops = SBXMLUtils.__Global.FindChildElementByLocalName(setprops as SBXMLCore.TElXMLDOMElement, "prop");
		    if (setprops == null)
		    {
			    n = 400;
			    return;
		    }
		    propel = setprops.FirstChild;
		    while (propel != null)
		    {
				// Text and other non-element children of prop are skipped.
				if (!(propel is SBXMLCore.TElXMLDOMElement)) {
					propel = propel.NextSibling;
					continue;
				}
				prop = mc.GetProperty(propel.NamespaceURI, propel.LocalName);
				// For a known property, its InnerXML is added to xmls at the same moment, so xmls
				// holds one value for each set property in the same order. Properties that are
				// removed are added to props afterwards with no xmls entry.
				if (prop != null)
				{
				    props.Add(prop);
				    xmls.Add((propel as SBXMLCore.TElXMLDOMElement).InnerXML);
				} else
					not_found_props.Add(CreateProperty(propel.NamespaceURI, propel.LocalName));
		    	propel = propel.NextSibling;
            }
	    }
	    if (remprops != null)
	    {
		    remprops = SBXMLUtils.__Global.FindChildElementByLocalName(remprops as SBXMLCore.TElXMLDOMElement, "prop");
		    if (remprops == null)
		    {
			    n = 400;
			    return;
		    }
		    propel = remprops.FirstChild;
		    while (propel != null) {
				if (!(propel is SBXMLCore.TElXMLDOMElement)) {
					propel = propel.NextSibling;
					continue;
				}
				prop = mc.GetProperty(propel.NamespaceURI, propel.LocalName);
				if (prop != null)
		    	    props.Add(prop);
				else
			    	not_found_props.Add(CreateProperty(propel.NamespaceURI, propel.LocalName));
		    	propel = propel.NextSibling;
		    }
	    }
	    // n0 is passed on, so the builder knows which value the before-write handler chose.
	    resp = BuildPropertyMultiStatus(doc2, FCurrentRequest.URL, n0, props, xmls, not_found_props);
	    root.AppendChild(resp);

	    xml_encoding = new SBXMLCharsets.TElXMLUTF8Codec();
	    xml_encoding.WriteBOM = false;
	    try
	    {
				doc2.SaveToStream(FResponse, 0, xml_encoding);
	    }
	    finally
	    {
		object o1 = xml_encoding;
		SBUtils.__Global.FreeAndNil(ref o1);
		xml_encoding = (SBXMLCharsets.TElXMLCodec)o1;
	    }
	    // 207 is set only after the response has been saved. Every early return above leaves n at
	    // 400, 404, 423 or the value set by UnlockURL.
	    n = 207;
	}
	finally
	{
	    // The lock taken in the checks above is released in this finally, so an early return after
	    // it was taken still releases it.
	    if ((n0 == 1) && FGlobalLockList != null && lock_obj != null)
		ReleaseLock(lock_obj);

	    object o1 = dom_doc;
	    SBUtils.__Global.FreeAndNil(ref o1);
	    dom_doc = (SBXMLCore.TElXMLDOMDocument)o1;
	    object o2 = doc2;
	    SBUtils.__Global.FreeAndNil(ref o2);
	    doc2 = (SBXMLCore.TElXMLDOMDocument)o2;
	    object o3 = props;
	    SBUtils.__Global.FreeAndNil(ref o3);
	    props = (SBLists.ArrayList)o3;
	    object o4 = xmls;
	    SBUtils.__Global.FreeAndNil(ref o4);
	    xmls = (SBStringList.TElStringList)o4;
	    object o5 = not_found_props;
	    SBUtils.__Global.FreeAndNil(ref o5);
	    not_found_props = (SBLists.TSBDisposableObjectList)o5;
	    if_str = "";
	}
	}
	finally
	{
		// The after-write handler may replace the code in n, and DoStatusCode then sends the final
		// value.
		if (FOnAfterWriteProperties != null)
			FOnAfterWriteProperties(this, FCurrentRequest.URL, ref n);
		mc.DoStatusCode(n);
	}
	}
	}
}
