namespace nsoftware.@async.IPWorksEncrypt{
	using System;
	using System.ComponentModel;
	using XmlEncryption;
	using nsoftware.IPWorksEncrypt;
	
	#region ECCKey
     /// <summary>
        /// ECCKey is an Elliptic Curve Cryptography key component.
	/// 
        /// <para>ECCKey supplies an ECC key for different IPWorksEncrypt 
        /// operations, built from the public key (Rx, Ry) and optionally 
        /// the private key (K), or imported from key text.</para>
        /// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ECCKey: ICloneable, IDisposable, IDescriptiveProps
	{
		/// <summary>
		/// All key state lives in this inner object. After Dispose sets it to null, every member
		/// that calls into it throws NullReferenceException.
		/// </summary>
		private KeyContainer2 obj = null;
		
		public ECCKey()
		{
			obj = new KeyContainer2();
		}
		
		/// <summary>
		/// Each array is cloned, so later changes to the caller's arrays don't reach the key. A
		/// null part stays null. The algorithm int is passed on unchecked. Here and below, an
		/// ArchiveException is rethrown as IPWorksEncryptException.
		/// </summary>
		public ECCKey(byte[] rx, byte[] ry, int algorithm)
		{
			try
			{
				obj = new KeyContainer2(rx != null ? (byte[])rx.Clone() : null, ry != null ? (byte[])ry.Clone() : null, algorithm);
			}
			catch (ArchiveException ex)
			{
				throw new IPWorksEncryptException(ex);
			}
		}
		
		/// <summary>
		/// Same as above, with the private scalar K first.
		/// </summary>
		public ECCKey(byte[] K, byte[] rx, byte[] ry, int algorithm)
		{
			try
			{
				obj = new KeyContainer2(K != null ? (byte[])K.Clone() : null, rx != null ? (byte[])rx.Clone() : null, ry != null ? (byte[])ry.Clone() : null, algorithm);
			}
			catch (ArchiveException ex)
			{
				throw new IPWorksEncryptException(ex);
			}
		}
		
		// for internal use
		internal ECCKey(KeyContainer2 obj)
		{
			// No copy is made. This wrapper and the list or caller that supplied obj share one
			// inner key.
			this.obj = obj;
		}

		/// <summary>
		/// Returns the live inner key, not a copy. The key lists use it to store and compare items.
		/// </summary>
		internal KeyContainer2 Unwrap()
		{
			return obj;
		}

		#region ECCKey Properties
		/// <summary>
		/// Retrieves or Specifies the algorithm (related to the curve).
		/// 
		/// </summary>
		/// 
		[DefaultValue(ECAlgorithms.eaSecp256r1)]
		public ECAlgorithms Algorithm {
			// The stored int is cast without a check, so a value outside ECAlgorithms comes back
			// as an unnamed enum value. The DefaultValue attribute only tells the designer what
			// counts as default; it does not set the key's algorithm.
			get {
				try {
				return (ECAlgorithms)obj.GetFormat();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetFormat((int)value);
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The ECCKey private scalar K.
		/// </summary>
		/// 
		public byte[] ScalarBytes {
			// Scalar uses component A, while PrivateScalar uses component D. This class copies
			// nothing between the two.
			get {
				try {
				return obj.GetComponentA();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetComponentA((value != null ? (byte[])value.Clone() : null));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The ECCKey private scalar K.
		/// </summary>
		/// 
		public string Scalar {
			// The text form follows the key's current string encoding, so the same bytes can read
			// differently if that encoding changes.
			get {
				try {
				return ByteStringConverter.EncodeBytes(obj.GetComponentA(), obj.GetStringEncoding());
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetComponentA(ByteStringConverter.DecodeString(value, obj.GetStringEncoding()));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}
		/// <summary>
		/// Sets the value of Scalar from part of a byte array.
		/// </summary>
		public void SetK(byte[] K, int offset, int length)
		{
			// Unlike the Bytes setters, this passes the caller's array on without copying it.
			// SetRx, SetRy, SetXPk and SetXSk do the same.
			try {
				obj.SetComponentA(K, offset, length);
			} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
			}
		}


		/// <summary>
		/// The ECCKey private key.
		/// </summary>
		/// 
		[DefaultValue("")]
		public string PrivateKey {
			// Imports or exports the whole private key as text, rather than one component at a
			// time.
			get {
				try {
				return obj.ExportPrivatePem();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.ImportPrivatePem(value);
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The ECCKey public key.
		/// </summary>
		/// 
		[DefaultValue("")]
		public string PublicKey {
			get {
				try {
				return obj.ExportPublicPem();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.ImportPublicPem(value);
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The ECCKey public point coordinate Rx.
		/// </summary>
		/// 
		public byte[] PointXBytes {
			// PointX uses component B, PointY component C and PublicPoint component E. This class
			// keeps none of them in step with the others.
			get {
				try {
				return obj.GetComponentB();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetComponentB((value != null ? (byte[])value.Clone() : null));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The ECCKey public point coordinate Rx.
		/// </summary>
		/// 
		public string PointX {
			get {
				try {
				return ByteStringConverter.EncodeBytes(obj.GetComponentB(), obj.GetStringEncoding());
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetComponentB(ByteStringConverter.DecodeString(value, obj.GetStringEncoding()));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}
		/// <summary>
		/// Sets the value of PointX from part of a byte array.
		/// </summary>
		public void SetRx(byte[] rx, int offset, int length)
		{
			try {
				obj.SetComponentB(rx, offset, length);
			} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
			}
		}


		/// <summary>
		/// The ECCKey public point coordinate Ry.
		/// </summary>
		/// 
		public byte[] PointYBytes {
			get {
				try {
				return obj.GetComponentC();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetComponentC((value != null ? (byte[])value.Clone() : null));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The ECCKey public point coordinate Ry.
		/// </summary>
		/// 
		public string PointY {
			get {
				try {
				return ByteStringConverter.EncodeBytes(obj.GetComponentC(), obj.GetStringEncoding());
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetComponentC(ByteStringConverter.DecodeString(value, obj.GetStringEncoding()));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}
		/// <summary>
		/// Sets the value of PointY from part of a byte array.
		/// </summary>
		public void SetRy(byte[] ry, int offset, int length)
		{
			try {
				obj.SetComponentC(ry, offset, length);
			} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
			}
		}


		/// <summary>
		/// The ECCKey public point.
		/// </summary>
		/// 
		public byte[] PublicPointBytes {
			get {
				try {
				return obj.GetComponentE();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetComponentE((value != null ? (byte[])value.Clone() : null));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The ECCKey public point.
		/// </summary>
		/// 
		public string PublicPoint {
			get {
				try {
				return ByteStringConverter.EncodeBytes(obj.GetComponentE(), obj.GetStringEncoding());
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetComponentE(ByteStringConverter.DecodeString(value, obj.GetStringEncoding()));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}
		/// <summary>
		/// Sets the value of PublicPoint from part of a byte array.
		/// </summary>
		public void SetXPk(byte[] XPk, int offset, int length)
		{
			try {
				obj.SetComponentE(XPk, offset, length);
			} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
			}
		}


		/// <summary>
		/// The ECCKey private scalar.
		/// </summary>
		/// 
		public byte[] PrivateScalarBytes {
			// This is component D, not the A component behind Scalar and SetK.
			get {
				try {
				return obj.GetComponentD();
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetComponentD((value != null ? (byte[])value.Clone() : null));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}

		/// <summary>
		/// The ECCKey private scalar.
		/// </summary>
		/// 
		public string PrivateScalar {
			get {
				try {
				return ByteStringConverter.EncodeBytes(obj.GetComponentD(), obj.GetStringEncoding());
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
			set {
				try {
				obj.SetComponentD(ByteStringConverter.DecodeString(value, obj.GetStringEncoding()));
				} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
				}
			}
		}
		/// <summary>
		/// Sets the value of PrivateScalar from part of a byte array.
		/// </summary>
		public void SetXSk(byte[] XSk, int offset, int length)
		{
			try {
				obj.SetComponentD(XSk, offset, length);
			} catch (ArchiveException ex) {
				throw new IPWorksEncryptException(ex);
			}
		}
		#endregion

		#region Miscellaneous Methods

		
		/// <summary>
		/// A second call finds obj null and does nothing more. A key read from an ECCKeyList wraps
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
			return new ECCKey((KeyContainer2)obj.Clone());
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
