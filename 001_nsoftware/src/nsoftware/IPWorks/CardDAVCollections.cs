#pragma warning disable CS1591

namespace nsoftware.IPWorks
{
	/// <summary>
	///   A collection of address books.
	/// </summary>
	/// <remarks>
	///   Address books are stored on the CardDAV server as collection resources. For each address book, the ResourceURI, DisplayName, and Description are returned by the server and shown in the CardAddressbookInfo.
	///   CardAddressbookInfoList exposes methods and properties for searching and managing CardAddressbookInfo.
	/// </remarks>
	public class CardAddressbookInfoList {
		/// <summary>
		/// Leaves _innerList null: Length reads 0 and SetId reads "". The setters and the indexer
		/// use the inner list directly.
		/// </summary>
		public CardAddressbookInfoList() { }
		public CardAddressbookInfoList(AddressbookInfoCollection inner, bool isMemoryRef) {
				_innerList = inner;
		}

		/// <summary>
		/// Same as the two-argument form with isMemoryRef false.
		/// </summary>
		public CardAddressbookInfoList(AddressbookInfoCollection inner) : this(inner, false) {
		}

		internal AddressbookInfoCollection _innerList;
		/// <summary>
		///   Number of CardAddressbookInfo records in the CardAddressbookInfoList.
		/// </summary>
		public int Length {
			get {
				try {
					// A null inner list reads as an empty collection instead of throwing.
					return _innerList == null ? 0 : _innerList.GetCount();
				} catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "CardDAV");
				}
			}
			set {
				try {
					_innerList.SetCount(value);
				} catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "CardDAV");
				}
			}
		}

		/// <summary>
		/// Builds a new wrapper on each call. The indexer turns a NativeException from the lookup
		/// into IPWorksException.
		/// </summary>
		internal CardAddressbookInfo _Item(int index) {
			return new CardAddressbookInfo(_innerList.GetItem(index));
		}
		//default property
		public CardAddressbookInfo this[int index] {
			get {
				try { 
					return _Item(index);
				} catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "CardDAV");
				}
			}
		}

		/// <summary>
		///   The unique identifier for this set of records.
		/// </summary>
		public string SetId {
			get {
				try {
					// A null inner list reads as an empty id.
					return _innerList == null ? "" : _innerList.GetSetId();
				} catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "CardDAV");
				}
			}
			set {
				try {
				_innerList.SetSetId(value);
				} catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "CardDAV");
				}
			}
		}
	}

	/// <summary>
	///   A collection of generic property fields.
	/// </summary>
	/// <remarks>
	///   CustomProp shows a generic representation of a vCard contact-information element. The generic representation is used by most vCard elements that can be edited by users on a CardDAV server. Examples include: EMails, PhoneNumbers, Names, Addresses, and Organization.
	/// </remarks>
	public class CardCustomPropList {
		/// <summary>
		/// Leaves _innerList null: Length reads 0 and SetId reads "". The setters and the indexer
		/// use the inner list directly.
		/// </summary>
		public CardCustomPropList() { }
		public CardCustomPropList(CustomPropCollection inner, bool isMemoryRef) {
			_innerList = inner;
		}

		public CardCustomPropList(CustomPropCollection inner) : this(inner, false) {
		}

		internal CustomPropCollection _innerList;
		/// <summary>
		///   Number of CardCustomProp records in the CardCustomPropList.
		/// </summary>
		public int Length {
			get {
				try {
					// A null inner list reads as an empty collection instead of throwing.
					return _innerList == null ? 0 : _innerList.GetCount();
				} catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "CardDAV");
				}
			}
			set {
				try {
					_innerList.SetCount(value);
				} catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "CardDAV");
				}
			}
		}

		/// <summary>
		/// Builds a new wrapper on each call. The indexer turns a NativeException from the lookup
		/// into IPWorksException.
		/// </summary>
		internal CardCustomProp _Item(int index) {
			return new CardCustomProp(_innerList.GetItem(index));
		}
		//default property
		public CardCustomProp this[int index] {
			get {
				try { 
					return _Item(index);
				} catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "CardDAV");
				}
			}
		}

		/// <summary>
		///   The unique identifier for this set of records.
		/// </summary>
		public string SetId {
			get {
				try {
					return _innerList == null ? "" : _innerList.GetSetId();
				} catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "CardDAV");
				}
			}
			set {
				try {
				_innerList.SetSetId(value);
				} catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "CardDAV");
				}
			}
		}
	}
}
