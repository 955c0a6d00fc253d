/*
 * Holds small value types for calendar and contact data: string pairs and triples, a postal
 * address, a content line with its parameters, a time zone that writes VTIMEZONE text and loads
 * from a parsed document, a binding that mirrors event fields onto a CalDAVEngine, and a
 * name/value property set. Every type has a shallow Clone via MemberwiseClone. StringPair,
 * PostalAddress, TimeZoneComponent and StringTriple also have a static CopyOf, which builds a
 * fresh instance and copies fields only when the source has the same type, and an AreEqual that
 * treats null as a default-constructed instance. ComponentBinding keeps its own copy of each value
 * until ApplyTo attaches an engine; after that, setters write through to the engine and getters
 * read from it.
 */
using System;
using System.Net.Sockets;

namespace TlsHandshake
{
	/// <summary>
	/// Key/value pair of strings; after construction, only CopyOf on a new instance assigns the
	/// fields, since no setters exist.
	/// </summary>
	internal class StringPair
	{
		private string key;		//property key value storage
		private string value;		//property value value storage

		//constructor
		public StringPair()
			: this("", "")
		{
		}

		/// <summary>
		/// Stores both strings as given; AreEqual calls Equals on them, so they must be non-null
		/// for a comparison to succeed.
		/// </summary>
		public StringPair(string key, string value)
		{
			this.key = key;
			this.value = value;
		}

		public string GetKey()  //Property accessor key
		{
			return key;
		}

		public string GetValue()  //Property accessor value
		{
			return value;
		}

		//clone
		public object Clone()
		{
			// Strings are immutable, so the shallow copy is fully independent of this instance.
			return this.MemberwiseClone();
		}

		//static method that takes an object of the appropriate type
		//and returns an object of this type
		public static StringPair CopyOf(object source)
		{
			// Null yields null rather than an empty pair, so callers can tell a missing source
			// from an empty one.
			if (source == null)
				return null;

			StringPair newpair = new StringPair();

			// A source of any other type is not an error: it yields the empty ("", "") pair made
			// just above.
			if (source is StringPair)
			{
				StringPair masterpair = (StringPair)source;
				newpair.key = masterpair.key;
				newpair.value = masterpair.value;
			}
			return newpair;
		}

		public static bool AreEqual(object pair1, object pair2)
		{
			// Null counts as ("", ""), so AreEqual(null, new StringPair()) is true; a non-null
			// argument of another type throws InvalidCastException. string.Equals is ordinal and
			// case-sensitive, so ("A","x") and ("a","x") differ.
			StringPair masterpair1 = (pair1 == null ? new StringPair() : (StringPair)pair1);
			StringPair masterpair2 = (pair2 == null ? new StringPair() : (StringPair)pair2);

			return (masterpair1.key.Equals(masterpair2.key) &&
				masterpair1.value.Equals(masterpair2.value));
		}
	}

	/// <summary>
	/// Holds summary, description, location, category and priority for an event, either on its own
	/// or as a proxy for a CalDAVEngine once one is attached.
	/// </summary>
	internal class ComponentBinding
	{
		/// <summary>
		/// Null until ApplyTo runs; every accessor branches on it, and nothing in this class sets
		/// it back to null.
		/// </summary>
		private CalDAVEngine target;

		private string summary = "";  //property summary value storage
		private string description = "";  //property description value storage
		private string location = "";  //property location value storage
		private string category = "";  //property category value storage
		private int priority = 0;  //property priority value storage

		//constructor
		public ComponentBinding()
		{
			summary = description = location = category = "";
			priority = 0;
		}

		//	We want to keep our state settable irrespective of whether or not
		//  we have an engine instance.  If we don't, we have to simply
		//  save off our values.  If we do, we can use the properties of the
		//  instance to control its behavior
		public void ApplyTo(CalDAVEngine engine)
		{
			// The engine must be non-null: target is assigned first, so a null argument leaves
			// target null and throws at the first Set call. The cached values are pushed in the
			// order location, description, priority, summary, category.
			target = engine;

			//   we want the engine instance to have the same properties that
			//   we are using, so we set them now
			target.SetLocation(location);
			target.SetDescription(description);
			target.SetPriority(priority);
			target.SetSummary(summary);
			target.SetCategory(category);
		}

