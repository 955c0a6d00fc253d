/*
 * Provides the WebDAV server's event accessors and the helpers that answer PROPFIND-style property
 * requests: checking If-header states against locks and ETags, building supported-privilege
 * elements, making vCard filter paths, parsing CalDAV dates, durations and time ranges, and
 * assembling per-resource response elements. The response builders read each requested property
 * through its Read method and sort the results into propstat groups with 200, 403 or 404 statuses.
 * Time ranges and durations are parsed into DateTime values and component counts. AddDuration then
 * applies a parsed duration to a date. The events only store handlers in backing fields that this
 * class keeps.
 */
using System;
using SBWebDAVCommon;
using SBUtils;
using SBStrUtils;
using SBX509;
using SBSSLCommon;
using SBSSLServer;
using SBDateUtils;
using SBLists;
using SBDumper;
using SBXMLCore;
using SBVCard;

namespace SBWebDAVServer
{
	/// <summary>
	/// This class implements a basic WebDAV server component.
	/// </summary>
	public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
	{
		/// <summary>
		/// Each event accessor merges the handler into its backing field with Delegate.Combine and
		/// detaches it with Delegate.Remove, so several handlers can be attached at once, and the
		/// field becomes null again once the last one is removed.
		/// </summary>
		public event TSBWebDAVUploadResourceEvent OnUploadResource
		{
			add { FOnUploadResource = (TSBWebDAVUploadResourceEvent)Delegate.Combine(FOnUploadResource, value); }
			remove { FOnUploadResource = (TSBWebDAVUploadResourceEvent)Delegate.Remove(FOnUploadResource, value); }
		}
		
		public event TSBWebDAVWriteResourceEvent OnWriteResource
		{
			add { FOnWriteResource = (TSBWebDAVWriteResourceEvent)Delegate.Combine(FOnWriteResource, value); }
			remove { FOnWriteResource = (TSBWebDAVWriteResourceEvent)Delegate.Remove(FOnWriteResource, value); }
		}
		
		public event TSBWebDAVUploadResourceCompletedEvent OnUploadResourceCompleted
		{
			add { FOnUploadResourceCompleted = (TSBWebDAVUploadResourceCompletedEvent)Delegate.Combine(FOnUploadResourceCompleted, value); }
			remove { FOnUploadResourceCompleted = (TSBWebDAVUploadResourceCompletedEvent)Delegate.Remove(FOnUploadResourceCompleted, value); }
		}
		
		public event TSBWebDAVAfterUploadResourceEvent OnAfterUploadResource
		{
			add { FOnAfterUploadResource = (TSBWebDAVAfterUploadResourceEvent)Delegate.Combine(FOnAfterUploadResource, value); }
			remove { FOnAfterUploadResource = (TSBWebDAVAfterUploadResourceEvent)Delegate.Remove(FOnAfterUploadResource, value); }
		}
		
		public event TSBWebDAVListSubresourcesEvent OnListSubresources
		{
			add { FOnListSubresources = (TSBWebDAVListSubresourcesEvent)Delegate.Combine(FOnListSubresources, value); }
			remove { FOnListSubresources = (TSBWebDAVListSubresourcesEvent)Delegate.Remove(FOnListSubresources, value); }
		}
		
		public event TSBWebDAVListPropertiesEvent OnListProperties
		{
			add { FOnListProperties = (TSBWebDAVListPropertiesEvent)Delegate.Combine(FOnListProperties, value); }
			remove { FOnListProperties = (TSBWebDAVListPropertiesEvent)Delegate.Remove(FOnListProperties, value); }
		}
		
		public event TSBWebDAVBeforeWritePropertiesEvent OnBeforeWriteProperties
		{
			add { FOnBeforeWriteProperties = (TSBWebDAVBeforeWritePropertiesEvent)Delegate.Combine(FOnBeforeWriteProperties, value); }
			remove { FOnBeforeWriteProperties = (TSBWebDAVBeforeWritePropertiesEvent)Delegate.Remove(FOnBeforeWriteProperties, value); }
		}
		
		public event TSBWebDAVWritePropertyEvent OnWriteProperty
		{
			add { FOnWriteProperty = (TSBWebDAVWritePropertyEvent)Delegate.Combine(FOnWriteProperty, value); }
			remove { FOnWriteProperty = (TSBWebDAVWritePropertyEvent)Delegate.Remove(FOnWriteProperty, value); }
		}
		
		public event TSBWebDAVAfterWritePropertiesEvent OnAfterWriteProperties
		{
			add { FOnAfterWriteProperties = (TSBWebDAVAfterWritePropertiesEvent)Delegate.Combine(FOnAfterWriteProperties, value); }
			remove { FOnAfterWriteProperties = (TSBWebDAVAfterWritePropertiesEvent)Delegate.Remove(FOnAfterWriteProperties, value); }
		}
		
		public event TSBWebDAVBeforeReadPropertiesEvent OnBeforeReadProperties
		{
			add { FOnBeforeReadProperties = (TSBWebDAVBeforeReadPropertiesEvent)Delegate.Combine(FOnBeforeReadProperties, value); }
			remove { FOnBeforeReadProperties = (TSBWebDAVBeforeReadPropertiesEvent)Delegate.Remove(FOnBeforeReadProperties, value); }
		}
		
		public event TSBWebDAVReadPropertyEvent OnReadProperty
		{
			add { FOnReadProperty = (TSBWebDAVReadPropertyEvent)Delegate.Combine(FOnReadProperty, value); }
			remove { FOnReadProperty = (TSBWebDAVReadPropertyEvent)Delegate.Remove(FOnReadProperty, value); }
		}
		
		public event TSBWebDAVAfterReadPropertiesEvent OnAfterReadProperties
		{
			add { FOnAfterReadProperties = (TSBWebDAVAfterReadPropertiesEvent)Delegate.Combine(FOnAfterReadProperties, value); }
			remove { FOnAfterReadProperties = (TSBWebDAVAfterReadPropertiesEvent)Delegate.Remove(FOnAfterReadProperties, value); }
		}
		
		public event TSBWebDAVRemovePropertyEvent OnRemoveProperty
		{
			add { FOnRemoveProperty = (TSBWebDAVRemovePropertyEvent)Delegate.Combine(FOnRemoveProperty, value); }
			remove { FOnRemoveProperty = (TSBWebDAVRemovePropertyEvent)Delegate.Remove(FOnRemoveProperty, value); }
		}
		
		/// <summary>
		/// The transport and SSL events below use the same combine and remove pattern as the
		/// resource and property events above.
		/// </summary>
		public event SBUtils.TSBSendEvent OnSend
		{
			add { FOnSend = (SBUtils.TSBSendEvent)Delegate.Combine(FOnSend, value); }
			remove { FOnSend = (SBUtils.TSBSendEvent)Delegate.Remove(FOnSend, value); }
		}
		
		public event SBUtils.TSBReceiveEvent OnReceive
		{
			add { FOnReceive = (SBUtils.TSBReceiveEvent)Delegate.Combine(FOnReceive, value); }
			remove { FOnReceive = (SBUtils.TSBReceiveEvent)Delegate.Remove(FOnReceive, value); }
		}
		
		public event SBUtils.TSBOpenConnectionEvent OnOpenConnection
		{
			add { FOnOpenConnection = (SBUtils.TSBOpenConnectionEvent)Delegate.Combine(FOnOpenConnection, value); }
			remove { FOnOpenConnection = (SBUtils.TSBOpenConnectionEvent)Delegate.Remove(FOnOpenConnection, value); }
		}
		
		public event SBX509.TSBCertificateValidateEvent OnCertificateValidate
		{
			add { FOnCertificateValidate = (SBX509.TSBCertificateValidateEvent)Delegate.Combine(FOnCertificateValidate, value); }
			remove { FOnCertificateValidate = (SBX509.TSBCertificateValidateEvent)Delegate.Remove(FOnCertificateValidate, value); }
		}
		
		public event SBSSLCommon.TSBCiphersNegotiatedEvent OnCiphersNegotiated
		{
			add { FOnCiphersNegotiated = (SBSSLCommon.TSBCiphersNegotiatedEvent)Delegate.Combine(FOnCiphersNegotiated, value); }
			remove { FOnCiphersNegotiated = (SBSSLCommon.TSBCiphersNegotiatedEvent)Delegate.Remove(FOnCiphersNegotiated, value); }
		}
		
		public event SBUtils.TSBErrorEvent OnSSLError
		{
			add { FOnSSLError = (SBUtils.TSBErrorEvent)Delegate.Combine(FOnSSLError, value); }
			remove { FOnSSLError = (SBUtils.TSBErrorEvent)Delegate.Remove(FOnSSLError, value); }
		}
		
		public event SBSSLCommon.TSBExtensionsReceivedEvent OnExtensionsReceived
		{
			add { FOnExtensionsReceived = (SBSSLCommon.TSBExtensionsReceivedEvent)Delegate.Combine(FOnExtensionsReceived, value); }
			remove { FOnExtensionsReceived = (SBSSLCommon.TSBExtensionsReceivedEvent)Delegate.Remove(FOnExtensionsReceived, value); }
		}
		
		public event SBSSLCommon.TSBExtensionsPreparedEvent OnExtensionsPrepared
		{
			add { FOnExtensionsPrepared = (SBSSLCommon.TSBExtensionsPreparedEvent)Delegate.Combine(FOnExtensionsPrepared, value); }
			remove { FOnExtensionsPrepared = (SBSSLCommon.TSBExtensionsPreparedEvent)Delegate.Remove(FOnExtensionsPrepared, value); }
		}
		
		public event SBSSLServer.TSBServerKeyNeededEvent OnKeyNeeded
		{
			add { FOnKeyNeeded = (SBSSLServer.TSBServerKeyNeededEvent)Delegate.Combine(FOnKeyNeeded, value); }
			remove { FOnKeyNeeded = (SBSSLServer.TSBServerKeyNeededEvent)Delegate.Remove(FOnKeyNeeded, value); }
		}
		
		public event SBUtils.TSBCloseConnectionEvent OnCloseConnection
		{
			add { FOnCloseConnection = (SBUtils.TSBCloseConnectionEvent)Delegate.Combine(FOnCloseConnection, value); }
			remove { FOnCloseConnection = (SBUtils.TSBCloseConnectionEvent)Delegate.Remove(FOnCloseConnection, value); }
		}
		
		public event SBSSLCommon.TSBRenegotiationStartEvent OnRenegotiationStart
		{
			add { FOnRenegotiationStart = (SBSSLCommon.TSBRenegotiationStartEvent)Delegate.Combine(FOnRenegotiationStart, value); }
			remove { FOnRenegotiationStart = (SBSSLCommon.TSBRenegotiationStartEvent)Delegate.Remove(FOnRenegotiationStart, value); }
		}
		
		public event SBSSLServer.TSBCertificateURLsEvent OnCertificateURLs
		{
			add { FOnCertificateURLs = (SBSSLServer.TSBCertificateURLsEvent)Delegate.Combine(FOnCertificateURLs, value); }
			remove { FOnCertificateURLs = (SBSSLServer.TSBCertificateURLsEvent)Delegate.Remove(FOnCertificateURLs, value); }
		}
		
		/// <summary>
		/// Treats the states of one If-header resource as a conjunction: they are checked in list
		/// order, the method returns false at the first state that fails, and it returns true only
		/// if every state passes. A state type other than lock token or ETag leaves Result
		/// unchanged, so it never causes a failure.
		/// </summary>
		internal static bool CheckIfConditions(ref RequestContext Context, TElWebDAVIfResource Resource)
		{
			
			int I;
			TSBWebDAVIfStateType N;
			SBWebDAVCommon.TElWebDAVLock L;
			string V = null;
			bool SValue = false;
			bool Result = true;
			int stop1;
			// With zero states stop1 becomes -1, the loop body never runs, and an empty resource
			// passes with Result still true.
			stop1 = Resource.Count - 1;
			I = 0;
			if (I <= stop1)
				do
				{
					N = Resource[I].AType;
					switch (N)
					{
						case TSBWebDAVIfStateType.stLockToken:
							// The token is looked up in the server-wide lock list, not in a
							// per-connection list, so a lock taken on another connection also
							// counts.
							L = Context.Server.FGlobalLockList.Find(Resource[I].Value);
							if (L != null)
							{
								// For a known lock, a positive state passes only if that lock
								// covers the request URL, and a negated (Not) state passes only if
								// it does not.
								if (Resource[I].Condition)
									Result = L.LocksURL(Context.Header.URL);
								else
									Result = !L.LocksURL(Context.Header.URL);
							}
							else
							{
								// An unknown token fails a plain state but satisfies a negated
								// one, because a lock that does not exist cannot be held.
								Result = !Resource[I].Condition;
							}
							break;
						case TSBWebDAVIfStateType.stEtag:
							// The ETag is read through the same DoReadProperty path as any other
							// DAV:getetag read; V receives the value and SValue reports whether
							// the read succeeded.
							Context.Server.DoReadProperty(Context.Server, Context.Header.URL, "DAV:", "getetag", 1, ref V, null,
								ref SValue);
							// When no ETag can be read, the state fails whether or not it is
							// negated, so "Not [etag]" does not pass for a resource without an
							// ETag.
							if (!SValue)
							{
								Result = false;
							}
							else
							{
								if (Resource[I].Condition)
									Result = V == Resource[I].Value;
								else
									Result = V != Resource[I].Value;
							}
							break;
					}
					// Returning at the first failure stops any later lock lookups or property
					// reads for this resource.
					if (!Result)
					{
						return Result;
					}
					I++;
				} while (I <= stop1);
			return Result;
		}
		
		/// <summary>
		/// Builds one supported-privilege element: a privilege child that wraps the element named
		/// by PrivilegeToStr, an empty abstract element only for abstract privileges, and a
		/// description element. The element is returned without being appended, so the caller
		/// inserts it into the tree.
		/// </summary>
		internal SBXMLCore.TElXMLDOMElement BuildSupportedPrivilege(SBXMLCore.TElXMLDOMDocument Doc, short Privilege)
		{
			SBXMLCore.TElXMLDOMElement P, S1;
			string Description = null;
			string SLang = null;

			SBXMLCore.TElXMLDOMElement Result = Doc.CreateElementNS("DAV:", AppendPrefix("DAV:", "supported-privilege"));
			// P is reused for each child in turn, and each one is appended to Result or to the
			// privilege element before P is reassigned.
			P = Doc.CreateElementNS("DAV:", AppendPrefix("DAV:", "privilege"));
			Result.AppendChild(P);
			S1 = Doc.CreateElementNS("DAV:", AppendPrefix("DAV:", SBWebDAVCommon.__Global.PrivilegeToStr(Privilege)));
			P.AppendChild(S1);
			if (IsPrivilegeAbstract(Privilege))
			{
				P = Doc.CreateElementNS("DAV:", AppendPrefix("DAV:", "abstract"));
				Result.AppendChild(P);
			}
			// The description text and its language both come from DoGetPrivilegeDescription. The
			// language is written as the xml:lang attribute in the standard XML namespace.
			DoGetPrivilegeDescription(Privilege, ref Description, ref SLang);
			P = Doc.CreateElementNS("DAV:", AppendPrefix("DAV:", "description"));
			P.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "lang", SLang);
			P.TextContent = Description;
			Result.AppendChild(P);
			return Result;
		}
		
