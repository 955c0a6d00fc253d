using TlsHandshake;
using Common;
using CalendarAlarm = CertificateTools.CalendarAlarm;

using System;
using System.ComponentModel;


namespace nsoftware.@async.IPWorks {
    /// <summary>
    ///   The CalAlarm type represents alarms in events.
    /// </summary>
    /// <remarks>
    ///   The CalAlarm type represents alarms in events.
    /// </remarks>
    public class CalAlarm : System.ICloneable, System.IDisposable, TlsHandshake.IDescriptor {
        /// <summary>
        /// All state lives in obj, and this class keeps no copy of any field.
        /// </summary>
        private CalendarAlarm obj;

        public CalAlarm() {
            obj = new CalendarAlarm();
        }
        /// <summary>
        /// The action is passed as its underlying int. The trigger string is not parsed or checked
        /// here.
        /// </summary>
        public CalAlarm(string trigger, Actions action) {
            obj = new CalendarAlarm(trigger, (int)action);
        }
        /// <summary>
        /// Shares the CalendarAlarm instead of copying it, so edits through a wrapper read from a
        /// list reach the list's element.
        /// </summary>
        internal CalAlarm(CalendarAlarm obj) {
            this.obj = obj;
        }
        internal CalendarAlarm Unwrap() {
            return obj;
        }

