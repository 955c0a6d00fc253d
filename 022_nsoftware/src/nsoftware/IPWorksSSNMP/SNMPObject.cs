/*
 * Public wrapper over an internal SnmpObjectCore that holds an OID, a value type and value bytes.
 * Every property forwards to the core and rethrows the core's SnmpException as
 * IPWorksSSNMPException. Byte arrays passed to the constructors and to the ValueB setter are
 * cloned first, so later edits to the caller's array leave the object unchanged.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorksSSNMP {
	#pragma warning disable

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class SNMPObject : ICloneable, IDisposable, MibParsing.IDescriptiveObject {

		private MibParsing.SnmpObjectCore obj = null;

		public SNMPObject() {
			obj = new MibParsing.SnmpObjectCore();
		}

		public SNMPObject(String oid) {
			obj = new MibParsing.SnmpObjectCore(oid);
		}

		public SNMPObject(String oid, byte[] value) {
			obj = new MibParsing.SnmpObjectCore(oid, value != null ? (byte[])value.Clone() : null);
		}

		public SNMPObject(String oid, byte[] value, SNMPObjectTypes SNMPObjectType) {
			obj = new MibParsing.SnmpObjectCore(oid, value != null ? (byte[])value.Clone() : null, (int)SNMPObjectType);
		}

		/// <summary>
		/// Wraps an existing core without copying it, so all wrappers built over one core see the
		/// same data; SNMPObjectList builds a new wrapper on each read.
		/// </summary>
		internal SNMPObject(MibParsing.SnmpObjectCore obj) {
			this.obj = obj;
		}

		internal MibParsing.SnmpObjectCore Unwrap() {
			return obj;
		}

		[DefaultValue(SNMPObjectTypes.otNull)]
		public SNMPObjectTypes ObjectType {
			get {
				try {
					return (SNMPObjectTypes)obj.GetObjectType();
				}
				catch (MibParsing.SnmpException e) {
					throw new IPWorksSSNMPException(e);
				}
			}
			set {
				try {
					obj.SetObjectType((int)value);
				}
				catch (MibParsing.SnmpException e) {
					throw new IPWorksSSNMPException(e);
				}
			}
		}

		[DefaultValue("")]
		public String Oid {
			get {
				try {
					return obj.GetOid();
				}
				catch (MibParsing.SnmpException e) {
					throw new IPWorksSSNMPException(e);
				}
			}
			set {
				try {
					obj.SetOid(value);
				}
				catch (MibParsing.SnmpException e) {
					throw new IPWorksSSNMPException(e);
				}
			}
		}

		[DefaultValue("")]
		public String TypeString {
			get {
				try {
					return obj.GetTypeString();
				}
				catch (MibParsing.SnmpException e) {
					throw new IPWorksSSNMPException(e);
				}
			}
		}

		public byte[] ValueB {
			get {
				try {
					return obj.GetValueBytes();
				}
				catch (MibParsing.SnmpException e) {
					throw new IPWorksSSNMPException(e);
				}
			}
			set {
				try {
					obj.SetValueBytes(value != null ? (byte[])value.Clone() : null);
				}
				catch (MibParsing.SnmpException e) {
					throw new IPWorksSSNMPException(e);
				}
			}
		}

		/// <summary>
		/// Decodes and encodes the value bytes with the core's own charset rather than a fixed
		/// encoding.
		/// </summary>
		public String Value {
			get {
				try {
					return MibParsing.TextCodec.GetString(obj.GetValueBytes(), ((MibParsing.ISnmpObjectType)obj).GetCharset());
				}
				catch (MibParsing.SnmpException e) {
					throw new IPWorksSSNMPException(e);
				}
			}
			set {
				try {
					obj.SetValueBytes(MibParsing.TextCodec.GetBytes(value, ((MibParsing.ISnmpObjectType)obj).GetCharset()));
				}
				catch (MibParsing.SnmpException e) {
					throw new IPWorksSSNMPException(e);
				}
			}
		}

		/// <summary>
		/// Passes the caller's array to the core as is; no clone is made here, unlike in the ValueB
		/// setter.
		/// </summary>
		public void SetValue(byte[] value, int offset, int length) {
			try {
				obj.SetValue(value, offset, length);
			}
			catch (MibParsing.SnmpException e) {
				throw new IPWorksSSNMPException(e);
			}
		}

		/// <summary>
		/// After this, any property access or Clone throws NullReferenceException, which the catch
		/// blocks do not convert.
		/// </summary>
		public void Dispose() {
			if (obj != null && obj is IDisposable) {
				((IDisposable)obj).Dispose();
			}
			obj = null;
		}

		/// <summary>
		/// Wraps a clone of the core rather than the core itself, so the copy does not share this
		/// wrapper's core.
		/// </summary>
		public Object Clone() {
			return new SNMPObject((MibParsing.SnmpObjectCore)obj.Clone());
		}

		/// <summary>
		/// Forwards to the core when it implements IDescriptiveObject; otherwise it reports no
		/// properties, and GetShouldSerialize below reports false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is MibParsing.IDescriptiveObject)
				return ((MibParsing.IDescriptiveObject)obj).GetDescriptiveProps();
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if (obj is MibParsing.IDescriptiveObject)
				return ((MibParsing.IDescriptiveObject)obj).GetShouldSerialize();
			return false;
		}

		internal static byte[] SharedBuffer;
	}

}