		/// <summary>
		/// Returns a new list that the caller owns, with the prefix "P:/VCARD/" added to each input
		/// entry and a single "C:/VCARD" entry placed first. For example, ["FN","EMAIL"] becomes
		/// ["C:/VCARD","P:/VCARD/FN","P:/VCARD/EMAIL"]. An empty input gives an empty list, without
		/// even the "C:/VCARD" entry.
		/// </summary>
		internal static SBStringList.TElStringList BuildVCardLines(SBStringList.TElStringList SL)
		{
			int I;
			SBStringList.TElStringList Result = new SBStringList.TElStringList();
			if (SL.Count == 0)
			{
				return Result;
			}
			Result.Add("C:/VCARD");
			int stop1;
			stop1 = SL.Count - 1;
			I = 0;
			if (I <= stop1)
				do
				{
					Result.Add("P:/VCARD/" + SL[I]);
					I++;
				} while (I <= stop1);
			return Result;
		}
		
		/// <summary>
		/// Reads the single value of a CalDAV date property. With a VALUE=DATE attribute,
		/// characters 0–3 are read as the year, 4–5 as the month and 6–7 as the day, and the result
		/// is midnight of that day with IsDateTime set to false. Without that attribute, the whole
		/// value goes to CalDAVTimeToDateTime and IsDateTime is set to true.
		/// </summary>
		internal System.DateTime ParseCalDavDate(SBVCard.TElDirInfoPropertiesList Pl, ref bool IsDateTime)
		{
			SBVCard.TElDirInfoAttribute A1;
			int Y, M, D;
			System.DateTime Result;
			string V = Pl.SingleProperty.Value;
			A1 = Pl.SingleProperty.AttributeByName("VALUE");
			string SY, SM, SD;
			if ((A1 != null) && SBStrUtils.__Global.StringEquals(A1.Value, "DATE"))
			{
				IsDateTime = false;
				SY = SBStrUtils.__Global.StringSubstring(V, 0, 4);
				SM = SBStrUtils.__Global.StringSubstring(V, 4, 2);
				SD = SBStrUtils.__Global.StringSubstring(V, 6, 2);
				Y = SBStrUtils.__Global.StrToInt(SY);
				M = SBStrUtils.__Global.StrToInt(SM);
				D = SBStrUtils.__Global.StrToInt(SD);
				Result = SBDateUtils.__Global.SBEncodeDateTime(Y, M, D, 0, 0, 0, 0);
			}
			else
			{
				IsDateTime = true;
				Result = SBWebDAVCommon.__Global.CalDAVTimeToDateTime(V);
			}
			return Result;
		}
		