		public CalDAVEngine GetTarget()
		{
			return target;
		}


		public void SetSummary(string summary)
		{
			// The engine is updated first and the local copy after. Keeping the local copy means a
			// later ApplyTo to another engine carries the latest values.
			if (target != null)
				target.SetSummary(summary);

			this.summary = summary;
		}

		public void SetDescription(string description)
		{
			if (target != null)
				target.SetDescription(description);

			this.description = description;
		}

		public void SetLocation(string location)
		{
			if (target != null)
				target.SetLocation(location);

			this.location = location;
		}



		public void SetCategory(string category)
		{
			if (target != null)
				target.SetCategory(category);

			this.category = category;
		}


		public void SetPriority(int priority)
		{
			if (target != null)
				target.SetPriority(priority);

			this.priority = priority;
		}

		public string GetSummary()
		{
			// Once attached, the engine is the source of truth, so a change made directly on the
			// engine shows here even though the cached summary is stale.
			if (target != null)
				return target.GetSummary();

			return summary;
		}


		public string GetDescription()
		{
			if (target != null)
				return target.GetDescription();

			return description;
		}


		public string GetLocation()
		{
			if (target != null)
				return target.GetLocation();

			return location;
		}


		public string GetCategory()
		{
			if (target != null)
				return target.GetCategory();

			return category;
		}


		public int GetPriority()
		{
			if (target != null)
				return target.GetPriority();

			return priority;
		}

		public object Clone()
		{
			// The clone shares the same engine reference, so its setters write to the same engine
			// as the original's.
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// Six address parts, each defaulting to an empty string; no part is validated or trimmed.
	/// </summary>
	internal class PostalAddress
	{
		private string poBox = "";  //property pobox value storage
		private string extendedAddress = "";  //property extendedaddress value storage
		private string street = "";  //property street value storage
		private string locality = "";  //property locality value storage
		private string region = "";  //property region value storage
		private string postalCode = "";  //property postalcode value storage

		//constructor

		public PostalAddress()
		{
			// Reset repeats the field initializers, so a new instance starts with all six parts
			// empty.
			Reset();
		}


		/// <summary>
		/// Clears every part back to an empty string, for reuse of one instance across addresses.
		/// </summary>
		public void Reset()
		{
			poBox = "";
			street = "";
			extendedAddress = "";
			locality = "";
			region = "";
			postalCode = "";
		}


		public void SetPoBox(string poBox)
		{
			this.poBox = poBox;
		}


		public void SetExtendedAddress(string extendedAddress)
		{
			this.extendedAddress = extendedAddress;
		}


		public void SetStreet(string street)
		{
			this.street = street;
		}


		public void SetLocality(string locality)
		{
			this.locality = locality;
		}

		public void SetRegion(string region)
		{
			this.region = region;
		}
		public void SetPostalCode(string postalCode)
		{
			this.postalCode = postalCode;
		}

		public string GetPoBox()
		{
			return poBox;
		}


		public string GetExtendedAddress()
		{
			return extendedAddress;
		}


		public string GetStreet()
		{
			return street;
		}


		public string GetLocality()
		{
			return locality;
		}

		public string GetRegion()
		{
			return region;
		}
		public string GetPostalCode()
		{
			return postalCode;
		}

		public object Clone()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Null returns null; a non-null source of another type yields an all-empty address;
		/// otherwise all six parts are copied.
		/// </summary>
		public static PostalAddress CopyOf(object source)
		{
			if (source == null)
				return null;

			PostalAddress newaddress = new PostalAddress();

			if (source is PostalAddress)
			{
				PostalAddress masteraddress = (PostalAddress)source;
				newaddress.poBox = masteraddress.poBox;
				newaddress.extendedAddress = masteraddress.extendedAddress;
				newaddress.street = masteraddress.street;
				newaddress.locality = masteraddress.locality;
				newaddress.region = masteraddress.region;
				newaddress.postalCode = masteraddress.postalCode;
			}
			return newaddress;
		}

