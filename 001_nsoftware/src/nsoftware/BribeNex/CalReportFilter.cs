/*
 * Holds the filter settings for a calendar report, such as date ranges, alarm and recurrence
 * windows, event type, UID and a custom filter string, and stores each in one field of a
 * CalendarEventItem. Each getter and setter makes a single accessor call inside a try block that
 * rethrows NativeException as BribeNexException. Clone copies through the item's own Clone, and
 * Dispose releases the item and leaves the filter unusable.
 */
#region Using directives

using System;
using System.ComponentModel;
using CertificateTools;
using Asn1Support;
using VEventTypes = nsoftware.IPWorks.VEventTypes;

#endregion

namespace nsoftware.BribeNex {
	/// <summary>
	/// Query filter for a calendar report. Each property maps to one field of the wrapped
	/// CalendarEventItem, and engine failures surface as BribeNexException.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class CalReportFilter : ICloneable, IDisposable, IDescriptiveProps {
		/// <summary>
		/// This is the item behind every filter property. Dispose sets it to null, after which
		/// property access throws NullReferenceException, which is not converted to
		/// BribeNexException.
		/// </summary>
		private CalendarEventItem obj;
		public CalReportFilter() {
			obj = new CalendarEventItem(); 
		}
		
		/// <summary>
		/// Wraps an existing item without copying it, so the filter and the caller share that item.
		/// </summary>
		internal CalReportFilter(CalendarEventItem obj) {
			this.obj = obj;
		}

		internal CalendarEventItem Unwrap() { return obj; }
		

		/// <summary>AlarmEnd specifies the end filter for alarms.</summary>
		[DefaultValue("")]
		public String AlarmEnd {
			get {
				try {
			 		return obj.GetDescription();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetDescription(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>AlarmStart specifies the start filter for alarms.</summary>
		[DefaultValue("")]
		public String AlarmStart {
			get {
				try {
			 		return obj.GetSummary();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetSummary(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>
		/// Stored in the item's tags field as a plain string, passed through without parsing here.
		/// </summary>
		[DefaultValue("")]
		public String CustomFilter {
			get {
				try {
			 		return obj.GetTags();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetTags(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>EndDate specifies the end filter for events.</summary>
		[DefaultValue("")]
		public String EndDate {
			get {
				try {
			 		return obj.GetStatus();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetStatus(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>EventType specifies the type of events to display.</summary>
		[DefaultValue(VEventTypes.vtEvent)]
		public VEventTypes EventType {
			// Reading casts the stored int to VEventTypes with no range check, so an int outside
			// the enum's members comes back as an unnamed enum value rather than throwing.
			get {
				try {
			 		return (VEventTypes)(obj.GetEventType());
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			// Writing stores the enum's underlying int.
			set {
				try {
			 		obj.SetEventType((int)value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>Property specifies the iCalendar property to filter with.</summary>
		[DefaultValue("")]
		public String Property {
			get {
				try {
			 		return obj.GetParameterText();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetParameterText(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>RecurEnd specifies the end filter for recurring events.</summary>
		[DefaultValue("")]
		public String RecurEnd {
			get {
				try {
			 		return obj.GetOrganizer();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetOrganizer(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>RecurStart specifies the start filter for recurring events.</summary>
		[DefaultValue("")]
		public String RecurStart {
			get {
				try {
			 		return obj.GetLocation();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetLocation(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>ReturnCalendarData indicates whether to return calendar data.</summary>
		[DefaultValue(true)]
		public bool ReturnCalendarData {
			// Maps to the item's enabled flag. The DefaultValue of true only informs designers;
			// the starting value comes from the item.
			get {
				try {
			 		return obj.IsEnabled();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetEnabled(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>StartDate specifies the start filter for events.</summary>
		[DefaultValue("")]
		public String StartDate {
			get {
				try {
			 		return obj.GetUrl();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetUrl(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>UID specifies the unique ID filter.</summary>
		[DefaultValue("")]
		public String UID {
			get {
				try {
			 		return obj.GetRrule();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetRrule(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>
		/// Disposes the item when it implements IDisposable and then clears the reference, so a
		/// second call does nothing.
		/// </summary>
		public void Dispose() {
			if (obj != null && obj is IDisposable)
				((IDisposable)obj).Dispose();
			obj = null;
		}

		/// <summary>
		/// Wraps the item's own clone in a new filter.
		/// </summary>
		public object Clone() {
			return new CalReportFilter((CalendarEventItem)(obj.Clone()));
		}


		/// <summary>
		/// Returns an empty array when the item does not implement IDescriptiveProps, including
		/// after Dispose.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string[] GetDescriptiveProps() { if (obj is IDescriptiveProps) return ((IDescriptiveProps)obj).GetDescriptiveProps(); else return new string[0]; }

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool GetShouldSerialize() { return obj is IDescriptiveProps && ((IDescriptiveProps)obj).GetShouldSerialize(); }
	}
}