		/// <summary>
		/// Parses a signed duration such as "-P1W2DT3H4M5S", which gives Negative=true, Weeks=1,
		/// Days=2, Hours=3, Mins=4 and Secs=5. Digits collect in S1, and each designator letter
		/// converts S1 into its own field and then clears S1. 'M' always sets Mins, whether it
		/// comes before or after 'T'. Components that are not present stay 0, and "P" alone
		/// succeeds with all fields zero.
		/// </summary>
		internal bool ParseDuration(
			string Duration,
			ref bool Negative,
			ref int Weeks,
			ref int Days,
			ref int Hours,
			ref int Mins,
			ref int Secs)
		{
			bool Result = false;
			string D = Duration;
			// A null or empty string returns false before any output is touched, so the caller's
			// values stay as they were.
			if ((D == null ? 0 : D.Length) == 0)
				return Result;
			
			// The outputs are cleared only once the input is known to be non-empty. A later
			// rejection can therefore leave some fields already filled.
			Weeks = 0;
			Days = 0;
			Hours = 0;
			Mins = 0;
			Secs = 0;
			
			string S = Duration;
			string S1 = SBStrUtils.__Global.EmptyString;
			// Negative is set from the first character before the 'P' check, so it is updated even
			// when the string is then rejected.
			Negative = S[0] == '-';
			if ((S[0] == '-') || (S[0] == '+'))
				S = SBStrUtils.__Global.StringSubstring(S, 1);
			// After an optional sign, the duration must begin with 'P'; anything else returns
			// false.
			if (S[0] != 'P')
				return Result;
			int stop1;
			stop1 = (S == null ? 0 : S.Length) - 1;
			int I;
			// The loop starts at index 1 so that the 'P' just checked is skipped.
			I = 1;
			if (I <= stop1)
				do
				{
					int J = S[I];
					// Character codes 48 to 57 are the digits '0' to '9', which are collected
					// until a designator letter arrives.
					if ((J >= 48) && (J <= 57))
					{
						S1 = S1 + new string(S[I], 1);
					}
					else
					{
						try
						{
							// 87, 68, 72, 77 and 83 are the codes of 'W', 'D', 'H', 'M' and 'S'.
							// 84 is the code of 'T', which starts the time part and carries no
							// digits of its own.
							if (J == 87)
							{
								Weeks = SBStrUtils.__Global.StrToInt(S1);
							}
							else if (J == 84)
							{
								// 'T' is accepted only when no digits are pending, so "P5T1H" is
								// rejected while "PT1H" is accepted.
								if ((S1 == null ? 0 : S1.Length) > 0)
									return Result;
							}
							else if (J == 68)
							{
								Days = SBStrUtils.__Global.StrToInt(S1);
							}
							else if (J == 72)
							{
								Hours = SBStrUtils.__Global.StrToInt(S1);
							}
							else if (J == 77)
							{
								Mins = SBStrUtils.__Global.StrToInt(S1);
							}
							else if (J == 83)
							{
								Secs = SBStrUtils.__Global.StrToInt(S1);
							}
							else
							{
								// Any other letter or symbol rejects the whole duration.
								return Result;
							}
						}
						catch (Exception E)
						{
							if ((SBDumper.__Global.Dumper() != null) &&
								SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
								SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug,
									InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
									"EvaluateTimeRange", E);
							// A conversion that throws is logged through the dumper when one is
							// active at a non-none level, and then the duration is rejected.
							return Result;
						}
						S1 = SBStrUtils.__Global.EmptyString;
					}
					I++;
				} while (I <= stop1);
			// Digits with no designator after them make the duration invalid, so "PT5" returns
			// false.
			if ((S1 == null ? 0 : S1.Length) > 0)
			{
				return Result;
			}
			Result = true;
			return Result;
		}
		
