namespace nsoftware.@async.IPWorksEncrypt{
	using System;
	using System.ComponentModel;
	using XmlEncryption;
	using nsoftware.IPWorksEncrypt;
	
	#region DSAKey
     /// <summary>
        /// DSAKey is a Digital Signature Algorithm key component.
        /// 
        /// <para>DSAKey supplies a DSA key for different IPWorksEncrypt 
        /// operations, built from the public key (P, Q, G, Y) and optionally 
        /// the private key (X), or imported from key text.</para>
        /// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class DSAKey: ICloneable, IDisposable, IDescriptiveProps
	{
		/// <summary>
		/// All key state lives in this inner object. After Dispose sets it to null, every member
		/// that calls into it throws NullReferenceException.
		/// </summary>
		private NativeDsaKey obj = null;
		
		public DSAKey()
		{
			obj = new NativeDsaKey();
		}
		
		/// <summary>
		/// Each array is cloned, so later changes to the caller's arrays don't reach the key. A
		/// null part stays null. Here and in every member below, an ArchiveException from the inner
		/// key is rethrown as IPWorksEncryptException.
		/// </summary>
		public DSAKey(byte[] P, byte[] Q, byte[] G, byte[] Y)
		{
			try
			{
				obj = new NativeDsaKey(P != null ? (byte[])P.Clone() : null, Q != null ? (byte[])Q.Clone() : null, G != null ? (byte[])G.Clone() : null, Y != null ? (byte[])Y.Clone() : null);
			}
			catch (ArchiveException ex)
			{
				throw new IPWorksEncryptException(ex);
			}
		}
		
		/// <summary>
		/// Same as above, with the private value X added last.
		/// </summary>
		public DSAKey(byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] X)
		{
			try
			{
				obj = new NativeDsaKey(P != null ? (byte[])P.Clone() : null, Q != null ? (byte[])Q.Clone() : null, G != null ? (byte[])G.Clone() : null, Y != null ? (byte[])Y.Clone() : null, X != null ? (byte[])X.Clone() : null);
			}
			catch (ArchiveException ex)
			{
				throw new IPWorksEncryptException(ex);
			}
		}
		
		// for internal use
		internal DSAKey(NativeDsaKey obj)
		{
			// No copy is made. This wrapper and the list or caller that supplied obj share one
			// inner key.
			this.obj = obj;
		}

		/// <summary>
		/// Returns the live inner key, not a copy. The key lists use it to store and compare items.
		/// </summary>
		internal NativeDsaKey Unwrap()
		{
			return obj;
		}

