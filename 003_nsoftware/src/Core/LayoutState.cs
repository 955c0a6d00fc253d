/*
 * Holds a group of list-valued and scalar settings. Eight list stores are created and owned by the
 * object. Five reference slots each point at one of those stores or at null, and the rest are
 * plain count, flag, label, increment and offset values. Assigning a list through ActiveSegment,
 * SecondSegment, ThirdSegment, ActiveCursor or ActiveMarker copies its contents into the matching
 * owned store, and the slot then points back at that store rather than at the caller's object.
 * Reset clears every store and restores the scalar defaults, and DisposeManaged releases the
 * stores; Reset and non-null assignments reach into the stores, so they belong before disposal.
 */
namespace Core
{
    public class LayoutState : DisposableBase
    {
        /// <summary>
        /// Owned stores: each is created once in the constructor and replaced only by
        /// DisposeManaged; assignments copy into them instead of swapping the objects.
        /// </summary>
        protected internal CertificateList2 FirstSegmentStore;
        protected internal CertificateList2 SecondSegmentStore;
        protected internal CrlList FirstCursorStore;
        protected internal OcspResponseList FirstMarkerStore;
        protected internal CertificateList2 ThirdSegmentStore;
        /// <summary>
        /// Reference slots: each holds either its paired store (FirstSegmentStore,
        /// SecondSegmentStore, FirstCursorStore, FirstMarkerStore, ThirdSegmentStore) or null, and
        /// all start pointing at their store.
        /// </summary>
        protected internal CertificateList2 ActiveSegmentRef;
        protected internal CertificateList2 SecondSegmentRef;
        protected internal CrlList ActiveCursorRef;
        protected internal OcspResponseList ActiveMarkerRef;
        protected internal CertificateList2 ThirdSegmentRef;
        /// <summary>
        /// Reset sets all four counts to 0.
        /// </summary>
        protected internal int FirstCountStore;
        protected internal int SecondCountStore;
        protected internal int ThirdCountStore;
        protected internal int FourthCountStore;
        protected internal bool IsDirtyFlag;
        protected internal bool IsEnabledFlag;
        /// <summary>
        /// Reset sets IncrementStep to 1 and OffsetValue to 0.
        /// </summary>
        protected internal int IncrementStep;
        protected internal int OffsetValue;
        protected internal string LabelText;
        /// <summary>
        /// These three stores have no reference slot; they are exposed read-only and changed only
        /// through their contents.
        /// </summary>
        protected internal CertificateList2 ExtraSegmentStore;
        protected internal CrlList SecondCursorStore;
        protected internal OcspResponseList SecondMarkerStore;
        /// <summary>
        /// Does nothing when the incoming list is already the current slot, which also covers
        /// assigning the getter's own value back, so the store is never passed to its own CopyFrom.
        /// A non-null list is copied into FirstSegmentStore and the slot is re-pointed there, so
        /// later changes to the caller's list do not show up here. Null only empties the slot and
        /// leaves the store's contents as they were.
        /// </summary>
        protected internal void SetActiveSegment(CertificateList2 list)
        {
            if ((object)list != (object)ActiveSegmentRef)
            {
                if (StreamUtils.IsNotNull(list))
                {
                    FirstSegmentStore.CopyFrom((ObjectCollection)list);
                    ActiveSegmentRef = FirstSegmentStore;
                }
                else
                {
                    ActiveSegmentRef = null;
                }
            }
        }
        /// <summary>
        /// Same pattern as SetActiveSegment, with SecondSegmentStore as the copy target.
        /// </summary>
        protected internal void SetSecondSegment(CertificateList2 list)
        {
            if ((object)list != (object)SecondSegmentRef)
            {
                if (StreamUtils.IsNotNull(list))
                {
                    SecondSegmentStore.CopyFrom((ObjectCollection)list);
                    SecondSegmentRef = SecondSegmentStore;
                }
                else
                {
                    SecondSegmentRef = null;
                }
            }
        }
        /// <summary>
        /// Same pattern as SetActiveSegment, with ThirdSegmentStore as the copy target.
        /// </summary>
        protected internal void SetThirdSegment(CertificateList2 list)
        {
            if ((object)list != (object)ThirdSegmentRef)
            {
                if (StreamUtils.IsNotNull(list))
                {
                    ThirdSegmentStore.CopyFrom((ObjectCollection)list);
                    ThirdSegmentRef = ThirdSegmentStore;
                }
                else
                {
                    ThirdSegmentRef = null;
                }
            }
        }
        /// <summary>
        /// Same pattern as SetActiveSegment, for the CrlList slot backed by FirstCursorStore.
        /// </summary>
        protected internal void SetActiveCursor(CrlList list)
        {
            if ((object)list != (object)ActiveCursorRef)
            {
                if (StreamUtils.IsNotNull(list))
                {
                    FirstCursorStore.CopyFrom((ObjectCollection)list);
                    ActiveCursorRef = FirstCursorStore;
                }
                else
                {
                    ActiveCursorRef = null;
                }
            }
        }
        /// <summary>
        /// Same pattern as SetActiveSegment, for the OcspResponseList slot backed by
        /// FirstMarkerStore.
        /// </summary>
        protected internal void SetActiveMarker(OcspResponseList list)
        {
            if ((object)list != (object)ActiveMarkerRef)
            {
                if (StreamUtils.IsNotNull(list))
                {
                    FirstMarkerStore.CopyFrom((ObjectCollection)list);
                    ActiveMarkerRef = FirstMarkerStore;
                }
                else
                {
                    ActiveMarkerRef = null;
                }
            }
        }
        /// <summary>
        /// Every store is created before Reset runs, because Reset calls Clear on all eight. The
        /// slots are aimed at their stores, so a new instance's getters return the stores rather
        /// than null.
        /// </summary>
        public LayoutState()
        {
            LayoutState state = this;
            FirstSegmentStore = new CertificateList2();
            SecondSegmentStore = new CertificateList2();
            FirstCursorStore = new CrlList();
            FirstMarkerStore = new OcspResponseList();
            ThirdSegmentStore = new CertificateList2();
            ActiveSegmentRef = FirstSegmentStore;
            SecondSegmentRef = SecondSegmentStore;
            ActiveCursorRef = FirstCursorStore;
            ActiveMarkerRef = FirstMarkerStore;
            ThirdSegmentRef = ThirdSegmentStore;
            ExtraSegmentStore = new CertificateList2();
            SecondCursorStore = new CrlList();
            SecondMarkerStore = new OcspResponseList();
            state.Reset();
        }
        /// <summary>
        /// Each store goes through an object local because DisposeAndNull takes a ref object, and
        /// the result is cast back into the typed field. The five reference slots are left as they
        /// are, and base.DisposeManaged runs last.
        /// </summary>
        public override void DisposeManaged()
        {
            object obj = FirstSegmentStore;
            ValueUtilities.DisposeAndNull(ref obj);
            FirstSegmentStore = (CertificateList2)obj;
            obj = SecondSegmentStore;
            ValueUtilities.DisposeAndNull(ref obj);
            SecondSegmentStore = (CertificateList2)obj;
            obj = FirstCursorStore;
            ValueUtilities.DisposeAndNull(ref obj);
            FirstCursorStore = (CrlList)obj;
            obj = FirstMarkerStore;
            ValueUtilities.DisposeAndNull(ref obj);
            FirstMarkerStore = (OcspResponseList)obj;
            obj = ThirdSegmentStore;
            ValueUtilities.DisposeAndNull(ref obj);
            ThirdSegmentStore = (CertificateList2)obj;
            obj = ExtraSegmentStore;
            ValueUtilities.DisposeAndNull(ref obj);
            ExtraSegmentStore = (CertificateList2)obj;
            obj = SecondCursorStore;
            ValueUtilities.DisposeAndNull(ref obj);
            SecondCursorStore = (CrlList)obj;
            obj = SecondMarkerStore;
            ValueUtilities.DisposeAndNull(ref obj);
            SecondMarkerStore = (OcspResponseList)obj;
            base.DisposeManaged();
        }
        /// <summary>
        /// Clears each store in place rather than creating new objects, so a slot that points at a
        /// store keeps pointing at it, and a slot set to null stays null.
        /// </summary>
        public void Reset()
        {
            FirstSegmentStore.Clear();
            SecondSegmentStore.Clear();
            FirstCursorStore.Clear();
            FirstMarkerStore.Clear();
            ThirdSegmentStore.Clear();
            ExtraSegmentStore.Clear();
            SecondCursorStore.Clear();
            SecondMarkerStore.Clear();
            FirstCountStore = 0;
            SecondCountStore = 0;
            ThirdCountStore = 0;
            FourthCountStore = 0;
            IsDirtyFlag = false;
            // IsEnabled defaults to true and IsDirty to false; Label becomes an empty string, not
            // null.
            IsEnabledFlag = true;
            LabelText = "";
            IncrementStep = 1;
            OffsetValue = 0;
        }
        /// <summary>
        /// The getter returns ThirdSegmentStore or null. Because the setter copies, reading back
        /// after an assignment yields the store, not the object that was assigned.
        /// </summary>
        public CertificateList2 ThirdSegment
        {
            get { return ThirdSegmentRef; }
            set
            {
                LayoutState state = this;
                state.SetThirdSegment(value);
            }
        }
        /// <summary>
        /// Copy semantics as for ThirdSegment, backed by SecondSegmentStore.
        /// </summary>
        public CertificateList2 SecondSegment
        {
            get { return SecondSegmentRef; }
            set
            {
                LayoutState state = this;
                state.SetSecondSegment(value);
            }
        }
        /// <summary>
        /// Copy semantics as for ThirdSegment, backed by FirstSegmentStore.
        /// </summary>
        public CertificateList2 ActiveSegment
        {
            get { return ActiveSegmentRef; }
            set
            {
                LayoutState state = this;
                state.SetActiveSegment(value);
            }
        }
        /// <summary>
        /// Copy semantics as for ThirdSegment, backed by FirstCursorStore.
        /// </summary>
        public CrlList ActiveCursor
        {
            get { return ActiveCursorRef; }
            set
            {
                LayoutState state = this;
                state.SetActiveCursor(value);
            }
        }
        /// <summary>
        /// Copy semantics as for ThirdSegment, backed by FirstMarkerStore.
        /// </summary>
        public OcspResponseList ActiveMarker
        {
            get { return ActiveMarkerRef; }
            set
            {
                LayoutState state = this;
                state.SetActiveMarker(value);
            }
        }
        /// <summary>
        /// Returns the owned store itself with no setter, so callers fill or clear it in place.
        /// </summary>
        public CertificateList2 ExtraSegment
        {
            get { return ExtraSegmentStore; }
        }
        public CrlList SecondCursor
        {
            get { return SecondCursorStore; }
        }
        public OcspResponseList SecondMarker
        {
            get { return SecondMarkerStore; }
        }
        /// <summary>
        /// Plain pass-through with no range check; negative values are stored as given.
        /// </summary>
        public int FirstCount
        {
            get { return FirstCountStore; }
            set { FirstCountStore = value; }
        }
        public int SecondCount
        {
            get { return SecondCountStore; }
            set { SecondCountStore = value; }
        }
        public int ThirdCount
        {
            get { return ThirdCountStore; }
            set { ThirdCountStore = value; }
        }
        public int FourthCount
        {
            get { return FourthCountStore; }
            set { FourthCountStore = value; }
        }
        /// <summary>
        /// Nothing here sets this flag on its own; only callers and Reset change it.
        /// </summary>
        public bool IsDirty
        {
            get { return IsDirtyFlag; }
            set { IsDirtyFlag = value; }
        }
        public bool IsEnabled
        {
            get { return IsEnabledFlag; }
            set { IsEnabledFlag = value; }
        }
        /// <summary>
        /// Any string, including null, is stored as given; only Reset forces it back to empty.
        /// </summary>
        public string Label
        {
            get { return LabelText; }
            set { LabelText = value; }
        }
        /// <summary>
        /// No check on the value, so zero or negative steps are kept as they are; Reset restores 1.
        /// </summary>
        public int Increment
        {
            get { return IncrementStep; }
            set { IncrementStep = value; }
        }
        /// <summary>
        /// Plain pass-through with no range check; Reset restores 0.
        /// </summary>
        public int Offset
        {
            get { return OffsetValue; }
            set { OffsetValue = value; }
        }
    }
}
