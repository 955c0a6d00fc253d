using System.Collections.Generic;

namespace CertificateTools {
	/// <summary>
	/// A list of ProtocolError containers.
	/// </summary>
	internal class ErrorCollection {
		/// <summary>
		/// List of ProtocolError containers.
		/// </summary>
		private List<ProtocolError> _items = new List<ProtocolError>();

		/// <summary>
		/// Create a new container, add to the list, and return it.
		/// </summary>
		public ProtocolError AddNew() {
			// The new entry has code 0 and is already in the list. The caller sets Code
			// afterwards, and Find only sees the new value.
			ProtocolError error = new ProtocolError();
			_items.Add(error);
			return error;
		}

		/// <summary>
		/// Add a container to the list.
		/// Codes should be unique.
		/// </summary>
		/// <param name="error">the container to add</param>
		public void Add(ProtocolError error) {
			// No uniqueness check is made. With duplicate codes, Find and Contains see only the
			// earliest added entry.
			_items.Add(error);
		}

		/// <summary>
		/// Get the current container size.
		/// </summary>
		/// <returns>number of entries</returns>
		internal int GetCount() {
			return _items.Count;
		}

		/// <summary>
		/// Get the container at the given 0-based index.
		/// </summary>
		/// <param name="index">0-based index of the entry to retrieve</param>
		/// <returns>the entry at the given index</returns>
		internal ProtocolError GetAt(int index) {
			// An index outside 0 to GetCount()-1 throws ArgumentOutOfRangeException from List.
			return _items[index];
		}

		/// <summary>
		/// Test if the given code is contained in this container.
		/// </summary>
		/// <param name="code">the code to test</param>
		/// <returns>true if the code exists</returns>
		public bool Contains(int code) {
			return Find(code) != null;
		}

		/// <summary>
		/// Get the container having the given code.
		/// </summary>
		/// <param name="code">the code to find</param>
		/// <returns>NULL if the code was not found</returns>
		public ProtocolError Find(int code) {
			// Linear search in insertion order. Contains is true exactly when this returns
			// non-null.
			for (int i = 0; i < _items.Count; i++) {
				if (_items[i].Code == code) {
					return _items[i];
				}
			}
			return null;
		}
	}
}
