/*
 * Exposes a list of signature attributes that wraps an internal raw list, converting between
 * public SignatureAttribute objects and Core.Signature2 items. Writes go through UnwrapHelper and
 * reads through WrapHelper or Wrap, so the backing list stores unwrapped items. A read-only flag
 * fixed at construction makes each mutating member throw NotSupportedException. The Core
 * collection copies attributes to and from a PKCS#7 attribute set, turning OIDs between dotted
 * text and bytes: values that share an OID are grouped on the way out, and each value becomes its
 * own item on the way back. The remaining types are an exception and event-argument holders for an
 * Authenticode verifier.
 */
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Public face of a raw attribute list; every member forwards to m_List after converting items
	/// in the right direction.
	/// </summary>
	public sealed class SignatureAttributeList: ICloneable, IList
	{
		/// <summary>
		/// m_List is what every member works on; m_ListObj is set only when the backing list is a
		/// RawAttributeList, and GetUnderlyingObject returns it.
		/// </summary>
		private IList m_List;
		private Core.RawAttributeList m_ListObj;
		/// <summary>
		/// Checked by Add, Insert, Remove, RemoveAt, Clear and both indexer setters; Contains,
		/// IndexOf, Count and reads stay allowed.
		/// </summary>
		private bool readOnly;

		/// <summary>
		/// Creates a fresh writable RawAttributeList and keeps both references, so
		/// GetUnderlyingObject returns non-null.
		/// </summary>
		public SignatureAttributeList()
		{
			m_ListObj = new Core.RawAttributeList();
			m_List = m_ListObj; 
			readOnly = false;
		}
		
		/// <summary>
		/// Wraps any IList, leaving m_ListObj null so GetUnderlyingObject returns null; Clone uses
		/// this overload.
		/// </summary>
		internal SignatureAttributeList(IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}
		/// <summary>
		/// The dummy argument is unused; it only selects this overload, which keeps the typed
		/// RawAttributeList reference as well as the IList one.
		/// </summary>
		internal SignatureAttributeList(Core.RawAttributeList list, bool readOnly, int dummy)
		{
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}
	
		internal object GetUnderlyingObject()
		{
			return m_ListObj;
		}
	
		/// <summary>
		/// Returns the index reported by the backing list for the unwrapped item.
		/// </summary>
		public int Add(Object value)
		{
			if (readOnly)
			{
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			return m_List.Add(UnwrapHelper(value));
		}

		/// <summary>
		/// Compares the unwrapped item, so the result rests on how the backing list matches
		/// Signature2 items, not on SignatureAttribute wrappers.
		/// </summary>
		public bool Contains(Object value)
		{
			return m_List.Contains(UnwrapHelper(value));
		}
		public int IndexOf(Object value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}
		public void Insert(int index, Object value)
		{
			if (readOnly)
			{
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}
	
		/// <summary>
		/// Explicit IList indexer returning object; the typed public indexer further down shares
		/// its logic.
		/// </summary>
		Object IList.this[int index] 
		{
			get { return WrapHelper(m_List[index]); }
			set 
			{
				if (readOnly)
				{
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value); 
			}
		}
	
	
		public void Remove(Object value)
		{
			if (readOnly)
			{
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(UnwrapHelper(value)); 
		}
		
		/// <summary>
		/// Stops at whichever ends first, the list or the array: with three items, array length 4
		/// and index 2, only two items are copied and no exception is raised.
		/// </summary>
		public void CopyTo(Array array, Int32 index)
		{
			IEnumerator e = m_List.GetEnumerator();
			

			while (e.MoveNext() && index < array.Length)
			{
				array.SetValue(WrapHelper(e.Current), index++);
			}
		}
		
		/// <summary>
		/// A SignatureAttribute passes through unchanged; anything else is cast to Core.Signature2
		/// and given a new wrapper, so each read can yield a different wrapper object. Other types
		/// raise InvalidCastException.
		/// </summary>
		private static Object Wrap(Object o)
		{
			if (o is SignatureAttribute)
			{
				return o;
			}
			return new SignatureAttribute((Core.Signature2)o);
		}
		
		/// <summary>
		/// Mirror of Wrap: a Signature2 passes through, and anything else is cast to
		/// SignatureAttribute and unwrapped, raising InvalidCastException for other types.
		/// </summary>
		private static Object Unwrap(Object o)
		{
			if (o is Core.Signature2)
			{
				return o;
			}
			return ((SignatureAttribute)o).Unwrap();				
		}
		/// <summary>
		/// Keeps null as null so Wrap never sees it; the enumerator passes items to Wrap directly
		/// rather than through this helper.
		/// </summary>
		private Object WrapHelper(Object o)
		{
			if(o != null)
			{
				return Wrap(o);
			}
			return null;
		}
		
		private Object UnwrapHelper(Object o)
		{
			if(o != null)
			{
				return Unwrap(o);
			}
			return null;
		}
		

		public int Count 
		{
			get { return m_List.Count; }
		}
	
		public Boolean IsSynchronized 
		{
			get { return m_List.IsSynchronized; }
		}
	
		public Object SyncRoot 
		{
			get { return m_List.SyncRoot; }
		}

		/// <summary>
		/// Adds the result of Clone on each item rather than the item itself, and goes through Add,
		/// so a read-only target throws on the first item.
		/// </summary>
		public void AddRange(SignatureAttributeList coll)
		{
			foreach (SignatureAttribute item in coll)
			{
				Add((SignatureAttribute) (item.Clone()));
			}
		}
	
		public void Clear()
		{
			if (readOnly)
			{
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear(); 
		}

		public bool IsFixedSize 
		{
			get { return m_List.IsFixedSize; }
		}

		public bool IsReadOnly 
		{
			get { return readOnly; }
		}

		public void RemoveAt(Int32 index)
		{
			if (readOnly)
			{
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index); 
		}

		/// <summary>
		/// Typed indexer; the cast succeeds because Wrap only returns SignatureAttribute objects.
		/// </summary>
		public SignatureAttribute this[Int32 index] 
		{
			get { return (SignatureAttribute) WrapHelper(m_List[index]); }
			set 
			{
				if (readOnly)
				{
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value); 
			}
		}

		/// <summary>
		/// Wrapping happens lazily as the enumerator advances, through ConvertingEnumerator with
		/// Wrap as the transform.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
		}

		/// <summary>
		/// Builds an ObjectList of unwrapped clones, keeping null entries as null, and carries the
		/// read-only flag over; because the IList constructor is used, the clone's
		/// GetUnderlyingObject returns null.
		/// </summary>
		public object Clone()
		{			
			Core.ObjectList clone = new Core.ObjectList();
			for (int i = 0; i < this.Count; i++)
			{
				clone.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new SignatureAttributeList((IList)clone, this.readOnly);

		}
	}

}
namespace Core
{
	/// <summary>
	/// Collection of Signature2 items; the two factory overrides give the base ObjectCollection a
	/// RawAttributeList and a Signature2 respectively.
	/// </summary>
	[ClassInfo("SignatureAttributeList", "SignatureAttribute")]
	public class RawAttributeList: ObjectCollection
	{
	public override ObjectCollection CreateInstance()
	{
		ObjectCollection Result;
	
		Result = new RawAttributeList();
		return Result;
	}
	public override CloneableItem CreateItem()
	{
		CloneableItem Result;
	
		Result = new Signature2();
		return Result;
	}
		/// <summary>
		/// Casts whatever GetItem returns, so a stored item of another type raises
		/// InvalidCastException.
		/// </summary>
		public Signature2 GetRawAttribute(int a)
		{
			var l = this;
			Signature2 Result = (Signature2) l.GetItem(a);
			return Result;
		}
	
		public RawAttributeList()
			:base()
		{
		}
	
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
	
		/// <summary>
		/// Clears Destination only when asked, then returns early if Source is null; otherwise it
		/// merges into whatever Destination already holds.
		/// </summary>
		public static void CopyAttributes(RawAttributeList Source, SBPKCS7Utils.TElPKCS7Attributes Destination, Boolean SignedAttribute, Boolean ClearDestination)
		{
			Signature2 attr;
			Byte[] oidBytes = null;
			Byte[] encodedValue;
			String oid = null;
			int index;
			int tag_0, hot_0;
			if (ClearDestination)
			{
				Destination.Clear();
			}
	
			if (StreamUtils.IsNotNull(Source) == false)
				return;
	
			// hot_0 becomes Count and the do/while runs tag_0 from 0 to Count-1; with Count 3,
			// hot_0 goes 2 then 3 and the loop visits 0, 1, 2. With Count 0, hot_0 is -1 and the
			// body is skipped.
			hot_0 = (Source.Count - 1);
			tag_0 = 0;
			if (tag_0 <= hot_0)
			{
				hot_0 = hot_0 + 1;
				do
				{
					attr = Source.GetRawAttribute(tag_0);
	
					try
					{
						oid = attr.GetTag();
						// No dot means the tag is taken as the raw bytes of the string; a dotted
						// tag such as "1.2.3" goes through StrToOID.
						if (ValueUtilities.IndexOfOrdinal(oid, new string('.',1)) < ValueUtilities.Zero())
						{
							oidBytes = ValueUtilities.BytesOfString(oid);							
						}
						else
						{
							oidBytes = SBStrUtils.__Global.StrToOID(oid);
						}
					}
					catch (Exception)
					{
						if (SignedAttribute)
						{
							// Code 0x100004 is reported with the tag and its position, worded for
							// signed or unsigned attributes according to SignedAttribute.
							ValueUtilities.ThrowFormattedWithCode(0x100004, "Invalid OID ({0}) specified in the signed attributes ({1})", new object[] { oid, tag_0 });
						}
						else
						{
							ValueUtilities.ThrowFormattedWithCode(0x100004, "Invalid OID ({0}) specified in the unsigned attributes ({1})", new object[] { oid, tag_0 });
						}
					}
	
					// A nonzero Type has FormatAttributeValue encode the content; Type 0 means
					// Content is used as it stands.
					if (attr.Type != 0)
					{
						encodedValue = (Byte[]) (SBASN1Tree.__Global.FormatAttributeValue(attr.Type, attr.Content));
					}
					else
					{
						encodedValue = attr.Content;
					}
	
					// Items sharing an OID land in one entry: a new entry is appended by growing
					// Count by one only when FindAttribute finds none.
					index = Destination.FindAttribute(oidBytes);
					if (index < 0)
					{
						index = Destination.Count;
						Destination.Count = index + 1;
						Destination[index] = oidBytes;
					}
	
					// Null or empty values are not added, yet the OID entry above is still
					// created, so an attribute can end up with no values.
					if (((Object) encodedValue) != null && encodedValue.Length > 0)
					{
						Destination.get_Values(index).Add(encodedValue);
					}
					
					tag_0++;
				}while(!(tag_0 == hot_0));
			}
		}
		

		/// <summary>
		/// Reverse direction: every value becomes a separate Signature2 with the dotted OID as Tag
		/// and a CloneArray result as Content, and Type is left unset.
		/// </summary>
		public static void CopyAttributes(SBPKCS7Utils.TElPKCS7Attributes Source, RawAttributeList Destination, Boolean ClearDestination)
		{
			if (ClearDestination)
			{
				Destination.Clear();
			}
	
			if (StreamUtils.IsNotNull(Source) == false)
				return;
	
			Signature2 attr;
			String oid;
			SBLists.TElByteArrayList vals;
			int tag_1, hot_1;
			hot_1 = (Source.Count - 1);
			tag_1 = 0;
			if (tag_1 <= hot_1)
			{
				hot_1 = hot_1 + 1;
				do
				{
					oid = SBStrUtils.__Global.OIDToStr(Source[tag_1]);
					vals = Source.get_Values(tag_1);
					// An attribute with no values still yields one item with empty content, so
					// every source attribute produces at least one item.
					if (vals.Count > 0)
					{
						int tag_2, hot_2;
						// Same loop pattern as above: tag_2 runs from 0 to vals.Count-1.
						hot_2 = (vals.Count - 1);
						tag_2 = 0;
						if (tag_2 <= hot_2)
						{
							hot_2 = hot_2 + 1;
							do
							{
								attr = new Signature2();
								attr.Tag = oid;
								attr.Content = SBBufferUtils.__Global.CloneArray(vals[tag_2]);
	
								Destination.AppendReference(attr);
								
								tag_2++;
							}while(!(tag_2 == hot_2));
						}
					}
					else
					{
						attr = new Signature2();
						attr.Tag = oid;
						attr.Content = ValueUtilities.EmptyBytes();
						Destination.AppendReference(attr);
					}
					
					tag_1++;
				}while(!(tag_1 == hot_1));
			}
		}
	
	
		/// <summary>
		/// IndexerName makes this read-only indexer appear as RawItem instead of the default Item
		/// to reflection and other .NET languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("RawItem")]
		public Signature2 this[int a]
		{
			get
			{
				var l = this;
				return l.GetRawAttribute(a);
			}
	
		}
	}

}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// ComVisible(false) hides this type from COM; it adds nothing beyond the base type editor.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutAuthenticodeSignerTypeEditor: Core.TypeEditorBase
	{
		public AboutAuthenticodeSignerTypeEditor() : base() {}
	}	

	/// <summary>
	/// Serializable exception for the Authenticode verifier; the internal constructor builds it
	/// from a Core error object.
	/// </summary>
	[Serializable]
	public class SecureBlackboxAuthenticodeVerifierException: SecureBlackboxException {
		public SecureBlackboxAuthenticodeVerifierException() : base() {}
		public SecureBlackboxAuthenticodeVerifierException(string msg) : base(msg) {}
		public SecureBlackboxAuthenticodeVerifierException(string msg, Exception e) : base(msg, e) {}
		internal SecureBlackboxAuthenticodeVerifierException(Core.SecureBlackboxErrorBase e): base(e) {}
	}	

/// <summary>
/// Fields are internal so only this assembly fills them; Charset is the one property a handler can
/// also set.
/// </summary>
public class AuthenticodeVerifierSupercoreInterceptEventArgs : EventArgs
{
	internal string _charset;
	internal int _opId;
	public int OpId
	{
		get { return _opId; }
	}
	
	internal string _id;
	public string Id
	{
		get { return _id; }
	}
	
	internal object _obj;
	public object Obj
	{
		get { return _obj; }
	}
	
	public string Charset
	{
		get { return _charset; }
		set { _charset = value; }
	}
}
/// <summary>
/// Only Action is writable here; the other properties are read-only views of internal fields.
/// </summary>
public class AuthenticodeVerifierChainElementDownloadEventArgs : EventArgs
{
	internal string Charset;
	internal int _Kind;
	public int Kind
	{
		get { return _Kind; }
	}
	
	internal string _CertRDN;
	public string CertRDN
	{
		get { return _CertRDN; }
	}
	
	internal string _CACertRDN;
	public string CACertRDN
	{
		get { return _CACertRDN; }
	}
	
	internal string _Location;
	public string Location
	{
		get { return _Location; }
	}
	
	internal int _Action;
	public int Action
	{
		get { return _Action; }
		set { _Action = value; }
	}
}
/// <summary>
/// All properties are read-only; there is no member for a handler to set.
/// </summary>
public class AuthenticodeVerifierChainElementNeededEventArgs : EventArgs
{
	internal string Charset;
	internal int _Kind;
	public int Kind
	{
		get { return _Kind; }
	}
	
	internal string _CertRDN;
	public string CertRDN
	{
		get { return _CertRDN; }
	}
	
	internal string _CACertRDN;
	public string CACertRDN
	{
		get { return _CACertRDN; }
	}
}
/// <summary>
/// ValidationResult and ValidationDetails are passed as plain integers with no translation in this
/// class.
/// </summary>
public class AuthenticodeVerifierChainValidatedEventArgs : EventArgs
{
	internal string Charset;
	internal string _SubjectRDN;
	public string SubjectRDN
	{
		get { return _SubjectRDN; }
	}
	
	internal int _ValidationResult;
	public int ValidationResult
	{
		get { return _ValidationResult; }
	}
	
	internal int _ValidationDetails;
	public int ValidationDetails
	{
		get { return _ValidationDetails; }
	}
}
/// <summary>
/// Action is the only member a handler can change.
/// </summary>
public class AuthenticodeVerifierChainValidationProgressEventArgs : EventArgs
{
	internal string Charset;
	internal string _EventKind;
	public string EventKind
	{
		get { return _EventKind; }
	}
	
	internal string _CertRDN;
	public string CertRDN
	{
		get { return _CertRDN; }
	}
	
	internal string _CACertRDN;
	public string CACertRDN
	{
		get { return _CACertRDN; }
	}
	
	internal int _Action;
	public int Action
	{
		get { return _Action; }
		set { _Action = value; }
	}
}
/// <summary>
/// Read-only error code and text for the handler.
/// </summary>
public class AuthenticodeVerifierErrorEventArgs : EventArgs
{
	internal string Charset;
	internal int _ErrorCode;
	public int ErrorCode
	{
		get { return _ErrorCode; }
	}
	
	internal string _Description;
	public string Description
	{
		get { return _Description; }
	}
}
/// <summary>
/// EventID and EventParam are plain strings with no parsing here.
/// </summary>
public class AuthenticodeVerifierNotificationEventArgs : EventArgs
{
	internal string Charset;
	internal string _EventID;
	public string EventID
	{
		get { return _EventID; }
	}
	
	internal string _EventParam;
	public string EventParam
	{
		get { return _EventParam; }
	}
}
/// <summary>
/// ValidateSignature and ValidateChain are the members a handler can change; byte-array getters
/// return the stored array itself, not a copy.
/// </summary>
public class AuthenticodeVerifierSignatureFoundEventArgs : EventArgs
{
	internal string Charset;
	internal string _IssuerRDN;
	public string IssuerRDN
	{
		get { return _IssuerRDN; }
	}
	
	internal byte[] _SerialNumber;
	public byte[] SerialNumber
	{
		get { return _SerialNumber; }
	}
	
	internal byte[] _SubjectKeyID;
	public byte[] SubjectKeyID
	{
		get { return _SubjectKeyID; }
	}
	
	internal bool _CertFound;
	public bool CertFound
	{
		get { return _CertFound; }
	}
	
	internal bool _ValidateSignature;
	public bool ValidateSignature
	{
		get { return _ValidateSignature; }
		set { _ValidateSignature = value; }
	}
	
	internal bool _ValidateChain;
	public bool ValidateChain
	{
		get { return _ValidateChain; }
		set { _ValidateChain = value; }
	}
}
/// <summary>
/// All read-only; SerialNumber and SubjectKeyID hand out the stored arrays directly.
/// </summary>
public class AuthenticodeVerifierSignatureValidatedEventArgs : EventArgs
{
	internal string Charset;
	internal string _IssuerRDN;
	public string IssuerRDN
	{
		get { return _IssuerRDN; }
	}
	
	internal byte[] _SerialNumber;
	public byte[] SerialNumber
	{
		get { return _SerialNumber; }
	}
	
	internal byte[] _SubjectKeyID;
	public byte[] SubjectKeyID
	{
		get { return _SubjectKeyID; }
	}
	
	internal int _ValidationResult;
	public int ValidationResult
	{
		get { return _ValidationResult; }
	}
}
/// <summary>
/// Mirrors the signature-found arguments, with ValidateTimestamp in place of ValidateSignature.
/// </summary>
public class AuthenticodeVerifierTimestampFoundEventArgs : EventArgs
{
	internal string Charset;
	internal string _IssuerRDN;
	public string IssuerRDN
	{
		get { return _IssuerRDN; }
	}
	
	internal byte[] _SerialNumber;
	public byte[] SerialNumber
	{
		get { return _SerialNumber; }
	}
	
	internal byte[] _SubjectKeyID;
	public byte[] SubjectKeyID
	{
		get { return _SubjectKeyID; }
	}
	
	internal bool _CertFound;
	public bool CertFound
	{
		get { return _CertFound; }
	}
	
	internal bool _ValidateTimestamp;
	public bool ValidateTimestamp
	{
		get { return _ValidateTimestamp; }
		set { _ValidateTimestamp = value; }
	}
	
	internal bool _ValidateChain;
	public bool ValidateChain
	{
		get { return _ValidateChain; }
		set { _ValidateChain = value; }
	}
}
/// <summary>
/// Time is passed as a string; the three results are plain integers.
/// </summary>
public class AuthenticodeVerifierTimestampValidatedEventArgs : EventArgs
{
	internal string Charset;
	internal string _IssuerRDN;
	public string IssuerRDN
	{
		get { return _IssuerRDN; }
	}
	
	internal byte[] _SerialNumber;
	public byte[] SerialNumber
	{
		get { return _SerialNumber; }
	}
	
	internal byte[] _SubjectKeyID;
	public byte[] SubjectKeyID
	{
		get { return _SubjectKeyID; }
	}
	
	internal string _Time;
	public string Time
	{
		get { return _Time; }
	}
	
	internal int _ValidationResult;
	public int ValidationResult
	{
		get { return _ValidationResult; }
	}
	
	internal int _ChainValidationResult;
	public int ChainValidationResult
	{
		get { return _ChainValidationResult; }
	}
	
	internal int _ChainValidationDetails;
	public int ChainValidationDetails
	{
		get { return _ChainValidationDetails; }
	}
}
/// <summary>
/// Host and CANames are read-only strings.
/// </summary>
public class AuthenticodeVerifierTLSCertNeededEventArgs : EventArgs
{
	internal string Charset;
	internal string _Host;
	public string Host
	{
		get { return _Host; }
	}
	
	internal string _CANames;
	public string CANames
	{
		get { return _CANames; }
	}
}
/// <summary>
/// Accept is the one member a handler can set.
/// </summary>
public class AuthenticodeVerifierTLSCertValidateEventArgs : EventArgs
{
	internal string Charset;
	internal string _ServerHost;
	public string ServerHost
	{
		get { return _ServerHost; }
	}
	
	internal string _ServerIP;
	public string ServerIP
	{
		get { return _ServerIP; }
	}
	
	internal bool _Accept;
	public bool Accept
	{
		get { return _Accept; }
		set { _Accept = value; }
	}
}
/// <summary>
/// Abort is writable; ConnectionId returns the stored array itself.
/// </summary>
public class AuthenticodeVerifierTLSEstablishedEventArgs : EventArgs
{
	internal string Charset;
	internal string _Host;
	public string Host
	{
		get { return _Host; }
	}
	
	internal string _Version;
	public string Version
	{
		get { return _Version; }
	}
	
	internal string _Ciphersuite;
	public string Ciphersuite
	{
		get { return _Ciphersuite; }
	}
	
	internal byte[] _ConnectionId;
	public byte[] ConnectionId
	{
		get { return _ConnectionId; }
	}
	
	internal bool _Abort;
	public bool Abort
	{
		get { return _Abort; }
		set { _Abort = value; }
	}
}
/// <summary>
/// Abort is the only writable member.
/// </summary>
public class AuthenticodeVerifierTLSHandshakeEventArgs : EventArgs
{
	internal string Charset;
	internal string _Host;
	public string Host
	{
		get { return _Host; }
	}
	
	internal bool _Abort;
	public bool Abort
	{
		get { return _Abort; }
		set { _Abort = value; }
	}
}
/// <summary>
/// Holds just the host name.
/// </summary>
public class AuthenticodeVerifierTLSShutdownEventArgs : EventArgs
{
	internal string Charset;
	internal string _Host;
	public string Host
	{
		get { return _Host; }
	}
}
/// <summary>
/// Unlike the other argument classes, this one has no Charset field.
/// </summary>
public class AuthenticodeVerifierAsyncCompletedEventArgs : EventArgs
{
	internal int _ErrorCode;
	public int ErrorCode
	{
		get { return _ErrorCode; }
	}
	
	internal string _Description;
	public string Description
	{
		get { return _Description; }
	}
}
}
