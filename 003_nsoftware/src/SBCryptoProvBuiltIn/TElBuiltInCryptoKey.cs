/*
 * Exposes the fields of an entry in a built-in key container through the generic crypto-provider
 * key and object interfaces. TElBuiltInCryptoKey is an abstract key base and
 * TElBuiltInCryptoObject is a concrete non-key object. Both hold an FContext that is cast to
 * TElBuiltInCryptoKeyContainerObjectContext, take the innermost element of its FObject, and read
 * or write only when that element reports IsUnprotected. When that check fails, getters fall back
 * to a default and most setters throw error 88124. The context class calls TryUnprotect to
 * classify its element as a key or object and to read its ID, label, subject and issuer.
 */
using System; 
using System.Runtime.CompilerServices; 
using System.IO; 
using SBBaseClasses;
using SBBufferUtils;
using SBConstants;
using SBCryptoProv;
using SBCryptoProvUtils;
using SBLists;
using SBStreams;
using SBUtils;
using SBX509;
using static SBConstants.__Global;
using static SBUtils.__Global;
using static SBStreams.__Global;
using static SBBufferUtils.__Global;
using static SBCryptoProvUtils.__Global;
using static SBCryptoProv.__Global;

namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// Abstract key base that keeps mode, IV, raw key value and a numeric handle in fields.
	/// Encryption/signing preparation, equality and algorithm changes are refused with exceptions,
	/// and persistence calls return without doing anything.
	/// </summary>
	public abstract class TElBuiltInCryptoKey : TElCustomCryptoKey
	{
		protected internal int FMode;
		protected internal byte[] FIV;
		protected internal byte[] FValue;
		protected internal TElCustomCryptoKeyContainer FKeyContainer;
		/// <summary>
		/// Held as Object and cast to TElBuiltInCryptoKeyContainerObjectContext wherever it is
		/// read; a null context makes the property and attribute getters return their Default
		/// argument.
		/// </summary>
		protected internal Object FContext;
		/// <summary>
		/// Rendered as text by GetKeyHandle and set back to zero by Reset.
		/// </summary>
		protected internal long FHandle;
		protected internal override int GetMode()
		{
			int result = default;

			result = FMode;

			return result;
		}

		protected internal override void SetMode(int Value)
		{
			FMode = Value;
		}

		protected internal override byte[] GetIV()
		{
			byte[] result = default;

			result = FIV;

			return result;
		}

		/// <summary>
		/// The incoming array goes through CloneArray before it is stored, while GetIV hands back
		/// the stored field itself.
		/// </summary>
		protected internal override void SetIV(byte[] Value)
		{
			FIV = CloneArray(Value);
		}

		protected internal override byte[] GetValue()
		{
			byte[] result = default;

			result = FValue;

			return result;
		}

		/// <summary>
		/// Stored through CloneArray in the same way as SetIV; GetValue returns the field directly.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			FValue = CloneArray(Value);
		}

		protected internal override String GetKeyHandle()
		{
			String result = default;

			// Unlike TElBuiltInCryptoObject.GetObjectHandle, a zero handle is not turned into an
			// empty string here but formatted like any other value.
			result = GetStringFromInt64(FHandle);

			return result;
		}

		public override void Destroy()
		{
			// Both key buffers are released before base.Destroy runs, so the base teardown never
			// sees them.
			ReleaseArray(ref FIV);
			ReleaseArray(ref FValue);
			base.Destroy();
		}

		public override void Reset()
		{
			// Only the handle is cleared; mode, IV, value and context keep their contents.
			FHandle = 0;
		}

		public override void ChangeAlgorithm(int Algorithm)
		{
			throw new EElCryptoProviderError(88089, "The algorithm cannot be changed");
		}

		public override void PrepareForEncryption(bool MultiUse = false)
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}

		public override void PrepareForSigning(bool MultiUse = false)
		{
			throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
		}

		public override void CancelPreparation()
		{
			
		}

		public override bool AsyncOperationFinished()
		{
			bool result = default;

			result = false;

			return result;
		}

		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = default;

			// Default is returned when there is no context, when the innermost element is missing
			// or still protected, or when the ID matches none of the four known key properties.
			result = Default;
			
			if (FContext != null)
			{
				// The element is cast to an encapsulated key below, so these four properties are
				// read as key fields, not object fields.
				VObject = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
				if (VObject != null && VObject.IsUnprotected)
				{
					if (CompareContent(PropID, SB_KEYPROP_ID))
					{
						result = (VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).ID;
					}
					else if (CompareContent(PropID, SB_KEYPROP_LABEL))
					{
						result = (VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).ObjLabel;
					}
					else if (CompareContent(PropID, SB_KEYPROP_SUBJECT))
					{
						result = (VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).Subject;
					}
					else if (CompareContent(PropID, SB_KEYPROP_ISSUER))
					{
						result = (VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).Issuer;
					}
					else
					{
						result = Default;
					}
				}
			}

			return result;
		}

		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (FContext == null)
				return;

			// Unlike the getter, which falls back to Default, this setter throws 88124 when the
			// element is missing or protected. An unrecognised property ID is silently ignored.
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
			if (VObject != null && VObject.IsUnprotected)
			{
				if (CompareContent(PropID, SB_KEYPROP_ID))
				{
					(VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).ID = CloneArray(Value);
				}
				else if (CompareContent(PropID, SB_KEYPROP_LABEL))
				{
					(VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).ObjLabel = CloneArray(Value);
				}
				else if (CompareContent(PropID, SB_KEYPROP_SUBJECT))
				{
					(VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).Subject = CloneArray(Value);
				}
				else if (CompareContent(PropID, SB_KEYPROP_ISSUER))
				{
					(VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).Issuer = CloneArray(Value);
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88124, "Cannot change object");
			}
		}

		/// <summary>
		/// AProtected starts false and becomes true only when AttrID is found in the attributes of
		/// an unprotected element; otherwise Default is returned.
		/// </summary>
		public override byte[] GetKeyAttribute(byte[] AttrID, ref bool AProtected, byte[] Default = null)
		{
			byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = default;
			int VIndex = default;


			result = Default;
			AProtected = false;
			if (FContext == null)
				return result;
			VObject = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
			if (VObject != null && VObject.IsUnprotected)
			{
				// Attributes are looked up by IndexOf on the raw AttrID bytes, and the value at
				// that index is what is returned.
				VIndex = VObject.Attributes.IndexOf(AttrID);
				if (VIndex >= 0)
				{
					result = VObject.Attributes[VIndex];
					AProtected = true;
				}
			}

			return result;
		}

		/// <summary>
		/// An existing attribute has its value replaced in place, and a new ID is appended.
		/// AProtected is not consulted, and AttrValue is stored as passed, without CloneArray.
		/// </summary>
		public override void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool AProtected)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
			if (VObject != null && VObject.IsUnprotected)
			{
				int VIndex = VObject.Attributes.IndexOf(AttrID);
				if (VIndex >= 0)
				{
					VObject.Attributes[VIndex] = AttrValue;
				}
				else
				{
					VObject.Attributes.Add(AttrID, AttrValue);
				}
			}
		}

		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters AParams = null)
		{
			throw new EElBuiltInCryptoProviderError(88068, "Method not implemented");
		}

		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters AParams = null)
		{
			throw new EElBuiltInCryptoProviderError(88068, "Method not implemented");
		}

		/// <summary>
		/// Persistentiate, Update and Commit all return immediately for built-in keys.
		/// </summary>
		public override void Persistentiate(TElCPParameters AParams = null)
		{
			return;
		}

		public override void Update(TElCPParameters AParams = null)
		{
			return;
		}

		public override void Commit(TElCPParameters AParams = null)
		{
			return;
		}

		public new class MetaClass : TElCustomCryptoKey.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElBuiltInCryptoKey);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				throw new Exception("abstract method");
			}

		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElBuiltInCryptoKey.MetaClass.Instance;
		}

		protected internal TElBuiltInCryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
		}

	}

	/// <summary>
	/// Binds a container element to a numeric handle and classifies it as a key, certificate or
	/// data object. Any lookup that needs the element's content first runs TryUnprotect on it.
	/// </summary>
	internal class TElBuiltInCryptoKeyContainerObjectContext : TSBDisposableBase
	{
		protected internal long FHandle;
		protected internal TElBuiltInCryptoKeyContainerFileElementInfo FObject;
		/// <summary>
		/// Passed in through the constructor and stored as given; nothing in this class reads it
		/// afterwards.
		/// </summary>
		protected internal bool FTouched;
		/// <summary>
		/// TElBuiltInCryptoObject.Reset refuses to detach while this list has entries, so anything
		/// added here must be removed before the object is reset or cleared.
		/// </summary>
		protected internal ArrayList FAcquiredObjects;
		/// <summary>
		/// Asks the element's owner to unprotect the whole encapsulation chain, then walks
		/// InnerElement links down to the last element. That element is returned only if it reports
		/// IsUnprotected; otherwise the result is null and the callers fall back.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedElement TryUnprotect(TElBuiltInCryptoKeyContainerFileElementInfo Obj)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VChain = default;

			// Unprotecting must run first, because the walk below and the IsUnprotected test read
			// the state this call leaves on the chain.
			Obj.FOwner.UnprotectElementChain(Obj.EncapsulatedElement);
			VChain = Obj.EncapsulatedElement;
			while (VChain.InnerElement != null)
				VChain = VChain.InnerElement;

			if (VChain != null && VChain.IsUnprotected)
				result = VChain;
			else
				result = null;

			return result;
		}

		public TElBuiltInCryptoKeyContainerObjectContext(long Handle, TElBuiltInCryptoKeyContainerFileElementInfo Obj, bool Touched)
		{
			FHandle = Handle;
			FObject = Obj;
			FTouched = Touched;
			FAcquiredObjects = new ArrayList();
		}

		public override void Destroy()
		{
			// FreeAndNil takes a ref Object, so the typed field is copied to an Object local,
			// freed through it, and whatever remains in the local is written back.
			Object o_FAcquiredObjects = FAcquiredObjects;
			FreeAndNil(ref o_FAcquiredObjects);
			FAcquiredObjects = (ArrayList)o_FAcquiredObjects;
			base.Destroy();
		}

		public bool IsKeyObject()
		{
			bool result = default;

			// A plain type test on the file element info; the content is not unprotected here.
			result = FObject is TElBuiltInCryptoKeyContainerFileKeyInfo;

			return result;
		}

		/// <summary>
		/// True only for key entries whose unprotected key type is RSA public, RSA private or DSA.
		/// It is false when the entry is not a key or cannot be unprotected.
		/// </summary>
		public bool IsAsymmetricKeyObject()
		{
			bool result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedKey VObject = default;

			result = false;
			if (FObject is TElBuiltInCryptoKeyContainerFileKeyInfo)
			{
				VObject = (TElBuiltInCryptoKeyContainerFileEncapsulatedKey)TryUnprotect(FObject);
				if (VObject != null)
					result = VObject.FKeyType == EBuiltInCryptoKeyType.ektRSAPublic || VObject.FKeyType == EBuiltInCryptoKeyType.ektRSAPrivate
						 || VObject.FKeyType == EBuiltInCryptoKeyType.ektDSA;
			}

			return result;
		}

		/// <summary>
		/// True only when the entry is a key, unprotects successfully and has key type
		/// ektSymmetric.
		/// </summary>
		public bool IsSymmetricKeyObject()
		{
			bool result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedKey VObject = default;

			result = false;
			if (FObject is TElBuiltInCryptoKeyContainerFileKeyInfo)
			{
				VObject = (TElBuiltInCryptoKeyContainerFileEncapsulatedKey)TryUnprotect(FObject);
				if (VObject != null)
					result = VObject.FKeyType == EBuiltInCryptoKeyType.ektSymmetric;
			}

			return result;
		}

		/// <summary>
		/// Non-key entries (file object info) are unprotected, and the encapsulated object decides
		/// whether it is a certificate.
		/// </summary>
		public bool IsCertificateObject()
		{
			bool result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject VObject = default;

			result = false;
			if (FObject is TElBuiltInCryptoKeyContainerFileObjectInfo)
			{
				VObject = (TElBuiltInCryptoKeyContainerFileEncapsulatedObject)TryUnprotect(FObject);
				if (VObject != null)
					result = VObject.IsCertificateObject();
			}

			return result;
		}

		public bool IsDataObject()
		{
			bool result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject VObject = default;

			result = false;
			if (FObject is TElBuiltInCryptoKeyContainerFileObjectInfo)
			{
				VObject = (TElBuiltInCryptoKeyContainerFileEncapsulatedObject)TryUnprotect(FObject);
				if (VObject != null)
					result = VObject.IsDataObject();
			}

			return result;
		}

		/// <summary>
		/// KeyID, Subject, Issuer and ObjLabel each run TryUnprotect again on every call and return
		/// an empty array when the chain stays protected.
		/// </summary>
		public byte[] KeyID()
		{
			byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = default;

			VObject = TryUnprotect(FObject);
			if (VObject != null)
				result = VObject.ID;
			else
				result = EmptyArray();

			return result;
		}

		public byte[] Subject()
		{
			byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = default;

			VObject = TryUnprotect(FObject);
			if (VObject != null)
				result = VObject.Subject;
			else
				result = EmptyArray();

			return result;
		}

		public byte[] Issuer()
		{
			byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = default;

			VObject = TryUnprotect(FObject);
			if (VObject != null)
				result = VObject.Issuer;
			else
				result = EmptyArray();

			return result;
		}

		public byte[] ObjLabel()
		{
			byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = default;

			VObject = TryUnprotect(FObject);
			if (VObject != null)
				result = VObject.ObjLabel;
			else
				result = EmptyArray();

			return result;
		}
	}

	/// <summary>
	/// Concrete non-key container entry such as a certificate or data blob. Its properties,
	/// attributes and payload are read and written through the shared context. It always reports
	/// itself exportable, and it reports itself persistent only when it has a container that is.
	/// </summary>
	public class TElBuiltInCryptoObject : TElCustomCryptoObject
	{
		protected internal long FHandle;
		protected internal Object FContext;
		protected internal override bool GetIsExportable()
		{
			bool result = default;

			result = true;

			return result;
		}
		protected internal override bool GetIsPersistent()
		{
			bool result = default;

			if (FKeyContainer != null)
				result = FKeyContainer.IsPersistent;
			else
				result = false;

			return result;
		}

		/// <summary>
		/// A zero handle, as set by Reset, yields an empty string rather than a formatted zero.
		/// </summary>
		protected internal override String GetObjectHandle()
		{
			String result = default;

			if (FHandle != 0)
				result = GetStringFromInt64(FHandle);
			else
				result = "";

			return result;
		}

		/// <summary>
		/// Returns -1 when there is no context or the element is protected, 0 when the unprotected
		/// object has no data array, and otherwise the data length in bytes.
		/// </summary>
		protected internal override long GetSize()
		{
			long result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = default;

			result = -1;
			if (FContext != null)
			{
				VObject = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
				if (VObject != null && VObject.IsUnprotected)
					result = (VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).FObjectData?.Length ?? 0;
			}

			return result;
		}

		protected internal void SetKeyContainer(TElCustomCryptoKeyContainer Container)
		{
			FKeyContainer = Container;
		}

		/// <summary>
		/// Reset is safe at construction because FContext is still null, so its reference check
		/// cannot throw.
		/// </summary>
		public TElBuiltInCryptoObject(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			Reset();
		}

		/// <summary>
		/// No copy is made; callers get null back.
		/// </summary>
		public override TElCustomCryptoObject Clone(TElCPParameters AParams = null)
		{
			TElCustomCryptoObject result = default;

			result = null;

			return result;
		}

		public override void Clear()
		{
			Reset();
		}

		/// <summary>
		/// Detaching is refused with 88147 while the context still lists acquired objects.
		/// Otherwise context, handle and container are cleared together, leaving the object
		/// unbound.
		/// </summary>
		public override void Reset()
		{

			if (FContext != null && (FContext as TElBuiltInCryptoKeyContainerObjectContext).FAcquiredObjects.Count > 0)
				throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
			FContext = null;
			FHandle = 0;
			FKeyContainer = null;
		}

		public override void Persistentiate(TElCPParameters AParams = null)
		{
			
		}

		public override void Update(TElCPParameters AParams = null)
		{
			
		}

		public override void Commit(TElCPParameters AParams = null)
		{
			
		}

		/// <summary>
		/// Default is returned when there is no context, when the element is missing or protected,
		/// or when the ID matches no known property.
		/// </summary>
		public override byte[] GetObjectProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = default;

			result = Default;

			if (FContext != null)
			{
				VObject = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
				if (VObject != null && VObject.IsUnprotected)
				{
					if (CompareContent(PropID, SB_OBJPROP_OBJECT_TYPE))
					{
						result = (VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).FObjectType;
						// A null or zero-length stored type is reported as SB_OBJTYPE_UNKNOWN, so
						// callers never get an empty type from this property.
						if ((result?.Length ?? 0) == 0)
							result = (byte[])SB_OBJTYPE_UNKNOWN;
					}
					else if (CompareContent(PropID, SB_OBJPROP_ID))
					{
						result = (VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).ID;
					}
					else if (CompareContent(PropID, SB_OBJPROP_LABEL))
					{
						result = (VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).ObjLabel;
					}
					else if (CompareContent(PropID, SB_OBJPROP_SUBJECT))
					{
						result = (VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).Subject;
					}
					else if (CompareContent(PropID, SB_OBJPROP_ISSUER))
					{
						result = (VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).Issuer;
					}
					else
					{
						result = Default;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// The context is used without a null check here. A missing or protected element throws
		/// 88124, and an unrecognised property ID is ignored.
		/// </summary>
		public override void SetObjectProp(byte[] PropID, byte[] Value)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
			if (VObject != null && VObject.IsUnprotected)
			{
				if (CompareContent(PropID, SB_OBJPROP_OBJECT_TYPE))
				{
					(VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).FObjectType = CloneArray(Value);
				}
				else if (CompareContent(PropID, SB_OBJPROP_ID))
				{
					(VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).ID = CloneArray(Value);
				}
				else if (CompareContent(PropID, SB_OBJPROP_LABEL))
				{
					(VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).ObjLabel = CloneArray(Value);
				}
				else if (CompareContent(PropID, SB_OBJPROP_SUBJECT))
				{
					(VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).Subject = CloneArray(Value);
				}
				else if (CompareContent(PropID, SB_OBJPROP_ISSUER))
				{
					(VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).Issuer = CloneArray(Value);
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88124, "Cannot change object");
			}
		}

		/// <summary>
		/// Mirrors GetKeyAttribute: AProtected becomes true only when the attribute is found in an
		/// unprotected element.
		/// </summary>
		public override byte[] GetObjectAttribute(byte[] AttrID, ref bool AProtected, byte[] Default = null)
		{
			byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = default;
			int VIndex = default;

			result = Default;
			AProtected = false;
			if (FContext == null)
				return result;
			VObject = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
			if (VObject != null && VObject.IsUnprotected)
			{
				VIndex = VObject.Attributes.IndexOf(AttrID);
				if (VIndex >= 0)
				{
					result = VObject.Attributes[VIndex];
					AProtected = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Updates an existing attribute in place or appends a new one; AProtected is not
		/// consulted.
		/// </summary>
		public override void SetObjectAttribute(byte[] AttrID, byte[] AttrValue, bool AProtected)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
			if (VObject != null && VObject.IsUnprotected)
			{
				int VIndex = VObject.Attributes.IndexOf(AttrID);
				if (VIndex >= 0)
				{
					VObject.Attributes[VIndex] = AttrValue;
				}
				else
				{
					VObject.Attributes.Add(AttrID, AttrValue);
				}
			}
		}

		/// <summary>
		/// Returns an empty array when unbound or protected, otherwise the stored data field
		/// itself.
		/// </summary>
		public override byte[] GetData()
		{
			byte[] result = default;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = default;

			result = EmptyArray();
			if (FContext != null)
			{
				VObject = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
				if (VObject != null && VObject.IsUnprotected)
					result = (VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).FObjectData;
			}

			return result;
		}

		public override void GetData(Stream Stream)
		{
			byte[] Data = default;
			try
			{
				Data = GetData();
				// A null array writes zero bytes because the length falls back to 0.
				StreamWrite(Stream, Data, 0, Data?.Length ?? 0);
			}
			finally
			{
				// The array is released in a finally block, so this runs even if the stream write
				// throws.
				ReleaseArray(ref Data);
			}
		}

		public override void PutData(Stream Data)
		{
			byte[] Buf = default;
			try
			{
				// The buffer is sized from the bytes remaining in the stream and then passed to the array
				// overload. That overload carries the context and protection checks and the 88124
				// errors.
				SetLength(ref Buf, (int)(StreamSize(Data) - Data.Position));
				// The buffer size comes from the stream's own size and position. For example, a
				// 100-byte stream positioned at 40 gives a 60-byte buffer, which is then filled
				// from the current position.
				StreamRead(Data, Buf, 0, Buf?.Length ?? 0);
				PutData(Buf, 0, Buf?.Length ?? 0);
			}
			finally
			{
				ReleaseArray(ref Buf);
			}
		}

		/// <summary>
		/// Stores Count bytes taken from StartIndex through CloneArray. With no context, or with a
		/// missing or protected element, it throws 88124 and leaves the data unchanged.
		/// </summary>
		public override void PutData(byte[] Data, int StartIndex, int Count)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement VObject = default;

			if (FContext != null)
			{
				VObject = (FContext as TElBuiltInCryptoKeyContainerObjectContext).FObject.GetInnermostElement();
				if (VObject != null && VObject.IsUnprotected)
					(VObject as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).ObjectData = CloneArray(Data, StartIndex, Count);
				else		
					throw new EElBuiltInCryptoProviderError(88124, "Cannot change object");			
			}
			else
				throw new EElBuiltInCryptoProviderError(88124, "Cannot change object");
		}

		public new class MetaClass : TElCustomCryptoObject.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElBuiltInCryptoObject);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				object result = default;

				result = new TElBuiltInCryptoObject(CryptoProvider);

				return result;
			}

		}

		/// <summary>
		/// Every instance returns the same static MetaClass singleton.
		/// </summary>
		public override TElCustomCryptoObject.MetaClass GetMetaClass()
		{
			return TElBuiltInCryptoObject.MetaClass.Instance;
		}
	}


}
