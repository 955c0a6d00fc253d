/*
 * Builds the server's table of WebDAV, CalDAV and CardDAV properties and its extension-to-MIME
 * map, and moves each HTTP request through three stages. Properties must be registered before
 * IntProcessHeaders runs, because it throws when any DAV: name in the first ten entries of
 * WebDAVStandardProperties has no property. IntProcessHeaders resets the per-request fields, runs
 * the OnBeforeRequest gate and may answer at once. IntProcessBodyPart then either buffers body
 * bytes in FData or streams them to the file adapter or OnWriteResource, within an upload limit.
 * IntBodyReceived passes the buffered body to OnRequest and ProcessRequest, and the shared
 * FSkipData flag lets any stage stop the later ones from using the body.
 */
using System;

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
	{
		/// <summary>
		/// Rebuilds the property list from scratch. It frees every property already held, including
		/// any added by callers, then registers the fixed set plus the groups that the current
		/// options enable. Options are read only at call time, so changing MSCompatible, the quota
		/// handler, ACL, CardDAV or CalDAV settings afterwards has no effect until this runs again.
		/// </summary>
		protected internal void SetupStandardProperties()
		{
			TElWebDAVServer server = this;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SetupStandardProperties", "Setup standard properties");
			}
			TElWebDAVProperty prop;
			int i;
			// When the list is empty, last is -1, so the i <= last test skips the loop entirely.
			int last = FPropList.Count - 1;
			i = 0;
			if (i <= last)
			{
				// Raising last by one lets the do-while stop right after index Count-1 has been
				// freed, so the loop covers 0..Count-1 inclusive.
				last++;
				do
				{
					prop = FPropList[i] as TElWebDAVProperty;
					object obj = prop;
					// FreeAndNil only clears the local copy, so the list slot still refers to the
					// freed object; the Clear call below removes those stale references.
					SBUtils.__Global.FreeAndNil(ref obj);
					prop = obj as TElWebDAVProperty;
					i++;
				}
				while (i != last);
			}
			FPropList.Clear();
			// These ten DAV: properties are added whatever the options are, so the check in
			// IntProcessHeaders can find them. Only displayname is marked searchable and given a
			// description.
			prop = new TElWebDAVProperty(this, "DAV:", "displayname", true, false, false, false, false, false, false, true);
			prop.Search = true;
			prop.Description = "Full name";
			server.AddProperty(prop);
			server.AddProperty(new TElWebDAVProperty(this, "DAV:", "getcontentlanguage", true, false, false, false, false, false, false, true));
			server.AddProperty(new TElWebDAVProperty(this, "DAV:", "getcontenttype", true, false, false, false, false, false, false, true));
			server.AddProperty(new TElWebDAVProperty(this, "DAV:", "getetag", true, false, false, false, false, false, false, true));
			// Computed properties take null as the first argument and get explicit read, write and
			// remove handlers. Here creationdate and getlastmodified have real write handlers,
			// while most of the later ones route writes to DoSuccessStubWriteValue.
			prop = new TElWebDAVProperty(null, "DAV:", "creationdate", true, true, false, false, false, false, false, false);
			prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoCreationDateReadValue);
			prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoCreationDateWriteValue);
			prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
			server.AddProperty(prop);
			prop = new TElWebDAVProperty(null, "DAV:", "getlastmodified", true, true, false, false, false, false, false, false);
			prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoLastModifiedReadValue);
			prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoLastModifiedWriteValue);
			prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
			server.AddProperty(prop);
			prop = new TElWebDAVProperty(null, "DAV:", "getcontentlength", true, true, false, false, false, false, false, false);
			prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoContentLengthReadValue);
			prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
			prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
			server.AddProperty(prop);
			prop = new TElWebDAVProperty(null, "DAV:", "resourcetype", true, true, true, false, false, false, false, false);
			prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoResourceTypeReadValue);
			prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
			prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
			server.AddProperty(prop);
			prop = new TElWebDAVProperty(null, "DAV:", "lockdiscovery", true, true, true, false, false, false, false, false);
			prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoLockdiscoveryReadValue);
			prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
			prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
			server.AddProperty(prop);
			prop = new TElWebDAVProperty(null, "DAV:", "supportedlock", true, true, true, false, false, false, false, false);
			prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoSupportedlockReadValue);
			prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
			prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
			server.AddProperty(prop);
			// The Win32* properties in the urn:schemas-microsoft-com: namespace are registered
			// only when MS compatibility is on at setup time.
			if (FMSCompatible)
			{
				prop = new TElWebDAVProperty(this, "urn:schemas-microsoft-com:", "Win32FileAttributes", true, false, false, false, false, false, false, true);
				// Removing a delegate that was never added is a no-op in C#. If the constructor
				// did attach DoReadProperty, this removal leaves the Win32 reader as the only read
				// handler.
				prop.OnReadValue -= new TSBWebDAVPropertyReadValueEvent(DoReadProperty);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoWin32FileAttributesReadValue);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(this, "urn:schemas-microsoft-com:", "Win32CreationTime", false, false, false, false, false, false, false, true);
				prop.OnReadValue -= new TSBWebDAVPropertyReadValueEvent(DoReadProperty);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoWin32CreationTimeReadValue);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(this, "urn:schemas-microsoft-com:", "Win32LastAccessTime", false, false, false, false, false, false, false, true);
				prop.OnReadValue -= new TSBWebDAVPropertyReadValueEvent(DoReadProperty);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoWin32LastAccessTimeReadValue);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(this, "urn:schemas-microsoft-com:", "Win32LastModifiedTime", false, false, false, false, false, false, false, true);
				prop.OnReadValue -= new TSBWebDAVPropertyReadValueEvent(DoReadProperty);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoWin32LastModifiedTimeReadValue);
				server.AddProperty(prop);
			}
			// The quota properties depend on an OnQueryQuota handler being assigned before setup.
			// A handler assigned later adds neither property until setup is rerun.
			if (FOnQueryQuota != null)
			{
				prop = new TElWebDAVProperty(null, "DAV:", "quota-available-bytes", true, true, false, false, false, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoQuotaAvailableReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "DAV:", "quota-used-bytes", true, true, false, false, false, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoQuotaUsedReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
			}
			// ACL and principal properties need both UseACL and a non-null PrincipalBackend. With
			// UseACL set but no backend, none of these properties exist.
			if (server.ACLOptions.UseACL && server.ACLOptions.PrincipalBackend != null)
			{
				prop = new TElWebDAVProperty(null, "DAV:", "alternate-URI-set", true, true, true, false, true, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoAltURISetReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "DAV:", "principal-URL", true, true, true, true, true, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoPrincipalURLReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "DAV:", "group-member-set", true, true, true, false, true, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoGroupMemberSetReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "DAV:", "group-membership", true, true, true, false, true, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoGroupMembershipReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "DAV:", "owner", true, true, true, true, false, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoOwnerReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "DAV:", "group", true, true, true, true, false, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoGroupReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "DAV:", "current-user-privilege-set", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoCurrentUserPrivilegeSetReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "DAV:", "supported-privilege-set", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoSupportedPrivilegeSetReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "DAV:", "acl-restrictions", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoAclRestrictionsReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "DAV:", "acl", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoAclReadValue);
				// acl is the only property in this group that has its own write handler; every
				// other one here sends writes to DoSuccessStubWriteValue.
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoAclWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "DAV:", "inherited-acl-set", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoInheritedAclSetReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "DAV:", "principal-collection-set", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoPrincipalCollectionSetReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "DAV:", "supported-report-set", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoSupportedReportSetReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "DAV:", "current-user-principal", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoCurrentUserPrincipalReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
			}
			// The CardDAV names max-resource-size and supported-collation-set are also used by
			// CalDAV below. They sit in different namespaces, so lookups by namespace and name
			// keep them apart.
			if (server.CardDAVOptions.UseCardDAV)
			{
				prop = new TElWebDAVProperty(this, "urn:ietf:params:xml:ns:carddav", "addressbook-description", true, false, false, false, false, true, false, true);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:carddav", "supported-address-data", true, true, true, false, false, true, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoSupportedAddressDataReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:carddav", "max-resource-size", true, true, false, false, false, true, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoMaxCardResourceSizeReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:carddav", "addressbook-home-set", true, true, true, true, true, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoAddressBookHomeSetReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(this, "urn:ietf:params:xml:ns:carddav", "principal-address", true, true, true, true, true, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoPrincipalAddressReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:carddav", "supported-collation-set", true, true, true, false, false, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoCardSupportedCollationSetReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:carddav", "address-data", true, true, true, false, false, false, false, false);
				// address-data is read through OnReadExValue instead of OnReadValue, which sets it
				// apart from the other CardDAV properties.
				prop.OnReadExValue += new TSBWebDAVPropertyReadExValueEvent(DoAddressDataReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
			}
			// CalDAV properties are added only when UseCalDAV is set at setup time. The two
			// description and timezone properties use the server as their first argument and have
			// no explicit handlers.
			if (server.CalDAVOptions.UseCalDAV)
			{
				prop = new TElWebDAVProperty(this, "urn:ietf:params:xml:ns:caldav", "calendar-description", true, false, false, false, false, false, true, true);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(this, "urn:ietf:params:xml:ns:caldav", "calendar-timezone", true, false, false, false, false, false, true, true);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "supported-calendar-data", true, true, true, false, false, false, true, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoSupportedCalendarDataReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "supported-calendar-component-set", true, true, true, false, false, false, true, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoSupportedCalendarComponentSetReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "max-resource-size", true, true, false, false, false, false, true, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoMaxCalResourceSizeReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "min-date-time", true, true, false, false, false, false, true, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoMinDataTimeReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "max-date-time", true, true, false, false, false, false, true, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoMaxDataTimeReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "max-instances", true, true, false, false, false, false, true, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoMaxInstancesReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "max-attendees-per-instance", true, true, false, false, false, false, true, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoMaxAttendeesPerInstanceReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "calendar-home-set", true, true, true, false, true, false, false, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoCalendarHomeSetReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "supported-collation-set", true, true, true, false, false, false, true, false);
				prop.OnReadValue += new TSBWebDAVPropertyReadValueEvent(DoCalSupportedCollationSetReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
				prop = new TElWebDAVProperty(null, "urn:ietf:params:xml:ns:caldav", "calendar-data", true, true, true, false, false, false, false, false);
				// calendar-data, like address-data, is read through OnReadExValue.
				prop.OnReadExValue += new TSBWebDAVPropertyReadExValueEvent(DoCalendarDataReadValue);
				prop.OnWriteValue += new TSBWebDAVPropertyWriteValueEvent(DoSuccessStubWriteValue);
				prop.OnRemove += new TSBWebDAVPropertyRemoveEvent(DoSuccessStubRemove);
				server.AddProperty(prop);
			}
		}

		/// <summary>
		/// Adds extension=type lines to FMIMETypesMap, with the extension written without its
		/// leading dot, such as "jpg" mapping to image/jpeg. The map is not cleared first.
		/// </summary>
		protected internal void SetupStandardMimeTypes()
		{
			TElWebDAVServer server = this;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SetupStandardMimeTypes", "Setup standard MimeTypes");
			}
			FMIMETypesMap.Add("txt=text/plain");
			FMIMETypesMap.Add("html=text/html");
			FMIMETypesMap.Add("rtf=text/rtf");
			FMIMETypesMap.Add("xml=text/xml");
			FMIMETypesMap.Add("pdf=application/pdf");
			FMIMETypesMap.Add("zip=application/zip");
			FMIMETypesMap.Add("png=image/png");
			FMIMETypesMap.Add("jpg=image/jpeg");
			FMIMETypesMap.Add("vcf=text/vcard");
			FMIMETypesMap.Add("ics=text/calendar");
		}

		/// <summary>
		/// First stage of every request. It validates the server setup, resets all per-request
		/// state, applies the OnBeforeRequest gate, and fires OnRequest at once for bodiless
		/// requests. Accepted is always set to true before the gate, so a caller's incoming value
		/// is ignored.
		/// </summary>
		protected internal void IntProcessHeaders(SBHTTPSServer.TElHTTPServerRequestParams RequestInfo, bool SendHeaders, ref bool Accepted)
		{
			TElWebDAVServer server = this;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (RequestInfo != null)
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "IntProcessHeaders", "RequestInfo URL: " + RequestInfo.URL);
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "IntProcessHeaders", "RequestInfo RequireAuth: " + SBUtils.__Global.SBBoolToStr(RequestInfo.RequireAuth));
					// Only the presence of an Authorization header is logged, masked as "***", so
					// credentials never reach the dump.
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "IntProcessHeaders", "RequestInfo Authorization: " + (SBStrUtils.__Global.StringIsEmpty(RequestInfo.Authorization) ? "" : "***"));
				}
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "IntProcessHeaders", "SendHeaders: " + SBUtils.__Global.SBBoolToStr(SendHeaders));
			}
			FSendHeaders = SendHeaders;
			// This check runs before any per-request field is reset, so a missing adapter leaves
			// the previous request's state in place.
			if (FFSAdapter == null)
			{
				throw new SBWebDAVCommon.EElWebDAVServerError("FileSystemAdapter property is not set");
			}
			int i, statusCode;
			string reasonPhrase;
			// Runs i from 1 to 10 inclusive and checks the first ten names of
			// WebDAVStandardProperties in the DAV: namespace. If SetupStandardProperties has not
			// run, or a caller has removed one of those properties, every request throws here.
			int last = 10;
			i = 1;
			if (i <= last)
			{
				last++;
				do
				{
					if (server.GetProperty("DAV:", SBWebDAVCommon.__Global.WebDAVStandardProperties[i - 1]) == null)
					{
						throw new SBWebDAVCommon.EElWebDAVServerError("Not all standard WebDAV property classes set");
					}
					i++;
				}
				while (i != last);
			}
			// The server object is reused across requests, so each field below must be reset here.
			// Otherwise buffered data, PUT flags, an upload limit, an open file or a lock from the
			// last request would leak into this one.
			FCurrentRequest = RequestInfo;
			FCurrentResponse = new SBHTTPSServer.TElHTTPServerResponseParams();
			// The URL is decoded first and then reduced to its path, so later handlers see a plain
			// path without the query part.
			FCurrentRequest.URL = SBWebDAVCommon.__Global.URLExtractPath(SBEncoding.__Global.URLDecode(FCurrentRequest.URL, false));
			FCurrentResponse.ContentLength = 0L;
			FCurrentResponse.UseChunkedTransfer = false;
			FData.SetLength(0L);
			FResponse.SetLength(0L);
			FSkipData = false;
			FPutStarted = false;
			FPutURL = "";
			FPutVCard = false;
			FPutCal = false;
			FUploaded = 0L;
			// -1 means no upload limit in IntProcessBodyPart; any other value is set after this
			// point, outside this method.
			FUploadLimit = -1L;
			FRespXML = SBStrUtils.__Global.EmptyString;
			FCurrentFile = null;
			FCurrentLock = null;
			FRedirectToCalendar = false;
			FRedirectToAddressBook = false;
			FCurrentHash.Reset();
			Accepted = true;
			// 403 is the status used if OnBeforeRequest rejects the request without setting its
			// own code.
			statusCode = 403;
			reasonPhrase = SBStrUtils.__Global.EmptyString;
			// A request that needs authentication but carries no Authorization header drops any
			// username kept from an earlier request.
			if (FCurrentRequest.RequireAuth && SBStrUtils.__Global.StringIsEmpty(FCurrentRequest.Authorization))
			{
				SBUtils.__Global.ReleaseString(ref FUsername);
			}
			if (FOnBeforeRequest != null)
			{
				FOnBeforeRequest(this, FCurrentRequest, ref Accepted, ref statusCode, ref reasonPhrase);
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "IntProcessHeaders", "Accepted: " + SBUtils.__Global.SBBoolToStr(Accepted));
			}
			// On rejection the response is sent at once and FSkipData is set. IntProcessBodyPart
			// then discards the body, and IntBodyReceived does not call ProcessRequest.
			if (!Accepted)
			{
				server.DoStatusCode(statusCode);
				FCurrentResponse.ReasonPhrase = reasonPhrase;
				server.SendResponse();
				FSkipData = true;
				return ;
			}
			// OnRequest fires here only when no body is expected, meaning ContentLength is 0 or
			// less and the transfer is not chunked. Requests with a body get OnRequest later, from
			// IntBodyReceived.
			if (FOnRequest != null && !(FCurrentRequest.ContentLength > 0L) && !FCurrentRequest.Chunked)
			{
				FOnRequest(this, FCurrentRequest, FData);
			}
		}

		/// <summary>
		/// Handles one chunk of the request body. Outside an ordinary PUT it appends the bytes to
		/// FData. During a PUT it writes up to the remaining upload limit either to the open file
		/// or to OnWriteResource, turns errors into a status code, and on success adds the bytes to
		/// the running hash and the FUploaded count.
		/// </summary>
		protected internal void IntProcessBodyPart(byte[] Buffer)
		{
			TElWebDAVServer server = this;
			int toWrite, written;
			int errorCode = 0;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "IntProcessBodyPart", "Buffer:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "IntProcessBodyPart", Buffer, 0, Buffer == null ? 0 : Buffer.Length);
			}
			// Set after a rejection, a write error or an exhausted limit. Every later chunk of the
			// request is then dropped.
			if (FSkipData)
			{
				return ;
			}
			// This reduces to: no PUT started, or a PUT of a vCard or calendar item. For example,
			// with FPutStarted false the body is buffered in FData for ProcessRequest, and with
			// FPutStarted true and both flags false the else branch streams it out.
			if ((FPutStarted ? FPutStarted && FPutVCard : true) || FPutStarted && FPutCal)
			{
				FData.Write(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
			}
			else
			{
				if (FUploadLimit == -1L)
				{
					toWrite = Buffer == null ? 0 : Buffer.Length;
				}
				else
				{
					// A limit already at zero means the previous chunk used up the allowance. The
					// rest of the body is skipped without writing anything or setting a status.
					if (FUploadLimit == 0L)
					{
						FSkipData = true;
						return ;
					}
					// Clamps the write to what the limit still allows. With a limit of 100 and a
					// 4096-byte chunk, toWrite is 100 and the limit drops to 0, so the next chunk
					// stops at the check above. The int cast cannot overflow because the result is
					// never larger than Buffer.Length.
					toWrite = (int) SBUtils.__Global.Min(FUploadLimit, (long) (Buffer == null ? 0 : Buffer.Length));
					FUploadLimit -= toWrite;
				}
				// When FPutAction is 2, bytes go to the OnWriteResource handler instead of the
				// file adapter. written is preset to toWrite, so only errorCode can signal a
				// failure on this path.
				if (FPutAction == 2)
				{
					written = toWrite;
					errorCode = 0;
					if (FOnWriteResource != null)
					{
						byte[] part = Buffer;
						// The handler takes a whole array, so a chunk cut short by the limit is
						// copied into an array of exactly toWrite bytes.
						if (Buffer != null && toWrite != Buffer.Length)
						{
							part = new byte[toWrite];
							Array.Copy(Buffer, 0, part, 0, toWrite);
						}
						FOnWriteResource(this, part, ref errorCode);
					}
					else
					{
						// Without a handler the error code is non-zero, so the check below answers
						// 500 and skips the rest of the body.
						errorCode = 103474;
					}
				}
				else
				{
					written = FFSAdapter.FileWrite(FCurrentFile, Buffer, 0, toWrite, ref errorCode);
				}
				// This adapter or handler code is the only one mapped to 507, and it also sets an
				// XML error body. The check comes before the general test, because any other
				// non-zero code or a short write gives 500.
				if (errorCode == 103456)
				{
					server.DoStatusCode(507);
					FRespXML = "<?xml version=\"1.0\"?><error xmlns=\"DAV:\"><quota-not-exceeded/></error>";
					FSkipData = true;
				}
				else if (errorCode != 0 || written != toWrite)
				{
					server.DoStatusCode(500);
					FSkipData = true;
				}
				else
				{
					// The hash and the upload counter advance only after a full, error-free write,
					// and cover just the toWrite bytes actually stored.
					FCurrentHash.Update(Buffer, 0, toWrite);
					FUploaded += toWrite;
				}
			}
		}

		/// <summary>
		/// Final stage, called once the whole body has arrived. OnRequest always fires here with
		/// FData rewound. Processing and the response happen only for requests that carried a body,
		/// passed IsAuthorized and were not cut off by FSkipData.
		/// </summary>
		protected internal void IntBodyReceived()
		{
			TElWebDAVServer server = this;
			// Rewinds the buffer filled by IntProcessBodyPart, so OnRequest and ProcessRequest
			// read the body from its start.
			FData.Position = 0L;
			if (FOnRequest != null)
			{
				FOnRequest(this, FCurrentRequest, FData);
			}
			// The body test mirrors the one in IntProcessHeaders, so bodiless requests are never
			// processed or answered from this method.
			if ((FCurrentRequest.ContentLength > 0L || FCurrentRequest.Chunked) && server.IsAuthorized() && !FSkipData)
			{
				server.ProcessRequest();
				server.SendResponse();
			}
		}
	}
}