		/// <summary>
		/// Applies a parsed duration to DT: weeks as seven days each, then days, hours, minutes and
		/// seconds, in that order. When Negative is set, each component is subtracted instead. For
		/// example, Weeks=1, Days=2 and Hours=3 with Negative=true move DT back by nine days and
		/// three hours.
		/// </summary>
		internal System.DateTime AddDuration(
			System.DateTime DT,
			bool Negative,
			int Weeks,
			int Days,
			int Hours,
			int Mins,
			int Secs)
		{
			System.DateTime Result;
			if (!Negative)
			{
				Result = SBDateUtils.__Global.DateTimeAddDays(DT, Weeks * 7);
				Result = SBDateUtils.__Global.DateTimeAddDays(Result, Days);
				Result = SBDateUtils.__Global.DateTimeAddHours(Result, Hours);
				Result = SBDateUtils.__Global.DateTimeAddMinutes(Result, Mins);
				Result = SBDateUtils.__Global.DateTimeAddSeconds(Result, Secs);
			}
			else
			{
				Result = SBDateUtils.__Global.DateTimeAddDays(DT, -(Weeks * 7));
				Result = SBDateUtils.__Global.DateTimeAddDays(Result, -Days);
				Result = SBDateUtils.__Global.DateTimeAddHours(Result, -Hours);
				Result = SBDateUtils.__Global.DateTimeAddMinutes(Result, -Mins);
				Result = SBDateUtils.__Global.DateTimeAddSeconds(Result, -Secs);
			}
			return Result;
		}
		