		public static bool AreEqual(object address1, object address2)
		{
			// Null counts as an all-empty address, and a non-PostalAddress argument throws
			// InvalidCastException; all six parts must match ordinally for true.
			PostalAddress masteraddress1 = (address1 == null ? new PostalAddress() : (PostalAddress)address1);
			PostalAddress masteraddress2 = (address2 == null ? new PostalAddress() : (PostalAddress)address2);

			return (masteraddress1.poBox.Equals(masteraddress2.poBox) &&
				masteraddress1.extendedAddress.Equals(masteraddress2.extendedAddress) &&
				masteraddress1.street.Equals(masteraddress2.street) &&
				masteraddress1.locality.Equals(masteraddress2.locality)) &&
				masteraddress1.region.Equals(masteraddress2.region)&&
				masteraddress1.postalCode.Equals(masteraddress2.postalCode);
		}
	}

	/// <summary>
	/// One parsed content line: name, value, group and related attributes, a raw parameter string
	/// split on demand into parallel name and value lists, and a bounded event kind.
	/// </summary>
	internal class ContentLine
	{
		// property 'eventkind' enumerated type.
		public const int InvalidEventTypeCode = 222;

		public const int EventKind0 = 0;

		public const int EventKind1 = 1;

		public const int EventKind2 = 2;

		public const int EventKind3 = 3;

		public const int EventKind4 = 4;

		/// <summary>
		/// Number of valid kinds; SetEventKind checks against the literal 5, so the two must be
		/// kept equal.
		/// </summary>
		public const int EventKindCount = 5;

		/// <summary>
		/// Holds an int from 0 to 4; only SetEventKind changes it after construction, and it
		/// rejects anything else.
		/// </summary>
		private int eventKind;  //property eventkind value storage

		/// <summary>
		/// This list and parameterValues are null until ParseParameters runs, and from then on are
		/// parallel lists: the name at index i pairs with the value at the same index.
		/// </summary>
		public Common.ObjectList parameterNames;  // The collection that acts as the storage location
		public Common.ObjectList parameterValues;  // The collection that acts as the storage location

		private string name = "";  //property name value storage
		private string value = "";  //property value value storage
		private string group = "";  //property group value storage
		private string kind = "";  //property kind value storage
		private string label = "";  //property label value storage
		private string language = "";  //property language value storage
		/// <summary>
		/// Raw parameter text; ParseParameters reads it, and SetParameters does not reparse, so the
		/// lists go stale until ParseParameters is called again.
		/// </summary>
		private string parameters = "";  //property parameters value storage
		private string encoding = "";  //property encoding value storage
		private string charset = "";  //property charset value storage

		private bool isEnabled = true;  //property isenabled value storage

		//constructor
		public ContentLine()
		{
			eventKind = 0;
			isEnabled = true;
		}

		//write accessor
		public void SetIsEnabled(bool isEnabled)
		{
			this.isEnabled = isEnabled;
		}

		//write accessor
		public void SetName(string name)
		{
			this.name = name;
		}

		//write accessor
		public void SetValue(string value)
		{
			this.value = value;
		}

		//write accessor
		public void SetGroup(string group)
		{
			this.group = group;
		}

		//write accessor
		public void SetKind(string kind)
		{
			this.kind = kind;
		}

		//write accessor
		public void SetLabel(string label)
		{
			this.label = label;
		}

		//write accessor
		public void SetLanguage(string language)
		{
			this.language = language;
		}

		//write accessor
		public void SetParameters(string parameters)
		{
			this.parameters = parameters;
		}

		//write accessor
		public void SetEncoding(string encoding)
		{
			this.encoding = encoding;
		}

		//write accessor
		public void SetCharset(string charset)
		{
			this.charset = charset;
		}

		//write accessor
		public void SetEventKind(int eventKind)
		{
			// For example, -1 or 5 throws and leaves the current kind unchanged; 0 through 4 are
			// stored.
			if (eventKind < 0 || eventKind >= 5)
			{
				throw new MailException(InvalidEventTypeCode, "Invalid EventType enumeration.");
			}
			this.eventKind = eventKind;
		}

		public bool IsEnabled()
		{
			return isEnabled;
		}

