namespace Collections {
	/// <summary>
	/// Adds no members of its own; each constructor passes its arguments unchanged to the matching
	/// CollectionException constructor.
	/// </summary>
	public class CodedException : CollectionException {
		public CodedException(System.Exception innerException, int code, string message) : base(innerException, code, message) { }
		public CodedException(int code, string message) : base(code, message) { }
		/// <summary>
		/// Overloads without a code argument leave any code value to the base constructors.
		/// </summary>
		public CodedException(string message) : base(message) { }
		public CodedException(System.Exception innerException, string message) : base(innerException, message) { }
		public CodedException(System.Exception innerException) : base(innerException) { }
	}
}