		/// <summary>
		/// Splits a "start/end" range on '/' and needs exactly two parts, so "A/B/C" or a value
		/// with no slash returns false at once. Both parts are converted with CalDAVTimeToDateTime,
		/// and Start and End_ are assigned even when the result turns out false.
		/// </summary>
		internal bool ParseTimeRange(string FB, ref System.DateTime Start, ref System.DateTime End_)
		{
			string[] Values;
			bool Result = false;
			Values = SBStrUtils.__Global.StringSplit(FB, '/');
			if ((Values == null ? 0 : Values.Length) != 2)
				return Result;
			
			Start = SBWebDAVCommon.__Global.CalDAVTimeToDateTime(Values[0]);
			End_ = SBWebDAVCommon.__Global.CalDAVTimeToDateTime(Values[1]);
			// Succeeds only when neither converted value equals EmptyDateTime(). The order of
			// Start and End_ is not compared here.
			Result = (!SBDateUtils.__Global.DateTimeEquals(Start, SBDateUtils.__Global.EmptyDateTime()) &&
				!SBDateUtils.__Global.DateTimeEquals(End_, SBDateUtils.__Global.EmptyDateTime()));
			return Result;
		}
		
		/// <summary>
		/// Builds one response element for URL. An href comes first, then a propstat with a 200
		/// status holding every property whose Read succeeded, then a 403 propstat for failed
		/// reads, then a 404 propstat for the NotFound entries. The 200 group is always written,
		/// even when it is empty. The 403 and 404 groups appear only when they have entries. The
		/// element is returned unattached.
		/// </summary>
		internal SBXMLCore.TElXMLDOMElement BuildPropResponse(SBXMLCore.TElXMLDOMDocument Doc, string URL,
			SBLists.ArrayList List, SBLists.ArrayList NotFound)
		{
			SBLists.ArrayList Forbidden;
			TElWebDAVProperty PP;
			SBWebDAVCommon.TElWebDAVPropertyInfo NP;
			SBXMLCore.TElXMLDOMElement P, Q;
			SBXMLCore.TElXMLDOMElement S1;
			string V = null;
			Forbidden = new SBLists.ArrayList();

			SBXMLCore.TElXMLDOMElement Result;
			try
			{
				Result = Doc.CreateElementNS("DAV:", AppendPrefix("DAV:", "response"));
				P = Doc.CreateElement(AppendPrefix("DAV:", "href"));
				// The URL is encoded with URLEncodeEx and set through InnerXML.
				P.InnerXML = SBWebDAVCommon.__Global.URLEncodeEx(URL);
				Result.AppendChild(P);
				P = Doc.CreateElement(AppendPrefix("DAV:", "propstat"));
				Result.AppendChild(P);
				Q = Doc.CreateElement(AppendPrefix("DAV:", "prop"));
				P.AppendChild(Q);
				int stop1;
				stop1 = List.Count - 1;
				int I;
				I = 0;
				if (I <= stop1)
					do
					{
						// Items in List are taken as TElWebDAVProperty, while NotFound items are
						// taken as TElWebDAVPropertyInfo.
						PP = List[I] as TElWebDAVProperty;
						// The element is added to the 200 prop before the read. A failed read
						// takes it out again and moves it into the 403 group.
						S1 = Doc.CreateElementNS(PP.NS, AppendPrefix(PP.NS, PP.Name));
						Q.AppendChild(S1);
						// A read that fails moves the property name into the 403 group. When AsXML
						// is set, nothing here copies V into S1, so the element keeps whatever
						// Read placed into it.
						if (!PP.Read(URL, 1, ref V, S1, null))
						{
							Forbidden.Add(PP);
							Q.RemoveChild(S1);
						}
						else if (!PP.AsXML)
						{
							// DAV:displayname goes in through AddTextToXMLElement rather than
							// InnerXML, so its value is added as text and not parsed as markup.
							// Every other string value is set as XML.
							if (SBStrUtils.__Global.StringEquals(PP.NS, "DAV:") && SBStrUtils.__Global.StringEquals(PP.Name, "displayname"))
							{
								SBXMLUtils.__Global.AddTextToXMLElement(V, S1);
							}
							else
							{
								S1.InnerXML = V;
							}
						}
						// V is released after each property so that a value cannot carry over into
						// the next iteration.
						SBUtils.__Global.ReleaseString(ref V);
						I++;
					} while (I <= stop1);
				// The status is appended after the prop element, so it follows prop within the
				// propstat.
				Q = Doc.CreateElement(AppendPrefix("DAV:", "status"));
				Q.InnerXML = "HTTP/1.1 200 OK";
				P.AppendChild(Q);
				// The 403 and 404 groups hold only empty elements named after the properties, with
				// no values.
				if (Forbidden.Count > 0)
				{
					P = Doc.CreateElement(AppendPrefix("DAV:", "propstat"));
					Result.AppendChild(P);
					Q = Doc.CreateElement(AppendPrefix("DAV:", "prop"));
					P.AppendChild(Q);
					int stop2;
					stop2 = Forbidden.Count - 1;
					I = 0;
					if (I <= stop2)
						do
						{
							PP = Forbidden[I] as TElWebDAVProperty;
							S1 = Doc.CreateElementNS(PP.NS, AppendPrefix(PP.NS, PP.Name));
							Q.AppendChild(S1);
							I++;
						} while (I <= stop2);
					Q = Doc.CreateElement(AppendPrefix("DAV:", "status"));
					Q.InnerXML = "HTTP/1.1 403 Forbidden";
					P.AppendChild(Q);
				}
				// NotFound may be null, and a null list is treated the same as an empty one.
				if ((NotFound != null) && NotFound.Count > 0)
				{
					P = Doc.CreateElement(AppendPrefix("DAV:", "propstat"));
					Result.AppendChild(P);
					Q = Doc.CreateElement(AppendPrefix("DAV:", "prop"));
					P.AppendChild(Q);
					int stop2;
					stop2 = NotFound.Count - 1;
					I = 0;
					if (I <= stop2)
						do
						{
							NP = NotFound[I] as SBWebDAVCommon.TElWebDAVPropertyInfo;
							S1 = Doc.CreateElementNS(NP.NS, AppendPrefix(NP.NS, NP.Name));
							Q.AppendChild(S1);
							I++;
						} while (I <= stop2);
					Q = Doc.CreateElement(AppendPrefix("DAV:", "status"));
					Q.InnerXML = "HTTP/1.1 404 Not Found";
					P.AppendChild(Q);
				}
			}
			finally
			{
				// The temporary Forbidden list is freed in the finally block even if building the
				// response throws. The property objects it points to still belong to List.
				object Tmp = Forbidden;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Forbidden = (SBLists.ArrayList)Tmp;
			}
			return Result;
		}
		
