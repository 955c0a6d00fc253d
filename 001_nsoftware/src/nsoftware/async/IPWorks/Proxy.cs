using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using Common;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
	/// <summary>
	///   The Proxy type designates a firewall or proxy server to connect through.
	/// </summary>
	/// <remarks>
	///   The Proxy type designates a firewall or proxy server to connect through. 
	///   It can be customized with any of the fields below to connect through firewalls, proxy servers, and more.
	/// </remarks>
	public class Proxy : System.ICloneable, IDisposable, IDescriptor {
		/// <summary>
		/// The properties read and write this internal object directly. It becomes null after
		/// Dispose, and from then on every property and Clone throw NullReferenceException.
		/// </summary>
		private ProxySettings obj;

		/// <summary>
		///   Creates a new instance of the type.
		/// </summary>
		public Proxy() {
			obj = new ProxySettings();
		}

		/// <summary>
		///   Creates a new instance of the type and initializes it with the given values.
		/// </summary>
		public Proxy(string server, int port) {
			obj = new ProxySettings(server, port);
		}

		/// <summary>
		///   Creates a new instance of the type and initializes it with the given values.
		/// </summary>
		public Proxy(string server, int port, string user, string password) {
			obj = new ProxySettings(server, port, user, password);
		}

		/// <summary>
		/// Wraps the given object without copying it, so changes made through this Proxy are seen
		/// by every other holder of the same ProxySettings, including a list it was read from.
		/// </summary>
		internal Proxy(ProxySettings obj) {
			this.obj = obj;
		}
		
		/// <summary>
		/// Returns the live internal object, not a copy. ProxyList stores this object rather than
		/// the Proxy itself.
		/// </summary>
		internal ProxySettings Unwrap() {
			return obj;
		}

		/// <summary>
		/// The authorization scheme used to authenticate with the proxy.
		/// </summary>
		[DefaultValueAttribute(ProxyAuthSchemes.authBasic)]
		public ProxyAuthSchemes AuthScheme {
			get {
				// Only MailException is translated, so callers see IPWorksException for failures
				// raised by the internal object, while any other exception type passes through
				// unchanged. Every property below follows the same pattern.
				try {
					// The cast does not check the value, so an int with no named ProxyAuthSchemes
					// member comes back as that raw number instead of failing.
					return (ProxyAuthSchemes) obj.GetAuthScheme();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetAuthScheme((int) value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// If true, the component determines the appropriate proxy information for the remote host automatically.  If it does not find a match for the remote host, the values specified in the Server and Port properties are used.
		/// </summary>
		[DefaultValueAttribute(false)]
		public bool AutoDetect {
			get {
				try {
					return obj.IsSecure();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetSecure(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// A password if authentication is to be used for the proxy.
		/// </summary>
		/// <remarks>
		/// If AuthScheme is set to a value other than apsNone, this property may be set to provide a password to be authenticated.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string Password {
			get {
				try {
					return obj.GetPassword();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetPassword(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The port through which to connect to the selected Proxy Server.
		/// </summary>
		[DefaultValueAttribute(80)]
		public int Port {
			// DefaultValueAttribute only informs designers and serializers and never assigns a
			// value. The starting port comes from the ProxySettings constructors.
			get {
				try {
					return obj.GetPort();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetPort(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The address of a proxy server.
		/// </summary>
		/// <remarks>
		/// This property may be set to a hostname or IP address of a proxy server.  When this property is set to a non-empty string, requests will be routed through the proxy server.  If this property is set to an empty string, requests will be sent directly to the destination server.
		/// 
		/// </remarks>
		[DefaultValueAttribute("")]
		public string Server {
			get {
				try {
					return obj.GetHost();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetHost(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// Determines when to use SSL for the connection to the proxy.
		/// </summary>
		[DefaultValueAttribute(ProxySSLTypes.psAutomatic)]
		public ProxySSLTypes SSL {
			get {
				try {
					return (ProxySSLTypes) obj.GetMode();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetMode((int) value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The user name if authentication is to be used for the proxy.
		/// </summary>
		/// <remarks>
		/// If AuthScheme is set to a value other than apsNone, this property may be set to provide a username to be authenticated.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string User {
			get {
				try {
					return obj.GetUserName();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetUserName(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		///   Disposes of the type and makes it available for re-use.
		/// </summary>
		/// <remarks>
		///   Disposes of the type and makes it available for re-use.
		///   This method performs the same function as setting the type to null.
		/// </remarks>
		public void Dispose() {
			// A second call finds obj null and only clears it again. obj is cleared even when it
			// does not implement IDisposable.
			if (obj != null && obj is IDisposable) {
				((IDisposable) obj).Dispose();
			}
			obj = null;
		}

		/// <summary>
		///   Clones the type.
		/// </summary>
		/// <remarks>
		///   Clones the type.  This method is not the same as setting one type to
		///   another.  Please see the Remarks section on IPWorks types for more
		///   information.
		/// </remarks>
		/// <returns>A clone of the type.</returns>
		public object Clone() {
			// The new Proxy wraps the object returned by ProxySettings.Clone, not this one. After
			// Dispose this throws NullReferenceException.
			return new Proxy((ProxySettings) obj.Clone());
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// After Dispose obj is null, so this test fails and an empty array is returned.
			if (obj is IDescriptor) {
				return ((IDescriptor) obj).GetDescriptiveProps();
			}
			return new string[0];
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return ((obj is IDescriptor) && ((IDescriptor) obj).GetShouldSerialize());
		}
	}

	/// <summary>
	/// A typed view over a list that holds ProxySettings objects. Every Proxy going in is
	/// unwrapped, and every element coming out is wrapped in a new Proxy. The read-only flag blocks
	/// only changes to the list itself: an element read out can still be changed through its
	/// properties, because the wrapper shares the stored object.
	/// </summary>
	public sealed class ProxyList : System.ICloneable, IList<Proxy>, ICollection, IList {
		private IList m_List;
		private bool readOnly;
		internal ProxyList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(Proxy value) {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			// Stores the Proxy's own internal object, not a copy, so later changes made through
			// value show up in the list. AddRange clones instead.
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(Proxy value) {
			// Compares internal objects, so two distinct Proxy instances wrapping the same
			// ProxySettings count as equal.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(Proxy value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, Proxy value) {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(Proxy value) {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			// IList.Remove returns nothing, so presence is checked first to report whether
			// anything was removed.
			bool contains = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return contains;
		}

		public void CopyTo(Proxy[] array, int index) {
			// GetEnumerator already wraps each element, and Wrap passes a Proxy through unchanged,
			// so nothing is wrapped twice.
			IEnumerator e = this.GetEnumerator();
			// Copying stops without error when the array is full. For example, three elements
			// copied into a length-4 array at index 2 fill only slots 2 and 3.
			while(e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		public IEnumerator<Proxy> GetEnumerator() {
			return new ProxyEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
		}


		public int Add(object value) {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index] {
			get {return WrapHelper(m_List[index]);}
			set {
				if(readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();;
			while(e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// Wrap and Unwrap accept objects already in the target form, so a value wrapped or
		/// unwrapped twice comes out the same. Any other type throws InvalidCastException.
		/// </summary>
		private static object Wrap(object o) {
			if(o is Proxy) return o;
			return new Proxy((ProxySettings) o);
		}
		private static object Unwrap(object o) {
			if(o is ProxySettings) return o;
			return ((Proxy) o).Unwrap();
		}
		/// <summary>
		/// Null passes through in both directions, so null elements can be stored and read back.
		/// </summary>
		private object WrapHelper(object o) {
			if(o == null) return null;
			return Wrap(o);
		}
		private object UnwrapHelper(object o) {
			if(o == null) return null;
			return Unwrap(o);
		}

		public int Count {
			get {return m_List.Count;}
		}
		int ICollection<Proxy>.Count {
			get {return Count;}
		}
		int ICollection.Count {
			get {return Count;}
		}

		public bool IsSynchronized {
			get {return m_List.IsSynchronized;}
		}

		public object SyncRoot {
			get {return m_List.SyncRoot;}
		}

		public void AddRange(ProxyList coll) {
			// Each item is cloned, so the added entries are independent of the ones in coll.
			foreach(Proxy o in coll) {
				Add((Proxy)o.Clone());
			}
		}


		public void Clear() {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		void IList.Clear() {
			Clear();
		}

		void ICollection<Proxy>.Clear() {
			Clear();
		}

		public bool IsFixedSize {
			get {return m_List.IsFixedSize;}
		}

		/// <summary>
		/// Reports the flag given at construction, not m_List.IsReadOnly.
		/// </summary>
		public bool IsReadOnly {
			get {return readOnly;}
		}
		bool ICollection<Proxy>.IsReadOnly {
			get {return IsReadOnly;}
		}
		bool IList.IsReadOnly {
			get {return IsReadOnly;}
		}

		public void RemoveAt(int index) {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		void IList<Proxy>.RemoveAt(int index) {
			RemoveAt(index);
		}
		void IList.RemoveAt(int index) {
			RemoveAt(index);
		}


		public Proxy this[int index] {
			// Every read creates a new Proxy, so two reads of the same index are different
			// instances over one stored object. Use Contains or IndexOf to compare them, not
			// reference equality.
			get {return (Proxy) WrapHelper(m_List[index]);}
			set {
				if(readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper((Proxy) value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
		}


		public object Clone() {
			ObjectList list = new ObjectList();
			for(int i = 0; i < Count; i++) {
				// Each element is copied through Proxy.Clone, and the new list keeps this list's
				// read-only flag.
				list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new ProxyList(list, this.readOnly);
		}

	}

	/// <summary>
	/// Wraps each element only when Current is read, using the Wrap delegate supplied by the list.
	/// </summary>
	public class ProxyEnumerator : IEnumerator<Proxy> {
		private IEnumerator m_Enumerator;
		private WrapDelegate Wrap;
		internal ProxyEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
			m_Enumerator = enumerator;
			this.Wrap = wrap;
		}

		protected object WrapHelper(object o) {
			if(o == null) return null;
			return Wrap(o);
		}

		public Proxy Current {
			get {return (Proxy) WrapHelper(m_Enumerator.Current);}
		}
		object IEnumerator.Current {
			get {return WrapHelper(m_Enumerator.Current);}
		}

		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}

		public void Reset() {
			m_Enumerator.Reset();
		}

		public void Dispose() {
			// Drops the inner enumerator without disposing it. After this, MoveNext, Reset or
			// Current throw NullReferenceException.
			m_Enumerator = null;
		}
	}

}
