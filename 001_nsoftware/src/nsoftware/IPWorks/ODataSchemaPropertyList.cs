/*
 * Presents a list of inner CertificateTools.TypeUsage objects as a typed list of
 * ODataSchemaProperty wrappers. Every write path passes the value through UnwrapHelper, so the
 * underlying list holds inner objects. Every read path passes items back through WrapHelper,
 * including the indexers, both enumerators and both CopyTo overloads. Mutating members first check
 * the readOnly flag fixed by the internal constructor and throw NotSupportedException when it is
 * set. Contains and IndexOf run on the unwrapped objects, so they match by the inner object's
 * equality rather than by wrapper identity.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks
{
	/// <summary>
	/// Define schema properties for Entity Types defined in Schemas
	/// </summary>
    public sealed class ODataSchemaPropertyList : ICloneable, IList<ODataSchemaProperty>, IList
    {
        /// <summary>
        /// Holds inner objects rather than wrappers; it is the list handed to the internal
        /// constructor, kept by reference and not copied.
        /// </summary>
        private IList m_List;
        /// <summary>
        /// Set once in the constructor and changed by no member, so a list built read-only stays
        /// read-only, and Clone carries the flag over.
        /// </summary>
        private bool readOnly;

        internal ODataSchemaPropertyList (IList list, bool readOnly) 
        {
            m_List = list;
            this.readOnly = readOnly;
        }

        public void Add (ODataSchemaProperty value)
        {
            if (readOnly) 
            {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
            }

			// Only this overload turns a CertificateTools.NativeException from the underlying list
			// into an IPWorksException; Add(object), Insert and the indexer setters let exceptions
			// pass unchanged.
			try
			{
				m_List.Add (UnwrapHelper(value));
			}
			catch (CertificateTools.NativeException e)
			{
				throw new IPWorksException(e);				
			}
		}
		
		public bool Contains (ODataSchemaProperty value)
		{
			return m_List.Contains (UnwrapHelper(value));
        }

        public int IndexOf (ODataSchemaProperty value)
        {
			return m_List.IndexOf (UnwrapHelper(value));
        }

        public void Insert (int index, ODataSchemaProperty value)
        {
            if (readOnly) 
            {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
            }

            m_List.Insert (index, UnwrapHelper(value));
        }

        public bool Remove (ODataSchemaProperty value)
        {
            if (readOnly) 
            {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
            }

            // Membership is checked before removal so the result tells whether a match existed:
            // for a list holding the property once, Contains gives true, Remove deletes the first
            // match and true is returned; for an absent property, false is returned.
            bool contains = m_List.Contains (UnwrapHelper(value));
            m_List.Remove (UnwrapHelper(value));
            return contains;
        }

        /// <summary>
        /// Copies from index onward and stops without an exception once the array end is reached;
        /// with a 3-slot array and index 1, at most two items are copied.
        /// </summary>
        public void CopyTo (ODataSchemaProperty[] array, int index)
        {
            IEnumerator enumerator = this.GetEnumerator();
            while (enumerator.MoveNext() && index < array.Length) 
            {
                // The enumerator already yields wrappers; Wrap passes an ODataSchemaProperty
                // through unchanged, so this second wrap does not nest.
                array.SetValue (WrapHelper(enumerator.Current), index++);
            }
        }

        public IEnumerator<ODataSchemaProperty> GetEnumerator()
        {
            // Hands the static Wrap to the enumerator as its transform, so each stored item is
            // converted when Current is read.
            return new ODataSchemaPropertyEnumerator(m_List.GetEnumerator(), Wrap);
        }

		public int Add(object value)
		{
			if (readOnly) 
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			
			return m_List.Add(UnwrapHelper(value));
		}
		
		public bool Contains(object value)
		{
			return m_List.Contains(UnwrapHelper(value));
		}
		
		public int IndexOf(object value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}
		
		public void Insert(int index, object value)
		{
			if (readOnly) 
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			
			m_List.Insert(index, UnwrapHelper(value));
		}
		
		/// <summary>
		/// Shares the wrap and unwrap path with the typed indexer, so a set value that is neither a
		/// TypeUsage nor an ODataSchemaProperty fails with InvalidCastException in Unwrap.
		/// </summary>
		object IList.this[int index]
		{
			get
			{
				return WrapHelper(m_List[index]);
			}
			set
			{
				if (readOnly) 
				{
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				
				m_List[index] = UnwrapHelper(value);
			}
		}
		
		public void Remove(object value)
		{
			if (readOnly) 
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}

			m_List.Remove(UnwrapHelper(value));
		}
		
		public void CopyTo(Array array, int index)
		{
			IEnumerator enumerator = m_List.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) 
			{
				array.SetValue(WrapHelper(enumerator.Current), index++);
			}
		}
				
		/// <summary>
		/// An item that is already an ODataSchemaProperty is returned as is; otherwise a new
		/// wrapper is built, so each read of a stored TypeUsage yields a different wrapper object
		/// over the same inner value.
		/// </summary>
		private static object Wrap(Object o)
		{
			if (o is ODataSchemaProperty)
			{
				return o;
			}
			else
			{
				return new ODataSchemaProperty((CertificateTools.TypeUsage)o);
			}
		}

		/// <summary>
		/// Inverse of Wrap: inner objects pass through, wrappers give up their inner object through
		/// Unwrap(), and any other type throws InvalidCastException from the cast.
		/// </summary>
		private static object Unwrap(Object o)
		{
			if (o is CertificateTools.TypeUsage)
			{
				return o;
			}
			else
			{
				return ((ODataSchemaProperty)o).Unwrap();
			}
		}

		/// <summary>
		/// Both helpers map null to null, so null items can be stored, searched for and read back
		/// without reaching the casts in Wrap and Unwrap.
		/// </summary>
		private object WrapHelper(object o)
		{
			return (o == null) ? null : Wrap(o);
		}

		private object UnwrapHelper(object o)
		{				
			return (o == null) ? null : Unwrap(o);
		}


        public int Count
        {
            get
            {
                return m_List.Count;
            }
        }

        int ICollection<ODataSchemaProperty>.Count
        {
            get
            {
                return this.Count;
            }
        }

        int ICollection.Count
        {
            get
            {
                return this.Count;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return m_List.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return m_List.SyncRoot;
            }
        }

        /// <summary>
        /// Each source element is cloned before it is added, so the added items are new wrappers
        /// rather than the source's own; because this goes through Add, a read-only target throws
        /// on the first element and an empty source adds nothing.
        /// </summary>
        public void AddRange(ODataSchemaPropertyList coll) 
        {
            foreach (ODataSchemaProperty o in coll) 
    	    {    		
                this.Add((ODataSchemaProperty) o.Clone());
    	    }
        }

        public void Clear()
        {
            if (readOnly) 
            {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
            }

            m_List.Clear();
        }

        void ICollection<ODataSchemaProperty>.Clear()
        {
            this.Clear();
        }

        void IList.Clear()
        {
            this.Clear();
        }

        public bool IsFixedSize
        {
            get
            {
                return m_List.IsFixedSize;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return readOnly;
            }
        }

        bool IList.IsReadOnly
        {
            get
            {
                return this.IsReadOnly;
            }
        }

        bool ICollection<ODataSchemaProperty>.IsReadOnly
        {
            get
            {
                return this.IsReadOnly;
            }
        }

        public void RemoveAt(int index)
        {
            if (readOnly) 
            {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
            }

            m_List.RemoveAt(index);
        }

        void IList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        void IList<ODataSchemaProperty>.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }


        public ODataSchemaProperty this[int index]
        {
            get
            {
                return (ODataSchemaProperty) WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly) 
                {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
                }

                m_List[index] = UnwrapHelper(value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new CertificateTools.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
        }

        /// <summary>
        /// Copies element by element into a new Asn1Support.ObjectList: each non-null item is
        /// cloned and then unwrapped, nulls stay null, and the new list keeps this list's read-only
        /// state.
        /// </summary>
        public object Clone () 
        {
            Asn1Support.ObjectList props = new Asn1Support.ObjectList();
            for (int i = 0; i < this.Count; i ++) 
            {
                props.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
			return new ODataSchemaPropertyList(props, this.readOnly);
        }

    }

    /// <summary>
    /// Adapts an untyped enumerator of stored items to IEnumerator&lt;ODataSchemaProperty&gt;,
    /// applying the supplied transform to each non-null Current; MoveNext and Reset go straight to
    /// the inner enumerator.
    /// </summary>
    public class ODataSchemaPropertyEnumerator : IEnumerator<ODataSchemaProperty>
    {
        private IEnumerator m_Enumerator;
        private CertificateTools.ObjectTransform Wrap;

        internal ODataSchemaPropertyEnumerator(IEnumerator enumerator, CertificateTools.ObjectTransform wrap)
        {
            m_Enumerator = enumerator;
            this.Wrap = wrap;
        }

        protected object WrapHelper(object o)
        {
            return (o == null) ? null : Wrap(o);
        }

        public ODataSchemaProperty Current
        {
            get
            {
                return (ODataSchemaProperty) WrapHelper(m_Enumerator.Current);
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return WrapHelper(m_Enumerator.Current);
            }
        }

        public bool MoveNext()
        {
            return m_Enumerator.MoveNext();
        }

        public void Reset()
        {
            m_Enumerator.Reset();
        }

        /// <summary>
        /// Only drops the reference to the inner enumerator; after this, MoveNext, Reset and
        /// Current throw NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            m_Enumerator = null;
        }

    }
}