		#region DSAKey Properties
		/// <summary>
		/// The DSAKey generator value.
		/// </summary>
		/// 
		public byte[] GeneratorBytes {
			get {
				try {
				return obj.GetParamG();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			// The value is cloned before it is handed on, as in every Bytes setter.
			set {
				try {
				obj.SetParamG((value != null ? (byte[])value.Clone() : null));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The DSAKey generator value.
		/// </summary>
		/// 
		public string Generator {
			// The text form follows the key's current string encoding, so the same G can read
			// differently if that encoding changes. Generator and GeneratorBytes are two views of
			// one value.
			get {
				try {
				return ByteStringConverter.EncodeBytes(obj.GetParamG(), obj.GetStringEncoding());
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetParamG(ByteStringConverter.DecodeString(value, obj.GetStringEncoding()));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}
		/// <summary>
		/// Sets the value of Generator from part of a byte array.
		/// </summary>
		public void SetG(byte[] G, int offset, int length)
		{
			// Unlike the Bytes setters, this passes the caller's array on without copying it.
			// SetP, SetQ, SetX and SetY do the same.
			try {
				obj.SetParamG(G, offset, length);
			} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
			}
		}


		/// <summary>
		/// The DSAKey prime P.
		/// </summary>
		/// 
		public byte[] PrimeBytes {
			get {
				try {
				return obj.GetParamP();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetParamP((value != null ? (byte[])value.Clone() : null));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The DSAKey prime P.
		/// </summary>
		/// 
		public string Prime {
			get {
				try {
				return ByteStringConverter.EncodeBytes(obj.GetParamP(), obj.GetStringEncoding());
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetParamP(ByteStringConverter.DecodeString(value, obj.GetStringEncoding()));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}
		/// <summary>
		/// Sets the value of Prime from part of a byte array.
		/// </summary>
		public void SetP(byte[] P, int offset, int length)
		{
			try {
				obj.SetParamP(P, offset, length);
			} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
			}
		}


		/// <summary>
		/// The DSAKey private key.
		/// </summary>
		/// 
		[DefaultValue("")]
		public string PrivateKey {
			// Imports or exports the whole private key as text, rather than one part at a time.
			get {
				try {
				return obj.ExportPrivateKey();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.ImportPrivateKey(value);
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The DSAKey public key.
		/// </summary>
		/// 
		[DefaultValue("")]
		public string PublicKey {
			get {
				try {
				return obj.ExportPublicKey();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.ImportPublicKey(value);
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The DSAKey public subgroup order Q.
		/// </summary>
		/// 
		public byte[] SubprimeBytes {
			get {
				try {
				return obj.GetParamQ();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetParamQ((value != null ? (byte[])value.Clone() : null));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The DSAKey public subgroup order Q.
		/// </summary>
		/// 
		public string Subprime {
			get {
				try {
				return ByteStringConverter.EncodeBytes(obj.GetParamQ(), obj.GetStringEncoding());
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetParamQ(ByteStringConverter.DecodeString(value, obj.GetStringEncoding()));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}
		/// <summary>
		/// Sets the value of Subprime from part of a byte array.
		/// </summary>
		public void SetQ(byte[] Q, int offset, int length)
		{
			try {
				obj.SetParamQ(Q, offset, length);
			} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
			}
		}


		/// <summary>
		/// The DSAKey private value X.
		/// </summary>
		/// 
		public byte[] PrivateValueBytes {
			get {
				try {
				return obj.GetParamX();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetParamX((value != null ? (byte[])value.Clone() : null));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The DSAKey private value X.
		/// </summary>
		/// 
		public string PrivateValue {
			get {
				try {
				return ByteStringConverter.EncodeBytes(obj.GetParamX(), obj.GetStringEncoding());
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetParamX(ByteStringConverter.DecodeString(value, obj.GetStringEncoding()));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}
		/// <summary>
		/// Sets the value of PrivateValue from part of a byte array.
		/// </summary>
		public void SetX(byte[] X, int offset, int length)
		{
			try {
				obj.SetParamX(X, offset, length);
			} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
			}
		}


		/// <summary>
		/// The DSAKey public key Y.
		/// </summary>
		/// 
		public byte[] PublicValueBytes {
			get {
				try {
				return obj.GetParamY();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetParamY((value != null ? (byte[])value.Clone() : null));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The DSAKey public key Y.
		/// </summary>
		/// 
		public string PublicValue {
			get {
				try {
				return ByteStringConverter.EncodeBytes(obj.GetParamY(), obj.GetStringEncoding());
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetParamY(ByteStringConverter.DecodeString(value, obj.GetStringEncoding()));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}
		/// <summary>
		/// Sets the value of PublicValue from part of a byte array.
		/// </summary>
		public void SetY(byte[] Y, int offset, int length)
		{
			try {
				obj.SetParamY(Y, offset, length);
			} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
			}
		}
		#endregion

		#region Miscellaneous Methods

		
		/// <summary>
		/// A second call finds obj null and does nothing more. A key read from a DSAKeyList wraps
		/// the inner key still stored there, so disposing it disposes that list item.
		/// </summary>
		public void Dispose()
		{
			if (obj != null && obj is IDisposable)
			{
				((IDisposable)obj).Dispose();
			}
			obj = null;
		}
		
		/// <summary>
		/// The copy wraps the inner key's own Clone, so it does not share this wrapper's inner
		/// object. Throws after Dispose.
		/// </summary>
		public object Clone()
		{
			return new DSAKey((NativeDsaKey)obj.Clone());
		}
		
		/// <summary>
		/// Hidden from editor completion lists but still public. With no inner key, or one that
		/// lacks IDescriptiveProps, this gives an empty array and GetShouldSerialize gives false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is IDescriptiveProps) {
				return ((IDescriptiveProps)obj).GetDescriptiveProps();
			} else return new string[0];
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if (obj is IDescriptiveProps) {
				return ((IDescriptiveProps)obj).GetShouldSerialize();
			} else return false;
		}
		#endregion
		
	}
	#endregion
}