		public string GetName()
		{
			return name;
		}

		public string GetValue()
		{
			return value;
		}

		public string GetGroup()
		{
			return group;
		}

		public string GetKind()
		{
			return kind;
		}

		public string GetLabel()
		{
			return label;
		}

		public string GetLanguage()
		{
			return language;
		}

		public string GetParameters()
		{
			return parameters;
		}

		public string GetEncoding()
		{
			return encoding;
		}

		public string GetCharset()
		{
			return charset;
		}

		public int GetEventKind()
		{
			return eventKind;
		}


		//method that populates the parameter collections
		public void ParseParameters()
		{
			// New lists are created on each call, so repeated calls never accumulate entries from
			// an earlier parse.
			parameterNames = new Common.ObjectList();
			parameterValues = new Common.ObjectList();
			// Each token the reader yields from parameters, with comma as the delimiter, becomes
			// one name/value entry in order.
			Common.TokenReader rs = new Common.TokenReader(parameters, ",", false);
			while (rs.HasMoreTokens())
			{
				string parameterChunk = rs.NextToken();
				// Only the first "=" splits a token, so "a=b=c" gives name "a" and value "b=c".
				int index = parameterChunk.IndexOf("=", StringComparison.Ordinal);
				if (index == -1)
				{
					// A token without "=" is stored as a bare name paired with an empty value,
					// which keeps the two lists the same length; for example, " PREF" gives name
					// "PREF" and value "".
					parameterNames.Add(parameterChunk.Trim());
					parameterValues.Add("");
				}
				else
				{
					// Both sides are trimmed, so "TYPE = WORK" gives name "TYPE" and value "WORK".
					parameterNames.Add(parameterChunk.Substring(0, index).Trim());
					parameterValues.Add(parameterChunk.Substring(index + 1).Trim());
				}
			}
		}

		//clone
		public object Clone()
		{
			// The clone shares the two parameter lists with the original until either instance
			// calls ParseParameters and gets new ones.
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// Time zone data held as strings: a standard and a daylight rule set plus identifying fields.
	/// It writes itself as a VTIMEZONE block and reads itself from a parsed calendar document.
	/// </summary>
	internal class TimeZoneComponent
	{
		private string tzId;
		private string version;
		private string lastModified;
		private string url;
		private string standardStart;
		private string standardRRule;
		private string standardOffsetFrom;
		private string standardOffsetTo;
		private string standardName;
		private string daylightStart;
		private string daylightRRule;
		private string daylightOffsetFrom;
		private string daylightOffsetTo;
		private string daylightName;
		/// <summary>
		/// Raw text of the VTIMEZONE node, captured by ReadFrom or set directly. ToCalendarText
		/// never writes it, but it counts toward HasData and AreEqual.
		/// </summary>
		private string rawSource;

		//constructor
		public TimeZoneComponent() : base()
		{
			Reset();
		}

		//method for initializing (zeroing out) all values
		public void Reset()
		{
			tzId = "";
			// Version defaults to "2.0" rather than an empty string, and HasData ignores it, so a
			// reset zone reports no data.
			version = "2.0";
			lastModified = "";
			url = "";
			standardStart = "";
			standardRRule = "";
			standardOffsetFrom = "";
			standardOffsetTo = "";
			standardName = "";
			daylightStart = "";
			daylightRRule = "";
			daylightOffsetFrom = "";
			daylightOffsetTo = "";
			daylightName = "";
			rawSource = "";
		}

		//  returns true/false to indicate whether the timezone contains meaningful information, so that
		//  no unnecessary VTIMEZONE component is created for empty time zones
		internal bool HasData()
		{
			// Any non-empty field except version makes this true. A zone holding only url or
			// rawSource therefore still produces a VTIMEZONE block with no STANDARD or DAYLIGHT
			// part.
			return (tzId.Length > 0 ||
				lastModified.Length > 0 ||
				url.Length > 0 ||
				rawSource.Length > 0 ||
				standardStart.Length > 0 ||
				standardRRule.Length > 0 ||
				standardOffsetFrom.Length > 0 ||
				standardOffsetTo.Length > 0 ||
				standardName.Length > 0 ||
				daylightStart.Length > 0 ||
				daylightRRule.Length > 0 ||
				daylightName.Length > 0 ||
				daylightOffsetTo.Length > 0 ||
				daylightOffsetFrom.Length > 0);
		}