        /// <summary>The type of action to take for this alarm.</summary>
        /// <remarks>
        /// The type of action to take for this alarm.
        /// </remarks>
        [DefaultValue(Actions.aNoAlarm)]
        public Actions Action {
            get {
                // A MailException from the inner object becomes IPWorksException, and every
                // accessor below does the same. The int is cast to Actions without a range check,
                // so an undefined number comes back unchanged.
                try {
                    return (Actions)obj.GetAction();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetAction((int)value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>A URI for the sound that should be played when the alarm is triggered.</summary>
        /// <remarks>
        /// A URI for the sound that should be played when the alarm is triggered.  This is only valid when the Action is set to 'aAudio'.
        /// </remarks>
        [DefaultValue("")]
        public string Attachment {
            get {
                try {
                    return obj.GetAttachment();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetAttachment(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The MIME content-type for the attachment.</summary>
        /// <remarks>
        /// The MIME content-type of the file pointed to by 'Attachment'. 
        /// This is only valid when the Action is set to 'aAudio'.
        /// </remarks>
        [DefaultValue("")]
        public string AttachmentType {
            get {
                try {
                    // Reads the inner format-type field. Nothing here checks Action or keeps this
                    // in step with Attachment.
                    return obj.GetAttachmentFormat();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetAttachmentFormat(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The duration between repetitions of the alarm.</summary>
        /// <remarks>
        /// The amount of time to wait between repetitions of the alarm in the format 'PnYnMnDTnHnMnS'. 
        /// The 'P' must be there at the beginning, but each portion is optional as indicated the letter behind it.
        /// All 'n' values should be integers and cannot be negative.
        /// For example, use 'PT30M' for 30 minutes, or 'P1DT12H' for 1 day and 12 hours. 
        /// This element is required if 'Repeat' is > 0.
        /// </remarks>
        [DefaultValue("")]
        public string Duration {
            get {
                try {
                    return obj.GetDuration();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetDuration(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The alarm message to use when the action to take is 'aDisplay'</summary>
        /// <remarks>
        /// The alarm message to use when the action to take is 'aDisplay'. Use a null(Nothing in VB.NET) string ("") for no message.
        /// </remarks>
        [DefaultValue("")]
        public string Message {
            get {
                try {
                    // Stored in the inner description field. The value is kept whatever Action is
                    // set to.
                    return obj.GetDescription();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetDescription(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>An email address to which to send the email message.</summary>
        /// <remarks>
        /// An email address to which to send the email message.
        /// This should be in the format 'user@domain.&lt;tt&gt;com/org/edu&lt;/tt&gt;'.
        /// This is only valid when the Action is set to 'aEmail'.
        /// </remarks>
        [DefaultValue("")]
        public string Recipient {
            get {
                try {
                    // Stored in the inner attendee field, with no address check in this wrapper.
                    return obj.GetAttendee();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetAttendee(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The number of times to repeat the alarm.</summary>
        /// <remarks>
        /// The number of times to repeat the alarm. Between each repetition, the amount of time given by 'Duration' passes.
        /// Use '-1' for infinite repetitions, and '0' for only 1 occurrence.
        /// </remarks>
        [DefaultValue(0)]
        public int Repeat {
            get {
                try {
                    // Passed through unchanged. No range check and no link to Duration happen
                    // here, so Repeat above 0 with an empty Duration is accepted.
                    return obj.GetRepeat();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetRepeat(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>A subject for the email message if the Action is set to 'aEmail'.</summary>
        /// <remarks>
        /// A subject for the email message if the Action is set to 'aEmail'.  Use null(Nothing in VB.NET) string ("") if there is no subject.
        /// </remarks>
        [DefaultValue("")]
        public string Subject {
            get {
                try {
                    // Stored in the inner summary field, whatever Action is set to.
                    return obj.GetSummary();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetSummary(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The technique used for triggering the alarm.</summary>
        /// <remarks>
        /// The technique used for triggering the alarm.
        /// It follows this format: 'START-DATE(DURATION) or a date in the ISO 8601 date format.'
        /// </remarks>
        [DefaultValue("")]
        public string Trigger {
            get {
                try {
                    // The string is passed through without parsing.
                    return obj.GetTrigger();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetTrigger(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }


        /// <summary>
        /// Dispose of the object.
        /// </summary>
        public void Dispose() {
            // Afterwards, properties and Clone throw NullReferenceException, which is not
            // translated. Repeated calls do nothing. A wrapper read from a list shares its
            // element, so this disposes that element too.
            if (obj != null && obj is IDisposable) { ((IDisposable)obj).Dispose(); }
            obj = null;
        }

        public object Clone() {
            // Wraps the result of CalendarAlarm.Clone instead of sharing obj. List cloning depends
            // on this.
            return new CalAlarm((CalendarAlarm)obj.Clone());
        }

        /// <summary>
        /// Reserved. Returns a list of properties that should be serialized at design time.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
          // Returns an empty array, never null, including after Dispose.
          if (obj is IDescriptor) {
            return ((IDescriptor)obj).GetDescriptiveProps();
          } else {
            return new string[0];
          }
        }

        /// <summary>
        /// Reserved. Returns true if any of the object's properties should be serialized at design time.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
          return obj is IDescriptor && ((IDescriptor)obj).GetShouldSerialize();
        }
    }

    /// <summary>
    /// A list of CalAlarm items.
    /// </summary>
    public sealed class CalAlarmList : System.ICloneable, System.Collections.Generic.IList<CalAlarm>, System.Collections.IList {
        private System.Collections.IList m_List;
        /// <summary>
        /// Checked only by this class. The backing list is not made read-only.
        /// </summary>
        private bool readOnly;

        /// <summary>
        /// Takes the caller's list without copying it.
        /// </summary>
        internal CalAlarmList(System.Collections.IList list, bool readOnly) {
            this.m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="value">The item to be added.</param>
        public void Add(CalAlarm value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Determines whether the collection contains a specific item.
        /// </summary>
        /// <param name="value">The item to locate.</param>
        /// <returns>
        /// true if the collection contains the specified item; otherwise, false.
        /// </returns>
        public bool Contains(CalAlarm value) {
            // Compares unwrapped objects, so distinct wrappers around one CalendarAlarm match.
            return m_List.Contains(UnwrapHelper(value));
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of a value in the collection.
        /// </summary>
        /// <param name="value">The item to locate.</param>
        /// <returns>
        /// The zero-based index of the first occurrence of value in the entire collection, if found; otherwise, -1.
        /// </returns>
        public int IndexOf(CalAlarm value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="value">The item to insert.</param>
        public void Insert(int index, CalAlarm value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// Removes the first occurrence of a specific item from the collection.
        /// </summary>
        /// <param name="value">The item to remove from the collection.</param>
        /// <returns>
        /// True if value was removed from the collection; otherwise, false.
        /// </returns>
        public bool Remove(CalAlarm value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // The non-generic Remove returns nothing, so presence is checked first, and the list
            // is scanned twice.
            bool valueContained = m_List.Contains(UnwrapHelper(value));  // mimic behavior of List<>
            m_List.Remove(UnwrapHelper(value));
            return valueContained;
        }

        /// <summary>
        /// Copies the elements of the collection to an Array, starting at a particular Array index.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from the collection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(CalAlarm[] array, int index) {
            System.Collections.IEnumerator e = this.GetEnumerator();
            // Stops without error once the array is full, and the remaining items are dropped.
            // Items here are already wrappers, so WrapHelper leaves them as they are.
            while (e.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(e.Current), index++);
        }

        public System.Collections.Generic.IEnumerator<CalAlarm> GetEnumerator() {
            return new CalAlarmEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="value">The object to add to the collection.</param>
        /// <returns>
        /// The position into which the new element was inserted, or -1 to indicate that the item was not inserted into the collection.
        /// </returns>
        public int Add(object value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            return m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Determines whether the collection contains a specific value.
        /// </summary>
        /// <param name="value">The object to locate in the collection.</param>
        /// <returns>
        /// true if the Object is found in the collection; otherwise, false.
        /// </returns>
        public bool Contains(object value) {
            return m_List.Contains(UnwrapHelper(value));
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of a value in the collection.
        /// </summary>
        /// <param name="value">The object to locate in the collection.</param>
        /// <returns>
        /// The zero-based index of the first occurrence of value within the entire collection, if found; otherwise, -1.
        /// </returns>
        public int IndexOf(object value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        /// <summary>
        /// Inserts a value into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="value">The object to insert into the collection.</param>
        public void Insert(int index, object value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }        

        object System.Collections.IList.this[int index] {
            get { return WrapHelper(m_List[index]); }
            set {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the collection.
        /// </summary>
        /// <param name="value">The object to remove from the collection.</param>
        public void Remove(object value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(UnwrapHelper(value));
        }

        /// <summary>
        /// Copies the elements of the collection to an Array, starting at a particular Array index.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from the collection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(System.Array array, int index) {
            System.Collections.IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(e.Current), index++);
        }

        //private
        private static object Wrap(object o) {
            // An element that is already a CalAlarm comes back unchanged. A stored CalendarAlarm
            // gets a new wrapper on each read.
            if (o is CalAlarm)
                return o;
            return new CalAlarm((CalendarAlarm)o);
        }
        /// <summary>
        /// Accepts both CalendarAlarm and CalAlarm. Clone,
        /// Add, Insert and the setters store CalendarAlarm objects.
        /// Any other type fails the cast.
        /// </summary>
        private static object Unwrap(object o) {
            if (o is CalendarAlarm)
                return o;
            return ((CalAlarm)o).Unwrap();
        }

        private object WrapHelper(object o) {
            if (o != null)
                return CalAlarmList.Wrap(o);
            return null;
        }
        private object UnwrapHelper(object o) {
            // Keeps null as null. Unwrap on null would throw, and Wrap on null would build an
            // empty wrapper.
            if (o != null)
                return CalAlarmList.Unwrap(o);
            return null;
        }

        /// <summary>
        /// Gets the number of elements contained in the collection.
        /// </summary>
        public int Count { get { return m_List.Count; } }
        int System.Collections.Generic.ICollection<CalAlarm>.Count { get { return Count; } }
        int System.Collections.ICollection.Count { get { return Count; } }
        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized (thread-safe).
        /// </summary>
        /// <value>
        /// true if access to the collection is synchronized (thread-safe); otherwise, false.
        /// </value>
        public bool IsSynchronized { get { return m_List.IsSynchronized; } }
        /// <summary>
        /// Gets an object that can be used to synchronize access to the collection.
        /// </summary>
        /// <value>
        /// An object that can be used to synchronize access to the collection.
        /// </value>
        public object SyncRoot { get { return m_List.SyncRoot; } }

        /// <summary>
        /// Clones another collection into this one.
        /// This methods steps through each object in the other collection and clones it into a new object in this collection.
        /// </summary>
        public void AddRange(CalAlarmList coll) {
            // Adds a copy of each item, so the two lists share no elements. A read-only list
            // throws at the first item.
            foreach (CalAlarm o in coll)
                this.Add((CalAlarm)o.Clone());
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public void Clear() {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }
        void System.Collections.Generic.ICollection<CalAlarm>.Clear() { this.Clear(); }
        void System.Collections.IList.Clear() { this.Clear(); }

        /// <summary>
        /// Gets a value indicating whether the collection has a fixed size.
        /// </summary>
        /// <value>
        /// true if the collection has a fixed size; otherwise, false.
        /// </value>
        public bool IsFixedSize { get { return m_List.IsFixedSize; } }
        /// <summary>
        /// Gets a value indicating whether the collection is read-only.
        /// </summary>
        /// <value>
        /// true if the collection is read-only; otherwise, false.
        /// </value>
        public bool IsReadOnly { get { return readOnly; } }
        bool System.Collections.Generic.ICollection<CalAlarm>.IsReadOnly { get { return IsReadOnly; } }
        bool System.Collections.IList.IsReadOnly { get { return IsReadOnly; } }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public void RemoveAt(int index) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }
        void System.Collections.Generic.IList<CalAlarm>.RemoveAt(int index) { this.RemoveAt(index); }
        void System.Collections.IList.RemoveAt(int index) { this.RemoveAt(index); }

        /// <summary>
        /// Gets or sets the element at the specified index (zero-based).
        /// </summary>
        public CalAlarm this[int index] {
            // Returns a new wrapper on each read of a CalendarAlarm element, so two reads are not
            // reference-equal.
            get { return (CalAlarm)WrapHelper(m_List[index]); }
            set { 
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value); 
            }
        }

        // IEnumerable
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }
        // ICloneable
        public object Clone() { 
            // Keeps the read-only flag and copies each element through CalAlarm.Clone. The new
            // backing list holds the unwrapped clones.
            ObjectList l = new ObjectList();
            for (int i = 0; i < this.Count; ++i) 
                l.Add(this[i] == null ? null : UnwrapHelper(((CalAlarm)this[i]).Clone()));
            return new CalAlarmList(l, this.readOnly); 
        }
    }
}
