/*
 * Exposes a list of CertificateTools.ProxyConfiguration objects as a typed, indexable list of
 * Proxy wrappers. Values coming in through Add, Insert, Remove and the indexer setters are turned
 * into inner objects by UnwrapHelper. Items going out are turned back into Proxy objects by
 * WrapHelper, and the typed enumerator is given the same Wrap transform. A readOnly flag set by
 * the internal constructor makes every mutating member throw NotSupportedException, while
 * Contains, IndexOf and reads stay available.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks
{
	/// <summary>
	/// Provides details about the proxy to be used.
	///  </summary>
    public sealed class ProxyList : ICloneable, IList<Proxy>, IList
    {
        /// <summary>
        /// Stores unwrapped ProxyConfiguration items; it is the list object passed to the
        /// constructor, so changes made through this wrapper show in that same list.
        /// </summary>
        private IList m_List;
        private bool readOnly;

        internal ProxyList (IList list, bool readOnly) 
        {
            m_List = list;
            this.readOnly = readOnly;
        }

        public void Add (Proxy value)
        {
            if (readOnly) 
            {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
            }

			// Native failures raised while adding are rethrown as IPWorksException; Insert, the
			// indexer setters and Add(object) do not convert them.
			try
			{
				m_List.Add (UnwrapHelper(value));
			}
			catch (CertificateTools.NativeException e)
			{
				throw new IPWorksException(e);				
			}
		}
		
		public bool Contains (Proxy value)
		{
			return m_List.Contains (UnwrapHelper(value));
        }

        public int IndexOf (Proxy value)
        {
			return m_List.IndexOf (UnwrapHelper(value));
        }

        public void Insert (int index, Proxy value)
        {
            if (readOnly) 
            {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
            }

            m_List.Insert (index, UnwrapHelper(value));
        }

        public bool Remove (Proxy value)
        {
            if (readOnly) 
            {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
            }

            // The result comes from Contains before removal, so removing a Proxy that is not in
            // the list returns false; the Proxy is unwrapped once for the check and again for the
            // removal.
            bool contains = m_List.Contains (UnwrapHelper(value));
            m_List.Remove (UnwrapHelper(value));
            return contains;
        }

        public void CopyTo (Proxy[] array, int index)
        {
            IEnumerator enumerator = this.GetEnumerator();
            while (enumerator.MoveNext() && index < array.Length) 
            {
                array.SetValue (WrapHelper(enumerator.Current), index++);
            }
        }

        public IEnumerator<Proxy> GetEnumerator()
        {
            return new ProxyEnumerator(m_List.GetEnumerator(), Wrap);
        }

		public int Add(object value)
		{
			if (readOnly) 
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			
			// Returns the position reported by the underlying list; a value that is neither a
			// Proxy nor a ProxyConfiguration throws InvalidCastException before the list is
			// touched.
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
		
		/// <summary>
		/// Enumerates the underlying list directly and wraps each item; copying ends when index
		/// reaches array.Length, so an undersized array receives only the leading items.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			IEnumerator enumerator = m_List.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) 
			{
				array.SetValue(WrapHelper(enumerator.Current), index++);
			}
		}
				
		/// <summary>
		/// A ProxyConfiguration becomes a newly built Proxy on every call, while a Proxy is
		/// returned unchanged; null does not reach this method because WrapHelper returns it first.
		/// </summary>
		private static object Wrap(Object o)
		{
			if (o is Proxy)
			{
				return o;
			}
			else
			{
				return new Proxy((CertificateTools.ProxyConfiguration)o);
			}
		}

		/// <summary>
		/// Accepts either form, so callers may pass a stored item back in: a ProxyConfiguration is
		/// kept as is, and a Proxy contributes its inner object through Unwrap().
		/// </summary>
		private static object Unwrap(Object o)
		{
			if (o is CertificateTools.ProxyConfiguration)
			{
				return o;
			}
			else
			{
				return ((Proxy)o).Unwrap();
			}
		}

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

        int ICollection<Proxy>.Count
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
        /// Adds a clone of each source Proxy through Add, so the read-only check and the
        /// native-error conversion apply to every item.
        /// </summary>
        public void AddRange(ProxyList coll) 
        {
            foreach (Proxy o in coll) 
    	    {    		
                this.Add((Proxy) o.Clone());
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

        void ICollection<Proxy>.Clear()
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

        bool ICollection<Proxy>.IsReadOnly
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

        void IList<Proxy>.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        void IList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }


        /// <summary>
        /// Reading builds a Proxy around the stored item, or gives null for a null slot; writing
        /// stores the unwrapped value and is refused on a read-only list.
        /// </summary>
        public Proxy this[int index]
        {
            get
            {
                return (Proxy) WrapHelper(m_List[index]);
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
        /// Non-null items are cloned and then unwrapped into a new Asn1Support.ObjectList and nulls
        /// are kept, so the copy has the same count, order and read-only state.
        /// </summary>
        public object Clone () 
        {
            Asn1Support.ObjectList props = new Asn1Support.ObjectList();
            for (int i = 0; i < this.Count; i ++) 
            {
                props.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }
			return new ProxyList(props, this.readOnly);
        }

    }
}