		public string ToCalendarText()
		{
			// An empty zone writes nothing, so no empty VTIMEZONE appears in the output.
			if (!HasData())
				return "";

			TextBuffer sb = new TextBuffer();
			// The output goes, in this order, through BEGIN, TZID, LAST-MODIFIED, the optional
			// STANDARD block, the optional DAYLIGHT block, and END. TZID and LAST-MODIFIED are
			// passed even when empty; what gets written then depends on WriteProperty.
			CalDAVEngine.WriteProperty(sb, "BEGIN", "VTIMEZONE");
			CalDAVEngine.WriteProperty(sb, "TZID", tzId);
			CalDAVEngine.WriteProperty(sb, "LAST-MODIFIED", lastModified);
			//emit the standard time tag
			if (standardStart.Length > 0 || standardRRule.Length > 0 ||
				standardOffsetFrom.Length > 0 || standardOffsetTo.Length > 0 || standardName.Length > 0)
			{
				// The STANDARD block opens only when at least one of its five fields is set, and
				// then all five are passed, empty or not.
				CalDAVEngine.WriteProperty(sb, "BEGIN", "STANDARD");
				CalDAVEngine.WriteProperty(sb, "DTSTART", standardStart);
				CalDAVEngine.WriteProperty(sb, "RRULE", standardRRule);
				CalDAVEngine.WriteProperty(sb, "TZOFFSETFROM", standardOffsetFrom);
				CalDAVEngine.WriteProperty(sb, "TZOFFSETTO", standardOffsetTo);
				CalDAVEngine.WriteProperty(sb, "TZNAME", standardName);
				CalDAVEngine.WriteProperty(sb, "END", "STANDARD");
			}
			//emit the daylight time tag
			if (daylightStart.Length > 0 || daylightRRule.Length > 0 ||
				daylightOffsetFrom.Length > 0 || daylightOffsetTo.Length > 0 || daylightName.Length > 0)
			{
				// The same rule as STANDARD: any one non-empty daylight field causes all five to
				// be passed between BEGIN and END.
				CalDAVEngine.WriteProperty(sb, "BEGIN", "DAYLIGHT");
				CalDAVEngine.WriteProperty(sb, "DTSTART", daylightStart);
				CalDAVEngine.WriteProperty(sb, "RRULE", daylightRRule);
				CalDAVEngine.WriteProperty(sb, "TZOFFSETFROM", daylightOffsetFrom);
				CalDAVEngine.WriteProperty(sb, "TZOFFSETTO", daylightOffsetTo);
				CalDAVEngine.WriteProperty(sb, "TZNAME", daylightName);
				CalDAVEngine.WriteProperty(sb, "END", "DAYLIGHT");
			}
			CalDAVEngine.WriteProperty(sb, "END", "VTIMEZONE");

			return sb.GetText();
		}