		/// <summary>
		/// Works like BuildPropResponse but adds a privilege check before reading. Privileges below
		/// zero turn the check off. Otherwise, DAV:current-user-privilege-set needs bit 64 set and
		/// DAV:acl needs bit 32 set. For example, Privileges=32 allows acl but puts
		/// current-user-privilege-set in the 403 group, and Read is never called for it.
		/// </summary>
		internal SBXMLCore.TElXMLDOMElement BuildPropResponseWithPrivileges(SBXMLCore.TElXMLDOMDocument Doc, string URL, int Privileges,
			SBLists.ArrayList List, SBLists.ArrayList NotFound)
		{
			SBLists.ArrayList Forbidden;
			TElWebDAVProperty PP;
			SBWebDAVCommon.TElWebDAVPropertyInfo NP;
			SBXMLCore.TElXMLDOMElement P, Q;
			SBXMLCore.TElXMLDOMElement S1;
			string V = null;
			Forbidden = new SBLists.ArrayList();

			SBXMLCore.TElXMLDOMElement Result;
			try
			{
				Result = Doc.CreateElementNS("DAV:", AppendPrefix("DAV:", "response"));
				P = Doc.CreateElement(AppendPrefix("DAV:", "href"));
				// Here the encoded URL is written through TextContent, so it is stored as text
				// rather than parsed as XML.
				P.TextContent = SBWebDAVCommon.__Global.URLEncodeEx(URL);
				Result.AppendChild(P);
				P = Doc.CreateElement(AppendPrefix("DAV:", "propstat"));
				Result.AppendChild(P);
				Q = Doc.CreateElement(AppendPrefix("DAV:", "prop"));
				P.AppendChild(Q);
				int stop1;
				stop1 = List.Count - 1;
				int I;
				I = 0;
				if (I <= stop1)
					do
					{
						PP = List[I] as TElWebDAVProperty;
						S1 = Doc.CreateElementNS(PP.NS, AppendPrefix(PP.NS, PP.Name));
						Q.AppendChild(S1);
						bool Denied = false;
						// The privilege test applies only to these two DAV: properties; every
						// other property goes straight to Read.
						if (Privileges >= 0)
						{
							if (SBStrUtils.__Global.StringEquals(PP.NS, "DAV:") &&
								SBStrUtils.__Global.StringEquals(PP.Name, "current-user-privilege-set") && !((Privileges & 64) == 64))
							{
								Denied = true;
							}
							else if (SBStrUtils.__Global.StringEquals(PP.NS, "DAV:") &&
								SBStrUtils.__Global.StringEquals(PP.Name, "acl") && !((Privileges & 32) == 32))
							{
								Denied = true;
							}
						}
						// A denied property is removed from the 200 prop and recorded as
						// forbidden, the same way a failed read is handled.
						if (Denied)
						{
							Forbidden.Add(PP);
							Q.RemoveChild(S1);
						}
						else if (!PP.Read(URL, 1, ref V, S1, null))
						{
							Forbidden.Add(PP);
							Q.RemoveChild(S1);
						}
						else if (!PP.AsXML)
						{
							if (SBStrUtils.__Global.StringEquals(PP.NS, "DAV:") && SBStrUtils.__Global.StringEquals(PP.Name, "displayname"))
							{
								SBXMLUtils.__Global.AddTextToXMLElement(V, S1);
							}
							else
							{
								S1.InnerXML = V;
							}
						}
						I++;
					} while (I <= stop1);
				Q = Doc.CreateElement(AppendPrefix("DAV:", "status"));
				Q.InnerXML = "HTTP/1.1 200 OK";
				P.AppendChild(Q);
				if (Forbidden.Count > 0)
				{
					P = Doc.CreateElement(AppendPrefix("DAV:", "propstat"));
					Result.AppendChild(P);
					Q = Doc.CreateElement(AppendPrefix("DAV:", "prop"));
					P.AppendChild(Q);
					int stop2;
					stop2 = Forbidden.Count - 1;
					I = 0;
					if (I <= stop2)
						do
						{
							PP = Forbidden[I] as TElWebDAVProperty;
							S1 = Doc.CreateElementNS(PP.NS, AppendPrefix(PP.NS, PP.Name));
							Q.AppendChild(S1);
							I++;
						} while (I <= stop2);
					Q = Doc.CreateElement(AppendPrefix("DAV:", "status"));
					Q.InnerXML = "HTTP/1.1 403 Forbidden";
					P.AppendChild(Q);
				}
				if ((NotFound != null) && NotFound.Count > 0)
				{
					P = Doc.CreateElement(AppendPrefix("DAV:", "propstat"));
					Result.AppendChild(P);
					Q = Doc.CreateElement(AppendPrefix("DAV:", "prop"));
					P.AppendChild(Q);
					int stop2;
					stop2 = NotFound.Count - 1;
					I = 0;
					if (I <= stop2)
						do
						{
							NP = NotFound[I] as SBWebDAVCommon.TElWebDAVPropertyInfo;
							S1 = Doc.CreateElementNS(NP.NS, AppendPrefix(NP.NS, NP.Name));
							Q.AppendChild(S1);
							I++;
						} while (I <= stop2);
					Q = Doc.CreateElement(AppendPrefix("DAV:", "status"));
					Q.InnerXML = "HTTP/1.1 404 Not Found";
					P.AppendChild(Q);
				}
			}
			finally
			{
				object Tmp = Forbidden;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Forbidden = (SBLists.ArrayList)Tmp;
			}
			return Result;
		}
		
		/// <summary>
		/// Reads the property's value for URL and reports whether S occurs in it, ignoring case
		/// because both strings are lowercased first. For example, the value "Team Meeting" with S
		/// "MEET" gives true. If the read fails, the result is false.
		/// </summary>
		internal bool PropertyContains(string URL, TElWebDAVProperty Prop, string S)
		{
			string V = null;
			bool Result = false;
			if (!Prop.Read(URL, 1, ref V))
				return Result;
			
			V = SBStrUtils.__Global.StringToLower(V);
			S = SBStrUtils.__Global.StringToLower(S);
			Result = SBStrUtils.__Global.StringIndexOf(V, S) >= 0;
			return Result;
		}
	}
}