		//initialization from a parsed document
		public void ReadFrom(DocumentLoader document)
		{
			// When the document has no VTIMEZONE node, this returns early and leaves every field
			// as it was, so a reused instance needs Reset first to avoid keeping old values.
			XPathHelper xph = new XPathHelper();

			//determine whether the vtimezone tag exists in the document passed in
			if (!document.HasXPathMatch("/VCALENDAR/VTIMEZONE"))
				return;

			//set the position of the document to the VTIMEZONE node
			document.ValidateXPath("/VCALENDAR/VTIMEZONE");
			// Must follow ValidateXPath, which positions the document on the VTIMEZONE node whose
			// raw text is captured here.
			rawSource = document.GetNodeRawValue();

			// Each field is read by its own absolute path, so the order of these reads does not
			// matter. Version is not read from the document and keeps its current value.
			tzId = xph.GetValue(document, "/VCALENDAR/VTIMEZONE/TZID");
			lastModified = xph.GetValue(document, "/VCALENDAR/VTIMEZONE/LAST-MODIFIED");
			url = xph.GetValue(document, "/VCALENDAR/VTIMEZONE/URL");

			//read the values into the STANDARD member
			standardStart = xph.GetValue(document, "/VCALENDAR/VTIMEZONE/STANDARD/DTSTART");
			standardRRule = xph.GetValue(document, "/VCALENDAR/VTIMEZONE/STANDARD/RRULE");
			standardOffsetFrom = xph.GetValue(document, "/VCALENDAR/VTIMEZONE/STANDARD/TZOFFSETFROM");
			standardOffsetTo = xph.GetValue(document, "/VCALENDAR/VTIMEZONE/STANDARD/TZOFFSETTO");
			standardName = xph.GetValue(document, "/VCALENDAR/VTIMEZONE/STANDARD/TZNAME");

			//read the values into the DAYLIGHT member
			daylightStart = xph.GetValue(document, "/VCALENDAR/VTIMEZONE/DAYLIGHT/DTSTART");
			daylightRRule = xph.GetValue(document, "/VCALENDAR/VTIMEZONE/DAYLIGHT/RRULE");
			daylightOffsetFrom = xph.GetValue(document, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZOFFSETFROM");
			daylightOffsetTo = xph.GetValue(document, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZOFFSETTO");
			daylightName = xph.GetValue(document, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZNAME");
		}

		//accessors for each of the properties of this class, including write accessors
		//for the properties that are not read-only
		public void SetTzId(string zID)
		{
			tzId = zID;
		}
		public void SetVersion(string version)
		{
			this.version = version;
		}

		public void SetLastModified(string lastmodified)
		{
			lastModified = lastmodified;
		}

		public void SetUrl(string url)
		{
			this.url = url;
		}

		public void SetStandardStart(string dtstart)
		{
			standardStart = dtstart;
		}

		public void SetStandardRRule(string rrule)
		{
			standardRRule = rrule;
		}

		public void SetStandardOffsetFrom(string offsetfrom)
		{
			standardOffsetFrom = offsetfrom;
		}

		public void SetStandardOffsetTo(string offsetto)
		{
			standardOffsetTo = offsetto;
		}

		public void SetStandardName(string tzname)
		{
			standardName = tzname;
		}

		public void SetDaylightStart(string dtstart)
		{
			daylightStart = dtstart;
		}

		public void SetDaylightRRule(string rrule)
		{
			daylightRRule = rrule;
		}

		public void SetDaylightOffsetFrom(string offsetfrom)
		{
			daylightOffsetFrom = offsetfrom;
		}

		public void SetDaylightOffsetTo(string offsetto)
		{
			daylightOffsetTo = offsetto;
		}

		public void SetDaylightName(string tzname)
		{
			daylightName = tzname;
		}
		public void SetRawSource(string XMLString)
		{
			rawSource = XMLString;
		}

		public string GetTzId()
		{
			return tzId;
		}

		public string GetVersion()
		{
			return version;
		}

		public string GetLastModified()
		{
			return lastModified;
		}

		public string GetUrl()
		{
			return url;
		}

		public string GetStandardStart()
		{
			return standardStart;
		}

		public string GetStandardRRule()
		{
			return standardRRule;
		}

		public string GetStandardOffsetFrom()
		{
			return standardOffsetFrom;
		}

		public string GetStandardOffsetTo()
		{
			return standardOffsetTo;
		}

		public string GetStandardName()
		{
			return standardName;
		}

		public string GetDaylightStart()
		{
			return daylightStart;
		}

		public string GetDaylightRRule()
		{
			return daylightRRule;
		}

		public string GetDaylightOffsetFrom()
		{
			return daylightOffsetFrom;
		}

		public string GetDaylightOffsetTo()
		{
			return daylightOffsetTo;
		}

		public string GetDaylightName()
		{
			return daylightName;
		}
		public string GetRawSource()
		{
			return rawSource;
		}

		//clone
		public object Clone()
		{
			return this.MemberwiseClone();
		}

		//static method that takes an object of the appropriate type
		//and returns an object of this type
		public static TimeZoneComponent CopyOf(object source)
		{
			// Null returns null; a source of another type yields a freshly reset zone with version
			// "2.0"; otherwise all fifteen fields are copied.
			if (source == null)
				return null;

			TimeZoneComponent newtimezone = new TimeZoneComponent();

			if (source is TimeZoneComponent)
			{
				TimeZoneComponent mastertimezone = (TimeZoneComponent)source;
				newtimezone.tzId = mastertimezone.tzId;
				newtimezone.version = mastertimezone.version;
				newtimezone.lastModified = mastertimezone.lastModified;
				newtimezone.url = mastertimezone.url;
				newtimezone.standardStart = mastertimezone.standardStart;
				newtimezone.standardRRule = mastertimezone.standardRRule;
				newtimezone.standardOffsetFrom = mastertimezone.standardOffsetFrom;
				newtimezone.standardOffsetTo = mastertimezone.standardOffsetTo;
				newtimezone.standardName = mastertimezone.standardName;
				newtimezone.daylightStart = mastertimezone.daylightStart;
				newtimezone.daylightRRule = mastertimezone.daylightRRule;
				newtimezone.daylightOffsetFrom = mastertimezone.daylightOffsetFrom;
				newtimezone.daylightOffsetTo = mastertimezone.daylightOffsetTo;
				newtimezone.daylightName = mastertimezone.daylightName;
				newtimezone.rawSource = mastertimezone.rawSource;
			}
			return newtimezone;
		}

		//static method to compare two objects of this type, returning true/false
		//to indicate whether they are equal
		public static bool AreEqual(object timezone1, object timezone2)
		{
			// Null counts as a reset zone. Every field, version and rawSource included, must match
			// ordinally, so two zones with equal rules but different raw text compare unequal.
			TimeZoneComponent mastertimezone1 = (timezone1 == null ? new TimeZoneComponent() : (TimeZoneComponent)timezone1);
			TimeZoneComponent mastertimezone2 = (timezone2 == null ? new TimeZoneComponent() : (TimeZoneComponent)timezone2);

			return (mastertimezone1.tzId.Equals(mastertimezone2.tzId) &&
				mastertimezone1.version.Equals(mastertimezone2.version) &&
				mastertimezone1.lastModified.Equals(mastertimezone2.lastModified) &&
				mastertimezone1.url.Equals(mastertimezone2.url) &&
				mastertimezone1.standardStart.Equals(mastertimezone2.standardStart) &&
				mastertimezone1.standardRRule.Equals(mastertimezone2.standardRRule) &&
				mastertimezone1.standardOffsetFrom.Equals(mastertimezone2.standardOffsetFrom) &&
				mastertimezone1.standardOffsetTo.Equals(mastertimezone2.standardOffsetTo) &&
				mastertimezone1.standardName.Equals(mastertimezone2.standardName) &&
				mastertimezone1.daylightStart.Equals(mastertimezone2.daylightStart) &&
				mastertimezone1.daylightRRule.Equals(mastertimezone2.daylightRRule) &&
				mastertimezone1.daylightOffsetFrom.Equals(mastertimezone2.daylightOffsetFrom) &&
				mastertimezone1.daylightOffsetTo.Equals(mastertimezone2.daylightOffsetTo) &&
				mastertimezone1.daylightName.Equals(mastertimezone2.daylightName) &&
				mastertimezone1.rawSource.Equals(mastertimezone2.rawSource));
		}
	}

	/// <summary>
	/// Case-insensitive name/value store for DAV properties, kept as two parallel string lists,
	/// with an index cursor for walking the entries in insertion order.
	/// </summary>
	internal class DavPropertySet
	{
		private StringList names = new StringList();
		private StringList values = new StringList();
		/// <summary>
		/// Cursor used by GetCurrentName and GetCurrentValue; SetIndex does not check it against
		/// Count.
		/// </summary>
		private int index;

		public DavPropertySet()
		{
		}

		public void AddPair(string name, string value)
		{
			// Appends without checking for an existing name, so duplicates can occur, and lookups
			// then find only the first.
			names.Add(name);
			values.Add(value);
		}

		public string GetValueByName(string name)
		{
			for (int i = 0; i < names.Count(); i++)
			{
				// The first name matching without regard to case wins; for example, "DisplayName"
				// finds an entry stored as "displayname".
				if (StringUtil.EqualsIgnoreCase(name, names.Get(i)))
					return values.Get(i);
			}

			// A missing name returns an empty string, which looks the same as a name stored with
			// an empty value.
			return "";
		}

		public void SetValueByName(string name, string value)
		{
			// Replaces the value of the first case-insensitive match in place, keeping its
			// position; when there is no match, it appends a new pair at the end.
			for (int i = 0; i < names.Count(); i++)
			{
				if (StringUtil.EqualsIgnoreCase(name, names.Get(i)))
				{
					values.Set(i, value);
					return;
				}
			}

			AddPair(name, value);
		}

		public string GetDisplayName()
		{
			// The named accessors below are fixed-name shortcuts through the same case-insensitive
			// lookup and set-or-append logic.
			return GetValueByName("displayname");
		}

		public void SetDisplayName(string displayname)
		{
			SetValueByName("displayname", displayname);
		}

		public string GetHref()
		{
			return GetValueByName("href");
		}

		public void SetHref(string href)
		{
			SetValueByName("href", href);
		}

		public string GetCTag()
		{
			return GetValueByName("getctag");
		}

		public void SetCTag(string getctag)
		{
			SetValueByName("getctag", getctag);
		}

		public string GetAddressbookDescription()
		{
			return GetValueByName("addressbook-description");
		}

		public void SetAddressbookDescription(string addressbookDescription)
		{
			SetValueByName("addressbook-description", addressbookDescription);
		}

		public int Count()
		{
			return names.Count();
		}

		public int GetIndex()
		{
			return index;
		}

		public void SetIndex(int index)
		{
			this.index = index;
		}

		public string GetCurrentName()
		{
			// Reads the entry at the cursor; valid cursor values run from 0 to Count() - 1.
			return names.Get(index);
		}

		public string GetCurrentValue()
		{
			return values.Get(index);
		}

		public object Clone()
		{
			// The clone shares both lists with the original, so AddPair or SetValueByName on one
			// is visible through the other, while the cursor is copied separately.
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// Three strings with setters, plus CopyOf and AreEqual, which follow the same null and type
	/// rules as StringPair.
	/// </summary>
	internal class StringTriple
	{
		private string first;
		private string second;
		private string third;

		public StringTriple()
			: this("", "", "")
		{
		}

		/// <summary>
		/// Leaves the third string empty instead of null, so AreEqual can compare it.
		/// </summary>
		public StringTriple(string first, string second)
			: this(first, second, "")
		{
		}

		public StringTriple(string first, string second, string third)
		{
			this.first = first;
			this.second = second;
			this.third = third;
		}

		public string GetFirst()
		{
			return first;
		}

		public string GetSecond()
		{
			return second;
		}

		public string GetThird()
		{
			return third;
		}

		public void SetFirst(string first)
		{
			this.first = first;
		}

		public void SetSecond(string second)
		{
			this.second = second;
		}

		public void SetThird(string third)
		{
			this.third = third;
		}

		public object Clone()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Null returns null; a source of another type yields ("", "", ""); otherwise all three
		/// strings are copied.
		/// </summary>
		public static StringTriple CopyOf(object source)
		{
			if (source == null)
				return null;

			StringTriple newtriple = new StringTriple();

			if (source is StringTriple)
			{
				StringTriple mastertriple = (StringTriple)source;
				newtriple.first = mastertriple.first;
				newtriple.second = mastertriple.second;
				newtriple.third = mastertriple.third;
			}
			return newtriple;
		}

		public static bool AreEqual(object po1, object po2)
		{
			// Null counts as ("", "", ""), and another type throws InvalidCastException; all three
			// strings must match ordinally, in order, for true.
			StringTriple p01 = (po1 == null ? new StringTriple() : (StringTriple)po1);
			StringTriple p02 = (po2 == null ? new StringTriple() : (StringTriple)po2);

			return (p01.first.Equals(p02.first) &&
				p01.second.Equals(p02.second) &&
				p01.third.Equals(p02.third));
		}
	}
}
